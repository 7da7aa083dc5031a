using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// The pump-rate drop-downs list whole rates (int, µl/min) while the assay keeps its flow as a
    /// double: a flow of 25.0 is shown as the item 25, and a chosen item goes back as a double.
    /// </summary>
    public class ConvertFlowToPumpRate : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double flow))
            {
                return Binding.DoNothing;
            }

            return (int)Math.Round(flow);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int rate))
            {
                return Binding.DoNothing;
            }

            return (double)rate;
        }
    }
}
