using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.Common.Converter
{
    /// <summary>
    /// Converts a <see cref="ConcentrationData"/> value to a string representing a <see cref="ConcentrationData"/> value with a unit.
    /// </summary>
    public class ConvertConcentrationListToStringWithUnit : IValueConverter
    {
        #region --------------Implement IValueConverter-----------------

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
            // Null throws here. A value of any other type also throws below, with the collection
            // name as the parameter.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Only an ObservableCollection<ConcentrationData> is accepted. A List or array of the
            // same items throws.
            if (!(value is ObservableCollection<ConcentrationData> concentrationDataList))
            {
                throw new ArgumentNullException("concentrationDataList");
            }

            // A new collection is built on every call, so it is a snapshot. Later changes to the
            // source list only show when the binding re-evaluates. An empty source gives an empty
            // collection.
            var result = new ObservableCollection<string>();
            foreach (var concentrationData in concentrationDataList)
            {
                // The output keeps the source order, with one string per item and duplicates kept.
                result.Add(concentrationData.ConcentrationWithUnit);
            }

            return result;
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
