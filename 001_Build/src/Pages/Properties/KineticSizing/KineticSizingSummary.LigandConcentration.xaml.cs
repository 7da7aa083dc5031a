/*
 * Event handlers for the kinetic sizing summary page. They write edits to the analyte name, sizing
 * mode, dissociation pump rate and ligand concentration into the project selection held by
 * MainViewModel.VMProject. The handlers share the _oldValues dictionary, keyed by control Name: an
 * undo/redo entry is recorded only when it holds an entry for the sending control, and the ligand
 * concentration handler does nothing at all without one. Most handlers end by recomputing total
 * run time through CmdGetTotalTime or by refreshing the plot and autosampler. Several are skipped
 * while the page is not visible, and both drop-down-closed handlers route into a lost-focus
 * handler.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using MahApps.Metro.Controls;
using Telerik.Windows.Controls;


namespace Build.Pages.Properties.KineticSizing {
    public partial class KineticSizingSummary {

        /// <summary>
        /// Copies the analyte text box's text onto the names of matching samples in the selected
        /// assay's sample list. A box whose Name contains "Secondary" renames type 7 samples, but
        /// only while a secondary assay exists. Any other box renames type 5 and 6 samples. The
        /// sender is cast to RadMaskedTextInput throughout, so it must be one, including when
        /// AnalyteKeyDown forwards it.
        /// </summary>
        private void AnalyteLostFocus(object sender, RoutedEventArgs e) {
            if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
            {
                foreach (var sample in MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id == 7))
                {
                    sample.Name = (sender as RadMaskedTextInput).Text;
                }
            }
            else
            {
                foreach (var sample in MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id == 5 || x.Type.Id == 6))
                {
                    sample.Name = (sender as RadMaskedTextInput).Text;
                }
            }

            // The empty check is always made on the selected assay's AnalyteSampleName. The
            // default "Analyte" is then written to the secondary or the selected assay, chosen by
            // the same Name/secondary test used above.
            if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName))
            {
                if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.AnalyteSampleName = "Analyte";
                else
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName = "Analyte";
            }

            // The undo entry pairs the new text with the value stored for this control. The
            // secondary variant is used under the same condition as the renaming branch.
            if (_oldValues.ContainsKey(((RadMaskedTextInput)sender).Name)) {
                if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "AnalyteSampleName", (sender as RadMaskedTextInput).Text, "string", _oldValues[((RadMaskedTextInput)sender).Name]);
                else 
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "AnalyteSampleName", (sender as RadMaskedTextInput).Text, "string", _oldValues[((RadMaskedTextInput)sender).Name]);
            }

            // Runs after the names and undo entry are updated, so the refreshed plot and
            // autosampler see the new sample names.
            UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, true);
        }
        /// <summary>
        /// Return moves focus to FocusTextBox, then runs the same commit path as losing focus,
        /// passing on the original sender and event args.
        /// </summary>
        private void AnalyteKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                FocusTextBox.Focus();
                AnalyteLostFocus(sender, e);
            }
        }

        /// <summary>
        /// Runs after the sizing check box has changed IsSizing. Turning sizing on forces the
        /// selected temperature to 25 before the experiment parameters and total time are
        /// recalculated.
        /// </summary>
        private void SizeModeCheckBox_OnValueChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsSizing)
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.Temperature = 25;

            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SetExPoParametersForKineticSizing();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            // The old value is taken as the negation of the current flag, which assumes a single
            // toggle. For example, IsSizing now true records new "True" and old "False".
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "IsSizing", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsSizing.ToString(), "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsSizing).ToString());
        }

        /// <summary>
        /// Applies a dissociation pump rate chosen from the drop-down. The kinetic sizing assay is
        /// looked up by the selected assay's name. It returns early if the page is hidden or no
        /// assay has that name.
        /// </summary>
        private void PumpRateComboBoxDissociation_OnDropDownClosed(object sender, System.EventArgs e)
        {
            if (!IsVisible) return;

            var assay = ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null) return;

            // Captured before the next step replaces the variable, because afterwards the code can
            // no longer ask the parent whether it was a secondary interaction.
            var isSec = !assay.IsPrimaryInteraction;

            if (!assay.IsPrimaryInteraction)
                assay = assay.SecondaryKineticAssay;
            
            // Association timing is updated before the ligand time plots are recalculated for the
            // primary or secondary assay picked above.
            AssociationTimeManualChanged();

            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(assay);

            if (isSec)
            {
                // For a secondary interaction, the parent assay's sample list loses every sample
                // of type 5 and every sample of the secondary assay. It then gets every sample
                // from the secondary assay appended. The
                // collection is looked up again by the selected assay's name each time.
                ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name).SampleList = 
                    new System.Collections.ObjectModel.ObservableCollection<Common.PropertyClasses.Project.SampleClasses.AssaySample>(ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name).SampleList.Where(x => x.Type.Id != 5 && !ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(y => y.Name == ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name).SecondaryKineticAssay.SampleList.Contains(x)));

                // Because the filter above drops every sample already in the secondary list, the
                // appended samples end up once each, at the end. For example, parent [A (type 5),
                // B, S1] with secondary [S1, S2] becomes [B], then [B, S1, S2].
                foreach (var samp in ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name).SecondaryKineticAssay.SampleList)
                {
                    ViewModel.MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name).SampleList.Add(samp);
                }
            }
            
            // The new value recorded is the flow of the assay that was actually edited, either
            // primary or secondary, written as a string with type "double".
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) {
                if (isSec)
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "DissociationFlow", assay.DissociationFluidicParameters.Flow.ToString(), "double", _oldValues[((RadComboBox)sender).Name]);
                else
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "DissociationFlow", assay.DissociationFluidicParameters.Flow.ToString(), "double", _oldValues[((RadComboBox)sender).Name]);
            }

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Total time is recomputed before the warning check, so the popup works on updated
            // timings.
            ShowPopupWarningForFlowGreater200AndTempNotEqual25();
        }

        /// <summary>
        /// Rebuilds the ligand concentration choices just before the drop-down shows. Kits whose
        /// name, in lower case, lacks "capture" or contains "custom" take their choices from the
        /// selected chip. Other kits get a fixed three-value list for each recognised capture kit
        /// name.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownOpened(object sender, System.EventArgs e)
        {
            if (!IsVisible) return;

            var pc = MainViewModel.VMProject.ProjectSelection;
            var ksAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // The "capture" and "custom" tests are case-insensitive. The capture kit names further
            // down are matched exactly, so a capture kit spelled differently leaves the collection
            // unchanged.
            if (!ksAssay.SelectedKit.ToLower().Contains("capture") || ksAssay.SelectedKit.ToLower().Contains("custom")) {
                if (pc.SelectedChip.SelectedChipName == Common.Enums.ChipName.PRO_EA ||
                    pc.SelectedChip.SelectedChipName == Common.Enums.ChipName.PRO_KB ||
                    pc.SelectedChip.SelectedChipName == Common.Enums.ChipName.PRO_M2 ||
                    pc.SelectedChip.SelectedChipName == Common.Enums.ChipName.PRO_CJ) {
                    // Items are cleared and refilled in place, and the property is then given a
                    // new collection with the same items. A chip list of [10, 50] yields "10 nM"
                    // and "50 nM".
                    ksAssay.ConcentrationLigandCollection.Clear();

                    foreach (var concentration in pc.SelectedChip.ConcentrationList) {
                        ksAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });
                    }

                    ksAssay.ConcentrationLigandCollection = new System.Collections.ObjectModel.ObservableCollection<ConcentrationData>(ksAssay.ConcentrationLigandCollection);

                }
                else if (pc.SelectedChip.SelectedChipName == Common.Enums.ChipName.SCREEN_N ||
                         pc.SelectedChip.SelectedChipName == Common.Enums.ChipName.SCREEN_HP ||
                         pc.SelectedChip.SelectedChipName == Common.Enums.ChipName.SCREEN_EA) {
                    // This repeats the outer condition, so on SCREEN chips the options also come
                    // from the chip's concentration list.
                    if (!ksAssay.SelectedKit.ToLower().Contains("capture") || ksAssay.SelectedKit.ToLower().Contains("custom")) {
                        ksAssay.ConcentrationLigandCollection.Clear();

                        foreach (var concentration in pc.SelectedChip.ConcentrationList) {
                            ksAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });
                        }

                        ksAssay.ConcentrationLigandCollection = new System.Collections.ObjectModel.ObservableCollection<ConcentrationData>(ksAssay.ConcentrationLigandCollection);

                    }
                    else {
                        ksAssay.ConcentrationLigandCollection =
                            new System.Collections.ObjectModel.ObservableCollection<ConcentrationData> {
                                new ConcentrationData(){ConcentrationWithUnit = "100 nM"},
                                new ConcentrationData(){ConcentrationWithUnit = "200 nM"},
                                new ConcentrationData(){ConcentrationWithUnit = "500 nM"}
                            };
                    }
                }
                else if (pc.SelectedChip.SelectedChipName == Common.Enums.ChipName.XT8) {
                    // XT8 is filled the same way as the PRO chips. A chip name not listed in any
                    // branch keeps whatever options the collection already had.
                    ksAssay.ConcentrationLigandCollection.Clear();

                    foreach (var concentration in pc.SelectedChip.ConcentrationList) {
                        ksAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });
                    }

                    ksAssay.ConcentrationLigandCollection = new System.Collections.ObjectModel.ObservableCollection<ConcentrationData>(ksAssay.ConcentrationLigandCollection);
                }
            }
            else {
            // From here on, the kit name must match one of these strings exactly. Each match
            // replaces the collection with a fixed ascending set of three concentrations, and any
            // other capture kit keeps its current options.
            if (ksAssay.SelectedKit == "Capture: His-tag") {
                ksAssay.ConcentrationLigandCollection =
                    new System.Collections.ObjectModel.ObservableCollection<ConcentrationData> {
                        new ConcentrationData{ConcentrationWithUnit = "100 nM"},
                        new ConcentrationData{ConcentrationWithUnit = "200 nM"},
                        new ConcentrationData{ConcentrationWithUnit = "500 nM"}
                    };
            }
            else if (ksAssay.SelectedKit == "Capture: Biotin-tag") {
                ksAssay.ConcentrationLigandCollection =
                    new System.Collections.ObjectModel.ObservableCollection<ConcentrationData> {
                        new ConcentrationData {ConcentrationWithUnit = "12.5 nM"},
                        new ConcentrationData {ConcentrationWithUnit = "50 nM"},
                        new ConcentrationData {ConcentrationWithUnit = "200 nM"}
                    };
            }
            else if (ksAssay.SelectedKit == "Capture: Streptavidin-tag") {
                ksAssay.ConcentrationLigandCollection =
                    new System.Collections.ObjectModel.ObservableCollection<ConcentrationData> {
                        new ConcentrationData {ConcentrationWithUnit = "12.5 nM"},
                        new ConcentrationData {ConcentrationWithUnit = "50 nM"},
                        new ConcentrationData {ConcentrationWithUnit = "200 nM"}
                    };
            }
            else if (ksAssay.SelectedKit == "Capture: GFP") {
                ksAssay.ConcentrationLigandCollection =
                    new System.Collections.ObjectModel.ObservableCollection<ConcentrationData> {
                        new ConcentrationData {ConcentrationWithUnit = "1.25 nM"},
                        new ConcentrationData {ConcentrationWithUnit = "2.5 nM"},
                        new ConcentrationData {ConcentrationWithUnit = "5 nM"}
                    };
            }
            else if (ksAssay.SelectedKit == "Capture: GST") {
                ksAssay.ConcentrationLigandCollection =
                    new System.Collections.ObjectModel.ObservableCollection<ConcentrationData> {
                        new ConcentrationData {ConcentrationWithUnit = "250 nM"},
                        new ConcentrationData {ConcentrationWithUnit = "500 nM"},
                        new ConcentrationData {ConcentrationWithUnit = "1000 nM"}
                    };
            }
            }

            // Runs on every opening of a visible drop-down, whether or not the options changed.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Closing the drop-down commits the value through the lost-focus handler. The null event
        /// args are never read there.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownClosed(object sender, System.EventArgs e)
        {
            if (!IsVisible)
                return;

            ConcentrationLigandComboBox_OnLostFocus(sender, null);
        }

        /// <summary>
        /// Same pattern as the plain ligand combo box, but for the His-tag variant and its own
        /// lost-focus handler.
        /// </summary>
        private void ConcentrationLigandComboBoxHisTag_OnDropDownClosed(object sender, System.EventArgs e)
        {
            if (!IsVisible)
                return;

            ConcentrationLigandComboBoxHisTag_OnLostFocus(sender, null);

            RegInfoButton.Focus(); // sets the focus to another button to avoid problems with two lost focus events (when changing for example the selected Assays from the combobox)
        }


        /// <summary>
        /// Commits a typed or picked ligand concentration. Nothing happens when the page is hidden,
        /// when no old value is stored for this combo box, or when the text equals the stored old
        /// value.
        /// </summary>
        private void ConcentrationLigandComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            if (!_oldValues.ContainsKey(((RadComboBox)sender).Name))
                return;

            if (((RadComboBox)sender).Text != _oldValues[((RadComboBox)sender).Name]) {
                bool isCustom = true;
                // This first ConcentrationData is built only to parse the text, so that a zero
                // concentration can be detected before anything is committed.
                ConcentrationData conc = new ConcentrationData();
                conc.SelectedStandardUnit = "nM";
                conc.ConcentrationWithUnit = ((RadComboBox)sender).Text;

                // Empty text, or text whose parsed concentration is zero, falls back to the stored
                // old value. If that is also empty (the box showed nothing), it falls back to the
                // assay's stored concentration. The fallback is not treated as a custom
                // concentration.
                if (string.IsNullOrEmpty(((RadComboBox)sender).Text) || conc.Concentration == 0) {
                    ((RadComboBox)sender).Text = !string.IsNullOrEmpty(_oldValues[((RadComboBox)sender).Name]) ? _oldValues[((RadComboBox)sender).Name] : MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit;
                    // A reverted value is passed on as non-custom, while any other accepted text
                    // counts as custom when the concentrations are updated.
                    isCustom = false;
                }
                ((RadComboBox)sender).Text = ((RadComboBox)sender).Text.Replace(",", ".");

                // Focus leaves the combo box here, before the collection it is bound to is
                // replaced below.
                Ligandinfo.Focus();

                // A fresh object is parsed from the final text, after any revert and comma
                // replacement, so that the stored value matches what the box shows. For example,
                // "2,5 nM" becomes "2.5 nM".
                conc = new ConcentrationData();
                conc.SelectedStandardUnit = "nM";
                conc.ConcentrationWithUnit = ((RadComboBox)sender).Text;
                // The committed value is appended as an option, and the collection property is
                // then reassigned a copy containing it. Afterwards the selected edit's text is set
                // to the same string.
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationLigandCollection.Add(conc);
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationLigandCollection = new System.Collections.ObjectModel.ObservableCollection<ConcentrationData>(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationLigandCollection);
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = conc.ConcentrationWithUnit;

                // The numeric concentration of the selected edit, together with the custom flag,
                // drives the concentration update. Total time is recomputed only after that.
                HelperForConcentrationCollections.UpdateConcentrationForKineticSizing(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedConcentrationLigandEdit.Concentration, isCustom);

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

                // The undo entry is recorded against the selected assay under the property name
                // "SelectedConcentrationLigandEdit", with the committed text as the new value.
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedConcentrationLigandEdit", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit, "string", _oldValues[((RadComboBox)sender).Name]);

                // Non-custom capture kits set OnlyFluidicParameters before SetCaptureParameters
                // runs, so that call sees the flag already set.
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedKit.ToLower().Contains("capture") && !MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedKit.ToLower().Contains("custom")) {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.OnlyFluidicParameters = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SetCaptureParameters();
                }

                RegInfoButton.Focus(); // sets the focus to another button to avoid problems with two lost focus events (when changing for example the selected Assays from the combobox)

                // The plot and autosampler refresh comes last, after focus has moved away and all
                // concentration and capture parameters are updated.
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, true);
            }
        }
    }
}
