/*
 * Code-behind for the kinetic sizing summary view: event handlers that read and change the kinetic
 * sizing assay selected in the shared MainViewModel.VMProject.ProjectSelection. The view keeps no
 * assay data itself; its only state is the fields _oldValues, which maps control names to values
 * from before an edit, and _oldElectrodeDissValue, the previous electrode dissociation list. Most
 * editing handlers follow one order: return early when the control is not visible, apply the
 * change and its dependent corrections to the assay, run CmdGetTotalTime, then record an undo
 * entry using the stored old value. The info buttons show fixed ModernDialog messages, and one of
 * them first works out a per-electrode measurement time from the chip and the molecular weights.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.UIPopupAdministration;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    ///     Interaction logic for KineticSizingSummary.xaml
    /// </summary>
    public partial class KineticSizingSummary : UserControl
    {
        #region Methods
        /// <summary>
        /// Makes the given electrode (1 to 6) the reference in the dissociation list, where each
        /// entry is an int pair. It stores the pair {0, n} in the matching ElectrodeNDiss property,
        /// adds that pair to ElectrodeNrDiss if it is not already there, and removes the first
        /// entry whose first element is n. After the switch it reruns the total time, drops every
        /// {0, 0} pair from both the new list and _oldElectrodeDissValue, and records undo. Example
        /// for n = 3 and the list [[1,3],[3,2],[0,0]]: [0,3] is added, [3,2] is removed, and after
        /// filtering [[1,3],[0,3]] remains.
        /// </summary>
        private void SetElectrodeAsReferenceDiss(KineticSizingAssay assay, int referenceElectrode)
        {
            // Any value outside 1 to 6 matches no case, so the list is left as it is, but the {0,
            // 0} filtering and the undo entry after the switch still run.
            switch (referenceElectrode)
            {
                case 1:
                    // A fresh array is assigned, so the pair stored in the property is a separate
                    // object from any {0, 1} pair already in the list.
                    assay.Electrode1Diss = new[] {0, 1};
                    // The existence check compares contents, not references, so repeated calls
                    // never add a second {0, 1} pair.
                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 1))
                    {
                        assay.ElectrodeNrDiss.Add(assay.Electrode1Diss);
                    }

                    //get electrodedissocs without electrode as control electrode and remove it from list
                    foreach (var item in assay.ElectrodeNrDiss)
                    {
                        // The {0, 1} pair just added starts with 0, so this test cannot remove it;
                        // only entries that begin with electrode 1 are taken out.
                        if (item[0] == 1)
                        {
                            assay.ElectrodeNrDiss.Remove(item);
                            // The loop stops right after the removal, so the enumerator is not
                            // advanced over a list that has just changed, and at most one entry is
                            // removed per call.
                            break;
                        }
                    }

                    break;
                // Same steps as case 1, applied to electrode 2 and Electrode2Diss.
                case 2:
                    assay.Electrode2Diss = new[] {0, 2};
                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 2))
                    {
                        assay.ElectrodeNrDiss.Add(assay.Electrode2Diss);
                    }

                    //get electrodedissocs without electrode as control electrode and remove it from list
                    foreach (var item in assay.ElectrodeNrDiss)
                    {
                        if (item[0] == 2)
                        {
                            assay.ElectrodeNrDiss.Remove(item);
                            break;
                        }
                    }

                    break;
                // Same steps as case 1, applied to electrode 3 and Electrode3Diss.
                case 3:
                    assay.Electrode3Diss = new[] {0, 3};
                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 3))
                    {
                        assay.ElectrodeNrDiss.Add(assay.Electrode3Diss);
                    }

                    //get electrodedissocs without electrode as control electrode and remove it from list
                    foreach (var item in assay.ElectrodeNrDiss)
                    {
                        if (item[0] == 3)
                        {
                            assay.ElectrodeNrDiss.Remove(item);
                            break;
                        }
                    }

                    break;
                // Same steps as case 1, applied to electrode 4 and Electrode4Diss.
                case 4:
                    assay.Electrode4Diss = new[] {0, 4};
                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 4))
                    {
                        assay.ElectrodeNrDiss.Add(assay.Electrode4Diss);
                    }

                    //get electrodedissocs without electrode as control electrode and remove it from list
                    foreach (var item in assay.ElectrodeNrDiss)
                    {
                        if (item[0] == 4)
                        {
                            assay.ElectrodeNrDiss.Remove(item);
                            break;
                        }
                    }

                    break;
                // Same steps as case 1, applied to electrode 5 and Electrode5Diss.
                case 5:
                    assay.Electrode5Diss = new[] {0, 5};
                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 5))
                    {
                        assay.ElectrodeNrDiss.Add(assay.Electrode5Diss);
                    }

                    //get electrodedissocs without electrode as control electrode and remove it from list
                    foreach (var item in assay.ElectrodeNrDiss)
                    {
                        if (item[0] == 5)
                        {
                            assay.ElectrodeNrDiss.Remove(item);
                            break;
                        }
                    }

                    break;
                // Same steps as case 1, applied to electrode 6 and Electrode6Diss.
                case 6:
                    assay.Electrode6Diss = new[] {0, 6};
                    if (!assay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == 6))
                    {
                        assay.ElectrodeNrDiss.Add(assay.Electrode6Diss);
                    }

                    //get electrodedissocs without electrode as control electrode and remove it from list
                    foreach (var item in assay.ElectrodeNrDiss)
                    {
                        if (item[0] == 6)
                        {
                            assay.ElectrodeNrDiss.Remove(item);
                            break;
                        }
                    }

                    break;
            }

            //updated electrode dissoc controls and get total time
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            //get and set ElectrodeNrDisso List new
            assay.ElectrodeNrDiss = new List<int[]>(assay.ElectrodeNrDiss.Where(x => x[0] != 0 || x[1] != 0));

            //remove fake items from old list too
            _oldElectrodeDissValue =
                new List<int[]>(_oldElectrodeDissValue.Where(x => x[0] != 0 || x[1] != 0));

            // The kit name is matched case-insensitively on the substring "capture", so for
            // example "Capture Kit" takes the secondary-value undo path.
            if (assay.SelectedKit.ToLower().Contains("capture"))
            {
                // Both undo paths store the new filtered list and the filtered old list under the
                // property name "ElectrodeDiss" with the "listarrayint" type tag, so neither side
                // carries {0, 0} placeholders.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeDissElectrodeSecondaryValue(
                    MainViewModel.VMProject.ProjectSelection,
                    assay, "ElectrodeDiss", assay.ElectrodeNrDiss, "listarrayint", _oldElectrodeDissValue);
            }
            else
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(
                    MainViewModel.VMProject.ProjectSelection,
                    assay, "ElectrodeDiss", assay.ElectrodeNrDiss, "listarrayint", _oldElectrodeDissValue);
            }
        }

        #endregion


        /// <summary>
        /// On a single left click in the grid, normalises the selected kinetic sizing assay: a
        /// concentration splitting factor below 1 is raised to 1, and the concentration in the
        /// ligand edit field is added to the ligand concentration list when it is not already
        /// there.
        /// </summary>
        private void MainGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Events that reach a hidden view are ignored, so the shared assay is not changed from
            // a page the user cannot see.
            if (!IsVisible)
            {
                return;
            }
            // First throws when no assay in the collection has the selected assay's name, so this
            // handler expects a selected kinetic sizing assay with a matching entry.
            var kineticSizingAssay =
                MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(
                    x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            var selectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            // Double clicks and assays of other file types leave the settings unchanged.
            if ((e.ClickCount == 1) && (selectedAssay != null) && (selectedAssay.Type == FileType.KineticSizingFile))
            {
                // Example: a splitting factor of 0.5 is raised to 1, while 1 or 2 are kept as they
                // are.
                if (kineticSizingAssay.AssayConcentrationParameters.ConcentrationSplittingFactor < 1)
                {
                    kineticSizingAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = 1;
                }

                // An empty ligand edit field (null concentration) adds nothing.
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                        SelectedConcentrationLigandEdit.ConcentrationWithUnit != null)
                {
                    // All returns true on an empty collection, so the first concentration entered
                    // is always added; a value equal to one already in the list is not added
                    // again.
                    if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                        ConcentrationLigandCollection.All(
                            x =>
                                x.ConcentrationWithUnit !=
                                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                                    SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    {
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                            ConcentrationLigandCollection.Add(
                                new ConcentrationData
                                {
                                    ConcentrationWithUnit =
                                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                                            SelectedConcentrationLigandEdit.ConcentrationWithUnit
                                });
                    }
                }
            }
        }

        /// <summary>
        /// Shows a fixed dialog with guidance on choosing the association pump rate for a given
        /// on-rate; it reads no project state.
        /// </summary>
        private void ShowInfoTextPumpRate(object sender, RoutedEventArgs e)
        {
            string text =
                "During the association phase, the pump rate should be chosen high enough so the Kinetics are not limited by mass-transport (diffusion) of Analyte molecules to the sensor surface.\n"
                + "kon < 1E5 1/Ms -> flow rate 0 – 10 µl/min \n"
                + "kon ~ 1E6 1/Ms -> flow rate 10 – 100 µl/min\n"
                + "kon > 1E7 1/Ms -> flow rate >> 100 µl/min (switchSENSE: up to 4000 µl/min possible)\n\n"
                + "These are approximate values for switchSENSE surfaces, which are optimized with respect to very low nanolever densities (typically <1E10 nanolevers/cm^2), so that mass-transport effects during the association phase are minimal. Likewise, rebinding effects during the dissociation phase are usually negligible and can be avoided by applying low to moderate flow rates (1-10 µl/min)."
                + "Note that other biosensors usually feature 10 – 10,000x higher Ligand densities, which in turn necessitates higher flow rates to avoid mass-transport-limited Kinetics.";

            string title = "Info";
            string infoOk = "OK";
            ModernDialog.ShowMessage(text, title, infoOk);
        }

        /// <summary>
        /// Shows a fixed dialog explaining how several dissociation electrodes are measured one
        /// after another.
        /// </summary>
        private void ShowInfoDissocElectrodes(object sender, RoutedEventArgs e)
        {
            string text = "If you select more than one electrode, the marked electrodes \n" +
                          "will be measured consecutively for 5 seconds each. Only use \n" +
                          "this setting if the dissociation time is more than 30 minutes.";
            string title = "Info";
            string infoOk = "OK";
            ModernDialog.ShowMessage(text, title, infoOk);
        }

        /// <summary>
        /// Shows a fixed dialog comparing regeneration and no regeneration between injections.
        /// </summary>
        private void ShowInfoTextRegenerationModes(object sender, RoutedEventArgs e)
        {
            string text =
                "Regeneration between injections means that Analyte\n" +
                "and Ligand are removed of the surface by a pH 13\n" +
                "solution and the surface is loaded with fresh Ligand\n" +
                "prior to each anlyte injection.\n\n" +
                "No Regeneration between injections means that the\n" +
                "analyte is injected with increasing concentrations\n" +
                "without removal of Analyte and Ligand. Less Ligand is\n" + "needed.";
            string title = "Info";
            string infoOk = "OK";
            ModernDialog.ShowMessage(text, title, infoOk);
        }

        /// <summary>
        /// Shows the stopped-flow explanation, filling in the project's electrode notation, its
        /// buffer name and a per-electrode measurement time that depends on the chip and on the
        /// molecular weights of analyte and ligand.
        /// </summary>
        private void ShowInfoTextAnalysisModes(object sender, RoutedEventArgs e)
        {
            var project = MainViewModel.VMProject.ProjectSelection;
            // The assay is looked up by the selected assay's name; First throws when there is no
            // match.
            var kinSizingAssay =
                    project.KineticSizingAssayCollection.First(x => x.Name == project.SelectedAssay.Name);

            if (kinSizingAssay == null)
            {
                return;
            }
            // Chips outside the C2–C5 and D2–D5 groups keep this default of 10.
            int measureTimePath = 10;
            double sumMolecularweight = kinSizingAssay.MolecularWeightAnalyte + kinSizingAssay.MolecularWeightLigand;
            // The C group uses twice the D group's time for the same weight sum: 20 or 10 on C
            // chips, against 10 or 5 on D chips.
            if (project.SelectedChip.SelectedChipName == ChipName.C2 || project.SelectedChip.SelectedChipName == ChipName.C3 ||
                project.SelectedChip.SelectedChipName == ChipName.C4 || project.SelectedChip.SelectedChipName == ChipName.C5)
            {
                // The threshold is applied to the sum of the analyte and ligand molecular weights,
                // with 150 itself falling into the lower-time branch.
                if (sumMolecularweight < 150)
                {
                    measureTimePath = 20;
                }
                else if (sumMolecularweight >= 150)
                {
                    measureTimePath = 10;
                }
            }
            else if (project.SelectedChip.SelectedChipName == ChipName.D2 || project.SelectedChip.SelectedChipName == ChipName.D3 ||
                     project.SelectedChip.SelectedChipName == ChipName.D4 || project.SelectedChip.SelectedChipName == ChipName.D5)
            {
                // Example: on a D3 chip with weights 100 and 120, the sum 220 is at least 150, so
                // measureTimePath becomes 5 and the dialog shows 10 seconds.
                if (sumMolecularweight < 150)
                {
                    measureTimePath = 10;
                }
                else if (sumMolecularweight >= 150)
                {
                    measureTimePath = 5;
                }
            }

            // Sizing assays always show 20 seconds; for other assays the time shown is twice
            // measureTimePath, so 40, 20 or 10 seconds.
            string text = "Stopped flow is an optional measurement for a Kinetics assay. It is performed\n" +
                          "before and after association to detect unspecific binding to the surface. This\n" +
                          "requires selection of at least one target and one control " + project.ElectrodeNotation + ".\n\n" +
                          "During a stopped flow measurement no flow is applied above selected " + project.ElectrodeNotation + "s.\n" +
                          "The " + project.ElectrodeNotation + "s are measured successively, each for " + (kinSizingAssay.IsSizing ? 20 : 2 * measureTimePath) + " seconds.\n\n" +
                          "Stopped flow can optionally be performed as a Sizing at 25°C in a " + project.BufferOrList + " buffer.\n" +
                          "This option requires " + project.BufferOrList + " to be set as running buffer.\n\n" +
                          "Selecting additional " + project.ElectrodeNotation + "s increases the measurement time, but enhances the\n" + "accuracy of the results.";
            string title = "Info";
            string infoOk = "OK";
            ModernDialog.ShowMessage(text, title, infoOk);
        }

        /// <summary>
        /// Refills the temperature list with the fixed choices 10, 20, 25, 30, 37, 40 and 50 each
        /// time the drop-down opens, so any custom value added on an earlier close is removed from
        /// the list.
        /// </summary>
        private void TemperatureComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // Clearing first means the list holds exactly the seven fixed values and no duplicates
            // from earlier openings.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Clear();
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData{ Temperature = 10 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData{ Temperature = 20 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData{ Temperature = 25 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData{ Temperature = 30 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData{ Temperature = 37 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData{ Temperature = 40 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData{ Temperature = 50 });
            // The refilled items are wrapped in a new ObservableCollection and assigned back, so
            // the property holds a different instance from the one just cleared and refilled.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection =
                    new ObservableCollection<TemperatureData>(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection);
        }
        /// <summary>
        /// Primary-interaction version of the temperature refill with the same seven values; after
        /// swapping in the new collection it sets the combo box's drop-down to open again.
        /// </summary>
        private void TemperaturePrimaryComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Clear();
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Add(new TemperatureData { Temperature = 10 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Add(new TemperatureData { Temperature = 20 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Add(new TemperatureData { Temperature = 25 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Add(new TemperatureData { Temperature = 30 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Add(new TemperatureData { Temperature = 37 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Add(new TemperatureData { Temperature = 40 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Add(new TemperatureData { Temperature = 50 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection =
                    new ObservableCollection<TemperatureData>(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection);
            ((RadComboBox)sender).IsDropDownOpen = true; 
        }

        /// <summary>
        /// Applies a temperature chosen in the secondary/standard combo box: it keeps a custom
        /// value in the list, adds extra buffer in static mode when the temperature is not 25, caps
        /// the association flow at 200, sets the dissociation-rate warning, recomputes the total
        /// time, records undo and may show a popup.
        /// </summary>
        private void TemperatureComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var selectedTemperature = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature;

            // A temperature that is not one of the listed values, such as 15, is appended so that
            // it stays selectable in the list.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.All(x => x.TemperatureWithUnit != selectedTemperature.TemperatureWithUnit))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(selectedTemperature);
            }

            //If the temperature is not 25 °C but measurement = solution, buffer has to be added
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedMeasurement == MeasurementMode.StaticMode)
            {
                // In static measurement mode, any temperature other than 25 turns on extra buffer
                // for both association and dissociation before AddBuffer(false) is called.
                if (selectedTemperature.Temperature != 25)
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferAssociation = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferDissociation = true;
                    AddBuffer(false);
                }
            }

            // Limit the association flow to 200
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssociationFlow > 200)
            {
                // Both the assay's AssociationFlow and its fluidic parameter flow are set, so the
                // two values agree; for example 500 becomes 200 in both.
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssociationFlow = 200;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssociationFluidicParameters.Flow = 200;
            }

            // Check the temperature for the dissociation rate warning
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                    SelectedTemperature.Temperature < 20 ||
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                    SelectedTemperature.Temperature > 25)
            {
                // The warning is set for temperatures outside 20 to 25 inclusive: 10 and 30 set
                // it, while 20 and 25 clear it.
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsDissRateWarning = true;
            }
            else
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsDissRateWarning = false;
            }
            // The total time is recalculated after the buffer and flow changes above, so it
            // includes them.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // An undo entry is recorded only when a value from before the edit is stored under
            // this combo box's name; the new value is stored as the temperature-with-unit string.
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperature",
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.TemperatureWithUnit,
                    "string", _oldValues[((RadComboBox) sender).Name]);
            }
            // Moves focus to the regeneration info button, away from the combo box.
            RegInfoButton.Focus();
            // Runs after IsDissRateWarning has been updated, because the popup check reads that
            // flag.
            ShowPopupWarningForFlowGreater200AndTempNotEqual25();
        }


        /// <summary>
        /// Shows the inadvisable-parameter popup only when three things hold at once: the
        /// dissociation-rate warning is set, the project allows the popup, and the dissociation
        /// flow is above 200. The association flow cap elsewhere does not limit the dissociation
        /// flow tested here.
        /// </summary>
        private void ShowPopupWarningForFlowGreater200AndTempNotEqual25()
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                    IsDissRateWarning && MainViewModel.VMProject.ProjectSelection.IsDissRatePopupVisible &&
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                    DissociationFluidicParameters.Flow > 200)
            {
                UiPopupAdministrator.CreatePopupForParameterCombinationInadvisable(
                    MainViewModel.VMProject.ProjectSelection);
            }
        }
        /// <summary>
        /// Primary-interaction version of the temperature close handler: it keeps a custom value in
        /// the list, writes the selection back, recomputes the total time and records undo, without
        /// the buffer, flow or warning steps.
        /// </summary>
        private void TemperaturePrimaryComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var selectedTemperature = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedPrimaryTemperature;

            // A custom value not found among the listed values by its string with unit is appended
            // so that it stays selectable.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.All(x => x.TemperatureWithUnit != selectedTemperature.TemperatureWithUnit))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Add(selectedTemperature);
            }

            // The same object is written back to SelectedPrimaryTemperature after it may have been
            // added to the list.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedPrimaryTemperature = selectedTemperature;

            // The total time is recomputed before the undo entry is recorded.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedPrimaryTemperature",
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedPrimaryTemperature.
                        TemperatureWithUnit,
                    "string", _oldValues[((RadComboBox) sender).Name]);
            }
            RegInfoButton.Focus();
        }

        /// <summary>
        /// Pressing Enter in a highest-concentration box moves focus away and applies the same
        /// stock-concentration check as leaving the box.
        /// </summary>
        private void HighConcentration_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // Other keys are passed through without applying anything.
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                // The key event is passed on as the RoutedEventArgs the lost-focus handler
                // expects, so its e.Source is the control that received the key.
                HighConcentration_OnLostFocus(sender, e);
            }
        }

        /// <summary>
        /// This method is needed to set the StockConcentration equal or higher than all concentrations which have been entered
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The events.
        /// </param>
        private void HighConcentration_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // The typed value reaches the assay through the box's binding before it is read here.
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            // The primary assay is looked up by the selected assay's name; First throws when there
            // is no match.
            var kinSizing =
                MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(
                    x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // A source whose name contains "Secondary" redirects the check to the secondary assay,
            // but only when the assay is not a primary interaction.
            if (!kinSizing.IsPrimaryInteraction && ((RadMaskedTextInput)e.Source).Name.Contains("Secondary"))
            {
                kinSizing = kinSizing.SecondaryKineticAssay;
            }

            if (kinSizing.AssayConcentrationParameters.ConcentrationHighest >
                Convert.ToDouble(kinSizing.StockConcentration))
            {
                kinSizing.StockConcentration =
                    kinSizing.AssayConcentrationParameters.ConcentrationHighest.ToString();
                // The mg/ml value is the selected assay's analyte molecular weight times 1000
                // times the highest concentration; for example a weight of 50 and a highest
                // concentration of 0.002 give "100".
                kinSizing.ConcentrationMgMl =
                    (MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte*1000*
                     kinSizing.AssayConcentrationParameters.ConcentrationHighest).ToString();
            }
            // The stock was already raised by the first check, so this second comparison finds the
            // highest concentration no longer larger and changes nothing.
            if (kinSizing.AssayConcentrationParameters.ConcentrationHighest >
                Convert.ToDouble(kinSizing.StockConcentration))
            {
                kinSizing.StockConcentration =
                    kinSizing.AssayConcentrationParameters.ConcentrationHighest.ToString();
                kinSizing.ConcentrationMgMl =
                    (MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte*1000*
                     kinSizing.AssayConcentrationParameters.ConcentrationHighest).ToString();
            }
            // For the primary box the undo entry stores the box's text with the "string" type tag.
            if (((RadMaskedTextInput)e.Source).Name == "PrimaryHighConcentration")
            {
                if (_oldValues.ContainsKey(((RadMaskedTextInput)sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection,
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "ConcentrationHighest",
                        ((RadMaskedTextInput)e.Source).Text,
                        "string", _oldValues[((RadMaskedTextInput)e.Source).Name]);
                }
            }
            // For the secondary box the entry goes to the secondary assay with the "double" type
            // tag; both branches need a stored old value under the control's name.
            if (((RadMaskedTextInput)e.Source).Name == "HighConcentrationSecondary")
            {
                if (_oldValues.ContainsKey(((RadMaskedTextInput)sender).Name))
                {
                    // The undo entry targets the secondary assay of SelectedKineticSizingAssay,
                    // not the kinSizing variable chosen above.
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                        MainViewModel.VMProject.ProjectSelection,
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay,
                        "ConcentrationHighest", ((RadMaskedTextInput)e.Source).Text,
                        "double", _oldValues[((RadMaskedTextInput)e.Source).Name]);
                }
            }
        }
    }
}
