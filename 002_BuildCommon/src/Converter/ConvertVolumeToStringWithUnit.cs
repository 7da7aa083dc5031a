/*
 * Shows a volume double as text with a unit and parses edited text back. Both directions go
 * through one static VolumeData instance shared by every instance and binding. Convert first
 * rounds the value to three decimals with MathExt.Round. ConvertBack sets the text and reads
 * Volume back, without that rounding. ValidationRegex exposes the data class's pattern.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Build.Common.MathExtensions;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.Common.Converter
{
    public class ConvertVolumeToStringWithUnit : IValueConverter
    {
        public static string ValidationRegex
        {
            get
            {
                return VolumeData.RegexMain.ToString();
            }
        }

        private static readonly VolumeData VolumeData = new VolumeData();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            // The value must be a boxed double; other types throw InvalidCastException.
            var volume = (double)value;
            // round the incoming value to 3 digits to prevent context specific rounding errors when showing the UI
            VolumeData.Volume = MathExt.Round(volume, 3);
            return VolumeData.VolumeWithUnit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            var volumeString = (string)value;
            if (volumeString == null) {
                throw new ArgumentNullException("volumeString");
            }
            VolumeData.VolumeWithUnit = volumeString;
            // Volume is read straight back from the shared instance, so any value the setter does
            // not update is returned as left by the previous call.
            return VolumeData.Volume;
        }
    }
}
