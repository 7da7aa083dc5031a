using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Common.Converter
{
    /// <summary>
    /// Converts a string representing a concentration to a string with the concentration's format displayed.
    /// </summary>
    public class ConverterConcentrationFormat : IValueConverter
    {
        #region ---------- Implemet IValueConverter -------------

        /// <summary>Converts a value.</summary>
        /// <param name="value">The value produced</param>
        /// <param name="targetType">The type of the target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="ArgumentNullException">value</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // This cast throws InvalidCastException for a non-string value.
            var concentrationString = (string)value;

            // Positive numbers are shown in scientific notation with two decimals, e.g. 0.000123
            // gives "1.23E-04". Zero, negatives and unparsable text pass through unchanged.
            // Parsing uses the current culture, while the output uses the invariant culture.
            return double.TryParse(concentrationString, out double concentration) && concentration > 0 ? concentration.ToString("0.00E+00", CultureInfo.InvariantCulture) : concentrationString;
        }

        /// <summary>Converts a value.</summary>
        /// <param name="value">The value produced</param>
        /// <param name="targetType">The type of the target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="ArgumentNullException">value</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var concentrationString = (string)value;

            // This mirrors Convert, so edited text is normalised before it reaches the source,
            // which stays a string. The text is shown in the invariant culture and parsed with it;
            // the source is written in the current culture, which Convert parses it with.
            return double.TryParse(concentrationString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double concentration) && concentration > 0 ? concentration.ToString("0.00E+00", CultureInfo.CurrentCulture) : concentrationString;
        }
        #endregion
    }
}
