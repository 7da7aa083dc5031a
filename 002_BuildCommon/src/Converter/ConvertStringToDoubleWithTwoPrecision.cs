/*
 * Rounds numeric text to at most two decimals for display and passes edited text back unchanged.
 * Null and non-string input give null. Text that does not parse, or that ends with '.', is
 * returned as typed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Build.Common.Converter
{
    public class ConvertStringToDoubleWithTwoPrecision : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (!(value is string toConvert))
            {
                return null;
            }

            if (double.TryParse(toConvert, out var valueAsDouble) && toConvert.Last() != '.')
            {
                // Math.Round rounds midpoints to even by default, and ToString uses the current
                // culture. For example, "3.14159" becomes "3.14" and "2.5" stays "2.5".
                return Math.Round(valueAsDouble, 2).ToString();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
