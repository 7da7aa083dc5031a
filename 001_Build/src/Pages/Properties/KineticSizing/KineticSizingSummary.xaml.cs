/*
 * Code-behind for a kinetic sizing summary view that turns edits to kinetic parameters, chart
 * double-clicks and electrode check boxes into changes on the selected KineticSizingAssay, and
 * records those changes for undo and redo. The handlers that change data find the selected assay
 * by name in the project selection's KineticSizingAssayCollection. The affinity handlers switch to
 * its SecondaryKineticAssay when the assay is not the primary interaction. Slider moves only raise
 * the shared _sliderValueChanged flag, and the values are committed later, on mouse release, focus
 * loss or Return, so a drag is handled once rather than on every step. Electrode choices are
 * stored on the assay as lists of two-element int arrays, where {0,0} marks an empty slot, and the
 * total time is recomputed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Converter;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    ///     Interaction logic for KineticSizingSummary.xaml
    /// </summary>
    public partial class KineticSizingSummary : UserControl
    {
        /// <summary>
        /// Set by any of the six sliders and cleared after a commit, so the commit handlers run
        /// only after a real slider change.
        /// </summary>
        private bool _sliderValueChanged;
        private bool _busy;
        private bool _isFirstSelectedElectrode;
        private readonly Dictionary<string, string> _oldValues;
        /// <summary>
        /// Previous association electrode list, passed to the undo stack as the old value once its
        /// {0,0} entries are filtered out.
        /// </summary>
        private List<int[]> _oldElectrodeValue;
        private List<int[]> _oldElectrodeSizingValue;
        private List<int[]> _oldElectrodeDissValue;
        /// <summary>
        /// Previous Kd, kon and koff values, in that order, passed to the undo stack as the state
        /// before an affinity change.
        /// </summary>
        private List<double> _oldAffinityValues;
        private List<string> _oldManualValues;

        /// <summary>
        /// Captures a plain decimal number with an optional fraction, for example "2" or "2.50";
        /// there is no sign and no leading dot.
        /// </summary>
        private const string VALUE_REGEX = @"(?<value>\d+(\.\d+)?)";
        /// <summary>
        /// Not a complete pattern on its own: its closing parentheses end the groups opened in
        /// ValidationRegexForKineticParameters, which make the whole exponent part optional.
        /// </summary>
        private const string EXPONENT_REGEX = @"(?<exponent>[+-]?\d{1,2}))?)";

        public string ValidationRegexForAssociationAndDissociationVolume
        {
            // Each of these properties exposes the pattern string of the matching converter, so
            // the view validates input with the same rules used for conversion.
            get { return ConvertVolumeToStringWithUnit.ValidationRegex; }
        }

        public string ValidationRegexForAssociationAndDissociationTime
        {
            get { return ConvertTimeToStringWithUnit.ValidationRegex; }
        }

        public string ValidationRegexForConcentrationHighest
        {
            get { return ConvertConcentrationToStringWithUnit.ValidationRegex; }
        }

        public static string MolecularWeightValidationRegex
        {
            // Regex.ToString returns the pattern the regex was built from, so this yields the
            // pattern text and not a match result.
            get { return MolecularWeightData.RegexMain.ToString(); }
        }

        public string ValidationRegexForMolecularWeight
        {
            // Instance accessor that returns the same pattern as the static property.
            get { return MolecularWeightValidationRegex; }
        }

        public string ValidationRegexForName
        {
            get
            {
                // Accepts one or more ASCII letters, digits or the listed symbols, so an empty
                // name never matches; building a Regex first makes an invalid pattern fail here.
                var regex = new Regex(@"^[a-zA-Z0-9-_+ ]+$");
                return regex.ToString();
            }
        }

        public string ValidationRegexForKineticParameters
        {
            get
            {
                // The combined pattern is ^value\s*(([Ee]exponent)?)$. For example, "1.5E-3"
                // matches with value 1.5 and exponent -3, "12" matches without an exponent, and
                // "1e123" fails because the exponent allows at most two digits.
                var regex = new Regex("^" + VALUE_REGEX + @"\s*(([Ee]" + EXPONENT_REGEX + "$");
                return regex.ToString();
            }
        }

        public KineticSizingSummary()
        {
            InitializeComponent();

            _sliderValueChanged = false;
            _isFirstSelectedElectrode = false;
            _busy = false;

            _oldValues = new Dictionary<string, string>();
        }

        private void UpdatePlotAndAutosampler(KineticSizingAssay kineticSizingAssay, bool updateExcitationPower = false)
        {
            // Looks up the stored assay by name; if there is no match, nothing is computed.
            var assayInCollection = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection
                .FirstOrDefault(x => x.Name == kineticSizingAssay.Name);
            if (assayInCollection == null) return;

            // Plots are computed for the assay that was passed in, while vials are filled for the
            // instance found in the collection.
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kineticSizingAssay);

            // The kit test ignores case, so any kit name containing "capture" in any casing takes
            // this branch, but only when a secondary assay exists.
            if (assayInCollection.SelectedKit.ToLower().Contains("capture") && (kineticSizingAssay.SecondaryKineticAssay != null))
            {
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kineticSizingAssay.SecondaryKineticAssay);
                // Rebuilds the sample list without samples whose type Id is 5 and then appends the
                // secondary assay's samples. The list is replaced by a new collection, not edited
                // in place.
                kineticSizingAssay.SampleList =
                    new ObservableCollection<AssaySample>(kineticSizingAssay.SampleList.Where(x => x.Type.Id != 5));
                foreach (var analyte in kineticSizingAssay.SecondaryKineticAssay.SampleList)
                {
                    kineticSizingAssay.SampleList.Add(analyte);
                }
            }
            // Runs after the sample lists are merged, so the vial step sees the combined list.
            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(assayInCollection);

            if (updateExcitationPower) kineticSizingAssay.SetExPoParametersForKineticSizing();
            // Total time is recomputed last, after plots, vials and the optional excitation power
            // update.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
 
        private void UIElement_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible) return;

            // Reads the live keyboard state rather than e.Key. Moving focus to the chart takes
            // focus away from the edited control, which raises that control's LostFocus handler.
            if (Keyboard.IsKeyDown(Key.Return))
            {
                LigandsTimeChartAssociation.Focus();
            }
        }

        private void SliderMouseUp_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_sliderValueChanged)
            {
                // A single commit per drag: value changes during the drag only set the flag, and
                // the recalculation runs here on release.
                ActualizePlotsAfterAffinityValueChanged();
                _sliderValueChanged = false;
            }         
        }

        private void KineticParameters_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Without a prior slider change this handler does nothing, so leaving a box unchanged
            // records no undo step.
            if (_sliderValueChanged)
            {
                if (!IsVisible) return;

                var assayInCollection =
                    MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                        x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
                if (assayInCollection == null) return;

                // A non-primary assay edits its secondary assay's parameters; if there is none,
                // the handler stops.
                if (!assayInCollection.IsPrimaryInteraction) assayInCollection = assayInCollection.SecondaryKineticAssay;
                if (assayInCollection == null) return;

                // Expects the sender to be a RadMaskedTextInput. The target parameter is chosen by
                // a substring of the control name, for example a name containing "KonTextBox" sets
                // OnRate.
                var rtb = (sender as RadMaskedTextInput);
                var rtbName = rtb.Name;
                double val;
                // Parses with the current culture. If parsing fails, no parameter changes, but the
                // charts are still reset and an undo entry is still recorded.
                if (double.TryParse(rtb.Text, out val))
                {
                    if (rtbName.Contains("KdTextBox"))
                        assayInCollection.AssayKineticsParameters.DissociationConstant = val;
                    else if (rtbName.Contains("KonTextBox"))
                        assayInCollection.AssayKineticsParameters.OnRate = val;
                    else if (rtbName.Contains("KoffTextBox"))
                        assayInCollection.AssayKineticsParameters.OffRate = val;
                }

                ActualizePlotsAfterAffinityValueChanged();
                _sliderValueChanged = false;
            }
        }

        private void KineticParameters_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return reuses the focus-loss commit path, so both routes share the flag check
                // and the reset.
                KineticParameters_OnLostFocus(sender, e);
            }
        }

        private void KdSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Each slider handler only marks a change; the commit happens in the mouse-up or
            // focus-loss handlers.
            _sliderValueChanged = true;
        }

        private void KonSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        private void KoffSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }
        private void KdSlider2_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        private void KonSlider2_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        private void KoffSlider2_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        private void ActualizePlotsAfterAffinityValueChanged()
        {
            if (!IsVisible) return;

            var assayInCollection =
                MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                    x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assayInCollection == null) return;

            // Whether the selected assay is secondary must be captured before assayInCollection is
            // swapped, because later steps use it to pick the charts and the undo method.
            var secondaryValue = !assayInCollection.IsPrimaryInteraction;
            if (!assayInCollection.IsPrimaryInteraction) assayInCollection = assayInCollection.SecondaryKineticAssay;
            if (assayInCollection == null) return;

            HelperForUndoRedo.CheckIfDefinedProteinForKinetics(assayInCollection);

            //undozoom
            if (secondaryValue)
            {
                // Resets zoom and pan on both charts of the affected pair, so the association and
                // dissociation views stay aligned.
                UndoZoom(LigandsTimeChartAssociationSecondary);
                UndoZoom(LigandsTimeChartDissociationSecondary);
            }
            else
            {
                UndoZoom(LigandsTimeChartAssociation);
                UndoZoom(LigandsTimeChartDissociation);
            }

            // AFFINITY UNDO/REDO SET NEW VALUES
            var oldAffinityValues = new List<double>
            {
                assayInCollection.AssayKineticsParameters.DissociationConstant,
                assayInCollection.AssayKineticsParameters.OnRate,
                assayInCollection.AssayKineticsParameters.OffRate
            };

            if (secondaryValue)
            {
                // Secondary and primary changes go through separate undo methods. Each receives
                // the current values together with the earlier _oldAffinityValues, and the
                // "double" tag.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeAffinitySecondaryValue(
                    MainViewModel.VMProject.ProjectSelection, assayInCollection, "Kd,kon,koff", oldAffinityValues,
                    "double",
                    _oldAffinityValues);
            }
            else
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeAffinityValue(
                    MainViewModel.VMProject.ProjectSelection, assayInCollection, "Kd,kon,koff", oldAffinityValues,
                    "double",
                    _oldAffinityValues);
            }
        }

        private void LigandsTimeChartAssociationSecondary_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible) return;
            // Double-clicking either chart of a pair resets both charts in that pair.
            UndoZoom(this.LigandsTimeChartAssociationSecondary);
            UndoZoom(this.LigandsTimeChartDissociationSecondary);
        }

        private void LigandsTimeChartDissociationSecondary_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible) return;
            UndoZoom(this.LigandsTimeChartAssociationSecondary);
            UndoZoom(this.LigandsTimeChartDissociationSecondary);
        }

        private void LigandsTimeChartAssociation_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible) return;

            UndoZoom(this.LigandsTimeChartAssociation);
            UndoZoom(this.LigandsTimeChartDissociation);
        }

        private void LigandsTimeChartDissociation_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible) return;

            UndoZoom(this.LigandsTimeChartAssociation);
            UndoZoom(this.LigandsTimeChartDissociation);
        }

        private static void UndoZoom(RadCartesianChart chart)
        {
            // A zoom of (1,1) with a pan offset of (0,0) restores the chart's unzoomed, unpanned
            // view.
            chart.Zoom = new Size(1, 1);
            chart.PanOffset = new Point(0, 0);
        }

        private void DeselectAllElectrodes()
        {
            // First throws if no assay in the collection has the selected name.
            var assay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // A new int[2] is {0,0}, which marks a slot as unselected; such entries are filtered
            // out of the electrode lists.
            assay.Electrode1 = new int[2];
            assay.Electrode2 = new int[2];
            assay.Electrode3 = new int[2];
            assay.Electrode4 = new int[2];
            assay.Electrode5 = new int[2];
            assay.Electrode6 = new int[2];
        }

        private void electrodeAssociation_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            var cb = (sender as CheckBox);
            if (cb == null) return;

            var assay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null) return;

            // Default {0,0}, the unselected state, unless the check branch below replaces it.
            var electrodeValue = new int[] {0, 0};

            // IsChecked already holds the new state after a click. Unchecking the only selected
            // electrode puts its slot back to {n,0} and returns early, so at least one electrode
            // stays selected and no undo step is recorded.
            if (!cb.IsChecked.Value && assay.ElectrodeNr.Count == 1)
            {
                // Names are tested for "1" to "6" in that order, so a name that contains more than
                // one of these digits maps to the first one found.
                if (cb.Name.Contains("1"))
                    assay.Electrode1 = new[] {1, 0};
                else if (cb.Name.Contains("2"))
                    assay.Electrode2 = new[] {2, 0};
                else if (cb.Name.Contains("3"))
                    assay.Electrode3 = new[] {3, 0};
                else if (cb.Name.Contains("4"))
                    assay.Electrode4 = new[] {4, 0};
                else if (cb.Name.Contains("5"))
                    assay.Electrode5 = new[] {5, 0};
                else if (cb.Name.Contains("6")) assay.Electrode6 = new[] { 6, 0 };

                return;
            }

            // The electrode number is taken from the check box name, and 1 is used when no digit
            // from 1 to 6 is found.
            var comesFromElectrodeNr = 1;
            if (cb.Name.Contains("1"))
            {
                comesFromElectrodeNr = 1;
            }
            else if (cb.Name.Contains("2"))
            {
                comesFromElectrodeNr = 2;
            }
            else if (cb.Name.Contains("3"))
            {
                comesFromElectrodeNr = 3;
            }
            else if (cb.Name.Contains("4"))
            {
                comesFromElectrodeNr = 4;
            }
            else if (cb.Name.Contains("5"))
            {
                comesFromElectrodeNr = 5;
            }
            else if (cb.Name.Contains("6"))
            {
                comesFromElectrodeNr = 6;
            }

            // Checking a box while any electrode is listed makes it the only selection. For
            // example, with [[2,0]] listed, checking electrode 4 clears every slot and leaves
            // [[4,0]].
            if (cb.IsChecked.Value && assay.ElectrodeNr.Any())
            {
                DeselectAllElectrodes();
                assay.ElectrodeNr.Clear();
                assay.ElectrodeNr.Add(new[] {comesFromElectrodeNr, 0});
                electrodeValue = new[] {comesFromElectrodeNr, 0};
            }
            else
            {
                // Removes this electrode's entries whose first element is the electrode number. If
                // no entry {x,n} with a nonzero x remains, it also removes the first {0,n} entry.
                for (int i = 0; i < assay.ElectrodeNr.Count; i++)
                {
                    if (assay.ElectrodeNr[i][0] == comesFromElectrodeNr)
                    {
                        assay.ElectrodeNr.RemoveAt(i);
                    }
                    if (!assay.ElectrodeNr.Any(x => x[0] != 0 && x[1] == comesFromElectrodeNr))
                    {
                        if (assay.ElectrodeNr.Any(x => x[0] == 0 && x[1] == comesFromElectrodeNr))
                        {
                            foreach (var variable in assay.ElectrodeNr)
                            {
                                if (variable[0] == 0 && variable[1] == comesFromElectrodeNr)
                                {
                                    assay.ElectrodeNr.Remove(variable);
                                    // Breaking right after Remove stops the foreach before it
                                    // continues over the changed list, which would throw.
                                    break;
                                }
                            }
                        }
                    }
                }
                // The clicked electrode's slot is cleared to {0,0}.
                electrodeValue = new int[2];
            }

            if (cb.Name.Contains("1"))
                assay.Electrode1 = electrodeValue;
            else if (cb.Name.Contains("2"))
                assay.Electrode2 = electrodeValue;
            else if (cb.Name.Contains("3"))
                assay.Electrode3 = electrodeValue;
            else if (cb.Name.Contains("4"))
                assay.Electrode4 = electrodeValue;
            else if (cb.Name.Contains("5"))
                assay.Electrode5 = electrodeValue;
            else if (cb.Name.Contains("6")) assay.Electrode6 = electrodeValue;

            // The list is replaced with a new instance, then {0,0} entries are dropped. For
            // example, [[2,0],[0,0]] becomes [[2,0]].
            assay.ElectrodeNr = new List<int[]>(assay.ElectrodeNr);
            assay.ElectrodeNr = new List<int[]>(assay.ElectrodeNr.Where(x => x[0] != 0 || x[1] != 0));

            // The previous list is filtered the same way, so the old and new values recorded for
            // undo do not contain empty pairs.
            _oldElectrodeValue = new List<int[]>(_oldElectrodeValue.Where(x => x[0] != 0 || x[1] != 0));
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(
                MainViewModel.VMProject.ProjectSelection,
                MainViewModel.VMProject.ProjectSelection.SelectedAssay, "Electrode", assay.ElectrodeNr, "listarrayint", _oldElectrodeValue);
        }


        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private void SetElectrodeAsReferenceSize(KineticSizingAssay assay, int referenceElectrode)
        {
            // Values outside 1 to 6 change no slot but still go through the filtering, total time
            // and undo steps below.
            switch (referenceElectrode)
            {
                case 1:
                    assay.Electrode1Size = new int[] {0, 1};
                    // The same array instance is both the slot value and the list entry, so
                    // changing the elements of one changes the other. The Any check keeps {0,n}
                    // from being added twice.
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 1))
                        assay.ElectrodeNrSize.Add(assay.Electrode1Size);
                    foreach (var variable in assay.ElectrodeNrSize)
                    {
                        if (variable[0] == 1)
                        {
                            // Removes only the first entry whose first element is n; the break
                            // avoids continuing the foreach over the modified list.
                            assay.ElectrodeNrSize.Remove(variable);
                            break;
                        }
                    }
                    break;
                case 2:
                    assay.Electrode2Size = new int[] {0, 2};
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 2))
                        assay.ElectrodeNrSize.Add(assay.Electrode2Size);
                    foreach (var variable in assay.ElectrodeNrSize)
                    {
                        if (variable[0] == 2)
                        {
                            assay.ElectrodeNrSize.Remove(variable);
                            break;
                        }
                    }
                    break;
                case 3:
                    assay.Electrode3Size = new int[] {0, 3};
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 3))
                        assay.ElectrodeNrSize.Add(assay.Electrode3Size);
                    foreach (var variable in assay.ElectrodeNrSize)
                    {
                        if (variable[0] == 3)
                        {
                            assay.ElectrodeNrSize.Remove(variable);
                            break;
                        }
                    }
                    break;
                case 4:
                    assay.Electrode4Size = new int[] {0, 4};
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 4))
                        assay.ElectrodeNrSize.Add(assay.Electrode4Size);
                    foreach (var variable in assay.ElectrodeNrSize)
                    {
                        if (variable[0] == 4)
                        {
                            assay.ElectrodeNrSize.Remove(variable);
                            break;
                        }
                    }
                    break;
                case 5:
                    assay.Electrode5Size = new int[] {0, 5};
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 5))
                        assay.ElectrodeNrSize.Add(assay.Electrode5Size);
                    foreach (var variable in assay.ElectrodeNrSize)
                    {
                        if (variable[0] == 5)
                        {
                            assay.ElectrodeNrSize.Remove(variable);
                            break;
                        }
                    }
                    break;
                case 6:
                    assay.Electrode6Size = new int[] { 0, 6 };
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 6))
                        assay.ElectrodeNrSize.Add(assay.Electrode6Size);
                    foreach (var variable in assay.ElectrodeNrSize)
                    {
                        if (variable[0] == 6)
                        {
                            assay.ElectrodeNrSize.Remove(variable);
                            break;
                        }
                    }
                    break;
            }

            // Empty {0,0} pairs are dropped from the new sizing list before it is recorded.
            assay.ElectrodeNrSize = new List<int[]>(assay.ElectrodeNrSize.Where(x => x[0] != 0 || x[1] != 0));

            _oldElectrodeSizingValue = new List<int[]>(_oldElectrodeSizingValue.Where(x => x[0] != 0 || x[1] != 0));
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Recorded under the "ElectrodeSizing" label, separate from the association
            // "Electrode" entries, with the filtered old list as the previous value.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(
                MainViewModel.VMProject.ProjectSelection,
                MainViewModel.VMProject.ProjectSelection.SelectedAssay, "ElectrodeSizing", assay.ElectrodeNrSize, "listarrayint",
                _oldElectrodeSizingValue);
        }
    }
}
