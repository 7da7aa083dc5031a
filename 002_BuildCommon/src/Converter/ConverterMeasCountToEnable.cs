/*
 * Reports as a bool whether an assay collection contains at least one titration, kinetic sizing or
 * kinetic file, for use as an enable value in a binding.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Build.Common.Enums;
using Build.Common.PropertyClasses;

namespace Build.Common.Converter
{
    /// <summary>
    /// Checks if any measurement file is of type kinetic/titration in a need of backup control measurement.
    /// </summary>
    public class ConverterMeasCountToEnable : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var assays = value as ObservableCollection<Assay>;

            // A value of any other type throws the same exception as null, so the binding must
            // supply an ObservableCollection of Assay.
            if (!(value is ObservableCollection<Assay>))
            {
                throw new ArgumentNullException("value");
            }

            // An empty collection gives false.
            return assays.Any(x => x.Type == FileType.TitrationFile || x.Type == FileType.KineticSizingFile || x.Type == FileType.KineticFile);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
