/*
 * Maps well types to their UI strings and back. Convert rejects null, converts each element of an
 * ObservableCollection of well types in order, and otherwise converts a single value. ConvertBack
 * converts a single string back into a well type.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using Build.Common.Enums;

namespace Build.Common.Converter
{
    public class ConvertWellTypeToUiString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (value is ObservableCollection<WellType> wellTypes)
            {
                var converted = new ObservableCollection<string>();
                foreach (var wellType in wellTypes)
                {
                    converted.Add(WellTypeExtension.GetStringFromWellType(wellType));
                }
                return converted;
            }

            // Any value that is neither a well-type collection nor a WellType, such as a string,
            // is shown as the enum's zero value.
            var singleWellType = value is WellType type ? type : default(WellType);
            return WellTypeExtension.GetStringFromWellType(singleWellType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws InvalidCastException for input that is not a string; a null value is
            // passed through to GetWellTypeFromString.
            return WellTypeExtension.GetWellTypeFromString((string)value);
        }
    }
}
