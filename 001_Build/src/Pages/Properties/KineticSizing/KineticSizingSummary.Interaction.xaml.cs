/*
 * Event handlers for the kinetic sizing summary page. They push edits of the ligand concentration,
 * the ligand molecular weight and the pump rate into the kinetic sizing assay held by
 * MainViewModel.VMProject.ProjectSelection, then run the project's commands that recalculate time
 * plots, fill vials and recompute total time. Each of these edits is recorded for undo using the
 * value stored in _oldValues under the control's name, which the mouse-enter handlers capture
 * before the user types. The interaction handlers keep InteractionIndex, the interaction tab and
 * IsPrimaryInteraction in step with the selected kit. The chart handlers make the association and
 * dissociation charts share one vertical zoom. Most handlers find the working assay by matching
 * SelectedAssay.Name in KineticSizingAssayCollection.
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
using Build.Common.PropertyClasses;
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
    /// Interaction logic for KineticSizingSummary.xaml
    /// </summary>
    public partial class KineticSizingSummary
    {
        #region Events

        #region ComboBoxes

        /// <summary>
        /// Commits a typed ligand concentration. It adds it to the concentration collection, makes
        /// it the edited value, records undo, recomputes the highest assay concentration and time
        /// plots, merges secondary samples for capture kits, then refills vials and recomputes
        /// total time.
        /// </summary>
        private void ConcentrationLigandComboBoxHisTag_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // Without a value captured on mouse enter there is nothing to compare against, so the
            // edit is ignored.
            if (!_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                return;
            }
            // Leaving the box with unchanged text does nothing, so no duplicate collection entry
            // or undo step is created.
            if (((RadComboBox)sender).Text == _oldValues[((RadComboBox)sender).Name])
            {
                return;
            }
            // Passed to the concentration helper; it stays true only for a value the user actually
            // typed.
            var newValueForSaveInRecentFileList = true;
            // An emptied box falls back to the captured old text, or else to the first
            // concentration in the collection (null if the collection is empty). The flag is
            // cleared so this restored value is not saved as a new entry.
            if (string.IsNullOrEmpty(((RadComboBox)sender).Text))
            {
                ((RadComboBox)sender).Text = !string.IsNullOrEmpty(_oldValues[((RadComboBox)sender).Name])
                    ? _oldValues[((RadComboBox)sender).Name]
                    : (from concentration in MainViewModel.VMProject.ProjectSelection
                            .SelectedKineticSizingAssay.ConcentrationLigandCollection
                       select concentration.ConcentrationWithUnit).FirstOrDefault();

                newValueForSaveInRecentFileList = false;
            }
            ((RadComboBox)sender).Text = ((RadComboBox)sender).Text.Replace(',', '.');
            // Focus is moved to the ligand info element before the model is updated.
            Ligandinfo.Focus();
            // A new entry is added on every committed change, including a value already in the
            // collection.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationLigandCollection.Add(
                new ConcentrationData { ConcentrationWithUnit = ((RadComboBox)sender).Text });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit =
                ((RadComboBox)sender).Text;
            // Receives the parsed numeric Concentration of the edited value, not its text with
            // unit.
            HelperForConcentrationCollections.UpdateConcentrationForKineticSizing(
                MainViewModel.VMProject.ProjectSelection,
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedConcentrationLigandEdit
                    .Concentration, newValueForSaveInRecentFileList);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            #region Undo Redo

            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                // The undo step stores the property name, the new text, the type name "string" and
                // the old text, so undo can write the string back.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "SelectedConcentrationLigandEdit",
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedConcentrationLigandEdit
                        .ConcentrationWithUnit,
                    "string", _oldValues[((RadComboBox)sender).Name]);
            }
            #endregion Undo Redo

            ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay)
                .OnlyFluidicParameters = true;

            ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay)
                .SetCaptureParameters();
            // The ligand concentration is scaled by 1e-9 before it is stored as the highest
            // concentration, so an entry of 50 gives 5e-8. It is clamped between 1e-14 and 10
            // before it is stored, which the assay requires (an entry of 0 stores 1e-14).
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssayConcentrationParameters
                .ConcentrationHighest = Math.Min(Math.Max(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay
                                            .SelectedConcentrationLigandEdit.Concentration * 1e-9, 1e-14), 10);

            // The stock concentration caps the stored value. For example, an entry of 50 scales to
            // 5e-8, and with a stock of 1e-8 the highest concentration becomes 1e-8. This check
            // runs after the clamp, so the stock value is stored as it is.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedConcentrationLigandEdit
                    .Concentration * 1e-9 >
                 Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay
                     .StockConcentration))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssayConcentrationParameters
                    .ConcentrationHighest = Convert.ToDouble(MainViewModel.VMProject.ProjectSelection
                    .SelectedKineticSizingAssay.StockConcentration);
            }
            // The primary interaction's plots are always recalculated; the secondary one is
            // handled only in the capture branch below.
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(MainViewModel.VMProject.ProjectSelection
                .SelectedKineticSizingAssay);

            // The kit name is matched case-insensitively, so every "Capture: …" kit takes this
            // branch when a secondary assay exists.
            if (((KineticSizingAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay)
                    .SelectedKit.ToLower().Contains("capture")
                && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
            {
                // After the secondary plots are rebuilt, the primary sample list is replaced by a
                // copy without samples whose type id is 5. The secondary assay's samples are then
                // appended to it.
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(MainViewModel.VMProject
                    .ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay);
                (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay)
                    .SampleList = new ObservableCollection<AssaySample>((
                        from assaySample in ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection
                            .SelectedKineticSizingAssay).SampleList
                        where !(assaySample.Type.Id == 5)
                        select assaySample));
                foreach (var sample in MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay
                    .SecondaryKineticAssay.SampleList)
                {
                    ((SandwichableAssay)MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay).SampleList
                        .Add(sample);
                }
            }

            // Vials are filled only after the sample list has its final content.
            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(MainViewModel.VMProject.ProjectSelection
                .SelectedKineticSizingAssay);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Key filter for the His-tag concentration box. Return normalizes the text and moves focus
        /// away from the box.
        /// </summary>
        private void ConcentrationLigandComboBoxHisTag_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // Keys are swallowed when the helper check returns true, and also, except Backspace,
            // Delete and Return, whenever the text is already longer than 4 characters.
            if (HelperForCheckUserInput.CheckCharIsValidForTemperatureField(e) || (((RadComboBox)e.Source).Text != null && ((RadComboBox)e.Source).Text.Count() > 4 && e.Key != Key.Back && e.Key != Key.Delete && e.Key != Key.Return))
            {
                // Marking the key handled stops it from reaching the combo box text.
                e.Handled = true;
                return;
            }
            // Only Return goes on to normalization; other allowed keys are typed normally.
            if (e.Key != Key.Return)
            {
                return;
            }
            ((RadComboBox)e.Source).Text = ((RadComboBox)e.Source).Text.Replace(',', '.');
            CaptureInfo.Focus();
        }

        /// <summary>
        /// Return swaps a comma decimal separator for a dot, moves focus to the ligand info element
        /// and recomputes total time. Other keys are not filtered here.
        /// </summary>
        private void ConcentrationLigandComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key != Key.Return)
            {
                return;
            }
            ((RadComboBox)e.Source).Text = ((RadComboBox)e.Source).Text.Replace(',', '.');
            Ligandinfo.Focus();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        #endregion ComboBoxes

        #region Chart

        /// <summary>
        /// The chart is stopped from consuming the wheel, and a copy of the event is raised on its
        /// parent instead.
        /// </summary>
        private void LigandsTimeChart_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            // A new args object is needed because the original is now marked handled. It is raised
            // as the bubbling MouseWheelEvent rather than the preview event, with the chart as
            // source.
            var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            };
            // If the parent is not a UIElement, the wheel event is dropped.
            var pe = ((Control)sender).Parent as UIElement;
            pe?.RaiseEvent(e2);
        }

        #endregion Chart

        #region Button

        /// <summary>
        /// Shows a modal dialog with one paragraph for each kit choice, closed with a single OK
        /// button.
        /// </summary>
        private void ShowInfoTextCapture(object sender, RoutedEventArgs e)
        {
            const string message = "Select \"Conjugate Hybridization\" if your Ligand (molecule to be immobilized) " +
                                   "is covalently attached to a complementary nanolever (cNL). " +
                                   "This includes DNA overhangs designed as targets for DNA-binding proteins which are attached to a cNL." +
                                   "\n\n" +
                                   "Select \"His-tag Capture\" if you want to immobilize a His-tagged Protein and are using the NTA Kit." +
                                   "\n\n" +
                                   "Select \"Biotin-tag Capture\" if you want to immobilize a Biotin-tagged Protein and are using the Biotin Kit." +
                                   "\n\n" +
                                   "Select \"Streptavidin-tag Capture\" if you want to immobilize a Streptavidin-tagged Protein and are using the Streptavidin Kit." +
                                   "\n\n" +
                                   "Select \"GFP Capture\" if you want to immobilize a GFP-tagged Protein and are using the GFP binding protein Kit." +
                                   "\n\n" +
                                   "Select \"GST Capture\" if you want to immobilize a GST-tagged Protein and are using the GST binding protein Kit." +
                                   "\n\n" +
                                   "Select \"Sandwich Format\" if you want to immobilize a cNL (with attached Ligand), " +
                                   "and immobilize an additional molecule (Primary) before the main kinetics measurement (Secondary).";
            const string caption = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(message, caption, buttonText);
        }

        #endregion Button

        #region RadMaskedTextInput

        /// <summary>
        /// Commits the ligand molecular weight for kinetic sizing files, rewrites the box text in
        /// the assay's unit format, recomputes total time and records an undo step.
        /// </summary>
        private void MolecularWeightLigand_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            // A null selected assay also returns here, because the null-conditional comparison is
            // then true.
            if (selectedAssay?.Type != FileType.KineticSizingFile)
            {
                return;
            }
            // The typed weight reaches the assay through the box's binding before it is read here.
            ((RadMaskedTextInput)sender).GetBindingExpression(RadMaskedTextInput.ValueProperty)?.UpdateSource();
            // The box text is parsed through MolecularWeightData only to check its numeric size.
            var checkMW = new MolecularWeightData { MolecularWeightWithUnit = ((RadMaskedTextInput)e.Source).Text };
            // At 0.001 or more, the text is replaced by the assay's stored MolecularWeightLigand
            // formatted with its unit. A smaller or unparsable value leaves the typed text in the
            // box.
            if (checkMW.MolecularWeight >= 0.001)
            {
                ((RadMaskedTextInput)e.Source).Text = new MolecularWeightData
                {
                    MolecularWeight = selectedAssay.MolecularWeightLigand
                }.MolecularWeightWithUnit;
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            #region Undo Redo

            // The undo step stores the box text after any reformatting, with the text captured on
            // mouse enter as the old value.
            if (_oldValues.ContainsKey(((RadMaskedTextInput)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "MolecularWeightLigand", ((RadMaskedTextInput)e.Source).Text, "string",
                    _oldValues[((RadMaskedTextInput)sender).Name]);
            }
            #endregion Undo Redo
        }

        /// <summary>
        /// Return moves focus to FocusTextBox and then calls the lost-focus handler directly with
        /// the key event, whose Source is the masked input.
        /// </summary>
        private void MolecularWeightLigand_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            // Focus changes before the commit, so the binding is pushed by the handler's explicit
            // UpdateSource.
            FocusTextBox.Focus();
            MolecularWeightLigand_OnLostFocus(sender, e);
        }

        #endregion RadMaskedTextInput

        #region MouseEnter

        /// <summary>
        /// Captures the value before editing, so the later lost-focus or drop-down handler can find
        /// an entry in _oldValues.
        /// </summary>
        private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// Same capture as for combo boxes, used by text inputs such as the molecular weight box.
        /// </summary>
        private void TextBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }
        #endregion MouseEnter

        #region ElectrodeNrChanged

        /// <summary>
        /// Rebuilds the kit list for the current chip each time the drop-down opens. It requires an
        /// assay in the collection with the selected assay's name.
        /// </summary>
        private void KitComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var kA = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            FillKitCollection(kA);

            // When the chip change drops the current kit from the list, the first kit is selected
            // instead. For example, "Capture: GFP" becomes "Conjugate Hybridization" on a nano
            // chip.
            if (kA.KitCollection.All(x => x != kA.SelectedKit))
            {
                kA.SelectedKit = kA.KitCollection.First();
            }
        }

        /// <summary>
        /// The kits offered for the project's chip. The page fills them when it is loaded, so the
        /// general information's kit drop-down lists them as well.
        /// </summary>
        private static void FillKitCollection(KineticSizingAssay kA)
        {
            // The two nano chips offer only conjugate hybridization and custom capture; all other
            // chips get the full list of six kits.
            if (MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.SensorChipEastNano || 
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.SensorChipNorthNano)
            {
                kA.KitCollection = new ObservableCollection<string> { "Conjugate Hybridization", "Capture: Custom" };
            }
            else
            {
                kA.KitCollection = new ObservableCollection<string> { "Conjugate Hybridization", "Capture: His-tag", "Capture: Biotin-tag", "Capture: GFP", "Capture: GST", "Capture: Custom" };
            }
        }

        #endregion

        #region Interaction

        /// <summary>
        /// Chooses the interaction tab when it loads. Capture kits open tab 1 for the primary or
        /// tab 2 for the secondary interaction; every other kit opens tab 0.
        /// </summary>
        private void InteractionTabControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var kA = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection
                .FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kA == null)
            {
                return;
            }
            // "Capture: Custom" also matches here, because the test is a case-insensitive
            // substring.
            if (kA.SelectedKit.ToLower().Contains("capture"))
            {
                if (kA.IsPrimaryInteraction)
                {
                    kA.InteractionIndex = 1;
                }
                else
                { 
                    kA.InteractionIndex = 2;
                }

            }
            else
            {
                kA.InteractionIndex = 0;
            }
        }

        /// <summary>
        /// Maps the selected tab back to IsPrimaryInteraction for capture kits. Tab 0 leaves the
        /// flag unchanged, and for non-capture kits nothing happens.
        /// </summary>
        private void Interaction_OnChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            if (!IsVisible)
            {
                return;
            }
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null)
            {
                return;
            }
            var kA = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection
                .FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kA == null)
            {
                return;
            }
            // Custom capture is excluded here because switching to its secondary tab also rebuilds
            // plots, samples and vials in the next branch.
            if (kA.SelectedKit.ToLower().Contains("capture")
                && !kA.SelectedKit.ToLower().Contains("custom"))
            {
                if (kA.InteractionIndex == 1)
                {
                    kA.IsPrimaryInteraction = true;
                }
                else if (kA.InteractionIndex == 2)
                {
                    kA.IsPrimaryInteraction = false;
                }
            }
            else if (kA.SelectedKit == "Capture: Custom")
            {
                // Switching to tab 1 only sets the flag; the recalculation runs only when the
                // secondary tab is chosen.
                if (kA.InteractionIndex == 1)
                {
                    kA.IsPrimaryInteraction = true;
                }
                else if (kA.InteractionIndex == 2)
                {
                    kA.IsPrimaryInteraction = false;
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kA);
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kA.SecondaryKineticAssay);
                    // The sample merge repeats the one in the concentration handler: drop samples
                    // with type id 5, then append the secondary assay's samples.
                    if (kA.SecondaryKineticAssay != null)
                    {
                        kA.SampleList = new ObservableCollection<AssaySample>((from assaySample in kA.SampleList where !(assaySample.Type.Id == 5) select assaySample));
                        foreach (var sample in kA.SecondaryKineticAssay.SampleList)
                        {
                            kA.SampleList.Add(sample);
                        }
                    }
                    // Vials are refilled after the merge so they reflect the combined sample list.
                    MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(kA);
                }
            }
        }

        /// <summary>
        /// Switches to the secondary interaction.
        /// </summary>
        private void SecondaryInteractionButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // Focus moves off any input box first, so its lost-focus handling runs before the
            // interaction changes.
            MainGridKineticsSizingSummary.Focus();
            var kA = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection
                .First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            kA.IsPrimaryInteraction = false;
            // Non-capture kits only clear the flag; the tab selection is left unchanged.
            if (kA.SelectedKit.ToLower().Contains("capture"))
            {
                InteractionTabControl.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// Forwards with null arguments; the target handler reads neither sender nor args.
        /// </summary>
        private void GoToSecondaryInteractionButtonClicked(object sender, RoutedEventArgs e)
        {
            SecondaryInteractionButton_OnClick(null, null);
        }

        #region Charts ZoomRange identical For Primary And Secondary Interaction

        /// <summary>
        /// Only the vertical zoom is mirrored; each chart keeps its own horizontal zoom. Each pair
        /// of handlers copies the changed chart's range to its partner.
        /// </summary>
        private void LigandsTimeChartAssociation_OnZoomChanged(object sender, ChartZoomChangedEventArgs e)
        {
            LigandsTimeChartDissociation.VerticalZoomRangeStart =
                LigandsTimeChartAssociation.VerticalZoomRangeStart;
            LigandsTimeChartDissociation.VerticalZoomRangeEnd =
                LigandsTimeChartAssociation.VerticalZoomRangeEnd;
        }

        private void LigandsTimeChartDissociation_OnZoomChanged(object sender, ChartZoomChangedEventArgs e)
        {
            LigandsTimeChartAssociation.VerticalZoomRangeStart =
                LigandsTimeChartDissociation.VerticalZoomRangeStart;
            LigandsTimeChartAssociation.VerticalZoomRangeEnd =
                LigandsTimeChartDissociation.VerticalZoomRangeEnd;
        }

        /// <summary>
        /// The same mirroring as the primary pair, applied to the secondary interaction's charts.
        /// </summary>
        private void LigandsTimeChartAssociationSecondary_OnZoomChanged(object sender, ChartZoomChangedEventArgs e)
        {
            LigandsTimeChartDissociationSecondary.VerticalZoomRangeStart =
                LigandsTimeChartAssociationSecondary.VerticalZoomRangeStart;
            LigandsTimeChartDissociationSecondary.VerticalZoomRangeEnd =
                LigandsTimeChartAssociationSecondary.VerticalZoomRangeEnd;
        }

        private void LigandsTimeChartDissociationSecondary_OnZoomChanged(object sender, ChartZoomChangedEventArgs e)
        {
            LigandsTimeChartAssociationSecondary.VerticalZoomRangeStart =
                LigandsTimeChartDissociationSecondary.VerticalZoomRangeStart;
            LigandsTimeChartAssociationSecondary.VerticalZoomRangeEnd =
                LigandsTimeChartDissociationSecondary.VerticalZoomRangeEnd;
        }

        #endregion Charts ZoomRange identical For Primary And Secondary Interaction

        #endregion Interaction

        #region GetOldElectrodeValue

        /// <summary>
        /// Snapshots are shallow list copies. The int arrays are still shared with the assay, so
        /// later changes inside an array also show in the snapshot.
        /// </summary>
        private void GetOldElectrodeValue(object sender, MouseEventArgs e)
        {
            _oldElectrodeValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ElectrodeNr);
        }
        private void GetOldElectrodeSizingValue(object sender, MouseEventArgs e)
        {
            _oldElectrodeSizingValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ElectrodeNrSize);
        }
        /// <summary>
        /// For capture kits, the dissociation electrodes are read from the secondary assay, which
        /// must then exist.
        /// </summary>
        private void GetOldElectrodeDissValue(object sender, MouseEventArgs e)
        {
            var kA = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection
                .FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kA == null)
            {
                return;
            }
            if (kA.SelectedKit.ToLower().Contains("capture"))
            {
                _oldElectrodeDissValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.ElectrodeNrDiss);
            }
            else
            {
                _oldElectrodeDissValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ElectrodeNrDiss);
            }
        }

        #endregion GetOldElectrodeValue

        #region PumpRate

        /// <summary>
        /// Applies the chosen pump rate as the association flow of the interaction being shown,
        /// records undo, then recomputes total time.
        /// </summary>
        private void PumpRateComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name))
            {
                return;
            }
            var setAss = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection
                              .FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (setAss == null)
            {
                return;
            }

            // Which interaction is being edited is stored before setAss may be replaced by the
            // secondary assay, so the undo branch below still knows it.
            int numberOfInteraction = setAss.IsPrimaryInteraction ? 1 : 2;
            if (!setAss.IsPrimaryInteraction)
            {
                setAss = setAss.SecondaryKineticAssay;
            }

            // A secondary interaction without a secondary assay is ignored.
            if (setAss == null)
            {
                return;
            }

            // The combo box text must parse as a double, using the current culture's number
            // format.
            setAss.AssociationFluidicParameters.Flow = Convert.ToDouble(((RadComboBox)sender).Text);
            // The extra recalculation runs only while redo/undo is active and the assay's IsAuto
            // is false.
            if (MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive && setAss.IsAuto == false)
            {
                AssociationTimeManualChanged();
            }

            #region Undo Redo

            // Primary and secondary edits use different undo entry methods. Both store the
            // property name "AssociationFlow" and the type name "double", so undo can parse the
            // value back.
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                if (numberOfInteraction == 1)
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "AssociationFlow",
                        setAss.AssociationFluidicParameters.Flow.ToString(), "double",
                        _oldValues[((RadComboBox)sender).Name]);
                }
                else
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "AssociationFlow",
                        setAss.AssociationFluidicParameters.Flow.ToString(), "double",
                        _oldValues[((RadComboBox)sender).Name]);
                }
            }
            #endregion Undo Redo

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        #endregion PumpRate
    }

    #endregion Events
}
