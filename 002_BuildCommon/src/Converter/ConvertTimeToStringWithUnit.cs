/*
 * Shows a time double as text with a unit and parses edited text back. Both directions go through
 * one static TimeData instance, which all instances and bindings share. Each call sets one
 * property and then reads the other. ValidationRegex exposes the data class's pattern for
 * validating input.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.Common.Converter
{
    public class ConvertTimeToStringWithUnit : IValueConverter
    {
        public static string ValidationRegex
        {
            get
            {
                return TimeData.RegexMain.ToString();
            }
        }
        private static readonly TimeData TimeData = new TimeData();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            // The value must be a boxed double; other types throw InvalidCastException.
            TimeData.Time = (double)value;
            return TimeData.TimeWithUnit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            var timeString = (string)value;
            if (timeString == null) {
                throw new ArgumentNullException("timeString");
            }
            TimeData.TimeWithUnit = timeString;
            // Time is read straight back from the shared instance, so any value the setter does
            // not update is returned as left by the previous call.
            return TimeData.Time;
        }
    }
}
