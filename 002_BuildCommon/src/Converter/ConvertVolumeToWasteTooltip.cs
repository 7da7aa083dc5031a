/*
 * Builds a tooltip stating how much space a vial needs. Null, non-double input and zero all give
 * an empty string. Any other value is shown as its absolute value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Common.Converter
{
    public class ConvertVolumeToWasteTooltip : IValueConverter
    {
        public object Convert(object values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return "";
            }
            var volume = values is double d ? d : 0; // needed bc empty string could be passed as well
            if (volume == 0)
            {
                return "";
            }
            // Example: -25.5 gives "At least 25.5 of space are required in this vial". The number
            // uses the current culture and no unit is added.
            return "At least " + Math.Abs(volume) + " of space are required in this vial";
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
