/*
 * Returns the string form of the border color of the autosampler container at the position named
 * by the converter parameter, or the string form of the black brush when no container matches.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.Converter
{
    public class ConverterVialsDataToBorderThickness : IValueConverter
    {
        /// <summary>
        /// Method gets autosampler table and returns border color as a string for each position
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

            // Wrong-typed values throw here, while an empty table falls through to the black
            // default below.
            if (autosamplerTable == null)
            {
                throw new InvalidOperationException("Invalid value");
            }

            // A non-string parameter makes this cast throw; otherwise the position must equal the
            // Position text exactly.
            if (autosamplerTable == null || !autosamplerTable.Any() || autosamplerTable.All(x => x.Position != (string) parameter))
            {
                return Brushes.Black.ToString();
            }

            // The first matching container in table order wins when positions repeat, and its
            // color is returned as text rather than as a brush.
            return autosamplerTable.First(x => x.Position == (string) parameter)
                .BorderColor.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
