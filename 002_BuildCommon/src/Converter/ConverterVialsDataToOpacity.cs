/*
 * Dims an autosampler position to 0.6 when its container holds no content from the selected assay
 * and leaves it at 1.0 otherwise. The first binding value is the autosampler table, the second the
 * selected assay, and the parameter the position string.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.Converter
{
    public class ConverterVialsDataToOpacity : IMultiValueConverter
    {
        /// <summary>
        /// Method gets autosampler table and returns opacity as number for each position
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter">Represents a position in an autosampler table</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            ObservableCollection<AutosamplerContainer> autosamplerTable = value[0] as ObservableCollection<AutosamplerContainer>;

            if (autosamplerTable == null)
            {
                // A missing or wrong-typed table throws, but a missing assay does not.
                throw new InvalidOperationException("Invalid value");
            }

            // An empty table or a position absent from it stays fully opaque.
            if (autosamplerTable == null || !autosamplerTable.Any() || autosamplerTable.All(x => x.Position != (string) parameter))
            {
                return 1.0;
            }

            Assay selectedAssay = value[1] as Assay;

            // With no assay selected, or a second value of another type, nothing is dimmed.
            if (selectedAssay == null)
            {
                return 1.0;
            }

            // Assays are matched by Name, so two assay objects with the same name count as the
            // same; e.g. a container holding only other assays' samples gives 0.6.
            return autosamplerTable.First(x => x.Position == (string) parameter)
                .Content.Any(x => x.SourceAssay.Name == selectedAssay.Name) ? 1.0 : 0.6;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
