/*
 * Shortens file paths to display names for a tree. Measurement files lose their directory, their
 * extension and their last two dash-separated parts. Task files lose only their directory and
 * extension. Any other value is shown as its full string, and null as an empty string. The
 * extension checks use string.EndsWith, which is case-sensitive, so ".TRM" is not matched.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Build.Common.Converter
{
    public class ConvertPathForTree : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (IsMeasurementFile(value.ToString()))
            {
                var filenameWithoutExtension = Path.GetFileNameWithoutExtension(value.ToString());
                var result = filenameWithoutExtension.Split('-');
                // Example: "C:\data\run-A-12-3.trm" gives "run-A-12-3", which splits into four
                // parts; removing "-12-3" leaves "run-A". A name with at most one dash, such as
                // "run-1", is kept whole.
                if (result.Length > 2)
                {
                    var stringToReplace = "-" + result[result.Length - 2] + "-" + result[result.Length - 1];
                    return filenameWithoutExtension.Replace(stringToReplace, "");
                }
                return filenameWithoutExtension;
            }
            if (IsTskFile(value.ToString()))
            {
                return Path.GetFileNameWithoutExtension(value.ToString());
            }
            return value.ToString();
        }

        private static bool IsMeasurementFile(string path) => path.EndsWith(".trm") || path.EndsWith(".vrm") || path.EndsWith(".vrr") || path.EndsWith(".lfm");
        private static bool IsTskFile(string path) => path.EndsWith(".tsk");

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
