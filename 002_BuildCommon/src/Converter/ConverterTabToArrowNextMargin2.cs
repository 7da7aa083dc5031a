/*
 * Computes the margin of an arrow beside a tab from the view name, tab title, width, gap and an
 * optional assay. When five values arrive and the view is the size or temperature
 * general-information view with many selected samples, the left edge moves far right and the right
 * margin is half the width. Otherwise the left edge depends on whether the view name equals the
 * tab title.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;

namespace Build.Common.Converter
{
    public class ConverterTabToArrowNextMargin2 : IMultiValueConverter
    {
        // Convert value - view name, tab title, width, gap
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Every returned margin takes this factor times the gap as its top, e.g. gap 40 gives
            // 53.
            const double updatePos = 1.325;

            // If there are all parameters from GeneralInformationView
            if (value.Length == 5)
            {
                // Start-task GeneralInformationVew tab - Size with many samples
                SizeAssay sizeAssay = value[4] as SizeAssay;
                // More than 10 size samples are needed; e.g. width 60 and gap 40 give 310, 53, 30,
                // 0.
                if (sizeAssay != null && sizeAssay.SelectedSampleNumber > 10 && (string) value[0] == "SizeGeneralInformationView")
                {
                    return new Thickness((int) value[2] + 250, updatePos * (int) value[3], 0.5 * (int) value[2], 0);
                }

                // Start-task GeneralInformationVew tab - Temperature with many samples
                TemperatureAssay temperatureAssay = value[4] as TemperatureAssay;
                // The temperature view uses a limit of more than 5 samples instead.
                if (temperatureAssay != null && temperatureAssay.SelectedSampleNumber > 5 && (string) value[0] == "TemperatureGeneralInformationView")
                {
                    return new Thickness((int) value[2] + 250, updatePos * (int) value[3], 0.5 * (int) value[2], 0);
                }
            }

            // Both casts require ints in the width and gap slots; e.g. width 60 and gap 40 give
            // 104, 53, 60, 0.
            if ((string) value[0] == (string) value[1])
            {
                return new Thickness((int) value[2] + 44, updatePos * (int) value[3], (int) value[2], 0);
            }

            // Any other combination keeps a left margin of 5; e.g. width 60 and gap 40 give 5, 53,
            // 60, 0.
            return new Thickness(5, updatePos * (int) value[3], (int) value[2], 0);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
