/*
 * Looks up the autosampler container whose position equals the converter parameter and returns its
 * fill color, falling back to the black brush.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.Converter
{
    public class ConverterVialsDataToColor : IValueConverter
    {
        /// <summary>
        /// Method gets data from autosampler table and return color for each position
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter">Represents a position in an autosampler table</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            ObservableCollection<AutosamplerContainer> autosamplerTable = value as ObservableCollection<AutosamplerContainer>;

            // Null and wrong-typed values throw, but an empty table or a missing position does
            // not.
            if (autosamplerTable == null)
            {
                throw new InvalidOperationException("Invalid value");
            }

            // An empty table, or a parameter matching no Position, gives black; the parameter must
            // be a string or the cast throws.
            if (autosamplerTable == null || !autosamplerTable.Any() || autosamplerTable.All(x => x.Position != (string) parameter))
            {
                return System.Windows.Media.Brushes.Black;
            }

            // With repeated positions, the first container in table order decides the color.
            return autosamplerTable.First(x => x.Position == (string) parameter)
                .Color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
