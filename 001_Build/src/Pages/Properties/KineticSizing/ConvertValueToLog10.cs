using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// The affinity sliders move in decades: an affinity constant is shown as its log10 (Kd 1e-9 M
    /// as -9) and a slider position is written back as 10 to that power. A value that is not
    /// positive leaves the slider where it is.
    /// </summary>
    public class ConvertValueToLog10 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double constant) || constant <= 0)
            {
                return Binding.DoNothing;
            }

            return Math.Log10(constant);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double position))
            {
                return Binding.DoNothing;
            }

            return Math.Pow(10, position);
        }
    }
}
