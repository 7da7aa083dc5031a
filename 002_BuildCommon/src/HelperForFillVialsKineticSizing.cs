namespace Build.Common
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Build.Common.Enums;
    using Build.Common.PropertyClasses;
    using Build.Common.PropertyClasses.Project;
    using Build.Common.PropertyClasses.Project.KineticSizing;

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
        /// For a capture kit: the capture ligand that goes with the kit. The caller sets the
        /// single association concentration of the capture itself.
        /// </summary>
        public static void CalculateHisTagParameters(Assay kineticAssay, bool isPrimaryKinetic, Chip selectedChip)
        {
            SetLigandForHisTag(kineticAssay, selectedChip);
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

        /// <summary>
        /// The same as the text form for a concentration already held as a number in nM.
        /// </summary>
        public static string ConvertNanoMolarToMolar(double concentration)
        {
            return (concentration * 0.000000001).ToString("0.00E+00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fills the vials of a kinetic sizing assay from the volumes the user typed in manual mode:
        /// every analyte vial of the concentration series gets the same volume, volume without dead
        /// volume and dead volume, and the association and dissociation times of the assay. The
        /// ligand vial comes first unless the kit is a sandwich assay.
        /// </summary>
        public static void FillVialsManual(string manualVolume, Assay selectedAssay, KineticSizingAssay kineticSizingAssay, string manualVolumeWithoutDeadVolume, string manualDeadVolume, bool isAutosampler48, Chip selectedChip, ProjectContainer project)
        {
            if (selectedAssay == null || kineticSizingAssay == null) return;

            if (selectedChip != null && selectedChip.DefaultLigand != null)
                SetLigandForHisTag(selectedAssay, selectedChip);

            var concentrations = kineticSizingAssay.AssayConcentrationParameters.ConcentrationRange();
            if (kineticSizingAssay.AddExtraBufferAssociation)
                concentrations.Insert(0, 0);

            var vialList = selectedAssay.VialParameters;
            vialList.Clear();

            for (var i = 0; i < concentrations.Count; i++)
            {
                var isBuffer = kineticSizingAssay.AddExtraBufferAssociation && i == 0;
                vialList.Add(new VialParametersItem(kineticSizingAssay)
                {
                    Concentration = isBuffer ? "0" : concentrations[i].ToString("0.00E+00", CultureInfo.InvariantCulture),
                    ConcentrationAnalyte = isBuffer ? "0" : concentrations[i].ToString("0.00E+00", CultureInfo.InvariantCulture),
                    SelectedType = isBuffer ? VialType.Buffer : VialType.Analyte,
                    Sample = kineticSizingAssay.AnalyteSampleName,
                    Aos = "0.0E+00",
                    Mass = "0.0E+00",
                    TimeAssociation = kineticSizingAssay.TimeAssociation,
                    TimeDissociation = kineticSizingAssay.TimeDissociation,
                    Time = (Convert.ToDouble(kineticSizingAssay.TimeAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(kineticSizingAssay.TimeDissociation, CultureInfo.InvariantCulture)).ToString("0.#####", CultureInfo.InvariantCulture),
                    Volume = manualVolume,
                    VolumeWithoutDeadVolume = manualVolumeWithoutDeadVolume,
                    DeadVolume = manualDeadVolume,
                    DeleteActive = false,
                    IsUsed = false,
                    ColorForOverlay = ColorsPaletteForOverlay.GetColor(i).ToString(),
                    Vial = Convert.ToDouble(manualVolume) <= 1300 ? "small" : "large",
                    Inset = Convert.ToDouble(manualVolume) <= 300 ? "small" : "no"
                });
            }

            // The ligand vial holds the volume of one analyte vial, as in the automatic filling.
            if (kineticSizingAssay.SelectedKit != "Sandwich Format")
            {
                vialList.Insert(0, new VialParametersItem(kineticSizingAssay)
                {
                    Concentration = ConvertNanoMolarToMolar(kineticSizingAssay.SelectedConcentrationLigand),
                    SelectedType = VialType.Ligand,
                    Sample = selectedAssay.LigandSampleName,
                    Aos = "0.0E+00",
                    Mass = "0.0E+00",
                    Time = "0",
                    Volume = manualVolume,
                    VolumeWithoutDeadVolume = manualVolumeWithoutDeadVolume,
                    DeadVolume = manualDeadVolume,
                    DeleteActive = false,
                    IsUsed = false,
                    Vial = Convert.ToDouble(manualVolume) <= 1300 ? "small" : "large",
                    Inset = Convert.ToDouble(manualVolume) <= 300 ? "small" : "no"
                });
            }

            selectedAssay.VolumeTotal = manualVolume;
            selectedAssay.VolumeTotalWithoutDeadVolume = manualVolumeWithoutDeadVolume;
            selectedAssay.DeadVolume = manualDeadVolume;
            selectedAssay.TimeTotalAssociation = kineticSizingAssay.TimeAssociation;
            selectedAssay.TimeTotalDissociation = kineticSizingAssay.TimeDissociation;
            selectedAssay.TimeTotal = vialList.Where(x => x.SelectedType == VialType.Analyte).Select(x => x.Time).LastOrDefault() ?? "0";

            kineticSizingAssay.UpdateLegend();
            selectedAssay.VialParametersForLegend = kineticSizingAssay.VialParametersForLegend;
            selectedAssay.ShowLegend = true;

            // The project's total time follows the new vials.
            if (project != null && Assay.NewTotalTimeCalculation != null)
                project.NewTotalTime = Assay.NewTotalTimeCalculation(project.AssayCollection.ToList(), project);
        }

        #endregion
    }
}
