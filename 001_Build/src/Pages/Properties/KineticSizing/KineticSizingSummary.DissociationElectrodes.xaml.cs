/*
 * Handles edits on the kinetic sizing summary page: concentration inputs, the association-time
 * entry, and the check boxes that pick dissociation and sizing electrodes. Each handler finds the
 * working assay by matching the selected assay's name in the project's kinetic sizing collection.
 * It switches to the assay's secondary assay when the edit targets the secondary interaction or a
 * capture kit. Entered values are clamped and written back, an undo entry is recorded against
 * previously captured values, and the plot, autosampler or total time is recomputed. Electrodes
 * are held as [electrode, reference] pairs, with 0 meaning none, both in a list and in one array
 * property per electrode.
 */
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.Simulations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.ViewModel;


namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// Interaction logic for KineticSizingSummary.xaml
    /// </summary>
    public partial class KineticSizingSummary
    {
        #region EVENT 
        /// <summary>
        /// Commits and clamps a concentration count or splitting factor, records undo, then
        /// refreshes the plot. Enter in a box reaches here too, through
        /// ParameterKeyDownValueWithPoint, so e.Source must be a RadMaskedNumericInput or the casts
        /// throw.
        /// </summary>
        private void ParameterLostFocus(object sender, RoutedEventArgs e)
        {
            if (!this.IsVisible)
                return;
            // The typed value reaches the assay through the box's binding before it is read here.
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            // First throws if no kinetic assay carries the selected assay's name.
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x =>
                x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // Boxes whose name contains "Secondary" edit the secondary assay, but only when the
            // assay is not a primary interaction; otherwise they fall back to the primary assay.
            if (!kineticAssay.IsPrimaryInteraction && ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name.Contains("Secondary"))
                kineticAssay = kineticAssay.SecondaryKineticAssay;

            // Contains matches both "NumOfConcentrations" and "NumOfConcentrationsSecondary", so
            // one clamp serves both boxes.
            if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name.Contains("NumOfConcentrations"))
            {
                // Negative counts become 1. Without the 48 autosampler the cap is 12, or 11 when
                // an extra buffer association takes a slot, so 15 becomes 11 with the extra
                // buffer. With it the cap is 30.
                if (kineticAssay.AssayConcentrationParameters.ConcentrationsCount < 0)
                {
                    kineticAssay.AssayConcentrationParameters.ConcentrationsCount = 1;
                }
                else if (kineticAssay.AssayConcentrationParameters.ConcentrationsCount >
                         (kineticAssay.AddExtraBufferAssociation ? 11 : 12) &&
                         !MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                {
                    kineticAssay.AssayConcentrationParameters.ConcentrationsCount =
                        kineticAssay.AddExtraBufferAssociation ? 11 : 12;
                }
                else if (kineticAssay.AssayConcentrationParameters.ConcentrationsCount > 30 &&
                         MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                {
                    kineticAssay.AssayConcentrationParameters.ConcentrationsCount = 30;
                }

                // A count of 0 passes the clamp and forces the extra buffer association on.
                if (kineticAssay.AssayConcentrationParameters.ConcentrationsCount == 0)
                {
                    kineticAssay.AddExtraBufferAssociation = true;
                }

                ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text =
                    kineticAssay.AssayConcentrationParameters.ConcentrationsCount.ToString();
            }

            if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name.Contains("IncrementTextBox"))
            {
                // The largest factor that still keeps the lowest step at or above the minimum
                // concentration is the (count-1)th root of highest/minimum, rounded to one
                // decimal. If highest is 1000 times the minimum and count is 4, the root is 10.0.
                // With a count of 1 the exponent divides by zero and becomes infinity.
                var maxSplittingFactor = Math.Round(Math.Pow(kineticAssay.AssayConcentrationParameters.ConcentrationHighest / BioPhysics.CONCENTRATION_MINIMUM,
                    1.0 / (kineticAssay.AssayConcentrationParameters.ConcentrationsCount - 1)), 1);
                if (kineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor > maxSplittingFactor)
                {
                    kineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = maxSplittingFactor;
                }

                // The floor of 1 runs after the cap, so it wins when the cap computes below 1.
                if (kineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor < 1)
                {
                    kineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = 1;
                }

                ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text =
                    kineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString();
            }

            // Exact name matches pick the undo target. An entry is recorded only when an old value
            // was captured for the box, and the new value is the clamped text.
            if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name == "NumOfConcentrations" &&
                _oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedNumericInput)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "AssayConcentrationParameters.ConcentrationsCount",
                    ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text, "int",
                    _oldValues[((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name]);
            }

            if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name == "IncrementTextBox" &&
                _oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedNumericInput)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay,
                    "AssayConcentrationParameters.ConcentrationSplittingFactor", ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text,
                    "double", _oldValues[((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name]);
            }

            // Secondary edits are logged against the selected assay's secondary assay through the
            // secondary undo variant.
            if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name == "NumOfConcentrationsSecondary" &&
                _oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedNumericInput)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay,
                    "AssayConcentrationParameters.ConcentrationsCount", ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text, "int",
                    _oldValues[((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name]);
            }

            if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name == "IncrementTextBoxSecondary" &&
                _oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedNumericInput)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay,
                    "AssayConcentrationParameters.ConcentrationSplittingFactor", ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text,
                    "double", _oldValues[((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name]);
            }

            // The lookup is repeated, so the refresh always receives the primary assay even after
            // a secondary box was edited.
            var kineticAssay1 = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x =>
                x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            UpdatePlotAndAutosampler(kineticAssay1, true);
        }

        /// <summary>
        /// Enter runs the same commit, clamp and undo path as leaving the box; other keys do
        /// nothing here.
        /// </summary>
        private void ParameterKeyDownValueWithPoint(object sender, KeyEventArgs e)
        {
            if (!this.IsVisible)
                return;

            if (e.Key == Key.Return)
            {
                ParameterLostFocus(sender, e);
            }
        }

        /// <summary>
        /// Runs on load even when hidden, and quietly does nothing when no assay is selected or
        /// none of that name exists. It fills the kit list before the plot and autosampler are
        /// drawn.
        /// </summary>
        private void KineticSizingSummary_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null)
                return;
            // FirstOrDefault is checked first so that the First below cannot throw.
            var assayPrimaryExists =
                MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x =>
                    x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assayPrimaryExists == null)
                return;
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x =>
                x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            FillKitCollection(kineticAssay);
            UpdatePlotAndAutosampler(kineticAssay, false);
        }

        /// <summary>
        /// Maps the association-only flag to AssociationDissociation, 0 for association only and 1
        /// otherwise, then recomputes the total time.
        /// </summary>
        private void IsAssociationOnly(KineticSizingAssay kineticSizingAssay)
        {
            if (!this.IsVisible)
                return;

            kineticSizingAssay.AssociationDissociation = kineticSizingAssay.IsAssociationOnly ? 0 : 1;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
        /// <summary>
        /// Recomputes ligand time plots after a manual association time change and merges secondary
        /// samples into the primary sample list when the secondary assay was used.
        /// </summary>
        private void AssociationTimeManualChanged()
        {
            if (!this.IsVisible)
                return;

            var kineticSizingAssay =
                MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x =>
                    x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            
            // Both lookups return the same assay. One of them keeps the primary while the other
            // may be swapped for the secondary.
            var kineticAssay =
                MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x =>
                    x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            // Nothing is recalculated for an assay without samples.
            if (kineticSizingAssay == null || kineticAssay == null || kineticAssay.SampleList.Count <= 0)
                return;
            // Set to true when the secondary assay is used, in spite of its name; it decides
            // whether samples are merged below.
            var isPrimaryInteraction = false;
            if (!kineticAssay.IsPrimaryInteraction)
            {
                kineticAssay = kineticAssay.SecondaryKineticAssay;
                isPrimaryInteraction = true;
            }
            // The plot command receives the secondary assay when the assay is not a primary
            // interaction.
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kineticAssay);

            if (isPrimaryInteraction)
            {
                // Samples whose type Id is 5 are removed and the secondary list is appended, so
                // repeated calls replace rather than duplicate those samples. A new collection is
                // assigned rather than changing the old one.
                kineticSizingAssay.SampleList = new ObservableCollection<AssaySample>(kineticSizingAssay.SampleList.Where(x => x.Type.Id != 5));
                foreach (var variable in kineticSizingAssay.SecondaryKineticAssay.SampleList)
                {
                    kineticSizingAssay.SampleList.Add(variable);
                }
            }

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
        /// <summary>
        /// Enter moves focus to FocusTextBox, taking it off the edited box, before the lost-focus
        /// handler runs.
        /// </summary>
        private void AssociationManualModeTimeChanged(object sender, KeyEventArgs e)
        {
            if (!this.IsVisible)
                return;

            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                AssociationManualModeTimeChangedLostFocus(sender, e);
            }

        }
        /// <summary>
        /// The assay counts as association only when no electrode has a dissociation selection,
        /// i.e. every one of the six arrays has 0 in its electrode slot. IsAssociationOnly then
        /// applies the flag, but only while the page is visible.
        /// </summary>
        private void UpdateIsAssocOnly(KineticSizingAssay selectedKineticSizingAssay)
        {
            if (selectedKineticSizingAssay.Electrode1Diss[0] == 0 &&
                selectedKineticSizingAssay.Electrode2Diss[0] == 0 &&
                selectedKineticSizingAssay.Electrode3Diss[0] == 0 &&
                selectedKineticSizingAssay.Electrode4Diss[0] == 0 &&
                selectedKineticSizingAssay.Electrode5Diss[0] == 0 &&
                selectedKineticSizingAssay.Electrode6Diss[0] == 0)
            {
                selectedKineticSizingAssay.IsAssociationOnly = true;
            }
            else
            {
                selectedKineticSizingAssay.IsAssociationOnly = false;
            }

            IsAssociationOnly(
                selectedKineticSizingAssay);
        }
        /// <summary>
        /// Turns sizing off when no sizing electrode is chosen, keeping the previous flag in
        /// IsSizingOld, and restores it on the first electrode selection.
        /// </summary>
        private void UpdateIsSizing()
        {
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x =>
                x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            // The old flag is saved before sizing is cleared so that it can be restored later.
            if (!kineticAssay.ElectrodeNrSize.Any())
            {
                kineticAssay.IsSizingOld = kineticAssay.IsSizing;
                kineticAssay.IsSizing = false;
            }

            // If both branches run in one call, the saved flag is restored at once and IsSizing
            // ends up unchanged.
            if (_isFirstSelectedElectrode)
            {
                kineticAssay.IsSizing = kineticAssay.IsSizingOld;
                _isFirstSelectedElectrode = false;
            }

            IsAssociationOnly(kineticAssay);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Each electrode gets its own fresh {0, 0} array, so later in-place changes to one array
        /// do not affect the others.
        /// </summary>
        private void DeselectAllDissElectrodes(KineticSizingAssay kineticAssay)
        {
            kineticAssay.Electrode1Diss = new[] { 0, 0 };
            kineticAssay.Electrode2Diss = new[] { 0, 0 };
            kineticAssay.Electrode3Diss = new[] { 0, 0 };
            kineticAssay.Electrode4Diss = new[] { 0, 0 };
            kineticAssay.Electrode5Diss = new[] { 0, 0 };
            kineticAssay.Electrode6Diss = new[] { 0, 0 };
        }
        /// <summary>
        /// Toggling a dissociation electrode check box. Checking makes that electrode the only
        /// selection; unchecking removes it and its orphan reference. The pair list and
        /// per-electrode arrays are updated, undo is recorded, and the plot is refreshed.
        /// </summary>
        private void electrodeDiss_OnClick(object sender, RoutedEventArgs e)
        {
            if (!this.IsVisible)
                return;

            var checkBox = sender as CheckBox;
            if (checkBox == null)
                return;

            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x =>
                x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            // Capture kits keep their dissociation electrodes on the secondary assay.
            if (kineticAssay.SelectedKit.ToLower().Contains("capture"))
            {
                kineticAssay = kineticAssay.SecondaryKineticAssay;
            }

            if (kineticAssay == null)
                return;

            var checkBoxState = new[] { 0, 0 };
            var electrodeNr = 1;
            // The first digit from 1 to 6 found in the box's name gives the electrode, tested in
            // that order, so "Electrode3Diss" gives 3. A name with no such digit falls back to 1.
            if (checkBox.Name.Contains("1"))
                electrodeNr = 1;
            else if (checkBox.Name.Contains("2"))
                electrodeNr = 2;
            else if (checkBox.Name.Contains("3"))
                electrodeNr = 3;
            else if (checkBox.Name.Contains("4"))
                electrodeNr = 4;
            else if (checkBox.Name.Contains("5"))
                electrodeNr = 5;
            else if (checkBox.Name.Contains("6"))
                electrodeNr = 6;

            // Checking is exclusive: every electrode array is reset and the list holds only
            // [electrodeNr, 0].
            if (checkBox.IsChecked.Value)
            {
                DeselectAllDissElectrodes(kineticAssay);
                kineticAssay.ElectrodeNrDiss.Clear();
                kineticAssay.ElectrodeNrDiss.Add(new[] { electrodeNr, 0 });
                checkBoxState = new[] { electrodeNr, 0 };
            }
            else
            {
                // Removes the unchecked electrode's own entries. Entries with electrode 0 that
                // point at it are dropped only when no real electrode still uses it as reference.
                for (int i = 0; i < kineticAssay.ElectrodeNrDiss.Count; i++)
                {
                    if (kineticAssay.ElectrodeNrDiss[i][0] == electrodeNr)
                    {
                        kineticAssay.ElectrodeNrDiss.RemoveAt(i);
                    }

                    if (kineticAssay.ElectrodeNrDiss.Any(x => x[0] != 0 && x[1] == electrodeNr) == false)
                    {
                        if (kineticAssay.ElectrodeNrDiss.Any(x => x[0] == 0 && x[1] == electrodeNr))
                        {
                            // The loop breaks right after Remove, because changing a list while a
                            // foreach enumerates it throws.
                            foreach (var variable in kineticAssay.ElectrodeNrDiss)
                            {
                                if (variable[0] == 0 && variable[1] == electrodeNr)
                                {
                                    kineticAssay.ElectrodeNrDiss.Remove(variable);
                                    break;
                                }
                            }
                        }
                    }
                }

                checkBoxState = new[] { 0, 0 };
            }

            // The same name test as above picks which electrode array receives the new state.
            if (checkBox.Name.Contains("1"))
                kineticAssay.Electrode1Diss = checkBoxState;
            else if (checkBox.Name.Contains("2"))
                kineticAssay.Electrode2Diss = checkBoxState;
            else if (checkBox.Name.Contains("3"))
                kineticAssay.Electrode3Diss = checkBoxState;
            else if (checkBox.Name.Contains("4"))
                kineticAssay.Electrode4Diss = checkBoxState;
            else if (checkBox.Name.Contains("5"))
                kineticAssay.Electrode5Diss = checkBoxState;
            else if (checkBox.Name.Contains("6"))
                kineticAssay.Electrode6Diss = checkBoxState;

            // A new list is assigned rather than the same one being changed in place.
            kineticAssay.ElectrodeNrDiss = new List<int[]>(kineticAssay.ElectrodeNrDiss);
            UpdateIsAssocOnly(kineticAssay);
            // Placeholder [0, 0] pairs are dropped from the stored selection and from the old
            // value used for undo, so both sides of the undo entry compare alike.
            kineticAssay.ElectrodeNrDiss =
                new List<int[]>(kineticAssay.ElectrodeNrDiss.Where(x => x[0] != 0 || x[1] != 0));

            _oldElectrodeDissValue =
                new List<int[]>(_oldElectrodeDissValue.Where(x => x[0] != 0 || x[1] != 0));

            // Capture kits log the change against the secondary assay; otherwise the change is
            // logged against the selected assay.
            if (kineticAssay.SelectedKit.ToLower().Contains("capture"))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeDissElectrodeSecondaryValue(
                    MainViewModel.VMProject.ProjectSelection, kineticAssay, "ElectrodeDiss",
                    kineticAssay.ElectrodeNrDiss, "listarrayint", _oldElectrodeDissValue);
            }
            else
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "ElectrodeDiss", kineticAssay.ElectrodeNrDiss, "listarrayint", _oldElectrodeDissValue);
            }

            // Unlike the drop handlers, a click also refreshes the plot and autosampler.
            UpdatePlotAndAutosampler(kineticAssay, true);
        }

        /// <summary>
        /// Despite its name, this takes mouse button arguments. A right-button press on an
        /// electrode check box starts a move drag whose data is the box's Content, which the drop
        /// handlers below read as text.
        /// </summary>
        private void Electrode_OnMouseMove(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsVisible)
                return;

            if (e.RightButton == MouseButtonState.Pressed)
            {
                var checkBox = sender as CheckBox;
                if (checkBox == null)
                    return;
                // The drop handlers use only the first character, so content "3" makes electrode 3
                // the reference.
                var label = new DataObject(checkBox.Content);
                DragDrop.DoDragDrop(checkBox, label, DragDropEffects.Move);
            }
        }
        /// <summary>
        /// Dropping one electrode onto another's dissociation box makes the dropped one its
        /// reference, so the pair becomes [target, dropped].
        /// </summary>
        private void ElectrodeDiss_OnDrop(object sender, DragEventArgs e)
        {
            if (!this.IsVisible)
                return;

            // The dropped electrode becomes the reference. Only the first character of the text is
            // parsed as a digit; a payload that is no string or does not start with a digit, such
            // as a file or text dropped from another application, is ignored.
            var dragText = e.Data.GetData(typeof(String)) as String;
            if (String.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            var refElectrodeChar = dragText[0];
            // A single digit character converts to its value, e.g. '4' gives 4.
            var refElectrode = Convert.ToInt16(Char.ToString(refElectrodeChar));
            var exist = false;
            var checkBox = sender as CheckBox;
            if (checkBox == null)
                return;

            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x =>
                x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (kineticAssay.SelectedKit.ToLower().Contains("capture"))
            {
                kineticAssay = kineticAssay.SecondaryKineticAssay;
            }
            if (kineticAssay == null)
                return;
          
            var electrodeNr = 1;
            var checkBoxState = new[] { 0, 0 };

            if (checkBox.Name.Contains("1"))
                electrodeNr = 1;
            else if (checkBox.Name.Contains("2"))
                electrodeNr = 2;
            else if (checkBox.Name.Contains("3"))
                electrodeNr = 3;
            else if (checkBox.Name.Contains("4"))
                electrodeNr = 4;
            else if (checkBox.Name.Contains("5"))
                electrodeNr = 5;
            else if (checkBox.Name.Contains("6"))
                electrodeNr = 6;

            // The link is made only when reference and target differ, the reference does not
            // itself already have a reference, and no pair already uses the target as reference.
            // Otherwise the drop changes nothing and no undo or time update runs.
            if (refElectrode != electrodeNr && !kineticAssay.ElectrodeNrDiss.Any(x => x[0] == refElectrode && x[1] != 0) && (kineticAssay.ElectrodeNrDiss.All(x => x[1] != electrodeNr)))
            {
                // An existing pair for the target keeps its slot and has its reference replaced in
                // place. With [[2, 0]] and "4" dropped on electrode 2, the list becomes [[2, 4]].
                for (var i = 0; i < kineticAssay.ElectrodeNrDiss.Count; i++)
                {
                    if (kineticAssay.ElectrodeNrDiss[i][0] == electrodeNr)
                    {
                        exist = true;
                        kineticAssay.ElectrodeNrDiss[i][1] = refElectrode;
                        checkBoxState = new[] { electrodeNr, refElectrode };
                    }
                }

                // A target not yet in the list is added as [target, reference], even if it had not
                // been checked.
                if (!exist)
                {
                    kineticAssay.ElectrodeNrDiss.Add(new[] { electrodeNr, refElectrode });
                    checkBoxState = new[] { electrodeNr, refElectrode };
                }

                if (checkBox.Name.Contains("1"))
                    kineticAssay.Electrode1Diss = checkBoxState;
                else if (checkBox.Name.Contains("2"))
                    kineticAssay.Electrode2Diss = checkBoxState;
                else if (checkBox.Name.Contains("3"))
                    kineticAssay.Electrode3Diss = checkBoxState;
                else if (checkBox.Name.Contains("4"))
                    kineticAssay.Electrode4Diss = checkBoxState;
                else if (checkBox.Name.Contains("5"))
                    kineticAssay.Electrode5Diss = checkBoxState;
                else if (checkBox.Name.Contains("6"))
                    kineticAssay.Electrode6Diss = checkBoxState;

                // Runs after the pair and the target's array are set.
                SetElectrodeAsReferenceDiss(kineticAssay, refElectrode);

                // A new list is assigned and the total time recomputed; unlike the click handler,
                // no undo entry is recorded here.
                kineticAssay.ElectrodeNrDiss = new List<int[]>(kineticAssay.ElectrodeNrDiss);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Handles drops for sizing electrodes the same way as dissociation drops, using
        /// ElectrodeNrSize and the Size arrays, and without switching to the secondary assay for
        /// capture kits.
        /// </summary>
        private void ElectrodeSize_OnDrop(object sender, DragEventArgs e)
        {
            if (!this.IsVisible)
                return;

            var dragText = e.Data.GetData(typeof(String)) as String;
            if (String.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
                return;
            var refElectrodeChar = dragText[0];
            var refElectrode = Convert.ToInt16(Char.ToString(refElectrodeChar));
            var exist = false;
            var checkBox = sender as CheckBox;
            if (checkBox == null)
                return;

            // First throws when no assay matches the selected name.
            var kineticAssay =
                MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x =>
                    x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            
            if(kineticAssay == null)
                return;

            var electrodeNr = 1;
            var checkBoxState = new[] { 0, 0 };

            if (checkBox.Name.Contains("1"))
                electrodeNr = 1;
            else if (checkBox.Name.Contains("2"))
                electrodeNr = 2;
            else if (checkBox.Name.Contains("3"))
                electrodeNr = 3;
            else if (checkBox.Name.Contains("4"))
                electrodeNr = 4;
            else if (checkBox.Name.Contains("5"))
                electrodeNr = 5;
            else if (checkBox.Name.Contains("6"))
                electrodeNr = 6;

            // The same three conditions as for dissociation, applied to the sizing pairs: distinct
            // electrodes, the reference is not itself linked, and the target is nobody's
            // reference.
            if (refElectrode != electrodeNr && !kineticAssay.ElectrodeNrSize.Any(x => x[0] == refElectrode && x[1] != 0) && (kineticAssay.ElectrodeNrSize.All(x => x[1] != electrodeNr)))
            {
                for (var i = 0; i < kineticAssay.ElectrodeNrSize.Count; i++)
                {
                    if (kineticAssay.ElectrodeNrSize[i][0] == electrodeNr)
                    {
                        exist = true;
                        kineticAssay.ElectrodeNrSize[i][1] = refElectrode;
                        checkBoxState = new[] { electrodeNr, refElectrode };
                    }
                }

                if (!exist)
                {
                    kineticAssay.ElectrodeNrSize.Add(new[] { electrodeNr, refElectrode });
                    checkBoxState = new[] { electrodeNr, refElectrode };
                }

                if (checkBox.Name.Contains("1"))
                    kineticAssay.Electrode1Size = checkBoxState;
                else if (checkBox.Name.Contains("2"))
                    kineticAssay.Electrode2Size = checkBoxState;
                else if (checkBox.Name.Contains("3"))
                    kineticAssay.Electrode3Size = checkBoxState;
                else if (checkBox.Name.Contains("4"))
                    kineticAssay.Electrode4Size = checkBoxState;
                else if (checkBox.Name.Contains("5"))
                    kineticAssay.Electrode5Size = checkBoxState;
                else if (checkBox.Name.Contains("6"))
                    kineticAssay.Electrode6Size = checkBoxState;

                SetElectrodeAsReferenceSize(kineticAssay, refElectrode);

                kineticAssay.ElectrodeNrSize = new List<int[]>(kineticAssay.ElectrodeNrSize);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        #endregion

    }
}
