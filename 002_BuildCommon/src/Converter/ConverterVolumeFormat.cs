/*
 * Normalizes a volume string for display by dropping trailing zeros and keeping at most four
 * decimals, applying the same rule in both binding directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Common.Converter
{
    public class ConverterVolumeFormat : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The cast means a non-string value throws instead of passing through.
            string stringVolume = (string) value;
            double volume;
            // Parsing and output both use the current culture. Zero, negative and non-numeric
            // text pass through unchanged. Example: "2.50000" becomes "2.5".
            if (double.TryParse(stringVolume, out volume) && volume > 0)
            {
                // Further decimals are rounded away, e.g. 0.123456 becomes 0.1235.
                return volume.ToString("0.####", CultureInfo.CurrentCulture);
            }

            return stringVolume;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            string stringVolume = (string) value;
            double volume;
            // The same rule runs here, so text the user types reaches the source already trimmed.
            if (double.TryParse(stringVolume, out volume) && volume > 0)
            {
                return volume.ToString("0.####", CultureInfo.CurrentCulture);
            }

            return stringVolume;
        }
    }
}
