using System;
using System.Globalization;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.Common.Converter
{
    /// <summary>
    /// Converts a <see cref="ConcentrationData"/> value to a string representing a <see cref="ConcentrationData"/> value with a unit.
    /// </summary>
    public class ConvertConcentrationToStringWithUnit : IValueConverter
    {
        #region --------------fields-------------

        /// <summary>
        /// One shared instance serves every converter instance and both directions. Each call
        /// overwrites its state before reading it back, so this relies on calls arriving one at a
        /// time.
        /// </summary>
        private static readonly ConcentrationData ConcentrationData = new ConcentrationData();
        #endregion

        #region --------------Property-------------
        /// <summary>
        /// Define the validation range for concentration input.
        /// </summary>
        public static string ValidationRegex
        {
            // This exposes the shared instance's pattern, so bindings can validate input by the
            // same rule the parser uses.
            get { return ConcentrationData.RegexMain.ToString(); }
        }
        #endregion

        #region  --------------Implement IValueConverter-----------------
        /// <summary>Converts a value.</summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">value</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // This is an unboxing cast, so the source must be a boxed double. An int or float
            // throws InvalidCastException.
            var concentration = (double)value;

            // Set, then read: the unit string is derived from the value just assigned.
            ConcentrationData.Concentration = concentration;

            return ConcentrationData.ConcentrationWithUnit;
        }


        /// <summary>Converts a value.</summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// value
        /// or
        /// concentrationString
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var concentrationString = (string)value;

            if (concentrationString == null)
            {
                throw new ArgumentNullException("concentrationString");
            }

            // Assigning the text makes the shared instance parse it, and Concentration is then
            // read back from that parse. Text that the parse does not take leaves the NaN set
            // first, and the bound value as it is.
            ConcentrationData.Concentration = double.NaN;
            ConcentrationData.ConcentrationWithUnit = concentrationString;

            return double.IsNaN(ConcentrationData.Concentration) ? Binding.DoNothing : ConcentrationData.Concentration;
        }
        #endregion
    }
}
