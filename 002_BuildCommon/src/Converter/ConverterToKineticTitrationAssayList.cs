/*
 * Filters an assay collection down to titration, kinetic sizing and kinetic files, returning them
 * as a new ObservableCollection so the source collection is not modified.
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
    public class ConverterToKineticTitrationAssayList : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            ObservableCollection<Assay> measurementFiles = value as ObservableCollection<Assay>;

            // A non-null value of another type returns null rather than throwing; items added to
            // the source later do not appear in the returned copy.
            if (measurementFiles != null)
            {
                return new ObservableCollection<Assay>(measurementFiles.Where(x =>
                    x.Type == FileType.KineticSizingFile || x.Type == FileType.TitrationFile
                    || x.Type == FileType.KineticFile));
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
