/*
 * Builds one caption string for an assay, for a WPF multi-binding whose first value is the assay;
 * the converter parameter chooses which caption. Kinetic, kinetic-sizing and titration assays
 * answer LigandName, AnalyteName and Mode. Sizing and thermal-melting assays answer Conjugates1 to
 * Conjugates9 from their sample lists, and thermal-melting assays also answer Temperature with a
 * ramp description. Each branch checks the assay's Type and then casts to the matching subclass.
 * Any other combination, or a first value that is not an Assay, returns null.
 */
using System;
using System.Linq;
using System.Windows.Data;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;

namespace Build.Common.Converter
{
    public class ConvertAssayToName : IMultiValueConverter
    {
        /// <summary>
        /// Only value[0] is read, and any further bound values are ignored. The parameter is
        /// matched by exact, case-sensitive string equality, so a misspelled parameter returns null
        /// without an error.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null array throws, whereas an unknown assay or parameter only returns null.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The as-casts give null for a non-Assay value or a non-string parameter, so neither
            // throws here; a null parameter matches no branch.
            var assay = value[0] as Assay;
            var parameteString = parameter as string;


            if (assay != null)
            {
                // The Type checks are separate ifs, but they compare one property against
                // different enum values, so at most one block matches. A matched block with an
                // unknown parameter still reaches the final null.
                if (assay.Type == Enums.FileType.KineticSizingFile)
                {
                    if (parameteString == "LigandName")
                    {
                        return "Ligand: " + assay.LigandSampleName;
                    }
                    if (parameteString == "AnalyteName")
                    {
                        return "Analyte: " + assay.AnalyteSampleName;
                    }

                    if (parameteString == "Mode")
                    {
                        // The cast assumes that an assay whose Type is KineticSizingFile is a
                        // KineticSizingAssay; any other object throws InvalidCastException.
                        // SelectedMeasurement becomes text through string concatenation.
                        return "Mode: " + ((KineticSizingAssay)assay).SelectedMeasurement;
                    }
                }

                // Gives the same three captions as the kinetic-sizing block, but reads the mode
                // through a KineticAssay cast.
                if (assay.Type == Enums.FileType.KineticFile)
                {
                    if (parameteString == "LigandName")
                    {
                        return "Ligand: " + assay.LigandSampleName;
                    }
                    if (parameteString == "AnalyteName")
                    {
                        return "Analyte: " + assay.AnalyteSampleName;
                    }

                    if (parameteString == "Mode")
                    {
                        return "Mode: " + ((KineticAssay)assay).SelectedMeasurement;
                    }
                }

                // Titration assays use the same captions and read the mode through a
                // TitrationAssay cast.
                if (assay.Type == Enums.FileType.TitrationFile)
                {
                    if (parameteString == "LigandName")
                    {
                        return "Ligand: " + assay.LigandSampleName;
                    }

                    if (parameteString == "AnalyteName")
                    {
                        return "Analyte: " + assay.AnalyteSampleName;
                    }

                    if (parameteString == "Mode")
                    {
                        return "Mode: " + ((TitrationAssay)assay).SelectedMeasurement;
                    }
                }


                // Conjugates1 to Conjugates8 each show one sample by position, numbered from 1.
                // Each returns null when the list has too few entries, so the bound element shows
                // nothing. With three samples, Conjugates3 gives "Sample 3: " plus
                // SamplesInSize[2].Sample, and Conjugates4 gives null.
                if (assay.Type == Enums.FileType.SizingFile)
                {
                    if (parameteString == "Conjugates1")
                    {
                        return ((SizeAssay)assay).SamplesInSize.Any() ? "Sample 1: " + ((SizeAssay)assay).SamplesInSize[0].Sample : null;
                    }
                    if (parameteString == "Conjugates2")
                    {
                        // The Count check keeps index 1 in range; each later slot n uses the same
                        // pattern with Count > n-1.
                        return ((SizeAssay)assay).SamplesInSize.Any() && ((SizeAssay)assay).SamplesInSize.Count > 1 ? "Sample 2: " + ((SizeAssay)assay).SamplesInSize[1].Sample : null;
                    }

                    if (parameteString == "Conjugates3")
                    {
                        return ((SizeAssay)assay).SamplesInSize.Any() && ((SizeAssay)assay).SamplesInSize.Count > 2 ? "Sample 3: " + ((SizeAssay)assay).SamplesInSize[2].Sample : null;
                    }
                    if (parameteString == "Conjugates4")
                    {
                        return ((SizeAssay)assay).SamplesInSize.Any() && ((SizeAssay)assay).SamplesInSize.Count > 3 ? "Sample 4: " + ((SizeAssay)assay).SamplesInSize[3].Sample : null;
                    }
                    if (parameteString == "Conjugates5")
                    {
                        return ((SizeAssay)assay).SamplesInSize.Any() && ((SizeAssay)assay).SamplesInSize.Count > 4 ? "Sample 5: " + ((SizeAssay)assay).SamplesInSize[4].Sample : null;
                    }
                    if (parameteString == "Conjugates6")
                    {
                        return ((SizeAssay)assay).SamplesInSize.Any() && ((SizeAssay)assay).SamplesInSize.Count > 5 ? "Sample 6: " + ((SizeAssay)assay).SamplesInSize[5].Sample : null;
                    }
                    if (parameteString == "Conjugates7")
                    {
                        return ((SizeAssay)assay).SamplesInSize.Any() && ((SizeAssay)assay).SamplesInSize.Count > 6 ? "Sample 7: " + ((SizeAssay)assay).SamplesInSize[6].Sample : null;
                    }
                    if (parameteString == "Conjugates8")
                    {
                        return ((SizeAssay)assay).SamplesInSize.Any() && ((SizeAssay)assay).SamplesInSize.Count > 7 ? "Sample 8: " + ((SizeAssay)assay).SamplesInSize[7].Sample : null;
                    }
                    if (parameteString == "Conjugates9")
                    {
                        // Conjugates9 names no ninth sample. It returns an ellipsis when more than
                        // eight samples exist, showing that the list stops after Sample 8.
                        return ((SizeAssay)assay).SamplesInSize.Any() && ((SizeAssay)assay).SamplesInSize.Count > 8 ? "..." : null;
                    }
                }

                // Repeats the sizing captions over SamplesInTemperature through a TemperatureAssay
                // cast, and adds the Temperature caption.
                if (assay.Type == Enums.FileType.ThermalMeltingFile)
                {
                    if (parameteString == "Conjugates1")
                    {
                        return ((TemperatureAssay)assay).SamplesInTemperature.Any() ? "Sample 1: " + ((TemperatureAssay)assay).SamplesInTemperature[0].Sample : null;
                    }
                    if (parameteString == "Conjugates2")
                    {
                        return ((TemperatureAssay)assay).SamplesInTemperature.Any() && ((TemperatureAssay)assay).SamplesInTemperature.Count > 1 ? "Sample 2: " + ((TemperatureAssay)assay).SamplesInTemperature[1].Sample : null;
                    }

                    if (parameteString == "Conjugates3")
                    {
                        return ((TemperatureAssay)assay).SamplesInTemperature.Any() && ((TemperatureAssay)assay).SamplesInTemperature.Count > 2 ? "Sample 3: " + ((TemperatureAssay)assay).SamplesInTemperature[2].Sample : null;
                    }
                    if (parameteString == "Conjugates4")
                    {
                        return ((TemperatureAssay)assay).SamplesInTemperature.Any() && ((TemperatureAssay)assay).SamplesInTemperature.Count > 3 ? "Sample 4: " + ((TemperatureAssay)assay).SamplesInTemperature[3].Sample : null;
                    }
                    if (parameteString == "Conjugates5")
                    {
                        return ((TemperatureAssay)assay).SamplesInTemperature.Any() && ((TemperatureAssay)assay).SamplesInTemperature.Count > 4 ? "Sample 5: " + ((TemperatureAssay)assay).SamplesInTemperature[4].Sample : null;
                    }
                    if (parameteString == "Conjugates6")
                    {
                        return ((TemperatureAssay)assay).SamplesInTemperature.Any() && ((TemperatureAssay)assay).SamplesInTemperature.Count > 5 ? "Sample 6: " + ((TemperatureAssay)assay).SamplesInTemperature[5].Sample : null;
                    }
                    if (parameteString == "Conjugates7")
                    {
                        return ((TemperatureAssay)assay).SamplesInTemperature.Any() && ((TemperatureAssay)assay).SamplesInTemperature.Count > 6 ? "Sample 7: " + ((TemperatureAssay)assay).SamplesInTemperature[6].Sample : null;
                    }
                    if (parameteString == "Conjugates8")
                    {
                        return ((TemperatureAssay)assay).SamplesInTemperature.Any() && ((TemperatureAssay)assay).SamplesInTemperature.Count > 7 ? "Sample 8: " + ((TemperatureAssay)assay).SamplesInTemperature[7].Sample : null;
                    }
                    if (parameteString == "Conjugates9")
                    {
                        // As with sizing, "..." appears only when there are nine or more samples.
                        return ((TemperatureAssay)assay).SamplesInTemperature.Any() && ((TemperatureAssay)assay).SamplesInTemperature.Count > 8 ? "..." : null;
                    }

                    // Equal low and high temperatures give null. Otherwise the comparison picks
                    // the direction word, and the text lists LowTemperature, then HighTemperature,
                    // then SelectedRampSpeed. Example: low 20, high 95, ramp 1 gives "Heat up from
                    // 20 °C to 95 °C  at 1 °C/min", and low 90, high 25 gives "Cool down from 90
                    // °C to 25 °C ...". Concatenation formats the numbers in the current culture.
                    if (parameteString == "Temperature")
                    {
                        return ((TemperatureAssay)assay).LowTemperature != ((TemperatureAssay)assay).HighTemperature ? (((TemperatureAssay)assay).LowTemperature < ((TemperatureAssay)assay).HighTemperature
                            ? "Heat up "
                            : "Cool down ") + "from " + ((TemperatureAssay)assay).LowTemperature + " °C to " + ((TemperatureAssay)assay).HighTemperature + " °C  at " + ((TemperatureAssay)assay).SelectedRampSpeed + " °C/min" : null;
                    }
                }
            }
            // Reached for a non-Assay value, an unhandled file type, or a parameter that no branch
            // recognizes.
            return null;
        }




        // ReSharper disable once RedundantNameQualifier
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The captions are display-only, so converting back throws.
            throw new NotSupportedException();
        }
    }
}
