using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Build.Common.Converter
{
    public class ConvertStringFormat : IValueConverter
    {
        #region Methods

        #region public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            var strValue = (string)value;
            // A trailing '.' is kept as typed so the user can continue entering decimals. Zero and
            // negatives are also left untouched. Parsing and output both use the current culture,
            // for example 3.14159 becomes "3.14".
            if (double.TryParse(strValue, out var d) && strValue.Last() != '.' && d > 0d)
            {
                return d.ToString("0.##", CultureInfo.CurrentCulture);
            }
            return strValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            var strValue = (string)value;
            if (double.TryParse(strValue, out var d) && strValue.Last() != '.' && d > 0d)
            {
                return d.ToString("0.##", CultureInfo.CurrentCulture);
            }
            return strValue;
        }

        #endregion
        #endregion
    }
}
