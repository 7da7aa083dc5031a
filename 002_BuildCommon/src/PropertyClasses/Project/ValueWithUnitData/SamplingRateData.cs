/*
 * Parses and formats sampling rates through the ValueWithUnitData base with a unit table holding
 * only Hz at factor 1. Both regex overrides build the unit pattern from that table with an
 * always-empty prefix group. GetValueWithString converts the stored value to base units and lets
 * SamplingRateUnitClass choose the unit it is shown in. The prefix methods of
 * SamplingRateUnitClass return an empty string, zero or the value unchanged.
 */
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System;
using Build.Common.MathExtensions;

namespace Build.Common.PropertyClasses.Project.ValueWithUnitData
{
    [Serializable]
    public class SamplingRateData : ValueWithUnitData
    {
        protected override string UnitRegex()
        {
            // Same pattern as UnitRegexGreedy except that the unit alternation is optional, so
            // text without a unit also matches.
            return @"(?<unit>(?<prefix>)(?<baseunit>(" + string.Join("|", SamplingRateUnitClass.GetAllUnits()) + @")?))";
        }

        protected override string UnitRegexGreedy()
        {
            return @"(?<unit>(?<prefix>)(?<baseunit>(" + string.Join("|", SamplingRateUnitClass.GetAllUnits()) + @")))";
        }

        public SamplingRateData()
        {
            SelectedStandardUnit = "Hz";
            BaseUnit = "Hz";
            MaxExponent = double.PositiveInfinity;
            MinExponent = double.NegativeInfinity;
        }

        public string SamplingRateWithUnit
        {
            get
            {
                return ValueWithUnit;
            }
            set
            {
                ValueWithUnit = value;
                OnPropertyChanged("SamplingRateWithUnit");
            }
        }

        public double SamplingRate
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
            // Substring test, so input containing Hz anywhere counts as carrying a unit.
            return SamplingRateUnitClass.GetAllUnits().Any(x => inputString.Contains(x)); 
        }
        
        protected override string GetValueWithString()
        {
            double adjustedValue;
            // The stored value is in SelectedStandardUnit; multiplying by 10^log10(factor), here
            // 1, turns it into base units before the display unit is picked.
            string unit = SamplingRateUnitClass.GetBestUnitFromValue(ValueWithoutUnit * Math.Pow(10, GetExponentFromUnit(SelectedStandardUnit)) , out adjustedValue);
            // Rounded to three decimals by the Round extension and written with en-US culture, so
            // the decimal separator is a point: 2.5 shows as "2.5 Hz".
            return string.Format("{0} {1}", adjustedValue.Round(3).ToString(new CultureInfo("en-US")), unit);
        }
        
        protected override  double GetExponentFromUnit(string unit)
        {
            return SamplingRateUnitClass.GetExponentFromUnit(unit);
        }
    }
    public static class SamplingRateUnitClass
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
            // log10 of the unit factor, 0 for Hz; an unknown unit throws KeyNotFoundException from
            // the indexer.
            return Math.Log10((double)UnitDictionary[unit]);
        }

        public static string GetBestUnitFromValue(double value, out double adjustedValue)
        {
            // Picks the largest unit whose factor times 1.1 lies below the value. Values at or
            // below 1.1 match none and fall back to the first entry. With Hz the only entry, the
            // result is always Hz.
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
            { "Hz", 1 },
        };
    }
}
