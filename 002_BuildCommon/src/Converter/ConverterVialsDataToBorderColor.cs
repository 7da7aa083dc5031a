/*
 * Looks up the autosampler container whose position equals the converter parameter and returns its
 * border color, with the black brush as the fallback.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.Converter
{
    public class ConverterVialsDataToBorderColor : IValueConverter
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

            // Null and wrong-typed values throw, while an empty table or an absent position
            // returns black.
            if (autosamplerTable == null)
            {
                throw new InvalidOperationException("Invalid value");
            }

            // The parameter is cast to string and compared by string equality, so it must match
            // the Position text exactly, and a non-string parameter throws.
            if (autosamplerTable == null || !autosamplerTable.Any() || autosamplerTable.All(x => x.Position != (string) parameter))
            {
                return System.Windows.Media.Brushes.Black;
            }

            // If several containers share the position, the first one in table order supplies the
            // color.
            return autosamplerTable.First(x => x.Position == (string) parameter)
                .BorderColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
