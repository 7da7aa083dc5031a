/*
 * Parses and formats temperatures through the ValueWithUnitData base with a unit table holding
 * only °C at factor 1. The regex overrides build the unit pattern from that table and leave the
 * prefix group empty. GetValueWithString converts the stored value to base units and asks
 * TemperatureUnitClass for the unit to show. The prefix methods of TemperatureUnitClass return an
 * empty string, zero or the value unchanged, so temperatures carry no SI prefix.
 */
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System;
using Build.Common.MathExtensions;

namespace Build.Common.PropertyClasses.Project.ValueWithUnitData
{
    [Serializable]
    public class TemperatureData : ValueWithUnitData
    {
        protected override string UnitRegex()
        {
            // Unlike UnitRegexGreedy, the unit alternation is optional here, so a bare number also
            // matches.
            return @"(?<unit>(?<prefix>)(?<baseunit>(" + string.Join("|", TemperatureUnitClass.GetAllUnits()) + @")?))";
        }

        protected override string UnitRegexGreedy()
        {
            return @"(?<unit>(?<prefix>)(?<baseunit>(" + string.Join("|", TemperatureUnitClass.GetAllUnits()) + @")))";
        }

        public TemperatureData()
        {
            SelectedStandardUnit = "°C";
            BaseUnit = "°C";
            MaxExponent = double.PositiveInfinity;
            MinExponent = double.NegativeInfinity;
        }

        public string TemperatureWithUnit
        {
            get
            {
                return ValueWithUnit;
            }
            set
            {
                ValueWithUnit = value;
                OnPropertyChanged("TemperatureWithUnit");
            }
        }

        public double Temperature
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
            // Substring test: input containing °C anywhere counts as having a unit.
            return TemperatureUnitClass.GetAllUnits().Any(x => inputString.Contains(x)); 
        }
        
        protected override string GetValueWithString()
        {
            double adjustedValue;
            // Factor 1 for °C makes the conversion to base units leave the value unchanged.
            string unit = TemperatureUnitClass.GetBestUnitFromValue(ValueWithoutUnit * Math.Pow(10, GetExponentFromUnit(SelectedStandardUnit)) , out adjustedValue);
            // Three-decimal rounding with en-US culture: 21.2345 is shown as "21.235 °C" if Round
            // rounds half away from zero, and the separator is always a point.
            return string.Format("{0} {1}", adjustedValue.Round(3).ToString(new CultureInfo("en-US")), unit);
        }
        
        protected override  double GetExponentFromUnit(string unit)
        {
            return TemperatureUnitClass.GetExponentFromUnit(unit);
        }
    }
    public static class TemperatureUnitClass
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
            // log10 of the unit factor, 0 for °C; any other unit throws KeyNotFoundException.
            return Math.Log10((double)UnitDictionary[unit]);
        }

        public static string GetBestUnitFromValue(double value, out double adjustedValue)
        {
            // Zero, negative and small temperatures up to 1.1 pass no filter and fall back to the
            // first entry. Since °C is the only entry, the unit is always °C and the value is
            // divided by 1.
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
            { "°C", 1 },
        };
    }
}
