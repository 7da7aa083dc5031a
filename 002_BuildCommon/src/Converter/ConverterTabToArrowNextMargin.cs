/*
 * Computes the margin of an arrow placed beside a tab from a view name, a tab title, a width and a
 * gap, with an optional fifth assay value. Five-value bindings whose view is one of the two
 * general-information views, and whose assay has more samples than that view's limit, get a large
 * left offset and half the width on the right. Otherwise the arrow is pushed right only when the
 * view name equals the tab title.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;

namespace Build.Common.Converter
{
    public class ConverterTabToArrowNextMargin : IMultiValueConverter
    {
        // Convert value - view name, tab title, width, gap
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Every returned margin uses this factor times the gap as its top, e.g. gap 20 gives
            // 26.5.
            const double updatePos = 1.325;

            // If there are all parameters from GeneralInformationView
            if (value.Length == 5)
            {
                // Start-task GeneralInformationVew tab - Size with many samples
                SizeAssay sizeAssay = value[4] as SizeAssay;
                // Size assays need more than 10 selected samples; e.g. width 100 and gap 20 give
                // the margin 350, 26.5, 50, 0.
                if (sizeAssay != null && sizeAssay.SelectedSampleNumber > 10 && (string) value[0] == "SizeGeneralInformationView")
                {
                    return new Thickness((int) value[2] + 250, updatePos * (int) value[3], 0.5 * (int) value[2], 0);
                }

                // Start-task GeneralInformationVew tab - Temperature with many samples
                TemperatureAssay temperatureAssay = value[4] as TemperatureAssay;
                // Temperature assays use a lower limit of more than 5 samples.
                if (temperatureAssay != null && temperatureAssay.SelectedSampleNumber > 5 && (string) value[0] == "TemperatureGeneralInformationView")
                {
                    return new Thickness((int) value[2] + 250, updatePos * (int) value[3], 0.5 * (int) value[2], 0);
                }
            }

            // Width and gap must arrive as boxed ints, because unboxing a double with these casts
            // throws; e.g. width 100 and gap 20 give 144, 26.5, 100, 0.
            if ((string) value[0] == (string) value[1])
            {
                return new Thickness((int) value[2] + 44, updatePos * (int) value[3], (int) value[2], 0);
            }

            // With no name match the left margin is fixed; e.g. width 100 and gap 20 give 5, 26.5,
            // 100, 0.
            return new Thickness(5, updatePos * (int) value[3], (int) value[2], 0);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
