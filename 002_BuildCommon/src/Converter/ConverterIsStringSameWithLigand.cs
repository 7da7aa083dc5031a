/*
 * Turns a true first binding value into the fixed label "Mix with cNL A" and anything else,
 * including a non-bool, into an empty string; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Common.Converter
{
    public class ConverterIsStringSameWithLigand : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            return value[0] is bool && (bool) value[0] ? "Mix with cNL A" : "";
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
