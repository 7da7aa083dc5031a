/*
 * Builds the multi-line tooltip for one autosampler position by finding the container whose
 * Position equals the parameter and listing its sample name, concentration, volume and content
 * type, or returning an empty string.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.Converter
{
    public class ConverterVialsDataToTooltip : IValueConverter
    {
        /// <summary>
        /// Method gets data from autosampler table and return tooltip string for each position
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

            if (autosamplerTable == null)
            {
                throw new InvalidOperationException("Invalid value");
            }

            // An empty table also returns here, because All is true when there are no elements.
            if (autosamplerTable.All(x => x.Position != (string) parameter))
            {
                return "";
            }

            AutosamplerContainer autosamplerVialContent = autosamplerTable.First(x => x.Position == (string) parameter);
            // A named container with content and a numeric concentration gets every line with the
            // concentration in scientific form, e.g. 0.00012 shows as 1.20E-04. A named container
            // with a NaN concentration gets the same lines with the concentration left empty, and
            // a type only when it has content. An unnamed container, or a named one with no
            // content but a numeric concentration, gets an empty string.
            return autosamplerVialContent.Name != "" && autosamplerVialContent.Content.Any() &&
                   !Double.IsNaN(autosamplerVialContent.Concentration)
                ? "Sample: " + autosamplerVialContent.Name + "\nConcentration: " +
                  String.Format(CultureInfo.InvariantCulture, "{0:0.00E+00}", autosamplerVialContent.Concentration) +
                  "\nVolume: " + autosamplerVialContent.Volume + "\nType: " +
                  autosamplerVialContent.Content.First().Type.Name
                : (autosamplerVialContent.Name != "" && Double.IsNaN(autosamplerVialContent.Concentration)
                    ? "Sample: " + autosamplerVialContent.Name + "\nConcentration: " +
                      String.Format(CultureInfo.InvariantCulture, "{0:0.00E+00}", "") + "\nVolume: " +
                      autosamplerVialContent.Volume + "\nType: " +
                      (autosamplerVialContent.Content.Any() ? autosamplerVialContent.Content.First().Type.Name : "")
                    : "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
