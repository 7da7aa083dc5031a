/*
 * Maps measurement modes to their UI strings and back, for single values and for collections.
 * Convert rejects null, converts a single mode, or converts each element of an
 * ObservableCollection of modes in order. Any other input type falls back to the string of the
 * enum's zero value. ConvertBack turns a string into a mode through UiStringToMeasurementMode, and
 * turns a string collection into a fixed list of modes.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using Build.Common.Enums;

namespace Build.Common.Converter
{
    public class ConvertMesurementName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            switch (value)
            {
                case MeasurementMode mode:
                    return mode.ToUiString();

                case ObservableCollection<MeasurementMode> measurementModes:
                {
                    var converted = new ObservableCollection<string>();
                    for (var i = 0; i < measurementModes.Count; i++)
                    {
                        converted.Add(measurementModes[i].ToUiString());
                    }
                    return converted;
                }
                default:
                    // A value of an unexpected type, such as an int, gets the zero-valued mode's
                    // string rather than an exception.
                    return default(MeasurementMode).ToUiString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ObservableCollection<string> _:
                    // The incoming strings are not read; the result is always these two modes, in
                    // this order.
                    return new ObservableCollection<MeasurementMode>{MeasurementMode.DynamicMode, MeasurementMode.StaticMode};

                case string mode:
                    return MeasurementModeMethods.UiStringToMeasurementMode(mode);

                default:
                    // Input that is neither a string nor a string collection gives an empty
                    // string, not a MeasurementMode.
                    return string.Empty;
            }
        }
    }
}
