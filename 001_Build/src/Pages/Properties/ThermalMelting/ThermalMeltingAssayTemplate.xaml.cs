/*
 * Handles the user's edits to the sample rows of a thermal melting assay: deleting a sample,
 * renaming it, choosing or typing its ligand concentration and entering its molecular weight. Most
 * edits change the selected temperature assay reached through MainViewModel, then rebuild its
 * sample list with HelperForFillVialsSize.UpdateTemperatureSampleList and recalculate the total
 * time. Undo depends on a two-step order: a mouse-enter handler stores the control's current text
 * in _oldValues, and the later lost-focus handler records an undo entry with that text as the old
 * value. Pressing Return either calls the lost-focus handler directly or moves focus on to the
 * next control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.ThermalMelting
{
    public partial class TemperatureDataTemplates
    {
        /// <summary>
        /// Holds the text each control had when the mouse last entered it. The lost-focus handlers
        /// look it up by the sender's Name, so an undo entry is only recorded when the key written
        /// on mouse enter matches that name.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;

        public TemperatureDataTemplates()
        {
            InitializeComponent();
            _oldValues = new Dictionary<string, string>();
        }

        #region UndoRedo

        /// <summary>
        /// Overwrites any earlier entry for the same key, so each control keeps one entry and the
        /// most recent hover wins.
        /// </summary>
        private void GetOldValue(object sender, MouseEventArgs e)
        {
            if (_oldValues.ContainsKey(HelperForUndoRedo.GetOldName(sender, e)))
            {
                _oldValues[HelperForUndoRedo.GetOldName(sender, e)] = HelperForUndoRedo.GetOldValue(sender, e);
            }
            else
            {
                _oldValues.Add(HelperForUndoRedo.GetOldName(sender, e), HelperForUndoRedo.GetOldValue(sender, e));
            }
        }

        #endregion

        /// <summary>
        /// Removes the sample behind the clicked row, after a confirmation that only appears for a
        /// reference sample while the reference popup flag is set. It then renumbers the remaining
        /// samples, adjusts the sample count and, on a 48-position autosampler, resizes the volumes
        /// of the sample list entry with type id 8.
        /// </summary>
        private void DeleteSample(object sender, RoutedEventArgs e)
        {
            var temperatureAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;

            var selectedSample = (sender as FrameworkElement)?.DataContext as SampleSize;
            // Defaults to Yes, so a non-reference sample, or any deletion while the popup flag is
            // off, goes ahead without asking.
            var result = MessageBoxResult.Yes;

            if (selectedSample != null && selectedSample.IsReference && MainViewModel.VMProject.ProjectSelection.IsReferenceMeltingPopupVisible)
            {
                var message = "A reference sample is required to properly analyze the melting of\n" +
                                       "your sample. If you have already or are going to measure a\n" +
                                       "reference sample on the same measurement spot you can use the\n" +
                                       "data acquired in this measurement as a reference.\n\n" +


                                       "It is recommended to include a reference sample for each of your\n" +
                                       "melting assays to optimize data analysis and improve result\n" +
                                       "accuracy.\n\n" +

                                       "For more information please contact " + MainViewModel.VMProject.ProjectSelection.EmailSupport + ".\n\n" +

                                       "Are you sure you want to remove the reference sample?";

                result = FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessageWithCheckBox(message, "Remove reference", "YesNo", "Don't show again",
                    out var isChecked);

                // The state of the dialog's check box becomes the new flag value and is also
                // written to the config file as "true" or "false".
                MainViewModel.VMProject.ProjectSelection.IsReferenceMeltingPopupVisible = isChecked;
                HelperForConfigFile.SaveParamInConfigFile("IsReferenceMeltingPopupVisible", MainViewModel.VMProject.ProjectSelection.IsReferenceMeltingPopupVisible ? "true" : "false");
            }

            if (result == MessageBoxResult.Yes)
            {
                if (selectedSample != null)
                {
                    // The undo entry is recorded before the removal because it needs the sample's
                    // index, and IndexOf would return -1 once the sample has left the collection.
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeSampleInCollection(MainViewModel.VMProject.ProjectSelection, "DeleteSample", null, temperatureAssay, selectedSample, temperatureAssay.SamplesInTemperature.IndexOf(selectedSample));
                    temperatureAssay.SamplesInTemperature.Remove(selectedSample);
                    // The sample's vial goes with it; a reference has none of its own.
                    if (!selectedSample.IsReference)
                        HelperForFillVialsSize.RemoveSampleVial(temperatureAssay, selectedSample.SampleNr);

                    // Keeps only the entries with type id 8 and regenerates every other entry from
                    // SamplesInTemperature. Every handler below does the same, so each edit gives
                    // the same list. Concentration is multiplied by 1e-9, so 250 (nM) is passed as
                    // 2.5e-7.
                    HelperForFillVialsSize.UpdateTemperatureSampleList(temperatureAssay);

                    // Renumbers non-reference samples consecutively from 1, so deleting sample 2
                    // of 1, 2, 3 leaves 1, 2. The reference is skipped and keeps its own number.
                    // The vial was removed above using the old number, before this renumbering.
                    var numberOfSample = 1;
                    foreach (var temperature in temperatureAssay.SamplesInTemperature.Where(x => !x.IsReference))
                    {
                        temperature.SampleNr = numberOfSample;
                        numberOfSample++;
                    }
                }
                
                if (selectedSample != null)
                {
                    // Only non-reference samples are counted in SelectedSampleNumber. Removing a
                    // reference leaves the count unchanged.
                    if (!selectedSample.IsReference)
                    {
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedSampleNumber -= 1;
                    }
                }

                // The total time is recalculated here and again after the volumes are updated
                // below.
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                {
                    // Each sample deposits 150. With 8 samples, 1200 is at or below 1265, so the
                    // volume becomes 1215 with a dead volume of 15. With 9 samples, 1350 is above
                    // it, so the volume becomes 2850 with a dead volume of 1500.
                    var depositionVolume = temperatureAssay.SelectedSampleNumber * 150;

                    var volume = depositionVolume;
                    var deadVolume = 15;
                    switch (depositionVolume)
                    {
                        case <= 1265:
                            volume = depositionVolume + 15;
                            deadVolume = 15;
                            break;
                        case > 1265:
                            volume = depositionVolume + 1500;
                            deadVolume = 1500;
                            break;
                    }

                    // First throws if the selected assay's SampleList has no entry with type id 8.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.First(x => x.Type.Id == 8).Volume = volume;

                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.First(x => x.Type.Id == 8).InjectionVolume = depositionVolume;

                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.First(x => x.Type.Id == 8).DeadVolume = deadVolume;
                }

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

                // Sets the property to a new collection holding the same samples in the same
                // order, so its setter runs with a new instance.
                temperatureAssay.SamplesInTemperature = new ObservableCollection<SampleSize>(temperatureAssay.SamplesInTemperature);
            }
        }

        /// <summary>
        /// Rebuilds the sample list on every text change of a thermal melting assay. An empty name
        /// is skipped here; SampleLostFocus fills it in later.
        /// </summary>
        private void SampleTextChanged(object sender, RadRoutedEventArgs radRoutedEventArgs)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.ThermalMeltingFile)
            {
                var s = (sender as FrameworkElement)?.DataContext as SampleSize;

                if (s != null && !string.IsNullOrEmpty(s.Sample))
                {
                    var temperatureAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;

                    HelperForFillVialsSize.UpdateTemperatureSampleList(temperatureAssay);
                }
            }
        }

        /// <summary>
        /// Commits a renamed sample. An empty name is replaced by the selected chip's default
        /// ligand, so a sample is never left unnamed after focus leaves the control.
        /// </summary>
        private void SampleLostFocus(object sender, RoutedEventArgs e)
        {
            var sampleSize = (sender as FrameworkElement)?.DataContext as SampleSize;
            if (sampleSize != null && string.IsNullOrEmpty(sampleSize.Sample))
            {
                sampleSize.Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
            }

            if (sampleSize != null && !string.IsNullOrEmpty(sampleSize.Sample))
            {
                var temperatureAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
                // The sample's vial, of the same sample number, takes the new name, so the rack
                // holds the sample under the name the script gives it; a reference (number 0, as
                // the buffer's and the chip's vials) has none of its own.
                if (!sampleSize.IsReference)
                    foreach (var vial in temperatureAssay.VialParameters.Where(x => x.SampleNr == sampleSize.SampleNr))
                        vial.Sample = sampleSize.Sample;

                HelperForFillVialsSize.UpdateTemperatureSampleList(temperatureAssay);
            }

            // The new value recorded is the control's text, and the old value is the one captured
            // on mouse enter, stored at the sample's position in SamplesInTemperature.
            if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInCollection(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "Sample", (sender as RadMaskedTextInput).Text, "string", _oldValues[(sender as RadMaskedTextInput).Name], MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SamplesInTemperature.IndexOf(sampleSize));
            }
        }

        /// <summary>
        /// Rebuilds the options every time the list opens, from the chip's concentration list with
        /// " nM" appended, so 250 becomes "250 nM". Clearing first drops duplicates from earlier
        /// openings and any typed values added by the lost-focus handler.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            var proj = MainViewModel.VMProject.ProjectSelection;

            if (((sender as FrameworkElement)?.DataContext as SampleSize) is { } selectedSample)
            {
                selectedSample.ConcentrationLigandCollection.Clear();

                foreach (var c in proj.SelectedChip.ConcentrationList)
                {
                    selectedSample.ConcentrationLigandCollection.Add(new ConcentrationData()
                    {
                        ConcentrationWithUnit = c + " nM"
                    });
                }

                // The filled collection is reassigned as a new instance, so the property setter
                // runs, as in DeleteSample.
                selectedSample.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(selectedSample.ConcentrationLigandCollection);
            }
        }

        /// <summary>
        /// Closing the drop-down commits the choice exactly as losing focus does. The null event
        /// arguments are never read there.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            ConcentrationLigandComboBox_OnLostFocus(sender, null);
        }

        /// <summary>
        /// Commits a chosen or typed concentration. It normalises the text, adds it to the sample's
        /// options, stores it in ConcentrationEdit, pushes the number to the sizing and vial
        /// helpers, and records undo.
        /// </summary>
        private void ConcentrationLigandComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var selectedSample = (sender as FrameworkElement)?.DataContext as SampleSize;
            var selected = MainViewModel.VMProject.ProjectSelection.SelectedAssay;

            var temperatureAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;

            // Uses the old value captured on mouse enter, if any. Nothing is committed if the text
            // equals that old value, and no undo entry is recorded when none was captured.
            _oldValues.TryGetValue((sender as RadComboBox).Name, out var oldConcentration);
            if (selectedSample != null && ((RadComboBox)sender).Text != oldConcentration)
            {
                // Passed to UpdateConcentrationForSizing. It becomes false when the typed value
                // was rejected and reverted below.
                var selectedSampleChanged = true;
                var oldConcentrationRadDrop = new ConcentrationData
                {
                    SelectedStandardUnit = "nM",
                    ConcentrationWithUnit = ((RadComboBox)sender).Text
                };
                // Empty text, or text that parses to zero, is reverted to the value captured on
                // hover, or else to the first option in the list.
                if (string.IsNullOrEmpty(((RadComboBox)sender).Text) || oldConcentrationRadDrop.Concentration == 0)
                {
                    ((RadComboBox)sender).Text = !string.IsNullOrEmpty(oldConcentration) ? oldConcentration : selectedSample.ConcentrationLigandCollection.FirstOrDefault().ConcentrationWithUnit;

                    selectedSampleChanged = false;
                }

                ((RadComboBox)sender).Text = ((RadComboBox)sender).Text.Replace(",", ".");

                var concentration = new ConcentrationData
                {
                    SelectedStandardUnit = "nM",
                    ConcentrationWithUnit = ((RadComboBox)sender).Text
                };
                // The committed value is added to the options, so it shows in the list until
                // DropDownOpened clears it again.
                selectedSample.ConcentrationLigandCollection.Add(concentration);
                selectedSample.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(selectedSample.ConcentrationLigandCollection);

                selectedSample.ConcentrationEdit.ConcentrationWithUnit = concentration.ConcentrationWithUnit;
                ((RadComboBox)sender).Text = concentration.ConcentrationWithUnit;

                // Passes the number parsed from the normalised text together with the flag set
                // above.
                HelperForConcentrationCollections.UpdateConcentrationForSizing(selectedSample.ConcentrationEdit.Concentration, selectedSample, MainViewModel.VMProject.ProjectSelection, selectedSampleChanged);
                // The vial of the same sample number takes the concentration that the script draws.
                HelperForFillVialsSize.SetSampleVialConcentration(temperatureAssay, selectedSample);

                if (!string.IsNullOrEmpty(selectedSample.ConcentrationEdit.ConcentrationWithUnit))
                {
                    HelperForFillVialsSize.UpdateTemperatureSampleList(temperatureAssay);
                }

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

                // oldConcentration stays null when TryGetValue found no hover entry, so then no
                // undo entry is written.
                if (oldConcentration != null)
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInCollection(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                        "ConcentrationEdit",
                        ((RadComboBox)sender).Text, "string",
                        oldConcentration,
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SamplesInTemperature.IndexOf(selectedSample));
                }
            }

            // Runs even when the text was unchanged or no sample was bound.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Return normalises a decimal comma, so "2,5 nM" becomes "2.5 nM". It then moves keyboard
        /// focus to the next element, and leaving the control is what ends the edit; nothing is
        /// committed here.
        /// </summary>
        private void ConcentrationLigandComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((RadComboBox)sender).Text = ((RadComboBox)sender).Text.Replace(",", ".");

                var tRequest = new TraversalRequest(FocusNavigationDirection.Next);

                if (Keyboard.FocusedElement is UIElement keyboardFocus)
                {
                    keyboardFocus.MoveFocus(tRequest);
                }

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        private void ConcentrationLigandComboBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            var selectedSample = (sender as FrameworkElement)?.DataContext as SampleSize;

            var temperatureAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;

            if (selectedSample != null)
            {
                var concentration = selectedSample.Concentration;
            }
        }

        /// <summary>
        /// Captures the combo box text before editing, for the undo entry written on lost focus.
        /// </summary>
        private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// Commits a molecular weight for a thermal melting assay, rebuilds the sample list,
        /// recalculates the total time and records undo when a hover value was captured.
        /// </summary>
        private void MolecularWeightLigand_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var selectedSample = (sender as FrameworkElement)?.DataContext as SampleSize;
            var selected = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            if (selectedSample != null && selected.Type == FileType.ThermalMeltingFile)
            {
                // When the typed text parses to at least 0.001, the box is rewritten with the
                // sample's stored MolecularWeightSample, formatted through MolecularWeightData. A
                // smaller or unparsable value leaves the text as typed.
                if (new MolecularWeightData { MolecularWeightWithUnit = ( e.Source as RadMaskedTextInput).Text }.MolecularWeight >= 0.001)
                {
                    (e.Source as RadMaskedTextInput).Text = new MolecularWeightData { MolecularWeight = selectedSample.MolecularWeightSample }.MolecularWeightWithUnit;
                }

                var temperatureAssay = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;

                HelperForFillVialsSize.UpdateTemperatureSampleList(temperatureAssay);

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

                if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInCollection(
                        MainViewModel.VMProject.ProjectSelection,
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay, "MolecularWeightSample",
                        (e.Source as RadMaskedTextInput).Text, "string",
                        _oldValues[(sender as RadMaskedTextInput).Name],
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SamplesInTemperature.IndexOf(selectedSample));
                }
            }
        }

        /// <summary>
        /// Return runs the commit path without moving focus. The key event is passed on as the
        /// routed event, so e.Source is the key event's source.
        /// </summary>
        private void MolecularWeightLigand_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MolecularWeightLigand_OnLostFocus(sender, e);
            }
        }

        /// <summary>
        /// Captures the text box's value before editing, for the undo entry written on lost focus.
        /// </summary>
        private void RadMaskedTextInput_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// Return commits the sample name in place through the same path as losing focus, including
        /// the default ligand fill.
        /// </summary>
        private void SampleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SampleLostFocus(sender, e);
            }
        }
    }
}
