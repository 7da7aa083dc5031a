using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.Converter
{
    /// <summary>
    /// Convert a <see cref="ObservableCollection{T}"/> containing only the <see cref="AutosamplerContainer"/>s having samples.
    /// </summary>
    public class ConvertContainers : IValueConverter
    {
        #region  --------------Implement IValueConverter-----------------

        /// <summary>Converts a value.</summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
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

            // Any other collection type throws the same exception as null.
            if (!(value is ObservableCollection<AutosamplerContainer> containers))
            {
                throw new ArgumentNullException("value");
            }

            // Where is lazy, so the filter runs when the target enumerates, not here. Every
            // container's Content must be non-null, or Any throws. The result is an IEnumerable
            // and raises no change notifications.
            return containers.Where(x => x.Content.Any());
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
