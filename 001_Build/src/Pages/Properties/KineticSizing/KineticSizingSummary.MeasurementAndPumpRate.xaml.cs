/*
 * Handles the measurement mode, pump rate, presets, auto-generate and volume-entry controls of the
 * kinetic sizing summary. Each handler applies its change to the selected kinetic sizing assay
 * under MainViewModel.VMProject.ProjectSelection and records an undo/redo entry. Edits are
 * recorded in two phases: mouse-enter or capture handlers first snapshot the current value into
 * _oldValues (keyed by control name) or _oldAffinityValues, and a later commit handler (lost
 * focus, Return key, drop-down closed, click) pairs that snapshot with the new value. Several
 * handlers find the assay whose Name matches SelectedAssay.Name and, when that match is not a
 * primary interaction, switch to its SecondaryKineticAssay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.ViewModel;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.KineticSizing
{
    public partial class KineticSizingSummary
    {
        /// <summary>
        /// Snapshots affinity values as a three-entry list in the order dissociation constant,
        /// on-rate, off-rate. A slider whose name contains "Secondary" reads the secondary assay;
        /// if there is no secondary assay, or the name lacks that word, it reads the selected
        /// assay. Both branches cast to SandwichableAssay, so any other assay type throws
        /// InvalidCastException.
        /// </summary>
        private void GetOldAffinityValue(object sender, MouseEventArgs e)
        {
            if ((sender as Slider).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
                _oldAffinityValues = new List<double> { ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay).AssayKineticsParameters.DissociationConstant,
                    ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay).AssayKineticsParameters.OnRate, ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay).AssayKineticsParameters.OffRate };
            else _oldAffinityValues = new List<double> { ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay).AssayKineticsParameters.DissociationConstant,
                    ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay).AssayKineticsParameters.OnRate, ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay).AssayKineticsParameters.OffRate };
        }

        /// <summary>
        /// Inserts or overwrites the old value under the control name, so each hover replaces the
        /// earlier snapshot. The entry is never removed here, so a later commit reuses the latest
        /// one.
        /// </summary>
        private void GetOldValue(object sender, MouseEventArgs e)
        {
            if (!_oldValues.ContainsKey(HelperForUndoRedo.GetOldName(sender, e)))
                _oldValues.Add(HelperForUndoRedo.GetOldName(sender, e), HelperForUndoRedo.GetOldValue(sender, e));
            else
                _oldValues[HelperForUndoRedo.GetOldName(sender, e)] = HelperForUndoRedo.GetOldValue(sender, e);
        }

        /// <summary>
        /// RequestBringIntoView bubbles up the WPF tree, and an enclosing ScrollViewer would scroll
        /// toward the combo box. Marking it handled keeps the view from jumping when the box gets
        /// focus or opens.
        /// </summary>
        private void ComboBox_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        private void DynamicModeCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            // Assay parameters are recalculated for the new mode before the total-time command
            // runs, so that command reads the updated values.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SetExPoParametersForKineticSizing();

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Click fires after the box has toggled: the new value is IsDynamicMode and the old
            // value its negation.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "IsDynamicMode", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsDynamicMode.ToString(), "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsDynamicMode).ToString());
        }

        private void PresetsButton_OnClick(object sender, RoutedEventArgs e)
        {
            var kineticInteractionPopup = new KineticSizingInteractionPopup();
            // ShowDialog is modal, so this handler does not return until the popup is closed.
            kineticInteractionPopup.ShowDialog();
        }

        private void AutoGenerateButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Returns early when no assay matches the selected assay's name, and again after the
            // switch to the secondary assay if that assay is null.
            var primaryInteraction = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (primaryInteraction == null)
                return;
            // Both flags are captured before primaryInteraction may be replaced by its secondary
            // assay, so they describe the matched assay. isAuto is simply the opposite of
            // isPrimary and later picks the secondary undo variant.
            var isAuto = !primaryInteraction.IsPrimaryInteraction;
            var isPrimary = primaryInteraction.IsPrimaryInteraction;
            if (!primaryInteraction.IsPrimaryInteraction)
                primaryInteraction = primaryInteraction.SecondaryKineticAssay;
            if (primaryInteraction == null)
                return;

            // Clears the concentration warnings before recalculation so that leftover messages
            // from an earlier run are not shown.
            primaryInteraction.CHighWarning = "";
            primaryInteraction.CLowWarning = "";
            primaryInteraction.CPointsWarning = "";
            // The full eight-entry snapshot is taken for a primary assay whose kit is exactly
            // "Conjugate Hybridization", or for a secondary assay whose kit contains "capture" in
            // any case. The order is IsAuto, highest concentration, association volume,
            // association time, dissociation volume, dissociation time, concentration count and
            // splitting factor. "false" is recorded as the old IsAuto. SelectedKit must not be
            // null when ToLower is reached.
            if ((isPrimary && primaryInteraction.SelectedKit == "Conjugate Hybridization") || (!isPrimary && primaryInteraction.SelectedKit.ToLower().Contains("capture")))
            {
                _oldManualValues = new List<string> { "false", primaryInteraction.AssayConcentrationParameters.ConcentrationHighest.ToString(), ((SandwichableAssay)primaryInteraction).AssociationFluidicParameters.Volume.ToString(),
                    ((SandwichableAssay)primaryInteraction).AssociationFluidicParameters.Time.ToString(), primaryInteraction.DissociationFluidicParameters.Volume.ToString(),
                    primaryInteraction.DissociationFluidicParameters.Time.ToString(), primaryInteraction.AssayConcentrationParameters.ConcentrationsCount.ToString(), primaryInteraction.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString()};
            }
            else if (isPrimary && primaryInteraction.SelectedKit.ToLower().Contains("capture"))
            {
                // A primary capture kit records only IsAuto, highest concentration and association
                // volume and time. Four empty strings pad the list to eight entries so that it
                // still lines up by index with the new-value list.
                _oldManualValues = new List<string> { "false", primaryInteraction.AssayConcentrationParameters.ConcentrationHighest.ToString(), ((SandwichableAssay)primaryInteraction).AssociationFluidicParameters.Volume.ToString(),
                    ((SandwichableAssay)primaryInteraction).AssociationFluidicParameters.Time.ToString(), "", "", "", ""};
            }

            // Auto-calculation and the plot and autosampler refresh run between the two snapshots,
            // so the new-value list below holds the computed results.
            primaryInteraction.AutoCalculateConcentrationParameters();
            UpdatePlotAndAutosampler(primaryInteraction, true);


            // If neither kit condition matches, this stays empty and no undo entry is recorded,
            // since the old snapshot would still hold whatever an earlier click left.
            var manualValue = new List<string>();
            if ((isPrimary && primaryInteraction.SelectedKit == "Conjugate Hybridization") || (!isPrimary && primaryInteraction.SelectedKit.ToLower().Contains("capture")))
            {
                // Uses the same kit conditions and entry order as the old snapshot, with the live
                // IsAuto value first.
                manualValue = new List<string> { primaryInteraction.IsAuto.ToString(), primaryInteraction.AssayConcentrationParameters.ConcentrationHighest.ToString(), ((SandwichableAssay)primaryInteraction).AssociationFluidicParameters.Volume.ToString(),
                   ((SandwichableAssay)primaryInteraction).AssociationFluidicParameters.Time.ToString(), primaryInteraction.DissociationFluidicParameters.Volume.ToString(),
                    primaryInteraction.DissociationFluidicParameters.Time.ToString(), primaryInteraction.AssayConcentrationParameters.ConcentrationsCount.ToString(), primaryInteraction.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString()};
            }
            else if (isPrimary && primaryInteraction.SelectedKit.ToLower().Contains("capture"))
            {
                manualValue = new List<string> { primaryInteraction.IsAuto.ToString(), primaryInteraction.AssayConcentrationParameters.ConcentrationHighest.ToString(), ((SandwichableAssay)primaryInteraction).AssociationFluidicParameters.Volume.ToString(),
                    ((SandwichableAssay)primaryInteraction).AssociationFluidicParameters.Time.ToString(), "", "", "", ""};
            }
            if (manualValue.Count == 0)
                return;
            // A secondary assay (isAuto true) is recorded through the Secondary variant and a
            // primary assay through the plain one. Both receive the same new and old eight-entry
            // lists.
            if (isAuto)
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeToAutoValueSecondary(MainViewModel.VMProject.ProjectSelection, primaryInteraction, "IsAuto", manualValue, "bool", _oldManualValues);
            else MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeToAutoValue(MainViewModel.VMProject.ProjectSelection, primaryInteraction, "IsAuto", manualValue, "bool", _oldManualValues);
        }

        private void MeasurementComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            // Uses FirstOrDefault and returns silently when no assay matches, unlike the pump-rate
            // handler below, which uses First.
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticSizingAssay == null)
                return;
            kineticSizingAssay.SetExPoParametersForKineticSizing();

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Records undo only when a snapshot exists under this combo box's name. The new value
            // is the combo box's displayed Text, and the type tag passed is "bool".
            if (_oldValues.ContainsKey((sender as RadComboBox).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "SelectedMeasurement", (sender as RadComboBox).Text, "bool", _oldValues[(sender as RadComboBox).Name]);
        }

        private void AdvancedButton_OnClick(object sender, RoutedEventArgs e)
        {
            var kineticSizingAdvancedPopup = new KineticSizingAdvancedPopup();
            // Opens the advanced settings as a modal dialog.
            kineticSizingAdvancedPopup.ShowDialog();
        }

        private void MeasurementComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticSizingAssay == null)
                return;

            // Switching to static mode at any temperature other than 25 turns on extra buffer for
            // both association and dissociation and then calls AddBuffer(false). The mode is read
            // from the matched assay, but the temperature and both buffer flags come from
            // SelectedKineticSizingAssay.
            if (kineticSizingAssay.SelectedMeasurement == MeasurementMode.StaticMode && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.Temperature != 25)
            {
                ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay).AddExtraBufferAssociation = true;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferDissociation = true;
                AddBuffer(false);
            }
            // Keeps the secondary assay's measurement mode the same as the primary's.
            if (kineticSizingAssay.SecondaryKineticAssay != null)
                kineticSizingAssay.SecondaryKineticAssay.SelectedMeasurement = kineticSizingAssay.SelectedMeasurement;

            // Only dynamic mode sets IsDynamicMode, and only to true. Other modes leave the flag
            // as it was.
            if (kineticSizingAssay.SelectedMeasurement == MeasurementMode.DynamicMode)
                kineticSizingAssay.IsDynamicMode = true;
        }

        private void PumpRateComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            // Ignored while the page is hidden.
            if (!IsVisible)
                return;
            // First throws InvalidOperationException when no assay name matches. IsDissRateOpened
            // is set on the matched assay before any switch to its secondary.
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            kineticSizingAssay.IsDissRateOpened = true;
            if (!kineticSizingAssay.IsPrimaryInteraction)
                kineticSizingAssay = kineticSizingAssay.SecondaryKineticAssay;
            if (kineticSizingAssay == null)
                return;
            // At temperatures other than 25, the 500, 1000, 2000 and 4000 rates are removed, and
            // an association flow above 200 is clamped in both of its fields. For example, a flow
            // of 1000 at 37 becomes 200, while a flow of 150 is left unchanged.
            if (kineticSizingAssay.SelectedTemperature.Temperature != 25)
            {
                kineticSizingAssay.PumpRateCollection.Remove(500);
                kineticSizingAssay.PumpRateCollection.Remove(1000);
                kineticSizingAssay.PumpRateCollection.Remove(2000);
                kineticSizingAssay.PumpRateCollection.Remove(4000);
                if (kineticSizingAssay.AssociationFlow > 200)
                {
                    kineticSizingAssay.AssociationFlow = 200;
                    kineticSizingAssay.AssociationFluidicParameters.Flow = 200;
                }
            }
            else
            {
                // At 25, each high rate is added back only if it is absent, so opening the list
                // repeatedly never duplicates a rate. Re-added rates go to the end of the
                // collection, so their order follows the order in which they are added here.
                if (kineticSizingAssay.PumpRateCollection.All(x => x != 500))
                    kineticSizingAssay.PumpRateCollection.Add(500);
                if (kineticSizingAssay.PumpRateCollection.All(x => x != 1000))
                    kineticSizingAssay.PumpRateCollection.Add(1000);
                if (kineticSizingAssay.PumpRateCollection.All(x => x != 2000))
                    kineticSizingAssay.PumpRateCollection.Add(2000);
                if (kineticSizingAssay.PumpRateCollection.All(x => x != 4000))
                    kineticSizingAssay.PumpRateCollection.Add(4000);
            }
        }

        private void RadMaskedTextInput_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering over a volume input takes the old-value snapshot before the user can type.
            GetOldValue(sender, e);
        }

        private void RadMaskedTextInput_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Ignored while the page is hidden.
            if (!IsVisible)
                return;
            // The control name selects the target. Primary volumes go to the selected assay, and
            // secondary volumes go to its SecondaryKineticAssay through the InSecondary variant.
            // Each entry is recorded only if a hover snapshot exists, and it is tagged "string"
            // with the input's current Text as the new value.
            if ((e.Source as RadMaskedTextInput).Name == "PrimaryAssociationVolume" && _oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "AssociationVolume", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(e.Source as RadMaskedTextInput).Name]);
            if ((e.Source as RadMaskedTextInput).Name == "PrimaryDissociationVolume" && _oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "DissociationVolume", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(e.Source as RadMaskedTextInput).Name]);

            if ((e.Source as RadMaskedTextInput).Name == "SecondaryAssociationVolume" && _oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "AssociationVolume", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(e.Source as RadMaskedTextInput).Name]);
            if ((e.Source as RadMaskedTextInput).Name == "SecondaryDissociationVolume" && _oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "DissociationVolume", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(e.Source as RadMaskedTextInput).Name]);
        }

        private void RadMaskedTextInput_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;
            // Return commits the edit: focus moves to FocusTextBox, then the lost-focus logic runs
            // directly with the same sender and the key event's Source, recording the entered
            // volume without a mouse click elsewhere.
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                RadMaskedTextInput_OnLostFocus(sender, e);
            }
        }
    }
}
