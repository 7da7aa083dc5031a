using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Build.Common.Enums;
using Build.Common.PropertyClasses;

namespace Build.Common.Converter
{
    /// <summary>
    /// Define if a <see cref="Arrow"/> should be <see cref="Visibility.Visible"/> or not.
    /// </summary>
    public class ConverterArrowToVisibility : IMultiValueConverter
    {
        #region --------------Implement IMultiValueConverter-----------------

        /// <summary>Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.</summary>
        /// <param name="value">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Missing or wrongly typed inputs hide the arrow instead of throwing. An UnsetValue
            // during loading is caught by the type checks below.
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            // Indexing assumes the MultiBinding supplies at least two values.
            if (value[0] == null)
            {
                return Visibility.Collapsed;
            }

            if (value[1] == null)
            {
                return Visibility.Collapsed;
            }

            if (!(value[0] is Assay arrow))
            {
                return Visibility.Collapsed;
            }

            if (!(value[1] is ObservableCollection<Assay> Assays))
            {
                return Visibility.Collapsed;
            }

            // An empty list hides the arrow.
            if (!Assays.Any())
            {
                return Visibility.Collapsed;
            }

            // The arrow is visible only on the last entry that is not an AddAssayFile. Names are
            // compared, so an earlier entry with the same name also shows. If every entry is an
            // AddAssayFile, the arrow is hidden.
            var lastAssay = Assays.LastOrDefault(x => x.Type != FileType.AddAssayFile);
            if (lastAssay == null)
            {
                return Visibility.Collapsed;
            }

            return arrow.Name == lastAssay.Name ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Converts a binding target value to the source binding values.</summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetType">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>An array of values that have been converted from the target value back to the source values.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
