using System;
using System.Globalization;
using System.Windows.Data;
using Build.Common.Enums;

namespace Build.Common.Converter
{
    /// <summary>
    /// WPF converter between an assay's measurement mode and the proximity sensing (FPS) toggle:
    /// checked is StaticMode, unchecked DynamicMode. With the parameter "No" it serves the
    /// Molecular Dynamics toggle, the other way round.
    /// </summary>
    public class ConvertMeasurementModeToFps : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isFps = value is MeasurementMode && (MeasurementMode)value == MeasurementMode.StaticMode;
            return (parameter as string) == "No" ? !isFps : isFps;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isChecked = value is bool && (bool)value;
            bool isFps = (parameter as string) == "No" ? !isChecked : isChecked;
            return isFps ? MeasurementMode.StaticMode : MeasurementMode.DynamicMode;
        }
    }
}
