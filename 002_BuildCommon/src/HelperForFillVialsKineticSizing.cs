namespace Build.Common
{
    using System;
    using System.Collections.ObjectModel;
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
        /// volume and dead volume, and the association and dissociation times of the assay; a
        /// capture kit's secondary analytes follow. The kit's vials come first, as in the automatic
        /// filling: the ligand vial holds the volume of one analyte vial.
        /// </summary>
        public static void FillVialsManual(string manualVolume, Assay selectedAssay, KineticSizingAssay kineticSizingAssay, string manualVolumeWithoutDeadVolume, string manualDeadVolume, bool isAutosampler48, Chip selectedChip, ProjectContainer project)
        {
            if (selectedAssay == null || kineticSizingAssay == null) return;

            if (selectedChip != null && selectedChip.DefaultLigand != null)
                SetLigandForHisTag(selectedAssay, selectedChip);

            var vialList = selectedAssay.VialParameters;
            vialList.Clear();

            var concentrationsCount = AddAnalyteVialsManual(vialList, kineticSizingAssay, kineticSizingAssay, manualVolume, manualVolumeWithoutDeadVolume, manualDeadVolume);
            // The secondary assay of a capture kit has no vial table of its own: its analytes are
            // the primary's samples, so their vials are the primary's too.
            if (kineticSizingAssay.SelectedKit.ToLower().Contains("capture") && kineticSizingAssay.SecondaryKineticAssay != null)
                AddAnalyteVialsManual(vialList, kineticSizingAssay, kineticSizingAssay.SecondaryKineticAssay, manualVolume, manualVolumeWithoutDeadVolume, manualDeadVolume);

            // The EDTA and Loading vials hold 50 for each vial of the series when it regenerates,
            // as in the automatic filling.
            InsertKitVials(vialList, kineticSizingAssay, selectedAssay.LigandSampleName, selectedChip, manualVolume, manualVolumeWithoutDeadVolume, manualDeadVolume, (kineticSizingAssay.IsRegenerate ? concentrationsCount * 50 : 50).ToString());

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

        /// <summary>
        /// Puts the kit's vials before the analyte vials. Every vial is inserted at index 0, so the
        /// order is the cNL vials (of a sizing, and of Capture: His-tag), the ligand vial (none for
        /// a Sandwich Format), then for Capture: His-tag the EDTA and Loading vials of the NTA
        /// regeneration. Changing the insert order changes the displayed order.
        /// </summary>
        public static void InsertKitVials(ObservableCollection<VialParametersItem> vialList, KineticSizingAssay kineticSizingAssay, string ligandSampleName, Chip selectedChip, string volumeLigand, string volumeWithoutDeadVolumeLigand, string deadVolume, string volumeBuffer)
        {
            if (kineticSizingAssay.SelectedKit == "Capture: His-tag")
            {
                vialList.Insert(0, new VialParametersItem(kineticSizingAssay)
                {
                    Concentration = "",
                    SelectedType = VialType.ProteinH,
                    Sample = "Loading",
                    Aos = "",
                    Mass = "",
                    Time = "0",
                    Volume = volumeBuffer,
                    DeleteActive = false,
                    IsUsed = false,
                    Vial = "small",
                    Inset = "no",
                    IsSampleNameReadOnly = true
                });

                vialList.Insert(0, new VialParametersItem(kineticSizingAssay)
                {
                    Concentration = "",
                    SelectedType = VialType.ProteinH,
                    Sample = "EDTA",
                    Aos = "",
                    Mass = "",
                    Time = "0",
                    Volume = volumeBuffer,
                    DeleteActive = false,
                    IsUsed = false,
                    Vial = "small",
                    Inset = "no",
                    IsSampleNameReadOnly = true
                });
            }
            // A "Sandwich Format" gets no separate ligand vial here. The ligand vial holds the
            // edited concentration, which the script's ligand sample is made from; its vial and
            // insert size use the same 1300 and 300 limits as analyte vials.
            if (kineticSizingAssay.SelectedKit != "Sandwich Format")
            {
                vialList.Insert(0, new VialParametersItem(kineticSizingAssay)
                {
                    Concentration = ConvertNanoMolarToMolar(kineticSizingAssay.SelectedConcentrationLigandEdit.Concentration),
                    SelectedType = VialType.Ligand,
                    Sample = ligandSampleName,
                    Aos = "0.0E+00",
                    Mass = "0.0E+00",
                    Time = "0",
                    Volume = volumeLigand,
                    VolumeWithoutDeadVolume = volumeWithoutDeadVolumeLigand,
                    DeadVolume = deadVolume,
                    DeleteActive = false,
                    IsUsed = false,
                    Vial = Convert.ToDouble(volumeLigand) <= 1300 ? "small" : "large",
                    Inset = Convert.ToDouble(volumeLigand) <= 300 ? "small" : "no",
                    ShowLigandTooltip = kineticSizingAssay.SelectedKit == "Conjugate Hybridization"
                });
            }

            // The cNL vials, each of a fixed 40 = 25 + 15 dead volume: for Capture: His-tag the
            // Ni-NTA one of 2.00E-07, the sample that the script names after the chip's ligand with
            // "-NTA" for "-Conjugate", and before it, for a sizing, the chip's cNL of 5.00E-07, which
            // the sizing hybridizes first whatever the kit.
            if (kineticSizingAssay.SelectedKit == "Capture: His-tag")
                vialList.Insert(0, GetCnlVial(kineticSizingAssay, selectedChip.DefaultLigand.Replace("-Conjugate", "-NTA"), "2.00E-07"));
            if (kineticSizingAssay.IsSizing)
                vialList.Insert(0, GetCnlVial(kineticSizingAssay, selectedChip.DefaultcNL, "5.00E-07"));
        }

        /// <summary>
        /// A cNL vial of the assay: the given sample and concentration, 40 = 25 + 15 dead volume.
        /// </summary>
        public static VialParametersItem GetCnlVial(Assay assay, string sample, string concentration)
        {
            return new VialParametersItem(assay)
            {
                Concentration = concentration,
                SelectedType = VialType.Ligand,
                Sample = sample,
                Aos = "0.0E+00",
                Mass = "0.0E+00",
                Time = "0",
                Volume = "40",
                VolumeWithoutDeadVolume = "25",
                DeadVolume = "15",
                DeleteActive = false,
                IsUsed = false,
                Vial = "small",
                Inset = "small"
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the manual vials of one assay's concentration series (a buffer vial first when the
        /// assay has the extra buffer) to the vial list of the assay that owns it; returns how many.
        /// </summary>
        private static int AddAnalyteVialsManual(ObservableCollection<VialParametersItem> vialList, KineticSizingAssay kineticSizingAssayOwner, KineticSizingAssay kineticSizingAssay, string manualVolume, string manualVolumeWithoutDeadVolume, string manualDeadVolume)
        {
            var concentrations = kineticSizingAssay.AssayConcentrationParameters.ConcentrationRange();
            if (kineticSizingAssay.AddExtraBufferAssociation)
                concentrations.Insert(0, 0);

            for (var i = 0; i < concentrations.Count; i++)
            {
                var isBuffer = kineticSizingAssay.AddExtraBufferAssociation && i == 0;
                vialList.Add(new VialParametersItem(kineticSizingAssayOwner)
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

            return concentrations.Count;
        }

        #endregion
    }
}
