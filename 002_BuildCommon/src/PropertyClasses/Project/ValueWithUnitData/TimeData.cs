/*
 * Parses and formats durations through the ValueWithUnitData base using a table of s, min, h and
 * days sized in seconds. Values are held in minutes while seconds are the base unit.
 * GetValueWithString converts to seconds, and TimeUnitClass shows the result in the largest unit
 * that fits. The regex overrides build the unit alternation from the same table, and the prefix
 * methods of TimeUnitClass return an empty string, zero or the value unchanged.
 */
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System;
using Build.Common.MathExtensions;

namespace Build.Common.PropertyClasses.Project.ValueWithUnitData
{
    [Serializable]
    public class TimeData : ValueWithUnitData
    {
        protected override string UnitRegex()
        {
            // The unit group is optional here and required in the greedy variant; the alternation
            // follows the table's enumeration order.
            return @"(?<unit>(?<prefix>)(?<baseunit>(" + string.Join("|", TimeUnitClass.GetAllUnits()) + @")?))";
        }

        protected override string UnitRegexGreedy()
        {
            return @"(?<unit>(?<prefix>)(?<baseunit>(" + string.Join("|", TimeUnitClass.GetAllUnits()) + @")))";
        }

        public TimeData()
        {
            SelectedStandardUnit = "min";
            BaseUnit = "s";
            MaxExponent = double.PositiveInfinity;
            MinExponent = double.NegativeInfinity;
        }

        public string TimeWithUnit
        {
            get
            {
                return ValueWithUnit;
            }
            set
            {
                ValueWithUnit = value;
                OnPropertyChanged("TimeWithUnit");
            }
        }

        public double Time
        {
            get 
            { 
                return ValueWithoutUnit; 
            }
            set
            {
                ValueWithoutUnit = value;
            }
        }

        protected override bool IsBaseUnitPresent(string inputString)
        {
            // Plain substring test: input containing s, min, h or days counts as having a unit, so
            // "2 ms" passes through its s.
            return TimeUnitClass.GetAllUnits().Any(x => inputString.Contains(x)); 
        }
        
        protected override string GetValueWithString()
        {
            double adjustedValue;
            // 10^log10(60) is about 60, so 2.5 min becomes 150 s before the display unit is
            // chosen.
            string unit = TimeUnitClass.GetBestUnitFromValue(ValueWithoutUnit * Math.Pow(10, GetExponentFromUnit(SelectedStandardUnit)) , out adjustedValue);
            // Rounded to three decimals and formatted with en-US culture, giving for example "2.5
            // min" or "1.111 h".
            return string.Format("{0} {1}", adjustedValue.Round(3).ToString(new CultureInfo("en-US")), unit);
        }
        
        protected override  double GetExponentFromUnit(string unit)
        {
            return TimeUnitClass.GetExponentFromUnit(unit);
        }
    }
    public static class TimeUnitClass
    {
        public static string GetAllPrefixes()
        {
            return string.Empty;
        }

        public static List<string> GetAllUnits()
        {
            return UnitDictionary.Keys.ToList();
        }


        public static int GetExponentFromPrefix(string prefix)
        {
            return 0;
        }


        public static string GetPrefixFromExponent(int exponent)
        {
            return string.Empty;
        }

        public static string GetBestPrefixFromValue(double value, out double adjustedValue)
        {
            adjustedValue = value;
            return string.Empty;
        }

        public static double GetExponentFromUnit(string unit)
        {
            // Log10 of the unit's size in seconds: 0 for s, about 1.778 for min, about 3.556 for
            // h; unknown units throw KeyNotFoundException.
            return Math.Log10((double)UnitDictionary[unit]);
        }

        public static string GetBestUnitFromValue(double value, out double adjustedValue)
        {
            // Takes the largest unit whose size × 1.1 lies below the value. 150 s gives min and
            // 2.5. 65 s stays "65 s" because 65 is not above 66. 4000 s exceeds 3960 and becomes
            // 1.111 h. Values at or below 1.1 s, negatives included, fall back to the first entry.
            KeyValuePair<string, int> unitData = UnitDictionary
                .Where(x => value > 1.1 * x.Value)
                .OrderByDescending(x => x.Value)
                .FirstOrDefault();
            if (unitData.Key == null)
            {
                unitData = UnitDictionary.First();
            }
            adjustedValue = value / unitData.Value;
            return unitData.Key;
        }

        private static Dictionary<string, int> UnitDictionary = new Dictionary<string, int>
        {
            { "s", 1 },
            { "min", 60 },
            { "h", 3600 },
            { "days", 86400 },
        };
    }
}
