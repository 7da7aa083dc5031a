/*
 * Maps a bound value to a boolean: anything that is not an Assay gives false, and an Assay's
 * result depends on its FileType and, for four types, on which tab is selected. ConvertBack is not
 * supported, so the converter works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;

namespace Build.Common.Converter
{
    public class ConvertAssayToIsSaveable: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            // The as-cast turns any non-Assay object into null, so such values also yield false.
            var assay = value as Assay;

            if (assay == null)
            {
                return false;
            }
            // These three file types give false whatever their state.
            if (assay.Type == FileType.ChannelFile || assay.Type == FileType.VentFile || assay.Type == FileType.PassivationFile)
            {
                return false;
            }
            
            // Each of the following checks casts to a concrete assay class, so the Type must match
            // that class or the cast throws. The tab comparison is an exact, case-sensitive string
            // match: a KineticSizingAssay on "KineticSizingSummaryView" gives true, while any
            // other tab, including null, gives false.
            if (assay.Type == FileType.KineticSizingFile && ((KineticSizingAssay)assay).SelectedTab == "KineticSizingSummaryView")
            {
                return true;
            }
            
            if (assay.Type == FileType.KineticSizingFile && ((KineticSizingAssay)assay).SelectedTab != "KineticSizingSummaryView")
            {
                return false;
            }

            // The titration, sizing and thermal-melting types follow the same pattern as the
            // kinetic-sizing checks, each with its own summary tab name.
            if (assay.Type == FileType.TitrationFile && ((TitrationAssay)assay).SelectedTab == "TitrationSummaryView")
            {
                return true;
            }

            if (assay.Type == FileType.TitrationFile && ((TitrationAssay)assay).SelectedTab != "TitrationSummaryView")
            {
                return false;
            }

            if (assay.Type == FileType.SizingFile && ((SizeAssay)assay).SelectedTab == "SizeSummaryView")
            {
                return true;
            }

            if (assay.Type == FileType.SizingFile && ((SizeAssay)assay).SelectedTab != "SizeSummaryView")
            {
                return false;
            }

            if (assay.Type == FileType.ThermalMeltingFile && ((TemperatureAssay)assay).SelectedTab == "TemperatureSummaryView")
            {
                return true;
            }

            if (assay.Type == FileType.ThermalMeltingFile && ((TemperatureAssay)assay).SelectedTab != "TemperatureSummaryView")
            {
                return false;
            }
            
            // Any FileType not named above falls through to true.
            return true; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way binding works, because the reverse conversion throws.
            throw new NotSupportedException();
        }
      
    }
}
