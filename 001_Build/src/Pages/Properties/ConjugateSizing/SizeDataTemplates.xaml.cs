/*
 * Handles the events of the sizing page's sample-row templates: deleting a sample row, and editing
 * a row's name, ligand concentration and molecular weight. Mouse-enter handlers store each
 * control's current text in _oldValues under the control's name. The matching lost-focus handler
 * later reads that entry to write an undo record holding both the old and the new text. Each edit
 * writes into the SampleSize bound to the control, keeps the selected size assay's vials in step
 * and rebuilds its sample list through HelperForFillVialsSize. Pressing Return commits an edit the
 * same way as leaving the field, and all state is reached through
 * MainViewModel.VMProject.ProjectSelection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using MahApps.Metro.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.ConjugateSizing
{
    public partial class SizeDataTemplates : ResourceDictionary
    {
        #region Private Properties
        /// <summary>
        /// Holds the last captured text of each control, keyed by the name that HelperForUndoRedo
        /// returns for it. A later mouse-enter on the same control overwrites the entry, and
        /// entries are never removed, so the value used for undo is the text present when the
        /// pointer last entered that control.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;
        #endregion

        #region Constructor
        public SizeDataTemplates()
        {
            InitializeComponent();
            _oldValues = new Dictionary<string, string>();
        }
        #endregion

        #region Private Methods
        #region Old Values
        #region GetOldValue
        /// <summary>
        /// Runs on mouse enter, so the value is captured before the user starts typing. The first
        /// time a name is seen it is added; after that its value is replaced.
        /// </summary>
        private void GetOldValue(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!_oldValues.ContainsKey(HelperForUndoRedo.GetOldName(sender, e)))
                _oldValues.Add(HelperForUndoRedo.GetOldName(sender, e), HelperForUndoRedo.GetOldValue(sender, e));
            else
                _oldValues[HelperForUndoRedo.GetOldName(sender, e)] = HelperForUndoRedo.GetOldValue(sender, e);
        }
        #endregion
        #endregion

        #region SampleClasses
        #region DeleteSample
        /// <summary>
        /// Removes the row whose delete button was pressed, then renumbers the remaining rows and
        /// refreshes the sample list, the selection and the total time.
        /// </summary>
        private void DeleteSample(object sender, RoutedEventArgs e)
        {
            var vSizeAssay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            if (((AppBarButton)sender).DataContext is SampleSize sampleInSize)
            {
                // The undo record is written before removal because it needs the sample's index in
                // SamplesInSize, and that index is gone once Remove runs.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeSampleInCollection(
                    MainViewModel.VMProject.ProjectSelection, "DeleteSample", null, vSizeAssay, sampleInSize,
                    vSizeAssay.SamplesInSize.IndexOf(sampleInSize));
                vSizeAssay.SamplesInSize.Remove(sampleInSize);
                // The sample's vial goes with it.
                HelperForFillVialsSize.RemoveSampleVial(vSizeAssay, sampleInSize.SampleNr);

                // Renumbers the remaining rows consecutively from 1, so deleting sample 2 of 4
                // turns samples 3 and 4 into 2 and 3. The vial removal above ran first, while the
                // deleted sample still carried its old number.
                for (var i = 0; i < vSizeAssay.SamplesInSize.Count; i++)
                    vSizeAssay.SamplesInSize[i].SampleNr = i + 1;
                // The sample entries of SampleList are made again from SamplesInSize, so their
                // order and count follow the sample rows. The concentration is entered in nM and
                // multiplied by 1e-09 to give mol/L. The His-tag capture kit picks 7 for every
                // row, and any other kit picks 3.
                HelperForFillVialsSize.UpdateSampleList(vSizeAssay);
            }

            // These three steps run whether or not the sender's data context was a SampleSize.
            // SamplesInSize is then replaced by a copy, so anything bound to that property
            // receives a new instance.
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedSampleNumber--;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            vSizeAssay.SamplesInSize = new ObservableCollection<SampleSize>(vSizeAssay.SamplesInSize);
        }
        #endregion
        #region SampleTextChanged
        private void SampleTextChanged(object sender, RadRoutedEventArgs radRoutedEventArgs)
        {
            if (((RadMaskedTextInput)sender).DataContext is SampleSize sampleSize)
            {
                // The sample list is rebuilt on each text change, but only while the name is
                // non-empty and an assay is selected. Clearing the field therefore leaves the list
                // as it was until the lost-focus path fills in a default.
                if (!string.IsNullOrEmpty(sampleSize.Sample) && MainViewModel.VMProject.ProjectSelection.SelectedAssay != null)
                {
                    HelperForFillVialsSize.UpdateSampleList(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay);
                }
            }
        }
        #endregion
        #region SampleKeyDown
        private void SampleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return commits the name at once by running the lost-focus logic. KeyEventArgs
            // derives from RoutedEventArgs, so the key event can be passed straight through.
            if (e.Key == System.Windows.Input.Key.Return)
                SampleLostFocus(sender, e);
        }
        #endregion
        #region SampleLostFocus
        private void SampleLostFocus(object sender, RoutedEventArgs e)
        {
            var sampleSize = ((RadMaskedTextInput)sender).DataContext as SampleSize;
            // An empty name is given a default before anything else reads it. Under the His-tag
            // capture kit it becomes a fixed protein name; under any other kit it becomes the
            // selected chip's default ligand.
            if (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedKit == "Capture: His-tag")
            { if (sampleSize != null && string.IsNullOrEmpty(sampleSize.Sample)) sampleSize.Sample = "His-tagged protein"; }
            else
            { if (sampleSize != null && string.IsNullOrEmpty(sampleSize.Sample)) sampleSize.Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand; }
            var vSizeAssay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            // The sample's vial, of the same sample number, takes the new name, so the rack holds
            // the sample under the name the script gives it.
            if (sampleSize != null)
                foreach (var vial in vSizeAssay.VialParameters.Where(x => x.SampleNr == sampleSize.SampleNr))
                    vial.Sample = sampleSize.Sample;
            // The sample list is rebuilt after the vials are renamed, so both carry the same name.
            HelperForFillVialsSize.UpdateSampleList(vSizeAssay);

            // An undo record is written only if a mouse-enter captured this control's old text. It
            // pairs the text now in the box with that old text and the row's index in
            // SamplesInSize.
            if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInCollection(MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay, "Sample", ((RadMaskedInputBase)(sender as RadMaskedTextInput)).Text,
                    "string", _oldValues[(sender as RadMaskedTextInput).Name], MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SamplesInSize
                    .IndexOf(sampleSize));
        }
        #endregion
        #endregion

        #region Methods for ConcentrationLigandComboBox
        #region ConcentrationLigandComboBox_OnDropDownOpened
        /// <summary>
        /// Refills the row's concentration choices each time the dropdown opens, according to the
        /// selected chip. Chips not named in these branches leave the existing choices unchanged.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            var vProject = MainViewModel.VMProject.ProjectSelection;
            if (((RadComboBox)sender).DataContext is SampleSize vSizeInSize)
            {
                var vSizeAssay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
                // CAP and the Protein A, G and L chips take their choices from the chip's
                // ConcentrationList, each number given an nM suffix. For example, a list of 10 and
                // 20 yields "10 nM" and "20 nM".
                if (vProject.SelectedChip.SelectedChipName == ChipName.CAP || vProject.SelectedChip.SelectedChipName == ChipName.ProteinA || vProject.SelectedChip.SelectedChipName == ChipName.ProteinG || vProject.SelectedChip.SelectedChipName == ChipName.ProteinL)
                {
                    if (vSizeInSize != null)
                    {
                        vSizeInSize.ConcentrationLigandCollection.Clear();
                        foreach (var concentration in vProject.SelectedChip.ConcentrationList)
                            vSizeInSize.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });
                        // The filled collection is copied into a new instance and assigned back,
                        // so bindings on the property receive a new object.
                        vSizeInSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(vSizeInSize.ConcentrationLigandCollection);
                    }
                }
                else if (vProject.SelectedChip.SelectedChipName == ChipName.NTA || vProject.SelectedChip.SelectedChipName == ChipName.SA || vProject.SelectedChip.SelectedChipName == ChipName.Au)
                {
                    if (vSizeInSize != null)
                    {
                        // NTA, SA and Au chips use fixed choices instead: 50, 100 and 200 nM under
                        // most kits, or 100, 200 and 500 nM under the His-tag capture kit.
                        if (vSizeAssay.SelectedKit != "Capture: His-tag")
                        {
                            vSizeInSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>
                            {
                                new ConcentrationData
                                {
                                    SelectedStandardUnit = "nM",
                                    ConcentrationWithUnit = "50 nM"
                                },
                                new ConcentrationData
                                {
                                    SelectedStandardUnit = "nM",
                                    ConcentrationWithUnit = "100 nM"
                                },
                                new ConcentrationData
                                {
                                    SelectedStandardUnit = "nM",
                                    ConcentrationWithUnit = "200 nM"
                                }
                            };
                        }
                        else
                        {
                            vSizeInSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>
                            {
                                new ConcentrationData
                                {
                                    SelectedStandardUnit = "nM",
                                    ConcentrationWithUnit = "100 nM"
                                },
                                new ConcentrationData
                                {
                                    SelectedStandardUnit = "nM",
                                    ConcentrationWithUnit = "200 nM"
                                },
                                new ConcentrationData
                                {
                                    SelectedStandardUnit = "nM",
                                    ConcentrationWithUnit = "500 nM"
                                }
                            };
                        }
                    }
                }
                else if (vProject.SelectedChip.SelectedChipName == ChipName.NeutrAv)
                {
                    // NeutrAv fills its choices from the chip list exactly as the first branch
                    // does.
                    if (vSizeInSize != null)
                    {
                        vSizeInSize.ConcentrationLigandCollection.Clear();
                        foreach (var concentration in vProject.SelectedChip.ConcentrationList)
                            vSizeInSize.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });
                        vSizeInSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(vSizeInSize.ConcentrationLigandCollection);
                    }
                }
            }
        }
        #endregion
        #region ConcentrationLigandComboBox_OnDropDownClosed
        private void ConcentrationLigandComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            // Closing the dropdown commits the picked value through the lost-focus logic. That
            // method never reads its event argument, so null is passed.
            ConcentrationLigandComboBox_OnLostFocus(sender, null);
        }
        #endregion
        #region ConcentrationLigandComboBox_OnLostFocus
        private void ConcentrationLigandComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // The body acts only when an old value was captured for this combo box and the text
            // has changed. Opening and closing the list without a new choice therefore writes no
            // undo record, while the total-time command at the end still runs.
            if (((RadComboBox)sender).DataContext is SampleSize vSizeInSize)
                if (_oldValues.ContainsKey((sender as RadComboBox).Name) && ((RadComboBox)sender).Text != _oldValues[(sender as RadComboBox).Name])
                {
                    var vSizeAssay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
                    var oldConcentrationLigandWithUnit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = ((RadComboBox)sender).Text };
                    var check = true;
                    // Text that is empty or parses to a concentration of 0 is rejected. The box
                    // returns to the captured old text, or to the first choice when that text is
                    // empty, and check is passed to the concentration update as false.
                    if (string.IsNullOrEmpty(((RadComboBox)sender).Text) || oldConcentrationLigandWithUnit.Concentration == 0)
                    {
                        ((RadComboBox)sender).Text = !string.IsNullOrEmpty(_oldValues[((FrameworkElement)sender).Name])
                            ? _oldValues[((FrameworkElement)sender).Name]
                            : vSizeInSize.ConcentrationLigandCollection.FirstOrDefault().ConcentrationWithUnit;
                        check = false;
                    }

                    ((RadComboBox)sender).Text =
                        ((RadComboBox)sender).Text.Replace(",", ".");
                    // With the comma replaced by a dot above, "1,5 nM" now reads as "1.5 nM". The
                    // emptiness and zero check ran before this replacement. The value is parsed
                    // again as nM and appended to the choices.
                    var oldStandardUnitLigand = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = ((RadComboBox)sender).Text };
                    vSizeInSize.ConcentrationLigandCollection.Add(oldStandardUnitLigand);
                    vSizeInSize.ConcentrationLigandCollection =
                        new ObservableCollection<ConcentrationData>(
                            vSizeInSize.ConcentrationLigandCollection);
                    // The row's ConcentrationEdit and the visible text both take the parsed
                    // object's ConcentrationWithUnit, so the box shows the same form the row
                    // stores.
                    vSizeInSize.ConcentrationEdit.ConcentrationWithUnit = oldStandardUnitLigand.ConcentrationWithUnit;
                    ((RadComboBox)sender).Text = oldStandardUnitLigand.ConcentrationWithUnit;

                    // The numeric concentration from ConcentrationEdit drives the sizing update,
                    // and only then are the sample list and the row's vial brought in line. The
                    // undo record comes last and holds the normalized text.
                    HelperForConcentrationCollections.UpdateConcentrationForSizing(vSizeInSize.ConcentrationEdit.Concentration,
                        vSizeInSize, MainViewModel.VMProject.ProjectSelection, check);
                    HelperForFillVialsSize.UpdateSampleList(vSizeAssay);
                    // The vial of the same sample number takes the concentration that the script draws.
                    HelperForFillVialsSize.SetSampleVialConcentration(vSizeAssay, vSizeInSize);

                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInCollection(MainViewModel.VMProject.ProjectSelection,
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay, "ConcentrationEdit", ((RadComboBox)sender).Text,
                        "string", _oldValues[(sender as RadComboBox).Name], MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SamplesInSize
                        .IndexOf(vSizeInSize));
                }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
        #endregion
        #region ConcentrationLigandComboBox_OnKeyDown
        private void ConcentrationLigandComboBox_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return normalizes the decimal comma and moves keyboard focus to the next element.
            // Leaving the combo box this way commits the value through the lost-focus path, after
            // which the total time is recomputed.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                ((RadComboBox)sender).Text = ((RadComboBox)sender).Text.Replace(",", ".");
                var request = new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next);
                if (System.Windows.Input.Keyboard.FocusedElement is UIElement keyboardFocus)
                    keyboardFocus.MoveFocus(request);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }
        #endregion
        #endregion

        #region UIElement_OnMouseEnter
        private void UIElement_OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Marks the mouse-enter event handled, so later handlers that skip handled events do
            // not run for it.
            e.Handled = true;
        }
        #endregion
        #region Control_MouseEnter
        private void Control_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Captures the control's current text for undo before any edit begins.
            GetOldValue(sender, e);
        }
        #endregion

        #region Methods for MolecularWeightSample
        #region MolecularWeightLigand_OnLostFocus
        private void MolecularWeightLigand_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (((RadMaskedTextInput)sender).DataContext is SampleSize vSizeInSize)
            {
                var vSelectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
                // Only sizing-file assays are processed; for any other assay type the field is
                // left as typed.
                if (vSelectedAssay.Type == FileType.SizingFile)
                {
                    var checkMinimalValue =
                        new MolecularWeightData { MolecularWeightWithUnit = ((RadMaskedTextInput)(e.Source)).Text };
                    // When the typed text parses to at least 0.001, the box is rewritten from the
                    // row's MolecularWeightSample, formatted with its unit by MolecularWeightData.
                    // Smaller values keep the text exactly as typed.
                    if (checkMinimalValue.MolecularWeight >= 0.001)
                        ((RadMaskedTextInput)(e.Source)).Text = (new MolecularWeightData
                        { MolecularWeight = vSizeInSize.MolecularWeightSample }).MolecularWeightWithUnit;

                    HelperForFillVialsSize.UpdateSampleList(MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay);

                    MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                    // As with the sample name, the undo record is written only when an old value
                    // was captured for this control. It stores the text now shown and the row's
                    // index.
                    if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInCollection(MainViewModel.VMProject.ProjectSelection,
                            MainViewModel.VMProject.ProjectSelection.SelectedAssay, "MolecularWeightSample", ((RadMaskedTextInput)(e.Source)).Text, "string",
                            _oldValues[(sender as RadMaskedTextInput).Name], MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SamplesInSize
                            .IndexOf((SampleSize)((FrameworkElement)sender).DataContext));
                }
            }
        }
        #endregion
        #region MolecularWeightLigand_OnKeyDown
        private void MolecularWeightLigand_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return commits the molecular weight at once through the lost-focus logic.
            if (e.Key == System.Windows.Input.Key.Return)
                MolecularWeightLigand_OnLostFocus(sender, e);
        }
        #endregion
        #region RadMaskedTextInput_MouseEnter
        private void RadMaskedTextInput_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Captures the masked input's current text for undo, as the general mouse-enter hook
            // does.
            GetOldValue(sender, e);
        }
        #endregion
        #endregion
        #endregion
    }
}
