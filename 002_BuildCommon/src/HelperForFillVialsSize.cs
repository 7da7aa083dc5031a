using System.Linq;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.Common
{
    /// <summary>
    /// Keeps a size assay's sample list and the assay's vial list in step when samples are added or
    /// the reagent kit changes.
    /// </summary>
    public static class HelperForFillVialsSize
    {
        /// <summary>
        /// Adds one sample for the chosen chip and kit, then appends a matching ligand vial and
        /// script sample to the assay. The sample number is incremented first, so the new sample and its vial share the
        /// new number; the first sample added gets number 1 if counting starts at 0.
        /// </summary>
        public static void AddSampleSize(Assay selectedAssay, SizeAssay selectedSizeAssay, bool isAutosampler48, ProjectContainer projectSelection)
        {
            selectedSizeAssay.SelectedSampleNumber += 1;

            // if MP48chip
            if (projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC481 || projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC482 || projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC2482)
            {
                if (selectedSizeAssay.SelectedKit == "Capture: His-tag")
                {
                    selectedSizeAssay.SamplesInSize.Add(new SampleSize
                    {
                        Sample = "His-tagged protein",
                        Concentration = 100,
                        ConcentrationEdit = NanoMolar(100),
                        SampleNr = selectedSizeAssay.SelectedSampleNumber,
                        ShowLigandTooltip = false
                    });
                }
                else
                {
                    selectedSizeAssay.SamplesInSize.Add(new SampleSize
                    {
                        Sample = "Conjugate cNL",
                        Concentration = 500,
                        ConcentrationEdit = NanoMolar(500),
                        SampleNr = selectedSizeAssay.SelectedSampleNumber,
                        ShowLigandTooltip = true
                    });
                }
            }
            else
            {
                if (selectedSizeAssay.SelectedKit == "Capture: His-tag")
                {
                    selectedSizeAssay.SamplesInSize.Add(new SampleSize
                    {
                        Sample = "His-tagged protein",
                        Concentration = 100,
                        ConcentrationEdit = NanoMolar(100),
                        SampleNr = selectedSizeAssay.SelectedSampleNumber,
                        ShowLigandTooltip = false
                    });
                }
                else
                {
                    selectedSizeAssay.SamplesInSize.Add(new SampleSize
                    {
                        Sample = "Conjugate cNL",
                        Concentration = 50,
                        ConcentrationEdit = NanoMolar(50),
                        SampleNr = selectedSizeAssay.SelectedSampleNumber,
                        ShowLigandTooltip = true
                    });
                }
            }

            AddSampleVial(selectedAssay, selectedSizeAssay, isAutosampler48);
            // The script's sample, as HelperForConcentrationCollections builds it, so the run time
            // counts the new sample.
            var sampleSize = selectedSizeAssay.SamplesInSize.Last();
            selectedAssay.SampleList.Add(PropertyClasses.Project.SampleClasses.AssaySample.CreateAssaySample(sampleSize.Sample, sampleSize.ConcentrationEdit.Concentration * 1E-9, sampleSize.MolecularWeightSample, selectedSizeAssay.SelectedKit == "Capture: His-tag" ? 7 : 3, selectedSizeAssay));
        }

        /// <summary>
        /// Makes the script's samples again from the size assay's samples, with the type of the
        /// assay's kit. Only the sample entries are replaced: the chip's cNL and the kit's helper
        /// samples stay in the list. A His-tag sizing's Ni-NTA entry, of type 3 too, goes with them
        /// and comes back at the next total time.
        /// </summary>
        public static void UpdateSampleList(SizeAssay vSizeAssay)
        {
            vSizeAssay.SampleList = new System.Collections.ObjectModel.ObservableCollection<PropertyClasses.Project.SampleClasses.AssaySample>(vSizeAssay.SampleList.Where(x => x.Type.Id != 3 && x.Type.Id != 7));
            foreach (var newSample in vSizeAssay.SamplesInSize)
                vSizeAssay.SampleList.Add(PropertyClasses.Project.SampleClasses.AssaySample.CreateAssaySample(newSample.Sample, newSample.ConcentrationEdit.Concentration * 1e-09, newSample.MolecularWeightSample,
                    vSizeAssay.SelectedKit == "Capture: His-tag" ? 7 : 3, vSizeAssay));
        }

        /// <summary>
        /// Makes a melting assay's script samples again from its rows: the melting buffer's entry
        /// (type 8) stays, then one sample per row, in the rows' order, with its concentration in
        /// nM as molar.
        /// </summary>
        public static void UpdateTemperatureSampleList(PropertyClasses.Project.Temperature.TemperatureAssay temperatureAssay)
        {
            temperatureAssay.SampleList = new System.Collections.ObjectModel.ObservableCollection<PropertyClasses.Project.SampleClasses.AssaySample>(temperatureAssay.SampleList.Where(x => x.Type.Id == 8));
            foreach (var sample in temperatureAssay.SamplesInTemperature)
            {
                var assaySample = PropertyClasses.Project.SampleClasses.AssaySample.CreateAssaySample(sample.Sample, sample.ConcentrationEdit.Concentration * 1e-9, sample.MolecularWeightSample, 3, temperatureAssay);
                assaySample.IsReference = sample.IsReference;
                temperatureAssay.SampleList.Add(assaySample);
            }
        }

        /// <summary>
        /// Appends the ligand vial of the size assay's last sample to the assay's vial list; a
        /// sample that is given (one put back by an undo) gets its vial among the vials by its
        /// number.
        /// </summary>
        public static void AddSampleVial(Assay selectedAssay, SizeAssay selectedSizeAssay, bool isAutosampler48, SampleSize sample = null)
        {
            sample = sample ?? selectedSizeAssay.SamplesInSize.Last();
            // The vial concentration is the sample's value times 1e-9 in scientific notation. For
            // example, "500" becomes "5.00E-07" and "50" becomes "5.00E-08". Both volumes include
            // the fixed dead volume of 15: for Capture: His-tag, 95 + 15 = 110, and otherwise 25 + 15 = 40.
            var vialParameterItem = new VialParametersItem(selectedSizeAssay)
            {
                Concentration = (sample.ConcentrationEdit.Concentration * 1e-9).ToString("0.00E+00"),
                SelectedType = Enums.VialType.Ligand,
                Sample = sample.Sample,
                Aos = "0.0E+00",
                Volume = selectedSizeAssay.SelectedKit == "Capture: His-tag" ? "110" : "40",
                VolumeWithoutDeadVolume = selectedSizeAssay.SelectedKit == "Capture: His-tag" ? "95" : "25",
                DeadVolume = "15",
                DeleteActive = false,
                Mass = "0.0E+00",
                Time = "0",
                Vial = isAutosampler48 ? "small" : "",
                Inset = isAutosampler48 ? "small" : "",
                SampleNr = sample.SampleNr,
                ShowLigandTooltip = selectedSizeAssay.SelectedKit == "Conjugate Hybridization"
            };
            var behind = selectedAssay.VialParameters.FirstOrDefault(x => x.SampleNr > sample.SampleNr);
            selectedAssay.VialParameters.Insert(behind == null ? selectedAssay.VialParameters.Count : selectedAssay.VialParameters.IndexOf(behind), vialParameterItem);
    
        }

        /// <summary>
        /// Takes a deleted sample's vial out of the assay's vial list (a sizing or a melting assay);
        /// the vials behind it take the new numbers of their samples, so a rename still finds its
        /// own vial.
        /// </summary>
        public static void RemoveSampleVial(Assay selectedSizeAssay, int sampleNr)
        {
            selectedSizeAssay.VialParameters.Remove(selectedSizeAssay.VialParameters.FirstOrDefault(x => x.SampleNr == sampleNr));
            foreach (var vial in selectedSizeAssay.VialParameters.Where(x => x.SampleNr > sampleNr))
                vial.SampleNr--;
        }

        /// <summary>
        /// The vial of a sizing or melting sample (of the same sample number; a melting reference
        /// has none of its own) takes the concentration that the script draws (ConcentrationEdit).
        /// </summary>
        public static void SetSampleVialConcentration(Assay assay, SampleSize sampleSize)
        {
            if (sampleSize.IsReference)
                return;
            foreach (var vial in assay.VialParameters.Where(x => x.SampleNr == sampleSize.SampleNr))
                vial.Concentration = (sampleSize.ConcentrationEdit.Concentration * 1e-9).ToString("0.00E+00");
        }

        /// <summary>
        /// Switches the vial list and the sample list between the Conjugate Hybridization and
        /// Capture: His-tag kits. Any other kit value changes nothing except the final volume update.
        /// </summary>
        public static void UpdateVialsAfterSelectedKitChanged(Assay selectedAssay, SizeAssay selectedSizeAssay, bool isAutosampler48, ProjectContainer selectedProject)
        {
            var viallist = selectedAssay.VialParameters;
            // The Ni-NTA cNL, which the script names after the chip's ligand with "-NTA".
            var ntaLigand = selectedProject.SelectedChip.DefaultLigand.Replace("-Conjugate", "-NTA");
            if (selectedSizeAssay.SelectedKit == "Conjugate Hybridization")
            {
                // Removing a missing item passes null to Remove and leaves the list unchanged, so
                // this step also works when the EDTA, Loading and Ni-NTA cNL vials are absent.
                viallist.Remove(viallist.FirstOrDefault(x => x.Sample == "EDTA"));
                viallist.Remove(viallist.FirstOrDefault(x => x.Sample == "Loading"));
                viallist.Remove(viallist.FirstOrDefault(x => x.Sample == ntaLigand));

                if (viallist.Any())
                {
                    // The first vial is taken to be the kit reagent vial; with EDTA and Loading
                    // gone, sample vials start at index 1.
                    viallist.First().Sample = selectedProject.SelectedChip.DefaultcNL;
                    viallist.First().Concentration = "5.00E-07";
                }
              
                // if MP48chip
                for (int i = 0; i < selectedSizeAssay.SamplesInSize.Count; i++)
                {
                    if (selectedProject.SelectedChip.SelectedChipName == Enums.ChipName.MPC481 || selectedProject.SelectedChip.SelectedChipName == Enums.ChipName.MPC482 || selectedProject.SelectedChip.SelectedChipName == Enums.ChipName.MPC2482)
                    {
                        selectedSizeAssay.SamplesInSize[i].Concentration = 500;
                        selectedSizeAssay.SamplesInSize[i].ConcentrationEdit = NanoMolar(500);
                        // The index assumes sample i sits at vial 1 + i. If the sample and vial
                        // lists differ in length, this throws.
                        selectedSizeAssay.VialParameters[1 + i].Concentration = "5.00E-7";
                    }
                    else
                    {
                        selectedSizeAssay.SamplesInSize[i].Concentration = 50;
                        selectedSizeAssay.SamplesInSize[i].ConcentrationEdit = NanoMolar(50);
                        selectedSizeAssay.VialParameters[1 + i].Concentration = "5.00E-8";
                    }

                    // Sample name from "His-tagged protein" back to "Conjugate cNL"
                    if (selectedSizeAssay.SamplesInSize[i].Sample == "His-tagged protein")
                    {
                        selectedSizeAssay.SamplesInSize[i].Sample = "Conjugate cNL";
                        selectedSizeAssay.VialParameters[1 + i].Sample = "Conjugate cNL";
                    }
                    selectedSizeAssay.SamplesInSize[i].ShowLigandTooltip = true;
                    selectedSizeAssay.VialParameters[1 + i].ShowLigandTooltip = true;
                }
            }
            else if (selectedSizeAssay.SelectedKit == "Capture: His-tag")
            {
                // EDTA and Loading are inserted straight after the reagent vial, so sample vials
                // start at index 3 for Capture: His-tag until the Ni-NTA cNL vial is put before
                // them all. Ones left from an earlier call are removed first. Their
                // volume scales with the sample count: with 4 samples, 4 * 50 + 250 = 450.
                viallist.Remove(viallist.FirstOrDefault(x => x.Sample == "EDTA"));
                viallist.Remove(viallist.FirstOrDefault(x => x.Sample == "Loading"));
                viallist.Remove(viallist.FirstOrDefault(x => x.Sample == ntaLigand));
                viallist.Insert(1,new VialParametersItem(selectedSizeAssay)
                {
                    Concentration = "",
                    SelectedType = Build.Common.Enums.VialType.Other,
                    Sample = "EDTA",
                    Aos = "",
                    Mass = "",
                    Time = "0",
                    Volume = ((selectedSizeAssay.SelectedSampleNumber*50) + 250).ToString(),
                    DeleteActive = false,
                    IsUsed = false,
                    Vial = "small",
                    Inset = "no",
                    IsSampleNameReadOnly = true
                });

                viallist.Insert(2, new VialParametersItem(selectedSizeAssay)
                {
                    Concentration = "",
                    SelectedType = Build.Common.Enums.VialType.Other,
                    Sample = "Loading",
                    Aos = "",
                    Mass = "",
                    Time = "0",
                    Volume = ((selectedSizeAssay.SelectedSampleNumber*50) + 250).ToString(),
                    DeleteActive = false,
                    IsUsed = false,
                    Vial = "small",
                    Inset = "no",
                    IsSampleNameReadOnly = true
                });

                // A His-tag sample is 100 nM on every chip, as CmdFillVialsSize sets it and as the
                // MPC96 chips' His-tag floor (HelperForConcentrationCollections) needs.
                for (var i = 0; i < selectedSizeAssay.SamplesInSize.Count; i++)
                {
                    selectedSizeAssay.SamplesInSize[i].Concentration = 100;
                    selectedSizeAssay.SamplesInSize[i].ConcentrationEdit = NanoMolar(100);
                    selectedSizeAssay.VialParameters[3+i].Concentration = "1.00E-07";
                   
                    // Sample name from "Conjugate cNL" to "His-tagged protein"
                    if (selectedSizeAssay.SamplesInSize[i].Sample == "Conjugate cNL")
                    {
                        selectedSizeAssay.SamplesInSize[i].Sample = "His-tagged protein";
                        selectedSizeAssay.VialParameters[3 + i].Sample = "His-tagged protein";
                    }
                    selectedSizeAssay.SamplesInSize[i].ShowLigandTooltip = false;
                    selectedSizeAssay.VialParameters[3 + i].ShowLigandTooltip = false;
                }

                // The Ni-NTA cNL vial comes first, the ligand vial that Go to autosampler gives
                // 2.00E-07; the chip's cNL vial after it stays for the sizing, which draws from it.
                viallist.Insert(0, HelperForFillVialsKineticSizing.GetCnlVial(selectedSizeAssay, ntaLigand, "2.00E-07"));
            }
            // Runs for either kit so that sample vial volumes match the kit that is now selected.
            UpdateVolumesOfSamples(selectedSizeAssay,isAutosampler48);
            }

        /// <summary>
        /// Sets sampler-dependent vial size, total volume and dead volume on every vial whose name
        /// matches a sample name. Reagent vials are left untouched unless their name matches a
        /// sample.
        /// </summary>
        public static void UpdateVolumesOfSamples(SizeAssay selectedSizeAssay, bool isAutosampler48)
        {
            var vialsWithSampleNames = selectedSizeAssay.VialParameters.Where(x => selectedSizeAssay.SamplesInSize.Any(y => y.Sample == x.Sample));

            foreach (var vialsWithSampleName in vialsWithSampleNames)
            {
                vialsWithSampleName.Vial = isAutosampler48 ? "small" : "";
                vialsWithSampleName.Inset = isAutosampler48 ? "small" : "";
                // Total volume equals the volume without dead volume plus the dead volume. With
                // the 48 sampler, 25 + 5 = 30 or 95 + 5 = 100; otherwise 25 + 10 = 35 or 95 + 10 =
                // 105.
                vialsWithSampleName.Volume = selectedSizeAssay.SelectedKit != "Capture: His-tag" ? (isAutosampler48 ? "30" : "35") : (isAutosampler48 ? "100" : "105");
                vialsWithSampleName.VolumeWithoutDeadVolume = selectedSizeAssay.SelectedKit != "Capture: His-tag" ? "25" : "95";
                vialsWithSampleName.DeadVolume = isAutosampler48 ? "5" : "10";
            }
        }

        /// <summary>
        /// The edited concentration that goes with a sample's concentration in nM, so that the two
        /// stay in step.
        /// </summary>
        private static ConcentrationData NanoMolar(double concentration)
        {
            return new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = concentration.ToString(System.Globalization.CultureInfo.InvariantCulture) + " nM" };
        }
    }
}
