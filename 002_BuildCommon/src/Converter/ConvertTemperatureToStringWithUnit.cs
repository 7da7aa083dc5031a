/*
 * Shows a temperature double as text with a unit and parses edited text back. Both directions go
 * through one static TemperatureData instance, which all converter instances and bindings share.
 * Each call writes one property and immediately reads the other. ValidationRegex exposes the data
 * class's pattern for input validation.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.Common.Converter
{
    public class ConvertTemperatureToStringWithUnit : IValueConverter
    {
        public static string ValidationRegex
        {
            get
            {
                return TemperatureData.RegexMain.ToString();
            }
        }
        private static readonly TemperatureData TemperatureData = new TemperatureData();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            // The value must be a boxed double; other types throw InvalidCastException.
            TemperatureData.Temperature = (double)value;
            return TemperatureData.TemperatureWithUnit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            var temperatureString = (string)value;
            if (temperatureString == null) {
                throw new ArgumentNullException("temperatureString");
            }
            TemperatureData.TemperatureWithUnit = temperatureString;
            // Whatever value the setter above leaves unchanged is returned as it stood before this
            // call. Because the instance is shared, that value may come from an earlier Convert on
            // another binding.
            return TemperatureData.Temperature;
        }
    }
}
