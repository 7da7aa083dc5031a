/*
 * Works entirely on the shared state in MainViewModel.VMProject.ProjectSelection and rebuilds
 * every assay's rack placement in one pass. Execute clears the rack, prunes vials whose assays are
 * gone, then walks the assays and sends each one to one of three helpers. FillAutosamplerFromTable
 * places an existing vial table. FillAutosampler computes the vials and then places them.
 * FillVialTable only computes the vials, so the serial-dilution branch can rework volumes before
 * placing. The IsTooManySamples and IsEnough96Well flags are reset before the walk, checked before
 * each assay, and read by all three paths to pick each assay's tab. After the walk the shared
 * reagent volumes are sized from a sample count, and the HelperForAutosampler steps recompute and
 * publish the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Temperature;
using FirstFloor.ModernUI.Windows.Controls;


using Build.Common.Enums;
using System.Collections.ObjectModel;
using Build.Common;
using Build.Common.PropertyClasses;

namespace Build.ViewModel.Commands.Project
{
    /// <summary>
    /// Command that rebuilds the autosampler rack from the current assays. It clears stale vials,
    /// orders the assays, fills each assay's vials, and then sets the shared passivation,
    /// regeneration and water volumes. The project's containers and the samples' positions then
    /// follow the placed vials.
    /// </summary>
    public class CmdGoToAutosampler : ICommand
    {
        #region Variables

        #endregion

        #region Properties

        // Event if update is mandatory
        public event EventHandler CanExecuteChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Always true, so the command is never disabled and the UI gets no reason to query it
        /// again.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter is ignored; everything is read from and written to the current project
        /// selection.
        /// </summary>
        public void Execute(object parameter)
        {
            // Replaces the assay collection with a fresh ObservableCollection holding the same
            // assays in the same order. Every later loop and lookup in this method reads this new
            // instance.
            MainViewModel.VMProject.ProjectSelection.AssayCollection = new ObservableCollection<Assay>((IEnumerable<Assay>)MainViewModel.VMProject.ProjectSelection.AssayCollection);
            // select loading map automatically
            if (MainViewModel.VMProject.ProjectSelection.AssayCollection.All(x => x.Type != FileType.KineticSizingFile && x.Type != FileType.TitrationFile))
                MainViewModel.VMProject.ProjectSelection.SelectedAutosamplerView = "list";

            // IsCompleted is true only when every kinetic, titration, temperature and size assay
            // is saveable. Empty collections pass All, so a project with none of these types
            // counts as completed. Other assay types are not checked.
            if (MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.All(x => x.IsSaveable) &&
                MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.All(x => x.IsSaveable) &&
                MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.All(x => x.IsSaveable) &&
                MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.All(x => x.IsSaveable))
                MainViewModel.VMProject.ProjectSelection.IsCompleted = true;
            else MainViewModel.VMProject.ProjectSelection.IsCompleted = false;

            // clear autosampler
            MainViewModel.VMProject.CmdClearWholeAutoSampler.Execute("");

            // clear vialsData
           
             if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
            {
                // Runs only for the 48-vial rack. A1, B1, C1 and A5 are never pruned. Later in
                // this method C1, B1 and A5 receive the passivation, water and regeneration
                // volumes.
                foreach (KeyValuePair<string, VialData> pair in MainViewModel.VMProject.ProjectSelection.VialsData)
                {
                    // if any of items in list (of colors in vial) matches no assay in assaycollection 
                    // and the vial name is not buffer, concentrates, regeneration, passivation or lon

                    if (pair.Value.ParametersList.AssaysList.Count == 1)
                        if (!pair.Value.ParametersList.AssaysList.All(x => MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(y => y.Name == x)) &&
                            pair.Key != "A1" && pair.Key != "B1" && pair.Key != "C1" && pair.Key != "A5")
                        {
                            // A vial owned by a single assay that no longer exists is returned to
                            // its unused state so later fills can claim it. The black border, 0.6
                            // opacity and white fill match what the 96-well branch sets.
                            pair.Value.BorderColor = System.Windows.Media.Brushes.Black;
                            pair.Value.ParametersList.Opacity = 0.6;
                            pair.Value.ParametersList.Volume = "0";
                            pair.Value.ParametersList.Sample = "";
                            pair.Value.ParametersList.Concentration = "";
                            pair.Value.ParametersList.SelectedType = VialType.None;
                            pair.Value.Tooltip = "";
                            pair.Value.Color = System.Windows.Media.Brushes.White;
                            pair.Value.ParametersList.IsUsed = false;
                            pair.Value.IsOnlyForSerialDilution = false;
                            pair.Value.ParametersList.AssaysList.Clear();
                        }

                    // A vial shared by several assays is kept. Only the names of assays missing
                    // from the collection are removed from its list; all other fields stay
                    // unchanged.
                    if (pair.Value.ParametersList.AssaysList.Count > 1)
                        if (!pair.Value.ParametersList.AssaysList.All(x => MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(y => y.Name == x)) &&
                            pair.Key != "A1" && pair.Key != "B1" && pair.Key != "C1" && pair.Key != "A5")
                            pair.Value.ParametersList.AssaysList.RemoveWhere(x => MainViewModel.VMProject.ProjectSelection.AssayCollection.All(y => y.Name != x));
                }
            }
            else
            {
                // Same pruning for the 96-well rack. Here the protected keys are a13, b13, c13 and
                // a15, the 96-well counterparts of the reserved vials written below.
                foreach (KeyValuePair<string, VialData> pair in MainViewModel.VMProject.ProjectSelection.VialsData96)
                {
                    if (pair.Value.ParametersList.AssaysList.Count == 1)
                        if (!pair.Value.ParametersList.AssaysList.All(x => MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(y => y.Name == x)) &&
                            pair.Key != "a13" && pair.Key != "b13" && pair.Key != "c13" && pair.Key != "a15")
                        {
                            pair.Value.BorderColor = System.Windows.Media.Brushes.Black;
                            pair.Value.ParametersList.Opacity = 0.6;
                            pair.Value.ParametersList.Volume = "0";
                            pair.Value.ParametersList.Sample = "";
                            pair.Value.ParametersList.Concentration = "";
                            pair.Value.ParametersList.SelectedType = VialType.None;
                            pair.Value.Tooltip = "";
                            pair.Value.Color = System.Windows.Media.Brushes.White;
                            pair.Value.ParametersList.IsUsed = false;
                            pair.Value.IsOnlyForSerialDilution = false;
                            pair.Value.ParametersList.AssaysList.Clear();
                        }

                    if (pair.Value.ParametersList.AssaysList.Count > 1)
                        if (!pair.Value.ParametersList.AssaysList.All(x => MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(y => y.Name == x)) &&
                            pair.Key != "a13" && pair.Key != "b13" && pair.Key != "c13" && pair.Key != "a15")
                            pair.Value.ParametersList.AssaysList.RemoveWhere(x => MainViewModel.VMProject.ProjectSelection.AssayCollection.All(y => y.Name != x));
                }
            }
    
            // These two flags are reset before any assay is placed. The loop below stops as soon
            // as either one changes, so they must be cleared first or a stale value from a
            // previous run would skip every assay.
            MainViewModel.VMProject.ProjectSelection.IsTooManySamples = false;
            MainViewModel.VMProject.ProjectSelection.IsEnough96Well = true;
            // Filled only for the 96-well rack. For the 48-vial rack it stays empty and the loop
            // iterates the assay collection directly.
            ObservableCollection<Assay> tmpAssayCollection = new ObservableCollection<Assay>();

            #region Special order for autosampler

            // On the 96-well rack, kinetic and titration assays are placed first, then every other
            // assay. Each group keeps its original order. For example, [Size1, Kin1, Temp1, Tit1]
            // becomes [Kin1, Tit1, Size1, Temp1].
            if (!(MainViewModel.VMProject.ProjectSelection.IsAutosampler48))
            {
                foreach (Assay assay in MainViewModel.VMProject.ProjectSelection.AssayCollection)
                {
                    if (assay.Type == FileType.KineticSizingFile || assay.Type == FileType.TitrationFile)
                        tmpAssayCollection.Add(assay);
                }

                foreach (Assay assay in MainViewModel.VMProject.ProjectSelection.AssayCollection)
                {
                    if (assay.Type != FileType.KineticSizingFile && assay.Type != FileType.TitrationFile)
                        tmpAssayCollection.Add(assay);
                }
            }
            #endregion

            // Keep the selected assay to restore the vial selection after filling. If no assay is
            // selected, it is null and the vial selection is skipped.
            Assay selectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;

            // The choice of sequence depends only on the rack type: the original order for 48
            // vials, the reordered copy for 96 wells.
            foreach(Assay assay in MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? MainViewModel.VMProject.ProjectSelection.AssayCollection : tmpAssayCollection)
            {
                // Once a fill step marks the rack as overfull, the remaining assays are not placed
                // at all.
                if (MainViewModel.VMProject.ProjectSelection.IsTooManySamples) break;

                // Same early stop when the 96-well plate no longer has enough wells.
                if (!MainViewModel.VMProject.ProjectSelection.IsEnough96Well) break;

                if (assay.Type != FileType.KineticSizingFile && assay.Type != FileType.TitrationFile)
                {
                    // Every assay that is neither kinetic nor titration reaches
                    // FillAutosamplerFromTable below. Only size and thermal melting assays get
                    // their table adjusted first.
                    if (assay.Type == FileType.SizingFile || assay.Type == FileType.ThermalMeltingFile)
                    {
                        // Size and temperature assays need a ligand vial, or First throws. The
                        // concentration is fixed at 5.00E-07, or 2.00E-07 for the His-tag size kit.
                        VialParametersItem vip = assay.VialParameters.First(x => x.SelectedType == VialType.Ligand);
                        vip.Concentration = "5.00E-07";

                        // The size settings are looked up by assay name. First throws if no size
                        // assay with this name exists.
                        if (assay.Type == FileType.SizingFile && MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.First(x => x.Name == assay.Name).SelectedKit == "Capture: His-tag")
                            vip.Concentration = "2.00E-07";
                    }

                    if (assay.Type == FileType.ThermalMeltingFile)
                    {
                        // The buffer vial is optional. When it exists it takes the melting buffer
                        // of the temperature assay with the same name, and that lookup throws if
                        // no such temperature assay exists.
                        VialParametersItem vip = assay.VialParameters.FirstOrDefault(x => x.SelectedType == VialType.Buffer);

                        if (vip != null)
                            vip.Sample = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.First(x => x.Name == assay.Name).MeltingBuffer;
                    }
                    // The table is used as it stands: the assay's old placement is cleared and its
                    // vials are auto-assigned.
                    FillAutosamplerFromTable(assay);
                }
                else
                {
                    if (assay.Type == FileType.KineticSizingFile)
                    {
                        // Finds the kinetic settings whose name matches this assay. The break at
                        // the end of the match stops the search, so only the first assay with that
                        // name is handled.
                        foreach (KineticSizingAssay kinAss in MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
                            if (assay.Name == kinAss.Name)
                            {
                                List<List<String>> tmpList = new List<List<String>>();
                                foreach (VialParametersItem vip in assay.VialParameters)
                                {
                                    List<String> tmpVialParam = new List<string> { vip.VialName, vip.VialName96 };
                                    tmpList.Add(tmpVialParam);
                                }

                                if (assay.VialParameters.Count == tmpList.Count)
                                {
                                    for (int i = 0; i < assay.VialParameters.Count; i++)
                                    {
                                        assay.VialParameters[i].VialName = tmpList[i][0];
                                        assay.VialParameters[i].VialName96 = tmpList[i][1];
                                    }
                                }
                                // Without serial dilution, FillAutosampler computes the vials and
                                // places them in one call.
                                if (!kinAss.IsSerialDilution)
                                {
                                    FillAutosampler(assay);
                                }
                                else
                                {
                                    // With serial dilution, the vial table is only computed here.
                                    // Names and volumes are adjusted below before any placement
                                    // happens.
                                    FillVialTable(assay);

                                    // The ligand sample name goes to the second ligand vial when
                                    // the assay is sizing or uses the His-tag capture kit, and to
                                    // the first otherwise. The Sandwich Format kit leaves ligand
                                    // names untouched. ToList()[1] throws if fewer than two ligand
                                    // vials exist.
                                    if (kinAss.SelectedKit != "Sandwich Format")
                                        assay.VialParameters.Where(x => x.SelectedType == VialType.Ligand).ToList()[((kinAss.IsSizing || kinAss.SelectedKit == "Capture: His-tag") ? 1 : 0)].Sample =
                                        assay.LigandSampleName;

                                    // Every analyte and buffer vial takes the analyte sample name.
                                    foreach (VialParametersItem vip in assay.VialParameters.Where(
                                        x => x.SelectedType == VialType.Analyte || x.SelectedType == VialType.Buffer))
                                    {
                                        vip.Sample = assay.AnalyteSampleName;
                                    }



                                    // Serial dilution needs a factor greater than 1. The divisions
                                    // below use concFactor - 1, so any smaller factor is rejected
                                    // before they run.
                                    double concFactor = Convert.ToDouble(kinAss.ConcFactor);
                                    double analyteVolumeTotal = 0;   // analytes volume that will be in one A vial in one titration point
                                    double analyteTotalVolume = 0;
                                    int deadVolume = 0;

                                    // This break leaves the search over the kinetic collection.
                                    // The assay then keeps the table from FillVialTable and is not
                                    // placed in the rack by this method. That happens when there
                                    // is no analyte vial, when the factor is not above 1, or when
                                    // the manual volume does not parse.
                                    if (!assay.VialParameters.Any(x => x.SelectedType == VialType.Analyte) || !(concFactor > 1) ||
                                        !Double.TryParse(kinAss.ManualVolumeWithoutDeadVolume, out analyteTotalVolume))
                                        break;

                                    // Adds the dead volume plus the 25 on top of the manual
                                    // volume. For example, 100 becomes 140 with dead volume 15,
                                    // while 2000 becomes 3525 with dead volume 1500. Anything
                                    // above 1265 takes the second branch.
                                    if (Convert.ToDouble(analyteTotalVolume) <= 1265)
                                    {
                                        analyteTotalVolume = Convert.ToDouble(analyteTotalVolume) + 15 + 25;

                                        deadVolume = 15;
                                    }
                                    else if (Convert.ToDouble(analyteTotalVolume) > 1265)
                                    {
                                        analyteTotalVolume = Convert.ToDouble(analyteTotalVolume) + 1500 + 25;

                                        deadVolume = 1500;
                                    }

                                    // calculate analyte volume
                                    double rough = Math.Ceiling(analyteTotalVolume / (concFactor - 1)) * concFactor;
                                    // volume in A vial excluding its dead volume and buffer 25 ul
                                    double totalVol = analyteTotalVolume - (deadVolume != 0 ? deadVolume : Convert.ToDouble(kinAss.ManualDeadVolume)) - 25;
                                    // The rough estimate only chooses the margin added to
                                    // totalVol: 30, 55, 275 or 1525. Example with manual 100 and
                                    // factor 2: total 140, rough = ceil(140/1)*2 = 280, totalVol =
                                    // 140-15-25 = 100, result = ceil(130/1)*2 = 260. The same
                                    // manual 100 with factor 3 gives rough 210 and result
                                    // ceil(130/2)*3 = 195.
                                    if (rough <= 300)   // if volume is not too large 
                                        analyteVolumeTotal = Math.Ceiling((totalVol + 30) / (concFactor - 1)) * concFactor;
                                    else if (rough > 300 && rough <= 500)
                                        analyteVolumeTotal = Math.Ceiling((totalVol + 55) / (concFactor - 1)) * concFactor;
                                    else if (rough > 500 && rough <= 1525)
                                        analyteVolumeTotal = Math.Ceiling((totalVol + 275) / (concFactor - 1)) * concFactor;
                                    else if (rough > 1525)
                                        analyteVolumeTotal = Math.Ceiling((totalVol + 1525) / (concFactor - 1)) * concFactor;

                                    // if total volume is not too large
                                    if (analyteVolumeTotal <= 300 && analyteVolumeTotal / concFactor >= 10)
                                    {
                                        // In the serial path the whole analyte amount goes into
                                        // one vial. Every analyte vial is zeroed first so that
                                        // only the last one carries volume.
                                        foreach (VialParametersItem vip in assay.VialParameters.Where(x => x.SelectedType == VialType.Analyte))
                                        {
                                            vip.Volume = "0";
                                            vip.VolumeWithoutDeadVolume = "0";
                                            vip.DeadVolume = "0";
                                        }
                                        // save ignored volume
                                        kinAss.TransferVolume = (analyteVolumeTotal - analyteTotalVolume).ToString();

                                        // assign analyte volume to last analyte in assay parameters
                                        assay.VialParameters.Last(x => x.SelectedType == VialType.Analyte).Volume =
                                            analyteVolumeTotal.ToString();
                                        // The last analyte gets a fixed dead volume of 40 and
                                        // keeps the rest as usable volume. With a total of 260
                                        // this gives 220 without dead volume.
                                        assay.VialParameters.Last(x => x.SelectedType == VialType.Analyte).
                                            VolumeWithoutDeadVolume = (analyteVolumeTotal - 40).ToString();
                                        assay.VialParameters.Last(x => x.SelectedType == VialType.Analyte).DeadVolume = "40";
                                        assay.VialParameters.Last(x => x.SelectedType == VialType.Analyte).IsUsed = true;

                                        for (int count = 0; count < assay.VialParameters.Count; count++)
                                        {
                                            if (Convert.ToDouble(assay.VialParameters[count].Volume) != 0)
                                            {
                                                assay.VialParameters[count].Vial = Convert.ToDouble(assay.VialParameters[count].Volume) <=
                                                                                   1300 ? "small" : "large";
                                                assay.VialParameters[count].Inset = Convert.ToDouble(assay.VialParameters[count].Volume) <=
                                                                                   300 ? "small" : "no";
                                            }
                                            else
                                            {
                                                assay.VialParameters[count].Vial = Convert.ToDouble(assay.VialParameters.Last().Volume) <=
                                                                                   1300 ? "small" : "large";
                                                assay.VialParameters[count].Inset = Convert.ToDouble(assay.VialParameters.Last().Volume) <=
                                                                                   300 ? "small" : "no";
                                            }
                                        }

                                        // The adjusted table is now placed without recomputing the
                                        // vials.
                                        FillAutosamplerFromTable(assay);
                                    }
                                    else
                                    {
                                        // analytes will be manually assigned in each vial again
                                        kinAss.IsSerialDilution = false;
                                        // Fails the rule above when the result exceeds 300 or
                                        // leaves less than 10 after dividing by the factor.
                                        // Example: manual 400 with factor 2 gives total 440, rough
                                        // 880, margin 275 and result ceil(675)*2 = 1350. The assay
                                        // is switched off serial dilution, and its vials are
                                        // recomputed and placed normally.
                                        FillAutosampler(assay);
                                    }
                                }
                                // Ends the name search after the first match, whichever branch
                                // ran.
                                break;
                            }
                    }
                    else
                    {
                        if (assay.Type == FileType.TitrationFile)
                        {
                            // Same flow as the kinetic branch, driven by the titration settings
                            // with the same name.
                            foreach (TitrationAssay titAss in MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection)
                                if (assay.Name == titAss.Name)
                                {
                                    List<List<String>> tmpList = new List<List<String>>();
                                    foreach (VialParametersItem vip in assay.VialParameters)
                                    {
                                        List<String> tmpVialParam = new List<string> { vip.VialName, vip.VialName96 };
                                        tmpList.Add(tmpVialParam);
                                    }

                                    if (assay.VialParameters.Count == tmpList.Count)
                                    {
                                        for (int i = 0; i < assay.VialParameters.Count; i++)
                                        {
                                            assay.VialParameters[i].VialName = tmpList[i][0];
                                            assay.VialParameters[i].VialName96 = tmpList[i][1];
                                        }
                                    }
                                    if (!titAss.IsSerialDilution)
                                    {
                                        FillAutosampler(assay);
                                    }
                                    else
                                    {
                                        FillVialTable(assay);
                                        // Unlike the kinetic branch, there is no kit check: the
                                        // second ligand is chosen only when the assay is sizing.
                                        // It throws if fewer than two ligand vials exist.
                                        assay.VialParameters.Where(x => x.SelectedType == VialType.Ligand).ToList()[titAss.IsSizing ? 1 : 0].Sample =
                                            assay.LigandSampleName;

                                        foreach (VialParametersItem vip in assay.VialParameters.Where(
                                            x => x.SelectedType == VialType.Analyte || x.SelectedType == VialType.Buffer))
                                        {
                                            vip.Sample = assay.AnalyteSampleName;
                                        }
                                      
                                        // The factor is parsed the same way as in the kinetic
                                        // branch. The volume arithmetic below matches it, except
                                        // that totalVol always subtracts the 15 or 1500 chosen
                                        // here.
                                        double concFactor = Convert.ToDouble(titAss.ConcFactor);
                                        double analyteVolumeTotal = 0;   // analytes volume that will be in one A vial in one titration point
                                        double analyteTotalVolume = 0;
                                        int deadVolume = 0;

                                        // The break leaves the titration search, so the vial table
                                        // from FillVialTable stays unplaced by this method.
                                        if (!assay.VialParameters.Any(x => x.SelectedType == VialType.Analyte) || !(concFactor > 1) ||
                                            !Double.TryParse(titAss.ManualVolumeWithoutDeadVolume, out analyteTotalVolume))
                                            break;

                                        // Same padding as the kinetic branch: up to 1265 adds 15 +
                                        // 25, above it adds 1500 + 25.
                                        if (Convert.ToDouble(analyteTotalVolume) <= 1265)
                                        {
                                            analyteTotalVolume = Convert.ToDouble(analyteTotalVolume) + 15 + 25;

                                            deadVolume = 15;
                                        }
                                        else if (Convert.ToDouble(analyteTotalVolume) > 1265)
                                        {
                                            analyteTotalVolume = Convert.ToDouble(analyteTotalVolume) + 1500 + 25;

                                            deadVolume = 1500;
                                        }

                                        // calculate analyte volume
                                        double rough = Math.Ceiling(analyteTotalVolume / (concFactor - 1)) * concFactor;
                                        // volume in A vial excluding its dead volume and buffer 25 ul
                                        double totalVol = analyteTotalVolume - (deadVolume) - 25;
                                        // Same margin table as the kinetic branch. Example with
                                        // manual 100 and factor 2: total 140, rough 280, totalVol
                                        // 100, result 260.
                                        if (rough <= 300)   // if volume is not too large 
                                            analyteVolumeTotal = Math.Ceiling((totalVol + 30) / (concFactor - 1)) * concFactor;
                                        else if (rough > 300 && rough <= 500)
                                            analyteVolumeTotal = Math.Ceiling((totalVol + 55) / (concFactor - 1)) * concFactor;
                                        else if (rough > 500 && rough <= 1525)
                                            analyteVolumeTotal = Math.Ceiling((totalVol + 275) / (concFactor - 1)) * concFactor;
                                        else if (rough > 1525)
                                            analyteVolumeTotal = Math.Ceiling((totalVol + 1525) / (concFactor - 1)) * concFactor;

                                        // if total volume is not too large
                                        if (analyteVolumeTotal <= 300 && analyteVolumeTotal / concFactor >= 10)
                                        {
                                            // Besides zeroing the volumes, this loop also writes
                                            // the analyte sample name onto every analyte vial
                                            // again.
                                            foreach (VialParametersItem vip in assay.VialParameters.Where(x => x.SelectedType == VialType.Analyte))
                                            {
                                                vip.Volume = "0";
                                                vip.VolumeWithoutDeadVolume = "0";
                                                vip.DeadVolume = "0";
                                                vip.Sample = assay.AnalyteSampleName;
                                            }
                                            // save ignored volume
                                            titAss.TransferVolume = (analyteVolumeTotal - analyteTotalVolume).ToString();

                                            // assign analyte volume to last analyte in assay parameters
                                            assay.VialParameters.Last(x => x.SelectedType == VialType.Analyte).Volume =
                                                analyteVolumeTotal.ToString();
                                            // The fixed dead volume of 40 is split off the total.
                                            // For example, 260 becomes 220 usable.
                                            assay.VialParameters.Last(x => x.SelectedType == VialType.Analyte).
                                                VolumeWithoutDeadVolume = (analyteVolumeTotal - 40).ToString();
                                            assay.VialParameters.Last(x => x.SelectedType == VialType.Analyte).DeadVolume = "40";
                                            assay.VialParameters.Last(x => x.SelectedType == VialType.Analyte).IsUsed = true;

                                            // Same container and insert rules as the kinetic
                                            // branch. Zero-volume entries follow the last item of
                                            // the whole list.
                                            for (int count = 0; count < assay.VialParameters.Count; count++)
                                            {
                                                if (Convert.ToDouble(assay.VialParameters[count].Volume) != 0)
                                                {
                                                    assay.VialParameters[count].Vial = Convert.ToDouble(assay.VialParameters[count].Volume) <=
                                                                                       1300 ? "small" : "large";
                                                    assay.VialParameters[count].Inset = Convert.ToDouble(assay.VialParameters[count].Volume) <=
                                                                                       300 ? "small" : "no";
                                                }
                                                else
                                                {
                                                    assay.VialParameters[count].Vial = Convert.ToDouble(assay.VialParameters.Last().Volume) <=
                                                                                       1300 ? "small" : "large";
                                                    assay.VialParameters[count].Inset = Convert.ToDouble(assay.VialParameters.Last().Volume) <=
                                                                                       300 ? "small" : "no";
                                                }
                                            }

                                            // The adjusted table is placed without recomputing the
                                            // vials.
                                            FillAutosamplerFromTable(assay);
                                        }
                                        else
                                        {
                                            // analytes will be manually assigned in each vial again
                                            titAss.IsSerialDilution = false;
                                            // When the volume rule fails, the assay leaves
                                            // serial-dilution mode and is filled normally.
                                            FillAutosampler(assay);
                                        }
                                    }
                                    // Only the first titration entry with this name is processed.
                                    break;
                                }
                        }
                    }
                }
            }
            // The shared reagent volumes are sized only when the samples fit the rack. The helper
            // calls after this block run either way. A shortage of 96 wells alone does not skip
            // this block.
            if (!MainViewModel.VMProject.ProjectSelection.IsTooManySamples)
            {
                // select first vial in vial table for user convenience
                if (selectedAssay != null && selectedAssay.VialParameters.Any()) selectedAssay.SelectedVialParameters = selectedAssay.VialParameters.First();

                #region Add passivation
                // selectedSampleCount drives both reagent formulas below. concentrateCount counts
                // passivation assays and regenCount counts vent assays flagged for regeneration.
                int volumeInTotal = 0;
                int selectedSampleCount = 0;
                int concentrateCount = MainViewModel.VMProject.ProjectSelection.AssayCollection.Count(x => x.Type == FileType.PassivationFile);
                int regenCount = MainViewModel.VMProject.ProjectSelection.VentAssayCollection.Count(x => x.IsRegeneration);

                // Sizing and thermal melting assays count SelectedSampleNumber + 1 and titration
                // counts 1. A kinetic assay counts ConcNumber + 1 if sizing with regeneration, 2
                // if sizing only, ConcNumber if regeneration only, and 1 otherwise. The casts
                // assume each item's runtime type matches its FileType. With no assays this adds
                // nothing and the method returns right after, skipping the helper calls at the
                // end.
                foreach (Assay assay in MainViewModel.VMProject.ProjectSelection.AssayCollection)
                    if (assay.Type == FileType.SizingFile)
                        selectedSampleCount += ((SizeAssay)assay).SelectedSampleNumber + 1;
                    else if (assay.Type == FileType.ThermalMeltingFile)
                        selectedSampleCount += ((TemperatureAssay)assay).SelectedSampleNumber + 1;
                    else if (assay.Type == FileType.TitrationFile)
                        selectedSampleCount += 1;
                    else if (assay.Type == FileType.KineticSizingFile)
                    {
                        // This branch converts ConcNumber without a parse check, so a non-numeric
                        // value throws here.
                        if (((KineticSizingAssay)assay).IsSizing && ((KineticSizingAssay)assay).IsRegenerate)
                            selectedSampleCount += Convert.ToInt16(((KineticSizingAssay)assay).ConcNumber) + 1;
                        else if (((KineticSizingAssay)assay).IsSizing && !((KineticSizingAssay)assay).IsRegenerate)
                            selectedSampleCount += 2;
                        else if (!((KineticSizingAssay)assay).IsSizing && ((KineticSizingAssay)assay).IsRegenerate)
                        {
                            int count;
                            // Only this branch checks ConcNumber first. A value that does not
                            // parse adds nothing to the count.
                            if (int.TryParse(((KineticSizingAssay)assay).ConcNumber, out count))
                            {
                                selectedSampleCount += Convert.ToInt16(((KineticSizingAssay)assay).ConcNumber);
                            }
                        }
                        else if (!((KineticSizingAssay)assay).IsSizing && !((KineticSizingAssay)assay).IsRegenerate)
                            selectedSampleCount++;
                    }


                // no assays to fill
                if (!MainViewModel.VMProject.ProjectSelection.AssayCollection.Any()) return;
                
             
              

                // count volume of passivation
                volumeInTotal = 1250 + (180 * selectedSampleCount) + (200 * concentrateCount) + (regenCount * 200);

                // The passivation volume is rounded up to whole thousands. Example: three sizing
                // assays with SelectedSampleNumber 1 give a count of 6; with one passivation assay
                // and one regeneration vent, 1250 + 1080 + 200 + 200 = 2730, which becomes 3000.
                volumeInTotal = (int)Math.Ceiling(Convert.ToDouble(volumeInTotal) / 1000) * 1000;

                // fill passivation for ACs
                if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.Any(x => x.Sample == "Passivation"))
                {
                    // The passivation entry is taken only from the first assay's vial list. The
                    // volume is also written to C1 and c13 in both rack maps, whatever the active
                    // rack type.
                    VialParametersItem p = MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.First(x => x.Sample == "Passivation");
                    if (p != null)
                    {
                        p.Volume = volumeInTotal.ToString();
                    }
                    MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.Volume = volumeInTotal.ToString();
                    MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.Volume = volumeInTotal.ToString();
                }

                // count volume of regeneration
                int regenerationVolume = 250 + (25 * selectedSampleCount) + (25 * regenCount);

                // The regeneration volume is rounded up to whole hundreds. Example: a count of 6
                // with one regeneration vent gives 250 + 150 + 25 = 425, which becomes 500.
                regenerationVolume = (int)Math.Ceiling(Convert.ToDouble(regenerationVolume) / 100) * 100;

                // fill regeneration for ACs
                if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.Any(x => x.Sample == "Regeneration"))
                {
                    // As with passivation, only the first assay's list is searched. Both racks' A5
                    // and a15 receive the same value.
                    VialParametersItem p = MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.First(x => x.Sample == "Regeneration");
                    if (p != null)
                    {
                        p.Volume = regenerationVolume.ToString();
                        MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.Volume = regenerationVolume.ToString();
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.Volume = regenerationVolume.ToString();
                    }
                }

                // Water is fixed at 10000 in the first assay's entry and in B1 and b13, regardless
                // of sample count.
                if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.Any(x => x.Sample == "Water"))
                {
                    VialParametersItem p = MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.First(x => x.Sample == "Water");
                    p.Volume = "10000";
                    MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.Volume = "10000";
                    MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.Volume = "10000";
                }

                // The limit is checked only after the volumes have been written. The dialog is
                // informational, and the method continues with the oversized value in place.
                if (volumeInTotal > 10000)
                {
                    string message = "You have exceeded the maximum number of passivations/regenerations.\nPlease reduce the length of the assay.";
                    string messageHeader = "Info";
                    string dialogResult = "OK";
                    ModernDialog.ShowMessage(message, messageHeader, dialogResult);
                }
                #endregion

                #region Add new EDTA only for KD
                // Applies only when at least one assay has an EDTA or Loading reagent vial.
                if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(y => y.VialParameters.Any(x => x.SelectedType == VialType.Reagent && (x.Sample == "EDTA" || x.Sample == "Loading"))))
                {
                    // When more than one assay uses such a reagent, the shared vial volumes on the
                    // active rack (E5/F5 or e15/f15) are parsed and rewritten as double strings.
                    // This normalizes their text, so "0250" becomes "250". With a single such
                    // assay nothing is changed.
                    if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Count(y => y.VialParameters.Any(x => x.SelectedType == VialType.Reagent && (x.Sample == "EDTA" || x.Sample == "Loading"))) > 1)
                        if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                        {
                            MainViewModel.VMProject.ProjectSelection.VialsData["E5"].ParametersList.Volume = Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.VialsData["E5"].ParametersList.Volume).ToString();
                            MainViewModel.VMProject.ProjectSelection.VialsData["F5"].ParametersList.Volume = Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.VialsData["F5"].ParametersList.Volume).ToString();
                        }
                        else
                        {
                            MainViewModel.VMProject.ProjectSelection.VialsData96["e15"].ParametersList.Volume = Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.VialsData96["e15"].ParametersList.Volume).ToString();
                            MainViewModel.VMProject.ProjectSelection.VialsData96["f15"].ParametersList.Volume = Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.VialsData96["f15"].ParametersList.Volume).ToString();
                        }
                }
                #endregion
            }

            // These three helpers run in this order on every path that reaches here, including
            // when the samples did not fit.
            HelperForAutosampler.CalculateAllVialsParameters(MainViewModel.VMProject.ProjectSelection);
            HelperForAutosampler.CalculateCalculatorParameters(MainViewModel.VMProject.ProjectSelection);
            HelperForAutosampler.FillVolumeConsumption(MainViewModel.VMProject.ProjectSelection);

            // Border colors are reset only on the map of the active rack type.
            if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                HelperForAutosampler.ResetBorderColors(MainViewModel.VMProject.ProjectSelection.VialsData);
            else
                HelperForAutosampler.ResetBorderColors96(MainViewModel.VMProject.ProjectSelection.VialsData96);

            // The rack's containers and the samples' positions follow the placed vials.
            HelperForAutosampler.FillAutosamplerInProject(MainViewModel.VMProject.ProjectSelection);

            // The pages read this after the step: false when the samples did not fit the rack.
            MainViewModel.VMProject.ProjectSelection.ShouldSaveScript = !MainViewModel.VMProject.ProjectSelection.IsTooManySamples && MainViewModel.VMProject.ProjectSelection.IsEnough96Well;

        }

        #endregion

        /// <summary>
        /// Clears the assay's current placement, then auto-assigns its existing vial table. Each
        /// step runs only if its command's CanExecute allows it. If the placement did not fit,
        /// every assay is sent back to its Properties tab, not only this one; otherwise this assay
        /// shows its Autosampler tab.
        /// </summary>
        private void FillAutosamplerFromTable(Assay selectedAssay)
        {
            if (MainViewModel.VMProject.CmdClearAutosamplerForAssay.CanExecute(selectedAssay))
            {
                MainViewModel.VMProject.CmdClearAutosamplerForAssay.Execute(selectedAssay);
            }

            if (MainViewModel.VMProject.CmdAutoAssignSamples.CanExecute(selectedAssay))
            {
                MainViewModel.VMProject.CmdAutoAssignSamples.Execute(selectedAssay);
            }

            if (!MainViewModel.VMProject.ProjectSelection.IsTooManySamples && MainViewModel.VMProject.ProjectSelection.IsEnough96Well)
            {
                selectedAssay.SelectedMainTab = "Autosampler";
            }
            else
            {
                foreach (Assay assay in MainViewModel.VMProject.ProjectSelection.AssayCollection)
                {
                    assay.SelectedMainTab = "Properties";
                }
            }
        }

        /// <summary>
        /// The kinetic and titration settings are looked up by the assay's name; at most one of
        /// them is expected to matter for a given type. The old placement is cleared first, so a
        /// fill always starts from an empty slot set for this assay.
        /// </summary>
        private void FillAutosampler(Assay selectedAssay)
        {
            KineticSizingAssay selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection
                .FirstOrDefault(x => x.Name == selectedAssay.Name);
            TitrationAssay selectedTitrationAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection
                .FirstOrDefault(x => x.Name == selectedAssay.Name);

            if (MainViewModel.VMProject.CmdClearAutosamplerForAssay.CanExecute(selectedAssay))
            {
                MainViewModel.VMProject.CmdClearAutosamplerForAssay.Execute(selectedAssay);
            }

            // Other assay types skip vial computation and go straight to sample assignment.
            switch (selectedAssay.Type)
            {
                case FileType.KineticSizingFile:
                    // When CanExecute allows the fill but no kinetic settings match the name, the
                    // method returns after the clear. No samples are assigned and no tab changes.
                    // Auto mode uses the shared fill command; manual mode passes the manual
                    // volumes, rack type, chip and selection to the helper.
                    if (MainViewModel.VMProject.CmdFillVialsKineticSizing.CanExecute(selectedAssay))
                        if (selectedKineticAssay == null)
                            return;
                        else if (selectedKineticAssay.IsAuto)
                            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(selectedAssay);
                        else
                        {
                            HelperForFillVialsKineticSizing.FillVialsManual(selectedKineticAssay.ManualVolume, selectedAssay, selectedKineticAssay,
                                selectedKineticAssay.ManualVolumeWithoutDeadVolume, selectedKineticAssay.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, 
                                MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                        }
                    break;
                case FileType.TitrationFile:
                    // Titration follows the same pattern. The manual fill here passes DeadVolume
                    // and no chip or selection.
                    if (MainViewModel.VMProject.CmdFillVialsTitration.CanExecute(selectedAssay))
                        if (selectedTitrationAssay == null)
                            return;
                        else if (selectedTitrationAssay.IsAuto)
                            MainViewModel.VMProject.CmdFillVialsTitration.Execute(selectedAssay);
                        else
                        {
                            HelperForFillVialsTitration.FillVialsManual(selectedTitrationAssay.ManualVolume, selectedAssay, selectedTitrationAssay,
                                selectedTitrationAssay.ManualVolumeWithoutDeadVolume, selectedTitrationAssay.DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                        }
                    break;
            }

            // Assignment still runs when the fill command's CanExecute was false, and then uses
            // whatever vials the assay already has.
            if (MainViewModel.VMProject.CmdAutoAssignSamples.CanExecute(selectedAssay))
            {
                MainViewModel.VMProject.CmdAutoAssignSamples.Execute(selectedAssay);
            }

            // This tab rule is the same as in FillAutosamplerFromTable: a failure sends every
            // assay back to Properties.
            if (!MainViewModel.VMProject.ProjectSelection.IsTooManySamples && MainViewModel.VMProject.ProjectSelection.IsEnough96Well)
            {
                selectedAssay.SelectedMainTab = "Autosampler";
            }
            else
            {
                foreach (Assay assay in MainViewModel.VMProject.ProjectSelection.AssayCollection)
                {
                    assay.SelectedMainTab = "Properties";
                }
            }
        }

        /// <summary>
        /// Computes the vial table the same way as FillAutosampler, but does not clear the old
        /// placement, assign samples or change tabs. This lets Execute adjust names and volumes
        /// before placing. Types other than kinetic and titration return unchanged.
        /// </summary>
        private void FillVialTable(Assay selectedAssay)
        {
            KineticSizingAssay selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection
                .FirstOrDefault(x => x.Name == selectedAssay.Name);
            TitrationAssay selectedTitrationAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection
                .FirstOrDefault(x => x.Name == selectedAssay.Name);

            switch (selectedAssay.Type)
            {
                case FileType.KineticSizingFile:
                    // A missing kinetic settings entry returns without computing anything. Execute
                    // then continues with the existing vial table.
                    if (MainViewModel.VMProject.CmdFillVialsKineticSizing.CanExecute(selectedAssay))
                        if (selectedKineticAssay == null)
                            return;
                        else if (selectedKineticAssay.IsAuto)
                            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(selectedAssay);
                        else
                        {
                            HelperForFillVialsKineticSizing.FillVialsManual(selectedKineticAssay.ManualVolume, selectedAssay, selectedKineticAssay,
                                selectedKineticAssay.ManualVolumeWithoutDeadVolume, selectedKineticAssay.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, 
                                MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                        }
                    break;
                case FileType.TitrationFile:
                    // As above for titration: with no matching settings the table is left as it
                    // was.
                    if (MainViewModel.VMProject.CmdFillVialsTitration.CanExecute(selectedAssay))
                        if (selectedTitrationAssay == null)
                            return;
                        else if (selectedTitrationAssay.IsAuto)
                            MainViewModel.VMProject.CmdFillVialsTitration.Execute(selectedAssay);
                        else
                        {
                            HelperForFillVialsTitration.FillVialsManual(selectedTitrationAssay.ManualVolume, selectedAssay, selectedTitrationAssay,
                                selectedTitrationAssay.ManualVolumeWithoutDeadVolume, selectedTitrationAssay.DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                        }
                    break;
                default:
                    return;
            }
        }
    }
}
