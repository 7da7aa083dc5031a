/*
 * Handles the drop-down, focus and key events of the kinetic summary's pump-rate and
 * ligand-concentration combo boxes. Each edit is written into the assay selected in
 * MainViewModel.VMProject.ProjectSelection, and the handlers then rerun the project's commands for
 * ligand time plots, vial filling and total time. Concentration edits compare the box text with
 * _oldValues, keyed by the combo box's Name, to decide whether anything changed and to record an
 * undo entry holding the previous text. Opening the concentration drop-down refills
 * ConcentrationLigandCollection, either from the chip's list or from fixed values per kit. Closing
 * the drop-down runs the matching lost-focus handler, which commits the value. Every handler
 * returns at once while the control is not visible.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.Kinetic
{
    /// <summary>
    /// Interaction logic for KineticSummary.xaml
    /// </summary>
    public partial class KineticSummary 
    {
        /// <summary>
        /// Runs after the dissociation pump-rate drop-down closes. It recalculates ligand plots for
        /// the affected assay, merges secondary samples into the primary when needed, aligns the
        /// association flow, records undo, recomputes total time and may show a flow/temperature
        /// warning.
        /// </summary>
        private void PumpRateComboBoxDissociation_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            // The assay is found by matching its Name to SelectedAssay.Name rather than taken from
            // SelectedKineticAssay. If no assay matches, nothing else runs.
            var currentKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (currentKineticAssay == null)
                return;
            // The flag is true when the found assay's IsPrimaryInteraction is false. In that case
            // the rest of the method works on its SecondaryKineticAssay, while the merge below
            // still targets the assay found by name.
            bool isPrimaryInteraction = !currentKineticAssay.IsPrimaryInteraction;
            if (!currentKineticAssay.IsPrimaryInteraction)
            {
                currentKineticAssay = currentKineticAssay.SecondaryKineticAssay;
            }
            // Runs before the plot command, so the plots are computed after the association-time
            // handling for the chosen assay, which is either the primary or its secondary.
            AssociationTimeManualChanged();
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(currentKineticAssay);

            // The named assay's SampleList is replaced by a new collection that drops every sample
            // whose Type.Id is 5. Every sample of its SecondaryKineticAssay is then appended. As a
            // result, the secondary's samples end the list and earlier copies of that type are not
            // duplicated.
            if (isPrimaryInteraction)
            {
                MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name).SampleList = new ObservableCollection<Build.Common.PropertyClasses.Project.SampleClasses.AssaySample>(MainViewModel.VMProject.ProjectSelection
                    .KineticAssayCollection
                    .FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name).SampleList
                    .Where(x => x.Type.Id != 5));
                foreach (var item in MainViewModel
                    .VMProject.ProjectSelection.KineticAssayCollection
                    .FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name).SecondaryKineticAssay.SampleList)
                {
                    MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name).SampleList.Add(item);
                }
            }

            // isPrimaryKinetic is false for the "Conjugate Hybridization" kit or when
            // IsPrimaryKinetic is false. In that case the association flow is overwritten with the
            // dissociation flow. Otherwise the association flow is assigned its own value and
            // stays unchanged.
            bool isPrimaryKinetic = currentKineticAssay.SelectedKit != "Conjugate Hybridization" && currentKineticAssay.IsPrimaryKinetic;
            currentKineticAssay.AssociationFluidicParameters.Flow = isPrimaryKinetic ? currentKineticAssay.AssociationFluidicParameters.Flow : currentKineticAssay.DissociationFluidicParameters.Flow;
            // Undo is recorded only when an old value was stored under this combo box's name. The
            // new value is DissociationFlow formatted by ToString. When the flag above is set, the
            // secondary variant is used with SelectedKineticAssay.SecondaryKineticAssay as the
            // target.
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                if (isPrimaryInteraction)
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay, "DissociationFlow", currentKineticAssay.DissociationFlow.ToString(), "double", _oldValues[((RadComboBox)sender).Name]);
                }
                else
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, "DissociationFlow", currentKineticAssay.DissociationFlow.ToString(), "double", _oldValues[((RadComboBox)sender).Name]);
                }
            }
            // Total time is recomputed after the flow change and before the warning check, so the
            // warning sees the updated assay.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            ShowPopupWarningForFlowGreater200AndTempNotEqual25();
        }
        /// <summary>
        /// Refills the ligand concentration choices each time the drop-down opens. The first branch
        /// covers kits whose lower-cased name lacks "capture" or contains "custom". Within it,
        /// three groups of chips fill the list from the chip's ConcentrationList with " nM"
        /// appended, so an entry 50 becomes "50 nM". Any other chip leaves the list as it was.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            var project = MainViewModel.VMProject.ProjectSelection;
            var currentKineticAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay;

            if (!currentKineticAssay.SelectedKit.ToLower().Contains("capture") || (currentKineticAssay.SelectedKit.ToLower().Contains("custom")))
            {
                if (project.SelectedChip.SelectedChipName == ChipName.XFab3Fold || project.SelectedChip.SelectedChipName == ChipName.XFab || project.SelectedChip.SelectedChipName == ChipName.XFab8 || project.SelectedChip.SelectedChipName == ChipName.FOSChipXFab12)
                {
                    // The collection is cleared and filled in place. It is then copied into a new
                    // ObservableCollection that is assigned back to the property, so the property
                    // ends up holding a different instance from the one that was filled.
                    currentKineticAssay.ConcentrationLigandCollection.Clear();
                    foreach (var item in project.SelectedChip.ConcentrationList)
                    {
                        currentKineticAssay.ConcentrationLigandCollection.Add(new ConcentrationData() { ConcentrationWithUnit = item + " nM" });
                    }

                    currentKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(currentKineticAssay.ConcentrationLigandCollection);

                }
                else if (project.SelectedChip.SelectedChipName == ChipName.SpotReaderA || project.SelectedChip.SelectedChipName == ChipName.SpotReaderB || project.SelectedChip.SelectedChipName == ChipName.SpotReaderC)
                {
                    if (!currentKineticAssay.SelectedKit.ToLower().Contains("capture") || (currentKineticAssay.SelectedKit.ToLower().Contains("custom")))
                    {
                        currentKineticAssay.ConcentrationLigandCollection.Clear();
                        foreach (var item in project.SelectedChip.ConcentrationList)
                        {
                            currentKineticAssay.ConcentrationLigandCollection.Add(new ConcentrationData() { ConcentrationWithUnit = item + " nM" });
                        }
                        currentKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(currentKineticAssay.ConcentrationLigandCollection);
                    }
                    else
                    {
                        currentKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>()
                        {
                            new ConcentrationData() {ConcentrationWithUnit = "100 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "200 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "500 nM"}
                        };
                    }
                }
                else if (project.SelectedChip.SelectedChipName == ChipName.X2Fold4ConcXFab)
                {
                    currentKineticAssay.ConcentrationLigandCollection.Clear();
                    foreach (var item in project.SelectedChip.ConcentrationList)
                    {
                        currentKineticAssay.ConcentrationLigandCollection.Add(new ConcentrationData() { ConcentrationWithUnit = item + " nM" });
                    }
                    currentKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(currentKineticAssay.ConcentrationLigandCollection);
                }
            }
            else
            {
                // Capture kits are matched by exact kit name to fixed lists of three
                // concentrations. A capture kit whose name matches none of these five leaves the
                // collection unchanged.
                if (currentKineticAssay.SelectedKit == "Capture: His-tag")
                {
                    currentKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>()
                        {
                            new ConcentrationData() {ConcentrationWithUnit = "100 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "200 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "500 nM"}
                        };
                }
                else if (currentKineticAssay.SelectedKit == "Capture: Biotin-tag")
                {
                    currentKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>()
                        {
                            new ConcentrationData() {ConcentrationWithUnit = "12.5 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "50 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "200 nM"}
                        };
                }
                else if (currentKineticAssay.SelectedKit == "Capture: Streptavidin-tag")
                {
                    currentKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>()
                        {
                            new ConcentrationData() {ConcentrationWithUnit = "12.5 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "50 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "200 nM"}
                        };
                }
                else if (currentKineticAssay.SelectedKit == "Capture: GFP")
                {
                    currentKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>()
                        {
                             new ConcentrationData() {ConcentrationWithUnit = "1.25 nM"},
                             new ConcentrationData() {ConcentrationWithUnit = "2.5 nM"},
                             new ConcentrationData() {ConcentrationWithUnit = "5 nM"}
                        };

                }
                else if (currentKineticAssay.SelectedKit == "Capture: GST")
                {
                    currentKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>()
                        {
                            new ConcentrationData() {ConcentrationWithUnit = "250 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "500 nM"},
                            new ConcentrationData() {ConcentrationWithUnit = "1000 nM"}
                        };
                }
            }
            // Total time is recomputed on every opening, even when the list was not changed.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
        /// <summary>
        /// Closing the drop-down commits the choice through the lost-focus handler. That handler
        /// does not read its event args, so passing null is enough.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            ConcentrationLigandComboBox_OnLostFocus(sender, null);
        }
        /// <summary>
        /// His-tag variant: it commits through its own lost-focus handler and then moves focus to
        /// RegInfoButton.
        /// </summary>
        private void ConcentrationLigandComboBoxHisTag_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            ConcentrationLigandComboBoxHisTag_OnLostFocus(sender, null);
            RegInfoButton.Focus();
        }
        /// <summary>
        /// Commits the concentration in a standard ligand box. It does nothing unless an old value
        /// is stored under the box's name and the text differs from that value.
        /// </summary>
        private void ConcentrationLigandComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            if (!_oldValues.ContainsKey(((RadComboBox)sender).Name))
                return;
            if (((RadComboBox)sender).Text != _oldValues[((RadComboBox)sender).Name])
            {
                bool hasToChange = true;
                // The text is parsed with nM as the standard unit only to detect a zero value. It
                // is parsed again after fallback and comma normalization below.
                var typedConcentration = new ConcentrationData {SelectedStandardUnit = "nM", ConcentrationWithUnit = ((RadComboBox) sender).Text};

                // For empty or zero input, the box falls back to the previous value, or to the
                // stored concentration if the previous value was empty (an opened assay's list is
                // not filled). hasToChange is then false, so the update below is told the value
                // was not really changed.
                if (String.IsNullOrEmpty(((RadComboBox)sender).Text) || typedConcentration.Concentration == 0)
                {
                    ((RadComboBox)sender).Text = !String.IsNullOrEmpty(_oldValues[((RadComboBox)sender).Name]) ? _oldValues[((RadComboBox)sender).Name] : MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit;
                    hasToChange = false;
                }
                ((RadComboBox)sender).Text = ((RadComboBox) sender).Text.Replace(",", ".");
                Ligandinfo.Focus();
                // The normalized value is appended to the collection. The collection is copied
                // into a new instance, and the value's text becomes the selected edit. Its numeric
                // Concentration and hasToChange are then passed to the kinetics concentration
                // update.
                typedConcentration = new ConcentrationData() { SelectedStandardUnit = "nM", ConcentrationWithUnit = ((RadComboBox)sender).Text };
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationLigandCollection.Add(typedConcentration);
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationLigandCollection);
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = typedConcentration.ConcentrationWithUnit;
                HelperForConcentrationCollections.UpdateConcentrationForKinetics( MainViewModel.VMProject.ProjectSelection,  MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.Concentration, hasToChange);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
                {
                    // The undo entry targets SelectedAssay and stores the new text as a string
                    // alongside the text that was held before editing.
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue( MainViewModel.VMProject.ProjectSelection,  MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedConcentrationLigandEdit",  MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit, "string", _oldValues[((RadComboBox)sender).Name]);
                }

                // Only capture kits that are not custom switch to OnlyFluidicParameters and rerun
                // SetCaptureParameters after the concentration change.
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedKit.ToLower().Contains("capture") && (!MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedKit.ToLower().Contains("custom")))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.OnlyFluidicParameters = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SetCaptureParameters();
                }

                RegInfoButton.Focus();
                // The plot and autosampler update runs last, after total time, undo and capture
                // parameters are all updated.
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, true);
            }
        }
        /// <summary>
        /// Commits the concentration in the His-tag box. It differs from the standard handler in
        /// several ways. Only empty text falls back, and a zero value passes through. The fallback
        /// when no old value exists is the first entry of ConcentrationLigandCollection. The new
        /// entry gets no standard unit, and the collection is not copied into a new instance.
        /// </summary>
        private void ConcentrationLigandComboBoxHisTag_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            if (!_oldValues.ContainsKey(((RadComboBox)sender).Name))
                return;
            if (((RadComboBox)sender).Text != _oldValues[((RadComboBox)sender).Name])
            {
                bool hasToChange = true;
                if (String.IsNullOrEmpty(((RadComboBox)sender).Text))
                {
                    ((RadComboBox)sender).Text = !String.IsNullOrEmpty(_oldValues[((RadComboBox)sender).Name]) ? _oldValues[((RadComboBox)sender).Name] : MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationLigandCollection.FirstOrDefault().ConcentrationWithUnit;
                    hasToChange = false;
                }
                ((RadComboBox)sender).Text = ((RadComboBox)sender).Text.Replace(",", ".");
                Ligandinfo.Focus();
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationLigandCollection.Add(new ConcentrationData() { ConcentrationWithUnit = ((RadComboBox)sender).Text }  );
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = ((RadComboBox)sender).Text;
                HelperForConcentrationCollections.UpdateConcentrationForKinetics( MainViewModel.VMProject.ProjectSelection,  MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.Concentration, hasToChange);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue( MainViewModel.VMProject.ProjectSelection,  MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedConcentrationLigandEdit",  MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit, "string", _oldValues[((RadComboBox)sender).Name]);
                }

                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.OnlyFluidicParameters = true;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SetCaptureParameters();
                // The ligand value is converted from nM to molar. For example, 500 nM becomes 5e-7
                // M. It is clamped to the range 1e-14 to 10 M before it is set, which the assay
                // requires: values below 1e-5 nM, 0 among them, set 1e-14.
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest = Math.Min(Math.Max(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.Concentration * (1E-9), 1E-14), 10);
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.Concentration * (1E-9) > Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest = Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration);
                }
                // Plots are recalculated for the selected assay. For a capture kit that has a
                // secondary assay, the secondary's plots are recalculated too, and its samples are
                // merged into the primary list after dropping samples with Type.Id 5, as in the
                // pump-rate handler.
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay);
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedKit.ToLower().Contains("capture") && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay);

                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SampleList = new ObservableCollection<Build.Common.PropertyClasses.Project.SampleClasses.AssaySample>(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay
                        .SampleList
                        .Where(x => x.Type.Id != 5));
                    foreach (var item in MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.SampleList)
                    {
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SampleList.Add(item);
                    }
                }
                // Vials are refilled before total time is recomputed, so the total reflects the
                // final sample list.
                MainViewModel.VMProject.CmdFillVialsKinetic.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }
        private void ConcentrationLigandComboBoxHisTag_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;
            // Keys that fail the temperature-field character check are swallowed. So is any key
            // other than Backspace, Delete and Return once the text holds more than four
            // characters, which caps input at five characters, for example "12.55".
            if (HelperForCheckUserInput.CheckCharIsValidForTemperatureField(e) || (((RadComboBox)e.Source).Text != null && ((RadComboBox)e.Source).Text.Count() > 4 && e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Return))
            {
                e.Handled = true;
                return;
            }

            // On Return, commas are normalized and focus moves to CaptureInfo. This His-tag
            // handler does not recompute total time itself.
            if (e.Key == Key.Return)
            {
                ((RadComboBox)e.Source).Text = ((RadComboBox)e.Source).Text.Replace(",", ".");
                CaptureInfo.Focus();
            }
        }
        /// <summary>
        /// The standard box has no character filter or length cap. Return only normalizes commas,
        /// moves focus to Ligandinfo and recomputes total time.
        /// </summary>
        private void ConcentrationLigandComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;
            if (e.Key == Key.Return)
            {
                ((RadComboBox)e.Source).Text = ((RadComboBox)e.Source).Text.Replace(",", ".");
                Ligandinfo.Focus();
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }
    }
}
