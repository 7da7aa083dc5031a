using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// A mode slider runs from 0 to 1 and stands for a flag: true is 1, false is 0. With the
    /// parameter "Invert" the slider stands for the flag's opposite (the dissociation slider is 1
    /// when the assay is not association-only).
    /// </summary>
    public class ConvertBoolToSliderValue : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool flag))
            {
                return Binding.DoNothing;
            }

            return flag != IsInverted(parameter) ? 1d : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double position))
            {
                return Binding.DoNothing;
            }

            return position >= 0.5 != IsInverted(parameter);
        }

        private static bool IsInverted(object parameter)
        {
            return "Invert".Equals(parameter as string, StringComparison.OrdinalIgnoreCase);
        }
    }
}
