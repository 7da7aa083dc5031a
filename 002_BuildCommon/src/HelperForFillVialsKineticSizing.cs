namespace Build.Common
{
    using System;
    using System.Globalization;
    using Build.Common.PropertyClasses;
    using Build.Common.PropertyClasses.Project;

    public static class HelperForFillVialsKineticSizing
    {
        #region Public Methods and Operators

        /// <summary>
        /// Turns a nanomolar text into molar in scientific notation, e.g. "5" -&gt; "5.00E-09".
        /// </summary>
        public static string ConvertNanoMolarToMolar(string concentration)
        {
            if (concentration == null) return "0";

            // Parsing uses the current culture while the output is invariant; unparseable text
            // leaves 0 and gives "0.00E+00".
            double.TryParse(concentration, out var number);
            return (number * 0.000000001).ToString("0.00E+00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Derives the capture ligand name from the chip's default ligand by swapping its
        /// "-Conjugate" suffix for the kit's capture partner, e.g. "X-Conjugate" with the His-tag
        /// kit becomes "X-NTA". Any other kit leaves the ligand name unchanged.
        /// </summary>
        public static void SetLigandForHisTag(Assay kineticAssay, Chip selectedChip)
        {
            if (kineticAssay.SelectedKit == "Capture: His-tag")
                kineticAssay.LigandSampleName = selectedChip.DefaultLigand.Replace("-Conjugate", "-NTA");
            else if (kineticAssay.SelectedKit == "Capture: Biotin-tag")
                kineticAssay.LigandSampleName = selectedChip.DefaultLigand.Replace("-Conjugate", "-Streptavidin");
            else if (kineticAssay.SelectedKit == "Capture: Streptavidin-tag")
                kineticAssay.LigandSampleName = selectedChip.DefaultLigand.Replace("-Conjugate", "-Biotin");
            else if (kineticAssay.SelectedKit == "Capture: GFP")
                kineticAssay.LigandSampleName = selectedChip.DefaultLigand.Replace("-Conjugate", "-antiGFP");
            else if (kineticAssay.SelectedKit == "Capture: GST")
                kineticAssay.LigandSampleName = selectedChip.DefaultLigand.Replace("-Conjugate", "-antiGST");
        }

        #endregion
    }
}
