using System;
using System.Globalization;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.TriangularData;

namespace Build.Common.Converter
{
    /// <summary>
    /// Converts <see cref="KineticsParameters"/> to the limits.
    /// </summary>
    public class ConverterAssayKineticsParametersToLimits : IValueConverter
    {
        #region --------------Implement IValueConverter-----------------

        /// <summary>Converts a value.</summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use. It defines which limits should be returned.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="ArgumentNullException">value
        /// or
        /// AssayKineticsParameters</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // A wrong type throws the same exception type as null, naming the expected type.
            if (!(value is KineticsParameters assayKineticsParameters))
            {
                throw new ArgumentNullException("AssayKineticsParameters");
            }

            // The parameter selects which bound to return. An unknown or missing parameter returns
            // 0.
            var limitToConvert = parameter as string;

            if (limitToConvert == "KdMin")
            {
                // Index 0 is the minimum and index 1 is the maximum. Log10 makes the slider linear
                // in decades, e.g. 1e-9 gives -9. A limit of zero gives negative infinity, and a
                // negative limit gives NaN.
                return Math.Log10(assayKineticsParameters.GetLimitsDissociationConstant()[0]);
            }

            if (limitToConvert == "KdMax")
            {
                return Math.Log10(assayKineticsParameters.GetLimitsDissociationConstant()[1]);
            }

            if (limitToConvert == "KonMin")
            {
                return Math.Log10(assayKineticsParameters.GetLimitsOnRate()[0]);
            }

            if (limitToConvert == "KonMax")
            {
                return Math.Log10(assayKineticsParameters.GetLimitsOnRate()[1]);
            }

            if (limitToConvert == "KoffMin")
            {
                return Math.Log10(assayKineticsParameters.GetLimitsOffRate()[0]);
            }

            if (limitToConvert == "KoffMax")
            {
                return Math.Log10(assayKineticsParameters.GetLimitsOffRate()[1]);
            }

            // This 0 is boxed as an int, unlike the doubles returned above.
            return 0;
        }

        /// <summary>Converts a value.</summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
