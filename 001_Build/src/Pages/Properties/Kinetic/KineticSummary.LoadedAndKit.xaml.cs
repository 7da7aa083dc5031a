/*
 * Handles the load, key, text-change, check-box and drop-down events of the kinetic summary page
 * and pushes each edit into the kinetic assay whose name matches the project's selected assay.
 * Most handlers return early while the page is hidden. Otherwise they find that assay in
 * KineticAssayCollection by name, change its fields, run the ligand time plot or vial filling
 * commands, and finish with CmdGetTotalTime so the total run time follows the edit. Text and combo
 * box edits are logged for undo by pairing the new value with the earlier value kept in _oldValues
 * under the control's name. Enter key handlers move focus away and then call the handler that
 * commits the edit, so pressing Enter reuses the same path.
 */
namespace Build.Pages.Properties.Kinetic
{
    using System;
    using System.Linq;

    using Build.Common;
    using Build.Common.Enums;
    using Build.Common.PropertyClasses.Project.ValueWithUnitData;
    using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
    using Build.Common.PropertyClasses.Project.Kinetic;

    using FirstFloor.ModernUI.Windows.Controls;

    using Build.ViewModel;

    using MahApps.Metro.Controls;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for KineticSummary.xaml
    /// </summary>
    public partial class KineticSummary
    {
        /// <summary>
        /// Looks up the kinetic assay with the selected assay's name and refreshes its plot and
        /// autosampler view through UpdatePlotAndAutosampler, passing false. Nothing happens when
        /// no assay is selected or when no kinetic assay has that name.
        /// </summary>
        private void KineticSummary_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay != null)
            {
                // The FirstOrDefault test guards the First call below, which would throw
                // InvalidOperationException if no name matched.
                if (MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name) == null)
                {
                    return;
                }
                var selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
                UpdatePlotAndAutosampler(selectedKineticAssay, false);
            }
        }

        /// <summary>
        /// Recomputes time plots after an association time edit and rebuilds the merged sample
        /// list. It assumes SelectedAssay is set while the page is visible, because the lookup
        /// lambdas read its Name.
        /// </summary>
        private void AssociationTimeManualChanged()
        {
            if (!IsVisible)
            {
                return;
            }
            // Both lookups use the same predicate on the same collection, so the two variables
            // hold the same assay object.
            var selectedKineticAssayAll = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            var selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // Runs only when a match exists and the assay has at least one sample. An empty sample
            // list skips both the plots and the total time refresh.
            if (selectedKineticAssayAll != null && selectedKineticAssay != null && selectedKineticAssay.SampleList.Count > 0)
            {
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(selectedKineticAssay);
                // When a secondary assay exists, its plots are recomputed as well and its samples
                // are merged into the primary list.
                if (selectedKineticAssay.SecondaryKineticAssay != null)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(selectedKineticAssay.SecondaryKineticAssay);

                    // Keeps every sample whose Type.Id is not 5, then appends each secondary
                    // sample. The filter runs before the append, so appended samples stay even if
                    // their Type.Id is 5. Example: 4 samples with one of Id 5, plus 2 secondary
                    // samples, give 3 + 2 = 5 samples.
                    selectedKineticAssayAll.SampleList = new System.Collections.ObjectModel.ObservableCollection<Common.PropertyClasses.Project.SampleClasses.AssaySample>(selectedKineticAssayAll.SampleList.Where(x => x.Type.Id != 5));
                    foreach (var temp in selectedKineticAssayAll.SecondaryKineticAssay.SampleList)
                    {
                        selectedKineticAssayAll.SampleList.Add(temp);
                    }
                }
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Turns a manually edited association volume into an association time. In auto mode it
        /// does nothing beyond picking the assay.
        /// </summary>
        private void VolumeManualChanged()
        {
            if (!IsVisible)
            {
                return;
            }
            var selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // When the assay is not the primary interaction, the edit goes to its secondary assay
            // instead. SecondaryKineticAssay must be non-null in that case.
            if (!selectedKineticAssay.IsPrimaryInteraction)
            {
                selectedKineticAssay = selectedKineticAssay.SecondaryKineticAssay;
            }
            // IsSingle chooses the divisor below. It is true only for a primary kinetic assay
            // whose kit is not "Conjugate Hybridization".
            var IsSingle = (selectedKineticAssay.SelectedKit != "Conjugate Hybridization" && selectedKineticAssay.IsPrimaryKinetic);
            if (!selectedKineticAssay.IsAuto)
            {
                // Time = Volume / Flow. Example: volume 100 with association flow 25 gives 4. If
                // IsSingle is false and the dissociation flow is 50, the same volume gives 2.
                selectedKineticAssay.AssociationFluidicParameters.Time = selectedKineticAssay.AssociationFluidicParameters.Volume / (IsSingle ? selectedKineticAssay.AssociationFluidicParameters.Flow : selectedKineticAssay.DissociationFluidicParameters.Flow);
                selectedKineticAssay.AssociationFluidicParameters.Volume = selectedKineticAssay.AssociationFluidicParameters.Volume;
                // AssociationTimeManualChanged refreshes total time only when samples exist. The
                // next call refreshes it even for an empty sample list.
                AssociationTimeManualChanged();
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Only Enter commits. Focus first leaves the edited box for FocusTextBox, then the
        /// lost-focus handler runs directly with the same sender and event args. Other keys are
        /// ignored.
        /// </summary>
        private void AssociationManualModeTimeChanged(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Enter)
            {
                FocusTextBox.Focus();
                AssociationManualModeTimeChangedLostFocus(sender, e);
            }
        }

        /// <summary>
        /// Acts only when the selected assay is a kinetic file. It refreshes total time and records
        /// an undo entry for IsRegenerate on SelectedKineticAssay.
        /// </summary>
        private void RegenerationModeCheckBox_OnValueChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!IsVisible)
            {
                return;
            }
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            if (selectedAssay != null && selectedAssay.Type == FileType.KineticFile)
            {
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                // The old value is logged as the negation of the current one, since a toggled bool
                // was the opposite before. Example: IsRegenerate now true stores "True" as the new
                // value and "False" as the old one.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, "IsRegenerate", MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsRegenerate.ToString(), "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsRegenerate).ToString());
            }
        }

        /// <summary>
        /// Shows the selected assay's measurement type info. This handler has no visibility check
        /// and expects SelectedAssay to be set.
        /// </summary>
        private void ShowInfoTextFPS(object sender, RoutedEventArgs e)
        {
            var message = MainViewModel.VMProject.ProjectSelection.SelectedAssay.MeasurementTypeInfoMessage();
            ModernDialog.ShowMessage(message, "Info", "OK");
        }

        /// <summary>
        /// Commits the temperature combo box text. It normalises and clamps the value, stores it in
        /// the assay's temperature list and selection, logs undo, then updates extra buffer flags,
        /// the dissociation rate warning and total time.
        /// </summary>
        private void TemperatureComboBox_OnTextChanged(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (((RadComboBox)sender).Text != null)
            {
                // Empty text falls back to "25 °C". Commas are then turned into dots, so "22,5 °C"
                // is read like "22.5 °C".
                if (string.IsNullOrEmpty(((RadComboBox)e.Source).Text))
                {
                    ((RadComboBox) e.Source).Text = "25 °C";
                }
                ((RadComboBox)e.Source).Text = ((RadComboBox)e.Source).Text.Replace(",", ".");
                // The Temperature checked below is read from this object, which is built from the
                // combo box text.
                var tempdata = new TemperatureData
                {
                    TemperatureWithUnit = ((RadComboBox) e.Source).Text
                };
                // Values are clamped to 8–75 in both the object and the box. Example: "5 °C"
                // becomes 8 and "8 °C"; "90 °C" becomes 75 and "75 °C".
                if (tempdata.Temperature < 8)
                {
                    tempdata.Temperature = 8;
                    ((RadComboBox)sender).Text = "8 °C";
                }
                if (tempdata.Temperature > 75)
                {
                    tempdata.Temperature = 75;
                    ((RadComboBox)sender).Text = "75 °C";
                }
                // A temperature is added only when no entry has the same TemperatureWithUnit text,
                // so re-entering a value does not duplicate it.
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.All(x => x.TemperatureWithUnit != tempdata.TemperatureWithUnit))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Add(tempdata);
                }
                ((RadComboBox)sender).Text = tempdata.TemperatureWithUnit;
                // Changes the text of the existing SelectedTemperature object rather than
                // replacing that object.
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature.TemperatureWithUnit = tempdata.TemperatureWithUnit;
                // Undo is recorded only if an earlier value was stored under this combo box's
                // name. The entry records the new text first and the stored old text last.
                if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, nameof(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature), tempdata.TemperatureWithUnit, "string", _oldValues[((RadComboBox) sender).Name]);
                }
            }
            // Uses SelectedTemperature as it stands after the update above. Static mode at any
            // temperature other than 25 turns on both extra buffer flags and calls
            // AddBuffer(false).
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedMeasurement == MeasurementMode.StaticMode && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature.Temperature != 25)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferAssociation = true;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferDissociation = true;
                AddBuffer(false);
            }
            // The warning is set outside the range 20 to 25, inclusive at both ends. Example: 19.5
            // or 26 sets it, while 20, 22 and 25 clear it.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature.Temperature < 20 || MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature.Temperature > 25)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsDissRateWarning = true;
            }
            else
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsDissRateWarning = false;
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }



        /// <summary>
        /// Follows the same path as the temperature handler above, but for
        /// PrimaryTemperatureCollection and SelectedPrimaryTemperature. It has no static-mode
        /// buffer or warning step. Its null test reads e.Source rather than sender.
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
                var tempdata = new TemperatureData
                {
                    TemperatureWithUnit = ((RadComboBox)e.Source).Text
                };
                if (tempdata.Temperature < 8)
                {
                    tempdata.Temperature = 8;
                    ((RadComboBox)sender).Text = "8 °C";
                }
                if (tempdata.Temperature > 75)
                {
                    tempdata.Temperature = 75;
                    ((RadComboBox)sender).Text = "75 °C";
                }
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.All(x => x.TemperatureWithUnit != tempdata.TemperatureWithUnit))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Add(tempdata);
                }
                ((RadComboBox)sender).Text = tempdata.TemperatureWithUnit;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedPrimaryTemperature.TemperatureWithUnit = tempdata.TemperatureWithUnit;
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, nameof(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedPrimaryTemperature), tempdata.TemperatureWithUnit, "string", _oldValues[((RadComboBox)sender).Name]);
                }
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// On Enter, focus moves to Ligandinfo and the text handler runs with the key event args
        /// passed as its routed args.
        /// </summary>
        private void TemperatureComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Enter)
            {
                Ligandinfo.Focus();
                TemperatureComboBox_OnTextChanged(sender, e);
            }
        }

        /// <summary>
        /// On Enter, focus moves to Ligandinfo and the primary temperature commit runs with the key
        /// event args passed as its routed args.
        /// </summary>
        private void TemperaturePrimaryComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Enter)
            {
                Ligandinfo.Focus();
                TemperaturePrimaryComboBox_OnTextChanged(sender, e);
            }
        }


        private void ShowInfoConcentrationLigand(object sender, RoutedEventArgs e)
        {
            var message = "The concentration of your Ligand determines how fast the sensor surface can be fully functionalized with your Ligand. Recommended concentrations of your ligand depend on the chip type you have selected. The recommended concentration for your Ligand is " + MainViewModel.VMProject.ProjectSelection.SelectedChip.ConcentrationList.OrderBy(x => Convert.ToDouble(x)).Last() + "nM. If you select a lower concentration the hybridization time for the surface functionalization is automatically adjusted down to a concentration of " + MainViewModel.VMProject.ProjectSelection.SelectedChip.ConcentrationList.OrderBy(x => Convert.ToDouble(x)).First() + "nM.\nYou can also enter any other concentration, however the automatic time adjustment will choose the next lowest recommended concentration to determine the time neccessary for full functionalization.\nBe aware, that if you choose to functionalize the surface with a Ligand concentration below " + MainViewModel.VMProject.ProjectSelection.SelectedChip.ConcentrationList.OrderBy(x => Convert.ToDouble(x)).First() + "nM it can not be guaranteed that the surface will be fully functionalized which can lead to artifacts in your experiment. For further information please contact " + MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
            var caption = "Info";
            var buttons = "OK";
            ModernDialog.ShowMessage(message, caption, buttons);
        }

        /// <summary>
        /// Shows a fixed explanation of the capture concentration.
        /// </summary>
        private void ShowInfoConcentrationCapture(object sender, RoutedEventArgs e)
        {
            var message = "Concentration of molecule to be captured during capture process.";
            var caption = "Info";
            var buttons = "OK";
            ModernDialog.ShowMessage(message, caption, buttons);
        }

        /// <summary>
        /// Applies a new kit choice. It sets interaction index and defaults, builds a secondary
        /// assay for capture kits, recalculates plots and vials, and logs undo. Undo tracking is
        /// switched off while the fields change and switched back on at the end.
        /// </summary>
        private void KitComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // Choosing the same kit again only re-enables undo tracking and returns, so the
            // defaults below are not re-applied.
            if (!string.IsNullOrEmpty(selectedKineticAssay.SelectedKitOld) && selectedKineticAssay.SelectedKitOld == selectedKineticAssay.SelectedKit)
            {
                MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive = true;
                return;
            }
            MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive = false;
            // Kit names containing "capture" but not "custom", compared case-insensitively, are
            // not the primary interaction.
            if (selectedKineticAssay.SelectedKit.ToLower().Contains("capture") && !selectedKineticAssay.SelectedKit.ToLower().Contains("custom"))
            {
                selectedKineticAssay.IsPrimaryInteraction = false;
            }
            // Sets the interaction index: "Conjugate Hybridization" gives 0, non-custom capture
            // kits give 2, and exactly "Capture: Custom" gives 1. Any other kit keeps its current
            // index.
            if (selectedKineticAssay.SelectedKit == "Conjugate Hybridization")
            {
                selectedKineticAssay.InteractionIndex = 0;
            }
            else if (selectedKineticAssay.SelectedKit.ToLower().Contains("capture") && !selectedKineticAssay.SelectedKit.ToLower().Contains("custom"))
            {
                selectedKineticAssay.InteractionIndex = 2;
            }
            else if (selectedKineticAssay.SelectedKit == "Capture: Custom")
            {
                selectedKineticAssay.InteractionIndex = 1;
            }

            // Recording the kit here is what lets a repeated selection reach the early return
            // above.
            selectedKineticAssay.SelectedKitOld = selectedKineticAssay.SelectedKit;

            // Regeneration is on unless the kit is "Capture: Custom". The capture branch below
            // sets it true again for every kit containing "capture".
            selectedKineticAssay.IsRegenerate = selectedKineticAssay.SelectedKit != "Capture: Custom";

            // Concentration collections are refreshed with the running buffer before the
            // kit-specific defaults below are applied.
            HelperForConcentrationCollections.UpdateConcentrationCollections(MainViewModel.VMProject.ProjectSelection, GlobalParameters.RunningBuffer);
            // For these two kits, the ligand name comes from the chip default and its molecular
            // weight becomes 20. An analyte name containing "tagged protein" is reset to
            // "Analyte".
            if (selectedKineticAssay.SelectedKit == "Conjugate Hybridization" || selectedKineticAssay.SelectedKit == "Capture: Custom")
            {
                selectedKineticAssay.LigandSampleName = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                selectedKineticAssay.MolecularWeightLigand = 20d;
                if (selectedKineticAssay.AnalyteSampleName.ToLower().Contains("tagged protein"))
                {
                    selectedKineticAssay.AnalyteSampleName = "Analyte";
                }
            }
            // Every capture kit uses one concentration, no extra buffers and
            // AssociationDissociation 0, then gets a secondary assay.
            if (selectedKineticAssay.SelectedKit.ToLower().Contains("capture"))
            {
                selectedKineticAssay.IsPrimaryKinetic = true;
                selectedKineticAssay.AddExtraBufferAssociation = false;
                selectedKineticAssay.AddExtraBufferDissociation = false;
                selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount = 1;
                selectedKineticAssay.IsAuto = true;
                selectedKineticAssay.AssociationDissociation = 0;
                selectedKineticAssay.IsRegenerate = true;
                // Non-custom capture kits get a fixed ligand concentration per kit name. A capture
                // kit name not listed keeps its current concentration.
                if (selectedKineticAssay.SelectedKit.ToLower().Contains("capture") && !selectedKineticAssay.SelectedKit.ToLower().Contains("custom"))
                {
                    selectedKineticAssay.IsPrimaryInteraction = false;
                    if (selectedKineticAssay.SelectedKit == "Capture: His-tag")
                    {
                        selectedKineticAssay.SelectedConcentrationLigand = 500;
                        selectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "500 nM";
                    }
                    else if (selectedKineticAssay.SelectedKit == "Capture: Biotin-tag")
                    {
                        selectedKineticAssay.SelectedConcentrationLigand = 200;
                        selectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                    }
                    else if (selectedKineticAssay.SelectedKit == "Capture: Streptavidin-tag")
                    {
                        selectedKineticAssay.SelectedConcentrationLigand = 200;
                        selectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                    }
                    else if (selectedKineticAssay.SelectedKit == "Capture: GFP")
                    {
                        selectedKineticAssay.SelectedConcentrationLigand = 5;
                        selectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "5 nM";
                    }
                    else if (selectedKineticAssay.SelectedKit == "Capture: GST")
                    {
                        selectedKineticAssay.SelectedConcentrationLigand = 1000;
                        selectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "1000 nM";
                    }
                    selectedKineticAssay.OnlyFluidicParameters = false;
                    // Capture parameters are set with OnlyFluidicParameters false. Plots are then
                    // computed with IsAuto off.
                    selectedKineticAssay.SetCaptureParameters();
                    selectedKineticAssay.IsAuto = false;
                    // Converts nM to molar. Example: 500 nM gives 5e-7.
                    selectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest = selectedKineticAssay.SelectedConcentrationLigandEdit.Concentration * 1e-9;
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(selectedKineticAssay);
                }
                else
                {
                    // "Capture: Custom" stays the primary interaction. Its plots are computed
                    // while IsAuto is still true from the branch start.
                    selectedKineticAssay.IsPrimaryInteraction = true;
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(selectedKineticAssay);
                    selectedKineticAssay.IsAuto = false;
                }
                // A new secondary assay is built on every kit change, replacing any previous one.
                // It copies the name, type, kit and measurement, and is marked non-primary
                // kinetic.
                selectedKineticAssay.SecondaryKineticAssay = new KineticAssay(MainViewModel.VMProject.ProjectSelection)
                {
                    Name = selectedKineticAssay.Name,
                    Type = selectedKineticAssay.Type,
                    SelectedKit = selectedKineticAssay.SelectedKit,
                    SelectedMeasurement = selectedKineticAssay.SelectedMeasurement,
                    IsPrimaryKinetic = false
                };
                // Both assays are in auto mode while the secondary plots are computed and the
                // vials are filled. Both are switched back to manual afterwards.
                selectedKineticAssay.IsAuto = true;
                selectedKineticAssay.SecondaryKineticAssay.IsAuto = true;
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(selectedKineticAssay.SecondaryKineticAssay);
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(selectedKineticAssay.SecondaryKineticAssay);

                // Uses the same merge as AssociationTimeManualChanged: drop Type.Id 5 samples,
                // then append the secondary samples.
                selectedKineticAssay.SampleList = new System.Collections.ObjectModel.ObservableCollection<Common.PropertyClasses.Project.SampleClasses.AssaySample>(selectedKineticAssay.SampleList.Where(x => x.Type.Id != 5));
                foreach (var temp in selectedKineticAssay.SecondaryKineticAssay.SampleList)
                {
                    selectedKineticAssay.SampleList.Add(temp);
                }
                MainViewModel.VMProject.CmdFillVialsKinetic.Execute(selectedKineticAssay);
                selectedKineticAssay.IsAuto = false;
                selectedKineticAssay.SecondaryKineticAssay.IsAuto = false;
            }
            else
            {
                // Non-capture kits become primary kinetic and primary interaction with 3
                // concentrations and AssociationDissociation 1. Their plots are computed in auto
                // mode. Their secondary assay is left as it was.
                selectedKineticAssay.IsPrimaryKinetic = true;
               
                selectedKineticAssay.IsPrimaryInteraction = true;
                selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount = 3;
                selectedKineticAssay.IsAuto = true;
                selectedKineticAssay.AssociationDissociation = 1;
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(selectedKineticAssay);
                selectedKineticAssay.IsAuto = false;
            }
            // Vials are filled for every kit. Capture kits get a second fill, made after IsAuto
            // has been reset.
            MainViewModel.VMProject.CmdFillVialsKinetic.Execute(selectedKineticAssay);

            // Logs the kit change for undo only if an earlier kit value was stored under this
            // combo box's name.
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedKit", selectedKineticAssay.SelectedKit, "string", _oldValues[((RadComboBox)sender).Name]);
            }

            MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive = true;

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Acts only on the Properties tab and for assays that are not Sweep. It moves to the
        /// autosampler when the command can execute, then shows a message whenever ShouldSaveScript
        /// is false, whether or not the command ran.
        /// </summary>
        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedMainTab == "Properties" && MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type != FileType.Sweep)
            {
                if (MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(MainViewModel.VMProject.ProjectSelection.AssayCollection))
                {
                    MainViewModel.VMProject.CmdGoToAutosampler.Execute(MainViewModel.VMProject.ProjectSelection.AssayCollection);
                }
                if (!MainViewModel.VMProject.ProjectSelection.ShouldSaveScript)
                {
                    var message = "Not enough available autosampler positions. Please reduce number of samples.";
                    var caption = "Info";
                    var buttons = "OK";
                    ModernDialog.ShowMessage(message, caption, buttons);
                }
            }
        }

    }
}
