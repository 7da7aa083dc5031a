/*
 * Code-behind handlers for the kinetic sizing summary page: electrode sizing check boxes, the
 * regeneration toggle, the two temperature combo boxes, the kit drop-down, info dialogs and the
 * Next button. Each handler works on the assay selected in
 * MainViewModel.VMProject.ProjectSelection, changes it, records an undo entry against a value
 * captured earlier in _oldValues or _oldElectrodeSizingValue, and reruns CmdGetTotalTime so the
 * run time follows the edit. Most handlers return at once while the page is not visible. SetUpKit
 * is static, so it can apply a kit without an instance of this page; it resets the assay's
 * parameters for that kit and rebuilds samples and vials.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.KineticSizing
{
    public partial class KineticSizingSummary : UserControl
    {
        /// <summary>
        /// Toggles one electrode in the selected assay's ElectrodeNrSize list of [electrode, size]
        /// pairs, taking the electrode number from the check box name, and mirrors the pair into
        /// the matching ElectrodeNSize property.
        /// </summary>
        private void electrodeSize_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            // Finds the sizing assay by the selected assay's name; First throws when no assay has
            // that name.
            var viewModelSa = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (viewModelSa == null)
            {
                return;
            }
            // An empty pair list means this click starts a new selection, which is recorded in
            // _isFirstSelectedElectrode.
            if (!viewModelSa.ElectrodeNrSize.Any())
            {
                this._isFirstSelectedElectrode = true;
            }
            // The electrode number comes from the first of the digits 1 to 6 found in the check
            // box name, tested in that order; a name such as "Electrode2Size" gives 2, and a name
            // with none of these digits keeps the default 1.
            var electrodeNr = 1;
            var tmpArrayInt = new int[2];
            if (checkBox.Name.Contains("1"))
            {
                electrodeNr = 1;
            }
            else if (checkBox.Name.Contains("2"))
            {
                electrodeNr = 2;
            }
            else if (checkBox.Name.Contains("3"))
            {
                electrodeNr = 3;
            }
            else if (checkBox.Name.Contains("4"))
            {
                electrodeNr = 4;
            }
            else if (checkBox.Name.Contains("5"))
            {
                electrodeNr = 5;
            }
            else if (checkBox.Name.Contains("6"))
            {
                electrodeNr = 6;
            }
            // IsChecked is a nullable bool, and Value throws if the box is in the indeterminate
            // state.
            if (checkBox.IsChecked.Value)
            {
                // Checking adds a new pair with size 0, and the same pair is later stored in the
                // electrode's own property.
                viewModelSa.ElectrodeNrSize.Add(new[] { electrodeNr, 0 });
                    tmpArrayInt = new[]{electrodeNr,0};

            }
            else
            {
                // Unchecking removes each pair whose first entry is this electrode. After that, if
                // no pair with a non-zero first entry names this electrode in its second slot, one
                // [0, electrode] pair is also removed.
                for (int i = 0; i < viewModelSa.ElectrodeNrSize.Count; i++)
                {
                    if (viewModelSa.ElectrodeNrSize[i][0] == electrodeNr)
                    {
                        viewModelSa.ElectrodeNrSize.RemoveAt(i);
                    }

                    if (!viewModelSa.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == electrodeNr))
                    {
                        if (viewModelSa.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == electrodeNr))
                        {
                            // The break ends the foreach right after Remove, because continuing to
                            // enumerate a List after changing it throws; so one matching pair is
                            // removed per pass.
                            foreach (var s in viewModelSa.ElectrodeNrSize.Where(s => s[0] == 0 && s[1] == electrodeNr))
                            {
                                viewModelSa.ElectrodeNrSize.Remove(s);
                                break;
                            }
                        }
                    }
                }
                    // An unchecked electrode's own property is reset to [0, 0].
                    tmpArrayInt = new[] { 0, 0 };

            }
            // Uses the same digit test as above to choose which ElectrodeNSize property receives
            // the pair.
            if (checkBox.Name.Contains("1"))
            {
                viewModelSa.Electrode1Size = tmpArrayInt;
            }
            else if (checkBox.Name.Contains("2"))
            {
                viewModelSa.Electrode2Size = tmpArrayInt;
            }
            else if (checkBox.Name.Contains("3"))
            {
                viewModelSa.Electrode3Size = tmpArrayInt;
            }
            else if (checkBox.Name.Contains("4"))
            {
                viewModelSa.Electrode4Size = tmpArrayInt;
            }
            else if (checkBox.Name.Contains("5"))
            {
                viewModelSa.Electrode5Size = tmpArrayInt;
            }
            else if (checkBox.Name.Contains("6"))
            {
                viewModelSa.Electrode6Size = tmpArrayInt;
            }
            // Replaces the list with a copy so the setter gets a new reference and not the same
            // instance.
            viewModelSa.ElectrodeNrSize = new List<int[]>(viewModelSa.ElectrodeNrSize);

            // The sizing flag and the total time are computed here, before the [0, 0] pairs are
            // dropped below.
            this.UpdateIsSizing();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Drops only pairs in which both entries are zero, from both the current list and the
            // old list; for example [0, 0] is removed while [0, 3] and [3, 0] are kept.
            viewModelSa.ElectrodeNrSize = new List<int[]>(viewModelSa.ElectrodeNrSize.Where(x => x[0] != 0 || x[1] != 0));

            this._oldElectrodeSizingValue =
                new List<int[]>(this._oldElectrodeSizingValue.Where(x => x[0] != 0 || x[1] != 0));
            // Perform-as-sizing is active only when the selected chip supports sizing and the
            // selected buffer is named "X40".
            viewModelSa.IsPerformAsSizingActive =
                MainViewModel.VMProject.ProjectSelection.SelectedChip.Sizing &&
                MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name == "X40";
            // The total time is computed again so it reflects the filtered list and the new
            // perform-as-sizing flag.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Records the undo step for the whole pair list, typed "listarrayint", with
            // _oldElectrodeSizingValue as the value to return to.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(MainViewModel.VMProject.ProjectSelection,MainViewModel.VMProject.ProjectSelection.SelectedAssay,"ElectrodeSizing",viewModelSa.ElectrodeNrSize,"listarrayint",this._oldElectrodeSizingValue);
        }



        /// <summary>
        /// Records an undo entry for IsRegenerate, but only for kinetic sizing files; the current
        /// value is passed as the new value and its negation as the old one.
        /// </summary>
        private void RegenerationModeCheckBox_OnValueChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!IsVisible)
            {
                return;
            }
            var ldeas = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            if (ldeas == null)
            {
                return;
            }
            if (ldeas.Type == FileType.KineticSizingFile)
            {
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "IsRegenerate", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsRegenerate.ToString(), "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsRegenerate).ToString());
            }
        }

        /// <summary>
        /// Shows the selected assay's measurement-type info message in a dialog.
        /// </summary>
        private void ShowInfoTextFPS(object sender, RoutedEventArgs e)
        {
            ModernDialog.ShowMessage(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MeasurementTypeInfoMessage(), "Info", "OK");

        }

        /// <summary>
        /// Handles a typed or picked temperature: it normalizes the text, clamps it to 8 to 75 °C,
        /// adds it to TemperatureCollection if it is new, selects it and records undo, then updates
        /// extra buffers and the dissociation-rate warning.
        /// </summary>
        private void TemperatureComboBox_OnTextChanged(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if ((sender as RadComboBox).Text != null)
            {
                // Empty text falls back to "25 °C" before it is parsed.
                if (string.IsNullOrEmpty(((RadComboBox)e.Source).Text))
                {
                    ((RadComboBox)e.Source).Text = "25 °C";
                }

                ((RadComboBox)e.Source).Text = ((RadComboBox)e.Source).Text.Replace(",", ".");
                // Commas become dots before the text is parsed into TemperatureData, so "22,5 °C"
                // is read as "22.5 °C".
                var tempdata = new TemperatureData { TemperatureWithUnit = ((RadComboBox)e.Source).Text };
                // Out-of-range values are clamped both in the data and in the box: "5 °C" becomes
                // 8 and the box shows "8 °C", and "80 °C" becomes 75.
                if (tempdata.Temperature < 8)
                {
                    tempdata.Temperature = 8;
                    (sender as RadComboBox).Text = "8 °C";
                }

                if (tempdata.Temperature > 75)
                {
                    tempdata.Temperature = 75;
                    (sender as RadComboBox).Text = "75 °C";
                }

                // Duplicates are kept out by comparing the unit text, so an entry is added only
                // when no existing entry has the same text.
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.All(x => x.TemperatureWithUnit != tempdata.TemperatureWithUnit))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(tempdata);
                }
                (sender as RadComboBox).Text = tempdata.TemperatureWithUnit;
                // Updates the existing SelectedTemperature object in place rather than replacing
                // it.
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.TemperatureWithUnit = tempdata.TemperatureWithUnit;
                // Undo is recorded only when an old value was captured for this combo box under
                // its name in _oldValues.
                if (_oldValues.ContainsKey((sender as RadComboBox).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperature", tempdata.TemperatureWithUnit, "string", _oldValues[(sender as RadComboBox).Name]);
                }
            }

            // In static mode, any temperature other than 25 switches on the extra association and
            // dissociation buffers and calls AddBuffer(false); this step runs even when the box
            // text was null.
            if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedMeasurement == MeasurementMode.StaticMode) && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.Temperature != 25)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferAssociation = true;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferDissociation = true;
                AddBuffer(false);
            }


            // The warning is set outside 20 to 25 inclusive: 19 or 26 sets it, while 20 and 25
            // clear it.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.Temperature < 20 || MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.Temperature > 25)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsDissRateWarning = true;
            }
            else
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsDissRateWarning = false;
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
        /// <summary>
        /// Same steps as the temperature handler, but for the primary temperature collection and
        /// selection, and without the buffer and warning steps.
        /// </summary>
        private void TemperaturePrimaryComboBox_OnTextChanged(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (((RadComboBox)e.Source).Text != null)
            {
                if (string.IsNullOrEmpty(((RadComboBox)e.Source).Text))
                {
                    ((RadComboBox)e.Source).Text = "25 °C";
                }

                ((RadComboBox)e.Source).Text = ((RadComboBox)e.Source).Text.Replace(",", ".");
                var tempdata = new TemperatureData { TemperatureWithUnit = ((RadComboBox)e.Source).Text };
                if (tempdata.Temperature < 8)
                {
                    tempdata.Temperature = 8;
                    (sender as RadComboBox).Text = "8 °C";
                }

                if (tempdata.Temperature > 75)
                {
                    tempdata.Temperature = 75;
                    (sender as RadComboBox).Text = "75 °C";
                }

                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.All(x => x.TemperatureWithUnit != tempdata.TemperatureWithUnit))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.PrimaryTemperatureCollection.Add(tempdata);
                }
                (sender as RadComboBox).Text = tempdata.TemperatureWithUnit;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedPrimaryTemperature.TemperatureWithUnit = tempdata.TemperatureWithUnit;
                if (_oldValues.ContainsKey((sender as RadComboBox).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedPrimaryTemperature", tempdata.TemperatureWithUnit, "string", _oldValues[(sender as RadComboBox).Name]);
                }
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }


        /// <summary>
        /// Return moves focus to Ligandinfo and then runs the text handler; the KeyEventArgs is
        /// passed as the routed event, so its Source is still the combo box.
        /// </summary>
        private void TemperatureComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                this.Ligandinfo.Focus();
                TemperatureComboBox_OnTextChanged(sender, e);
            }
        }
        /// <summary>
        /// Counterpart of the handler above for the primary temperature box.
        /// </summary>
        private void TemperaturePrimaryComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                this.Ligandinfo.Focus();
                TemperaturePrimaryComboBox_OnTextChanged(sender, e);
            }
        }
        private void ShowInfoConcentrationLigand(object sender, RoutedEventArgs e)
        {

            var text = $"The concentration of your Ligand determines how fast the sensor surface can be fully functionalized with your Ligand. Recommended concentrations of your ligand depend on the chip type you have selected. The recommended concentration for your Ligand is {MainViewModel.VMProject.ProjectSelection.SelectedChip.ConcentrationList.OrderBy(x => Convert.ToDouble(x)).Last()}nM. If you select a lower concentration the hybridization time for the surface functionalization is automatically adjusted down to a concentration of {MainViewModel.VMProject.ProjectSelection.SelectedChip.ConcentrationList.OrderBy(x => Convert.ToDouble(x)).First()}nM.\nYou can also enter any other concentration, however the automatic time adjustment will choose the next lowest recommended concentration to determine the time neccessary for full functionalization.\nBe aware, that if you choose to functionalize the surface with a Ligand concentration below {MainViewModel.VMProject.ProjectSelection.SelectedChip.ConcentrationList.OrderBy(x => Convert.ToDouble(x)).First()}nM it can not be guaranteed that the surface will be fully functionalized which can lead to artifacts in your experiment. For further information please contact {MainViewModel.VMProject.ProjectSelection.EmailSupport}.";
            string caption = "Info";
            string buttons = "OK";
            ModernDialog.ShowMessage(text, caption, buttons);
        }
        /// <summary>
        /// Shows a fixed one-line explanation of the capture concentration.
        /// </summary>
        private void ShowInfoConcentrationCapture(object sender, RoutedEventArgs e)
        {

            var text = $"Concentration of molecule to be captured during capture process.";
            string caption = "Info";
            string buttons = "OK";
            ModernDialog.ShowMessage(text, caption, buttons);
        }



        /// <summary>
        /// Applies the chosen kit while IsRedoUndoActive is false, then records undo and recomputes
        /// the total time.
        /// </summary>
        private void KitComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive = false;
            var viewModelSa = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // False from SetUpKit means the kit is unchanged, so no undo entry is made and the
            // time is not recomputed.
            if (!SetUpKit(viewModelSa))
            {
                return;
            }
            if (_oldValues.ContainsKey((sender as RadComboBox).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedKit", viewModelSa.SelectedKit, "string", _oldValues[(sender as RadComboBox).Name]);
            }
            MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive = true;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Sets the assay up for its chosen kit (the kit drop-downs of this page and of General
        /// Information); false when the kit is the one already applied.
        /// </summary>
        internal static bool SetUpKit(KineticSizingAssay viewModelSa)
        {
            // Returns false only when an old kit is stored and equals the chosen kit; when
            // SelectedKitOld is empty, setup always goes ahead.
            if (!string.IsNullOrEmpty(viewModelSa.SelectedKitOld) &&
                viewModelSa.SelectedKitOld == viewModelSa.SelectedKit)
            {
                return false;
            }

            // Kits whose name contains "capture" but not "custom", ignoring case, are the fixed
            // capture kits, and they turn off primary interaction.
            if (viewModelSa.SelectedKit.ToLower().Contains("capture") && !viewModelSa.SelectedKit.ToLower().Contains("custom"))
            {
                viewModelSa.IsPrimaryInteraction = false;
            }
            // InteractionIndex is 0 for "Conjugate Hybridization", 2 for fixed capture kits and 1
            // for "Capture: Custom"; any other kit keeps its current index.
            if (viewModelSa.SelectedKit == "Conjugate Hybridization")
            {
                viewModelSa.InteractionIndex = 0;
            }
            else if (viewModelSa.SelectedKit.ToLower().Contains("capture") && !viewModelSa.SelectedKit.ToLower().Contains("custom"))
            {
                viewModelSa.InteractionIndex = 2;
            }
            else if (viewModelSa.SelectedKit == "Capture: Custom")
            {
                viewModelSa.InteractionIndex = 1;
            }
            // Stores the applied kit, so a later call with the same kit returns false at the first
            // check.
            viewModelSa.SelectedKitOld = viewModelSa.SelectedKit;
            viewModelSa.IsRegenerate = viewModelSa.SelectedKit != "Capture: Custom";
            // Concentration collections are refreshed for the running buffer before the ligand
            // defaults below are set.
            HelperForConcentrationCollections.UpdateConcentrationCollections(MainViewModel.VMProject.ProjectSelection, GlobalParameters.RunningBuffer);
            // Hybridization and custom capture use the chip's default ligand with a ligand
            // molecular weight of 20, and an analyte name containing "tagged protein" resets to
            // "Analyte".
            if (viewModelSa.SelectedKit == "Conjugate Hybridization" || viewModelSa.SelectedKit == "Capture: Custom")
            {
                viewModelSa.LigandSampleName = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                viewModelSa.MolecularWeightLigand = 20;
                if (viewModelSa.AnalyteSampleName.ToLower().Contains("tagged protein"))
                {
                    viewModelSa.AnalyteSampleName = "Analyte";
                }
            }
            // Every capture kit, custom included, is set to association only, with one
            // concentration, no extra buffers and regeneration on; dissociation electrodes are
            // cleared by zeroing each array's first entry and emptying the list.
            if (viewModelSa.SelectedKit.ToLower().Contains("capture"))
            {
                viewModelSa.IsPrimaryKinetic = true;
                viewModelSa.AddExtraBufferAssociation = false;
                viewModelSa.AddExtraBufferDissociation = false;
                viewModelSa.AssayConcentrationParameters.ConcentrationsCount = 1;
                viewModelSa.IsAuto = true;
                viewModelSa.IsAssociationOnly = true;
                viewModelSa.AssociationDissociation = 0;
                viewModelSa.IsRegenerate = true;
                // These lines write into the existing arrays, so each ElectrodeNDiss array must
                // exist and have at least one element.
                viewModelSa.Electrode1Diss[0] = 0;
                viewModelSa.Electrode2Diss[0] = 0;
                viewModelSa.Electrode3Diss[0] = 0;
                viewModelSa.Electrode4Diss[0] = 0;
                viewModelSa.Electrode5Diss[0] = 0;
                viewModelSa.Electrode6Diss[0] = 0;
                viewModelSa.ElectrodeNrDiss.Clear();

                // Fixed capture kits get a kit-specific ligand concentration, set both as a number
                // and as text with nM: His-tag 500, Biotin-tag and Streptavidin-tag 200, GFP 5,
                // GST 1000; any other fixed capture kit keeps its current concentration.
                if (viewModelSa.SelectedKit.ToLower().Contains("capture") && !viewModelSa.SelectedKit.ToLower().Contains("custom"))
                {
                    viewModelSa.IsPrimaryInteraction = false;
                    if (viewModelSa.SelectedKit == "Capture: His-tag")
                    {
                        viewModelSa.SelectedConcentrationLigand  = 500;
                        viewModelSa.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "500 nM";
                    }
                    else if (viewModelSa.SelectedKit == "Capture: Biotin-tag")
                    {
                        viewModelSa.SelectedConcentrationLigand = 200;
                        viewModelSa.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                    }
                    else if (viewModelSa.SelectedKit == "Capture: Streptavidin-tag")
                    {
                        viewModelSa.SelectedConcentrationLigand = 200;
                        viewModelSa.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                    }
                    else if (viewModelSa.SelectedKit == "Capture: GFP")
                    {
                        viewModelSa.SelectedConcentrationLigand = 5;
                        viewModelSa.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "5 nM";
                    }
                    else if (viewModelSa.SelectedKit == "Capture: GST")
                    {
                        viewModelSa.SelectedConcentrationLigand = 1000;
                        viewModelSa.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "1000 nM";
                    }
                    viewModelSa.OnlyFluidicParameters = false;
                    viewModelSa.SetCaptureParameters();
                    viewModelSa.IsAuto = false;
                    // Converts the ligand concentration from nM to molar, so 500 nM becomes 5E-7.
                    viewModelSa.AssayConcentrationParameters.ConcentrationHighest = viewModelSa.SelectedConcentrationLigandEdit.Concentration * 1E-9;
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(viewModelSa);
                }
                else
                {
                    // Custom capture keeps primary interaction on and computes its time plots with
                    // IsAuto still true.
                    viewModelSa.IsPrimaryInteraction = true;
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(viewModelSa);
                    viewModelSa.IsAuto = false;
                }


                // Builds a new non-primary assay with the same name, type, kit and measurement,
                // whose samples are then merged into this assay.
                viewModelSa.SecondaryKineticAssay = new KineticSizingAssay(MainViewModel.VMProject.ProjectSelection)
                {
                    Name = viewModelSa.Name,
                    Type = viewModelSa.Type,
                    SelectedKit = viewModelSa.SelectedKit,
                    SelectedMeasurement = viewModelSa.SelectedMeasurement,
                    IsPrimaryKinetic = false,
                };

                viewModelSa.IsAuto = true;
                viewModelSa.SecondaryKineticAssay.IsAuto = true;
                // The time-plot command runs twice on the secondary assay while IsAuto is true on
                // both assays.
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(viewModelSa.SecondaryKineticAssay);
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(viewModelSa.SecondaryKineticAssay);
                // Removes samples whose type Id is 5 from the primary list and appends every
                // sample of the secondary assay to the new collection.
                viewModelSa.SampleList = new ObservableCollection<AssaySample>(viewModelSa.SampleList.Where(x => x.Type.Id != 5));
                foreach (var variable in viewModelSa.SecondaryKineticAssay.SampleList)
                {
                    viewModelSa.SampleList.Add(variable);
                }
                // Vials are filled from the merged sample list, and both assays then have IsAuto
                // set back to false.
                MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(viewModelSa);
                viewModelSa.IsAuto = false;
                viewModelSa.SecondaryKineticAssay.IsAuto = false;

            }

            else
            {
                
                // Non-capture kits are set to primary kinetic, primary interaction, three
                // concentrations, and association with dissociation, with electrode 3 as the
                // dissociation electrode [3, 0].
                viewModelSa.IsPrimaryKinetic = true;
                viewModelSa.IsPrimaryInteraction = true;
                viewModelSa.AssayConcentrationParameters.ConcentrationsCount = 3;
                viewModelSa.IsAuto = true;
                viewModelSa.IsAssociationOnly = false;
                
                viewModelSa.AssociationDissociation = 1;
                viewModelSa.Electrode3Diss =new int[]{3,0};
                // Any earlier entry for electrode 3 is removed first so that it appears only once,
                // then the list is copied to a new reference.
                viewModelSa.ElectrodeNrDiss.RemoveAll(x => x[0] == 3);
                viewModelSa.ElectrodeNrDiss.Add(viewModelSa.Electrode3Diss);  
                viewModelSa.ElectrodeNrDiss = new List<int[]>(viewModelSa.ElectrodeNrDiss);
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(viewModelSa);
               
               
                viewModelSa.IsAuto = false;

            }
            // Vials are filled on every path that got past the first check, so the capture path
            // fills them a second time here.
            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(viewModelSa);
            return true;
        }

        /// <summary>
        /// Works only on the Properties tab and not for capture-parameters projects. It moves to
        /// the autosampler when CmdGoToAutosampler allows it, and if ShouldSaveScript is false
        /// afterwards it shows the message about too few autosampler positions.
        /// </summary>
        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedMainTab == "Properties" && MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type != FileType.CaptureParametersProject)
            {
                if (MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(MainViewModel.VMProject.ProjectSelection.AssayCollection))
                {
                    MainViewModel.VMProject.CmdGoToAutosampler.Execute(MainViewModel.VMProject.ProjectSelection
                        .AssayCollection);
                }
                if (!MainViewModel.VMProject.ProjectSelection.ShouldSaveScript)
                {
                    string text = "Not enough available autosampler positions. Please reduce number of samples.";
                    string caption = "Info";
                    string buttons = "OK";
                    ModernDialog.ShowMessage(text, caption, buttons);
                }
            }
        }
    }


}
