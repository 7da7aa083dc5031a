/*
 * Code-behind handlers for the kinetic summary page that react to the buffer-blank check boxes, to
 * the association and dissociation time boxes, and to the molecular weight, concentration
 * splitting factor, ligand name and analyte name inputs. Most handlers first find the kinetic
 * assay whose Name equals the selected assay's Name, and switch to its SecondaryKineticAssay when
 * IsPrimaryInteraction is false. They then change the model and record an undo entry when
 * _oldValues holds a value keyed by the sending control's name. Most end by calling
 * UpdatePlotAndAutosampler, CmdGetTotalTime, or both. Enter-key handlers move focus to
 * FocusTextBox and then call the matching lost-focus handler directly, so pressing Enter commits
 * the same way as leaving the box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.Simulations;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Build.Pages.Properties.Kinetic
{
    public partial class KineticSummary
    {
        #region[Events]
        /// <summary>
        /// Change the kind of buffer that should run with the sample.
        /// + add an extra buffer if we are in aquire mode
        /// + Add a dissociation buffer if we are in study mode 
        /// &gt;
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddBuffer_OnClick(object sender, RoutedEventArgs e)
        {
            // Events from a page that is not shown change nothing, so a hidden page cannot edit
            // the model.
            if (!IsVisible) return;
            // The kinetic assay is matched to the selected assay by name; with no match the click
            // is ignored.
            var kin = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x=>x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kin == null)
                return;
            // Whether the secondary interaction is edited is captured before kin is reassigned,
            // because the undo branch below needs it after kin already points at the secondary
            // assay.
            var isSecondaryInteraction = !kin.IsPrimaryInteraction;
            if(!kin.IsPrimaryInteraction)
                kin = kin.SecondaryKineticAssay;
            // The two blank flags are reconciled in AddBuffer below, which may ask the user and
            // change both flags together.
            // Once the association blank is off, at least one concentration must remain. A count
            // of 0 is raised to 1 here.
            if (!kin.AddExtraBufferAssociation && kin.AssayConcentrationParameters.ConcentrationsCount == 0)
                kin.AssayConcentrationParameters.ConcentrationsCount = 1;

            // The sender's control name tells AddBuffer whether the association box was clicked:
            // any name containing "Ass" counts as the association box.
            AddBuffer((sender as CheckBox).Name.Contains("Ass"));
            // After the flags are settled, a run with an association blank on a non-48 autosampler
            // is limited to 11 concentrations; for example, a count of 14 becomes 11, while a
            // count of 9 is left alone.
            if (!MainViewModel.VMProject.ProjectSelection.IsAutosampler48 && kin.AddExtraBufferAssociation &&
                Convert.ToDouble(kin.AssayConcentrationParameters.ConcentrationsCount) > 11)
                kin.AssayConcentrationParameters.ConcentrationsCount = 11;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // The undo entry is chosen by the same name test as above. It stores the flag's
            // current value and its negation, so undo can flip it back.
            if ((sender as CheckBox).Name.Contains("Ass"))
            {
                // With a secondary interaction the entry targets
                // SelectedKineticAssay.SecondaryKineticAssay through the secondary-specific undo
                // call; otherwise it targets SelectedKineticAssay.
                if(isSecondaryInteraction)
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                        "AddExtraBufferAssociation",
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AddExtraBufferAssociation.ToString(),
                        "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AddExtraBufferAssociation).ToString());
                else
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay,
                    "AddExtraBufferAssociation",
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferAssociation.ToString(),
                    "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferAssociation).ToString());
            }
            else if ((sender as CheckBox).Name.Contains("Diss"))
            {
                // Same recording as for the association flag, but for AddExtraBufferDissociation;
                // a sender whose name contains neither substring records no undo entry.
                if (isSecondaryInteraction)
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                    "AddExtraBufferDissociation",
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AddExtraBufferDissociation.ToString(),
                    "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AddExtraBufferDissociation).ToString());
                else
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay,
                    "AddExtraBufferDissociation",
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferDissociation.ToString(),
                    "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferDissociation).ToString());
            }
            // The top-level match is looked up again, so the refresh runs on the primary assay
            // even when the secondary one was edited.
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            UpdatePlotAndAutosampler(kineticAssay);
        }
        /// <summary>
        /// Change the kind of buffer that should run with the sample.
        /// + add an extra buffer if we are in aquire mode
        /// + Add a dissociation buffer if we are in study mode 
        /// &gt;
        /// </summary>
        /// <param name="isAssCheckBox"></param>
        private void AddBuffer(bool isAssCheckBox)
        {
            // Found the same way as in AddBuffer_OnClick; the click handler has already checked
            // that a match exists.
            var kin = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kin == null)
                return;
            // Both blank flags live on the edited interaction, so a secondary interaction reads
            // and writes the secondary assay's flags.
            if(!kin.IsPrimaryInteraction)
                kin = kin.SecondaryKineticAssay;
            if (kin != null && kin.AddExtraBufferDissociation && (!kin.AddExtraBufferAssociation && isAssCheckBox))//check if a blank for the dissociation is selected and a blank for the association is not selected a warring message should be displayed
            {
                // Only results Yes and No change the flags; any other result leaves both as the
                // click left them.
                switch(ShowAssociationBlankMessage())
                {
                    case MessageBoxResult.Yes://remove the selected blank of the dissociation
                        kin.AddExtraBufferAssociation = false;
                        kin.AddExtraBufferDissociation = false;
                        break;
                    case MessageBoxResult.No: //keep the dissociation blank, check the association blank again
                        kin.AddExtraBufferAssociation = true;
                        kin.AddExtraBufferDissociation = true;
                        break;
                    default:
                        break;
                }
            }
            // This runs after the message branch, so the rule that a dissociation blank needs an
            // association blank holds on every path that leaves the dissociation flag set.
            if (kin != null && kin.AddExtraBufferDissociation && !kin.AddExtraBufferAssociation && !isAssCheckBox)//checked blank for dissociation should also check the association blank
                kin.AddExtraBufferAssociation = true;
            // Refreshes the edited (possibly secondary) assay, then recomputes the total run time.
            if (kin != null) UpdatePlotAndAutosampler(kin);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
        /// <summary>
        /// Display a warring message telling the user that unchecking the association blank unchek the dissociation one too
        /// </summary>
        /// <returns>The answer of the user, Yes if the message should not be displayed</returns>
        private MessageBoxResult ShowAssociationBlankMessage()
        {
            // When the warning is switched off the method answers Yes without showing anything, so
            // AddBuffer silently clears both blanks.
            if(!MainViewModel.VMProject.ProjectSelection.IsAssociationBlankMessageVisible)
                return MessageBoxResult.Yes;
            string message = "Blank for dissociation is selected. \nIt is not possbible to run a blank for the dissociation without an association blank.\n\nDo you want to remove the blank for the dissociation as well?";
            string title = "Info";
            var messageformat = "YesNo";
            bool chk;
            // Shows a Yes/No dialog with a check box captioned "Don't show again"; the box state
            // comes back through chk.
            MessageBoxResult x = ModernDialog.ShowMessageWithCheckBox(message, title, messageformat, "Don't show again", out chk);
            // The check box state is written into IsAssociationBlankMessageVisible as returned and
            // saved to the config file as "true" or "false", so the setting lasts across sessions.
            MainViewModel.VMProject.ProjectSelection.IsAssociationBlankMessageVisible = chk;
            HelperForConfigFile.SaveParamInConfigFile("IsAssociationBlankMessageVisible", MainViewModel.VMProject.ProjectSelection.IsAssociationBlankMessageVisible?"true":"false");
            return x;
        }
        private void AssociationManualModeTimeChangedLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            // Looks up the assay the same way as the other handlers; the time itself reaches the
            // model through the box's binding, and this handler only records undo.
            var kin = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kin == null)
                return;
            var isSecondaryInteraction = !kin.IsPrimaryInteraction;
            if (!kin.IsPrimaryInteraction)
                kin = kin.SecondaryKineticAssay;
           
           
                // An undo entry is written only when _oldValues has a value stored under this
                // box's name. The entry pairs the box's current text with that stored value for
                // the TimeAssociation property.
                if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
            {
                // The secondary flag chooses which undo call is used and which assay object the
                // entry points at.
                if(isSecondaryInteraction)
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                    "TimeAssociation", (e.Source as RadMaskedTextInput).Text, "string",
                    _oldValues[(e.Source as RadMaskedTextInput).Name]);
                else
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay,
                    "TimeAssociation", (e.Source as RadMaskedTextInput).Text, "string",
                    _oldValues[(e.Source as RadMaskedTextInput).Name]);
            }
        }
        private void MolecularWeight_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Only acts while visible, like the other handlers, because it is also called directly
            // from MolecularWeight_OnKeyDown.
            if(!IsVisible) return;
            // The typed weight reaches the assay through the box's binding before it is read here.
            (sender as RadMaskedTextInput).GetBindingExpression(RadMaskedTextInput.ValueProperty)?.UpdateSource();
            // First is used here instead of FirstOrDefault. A box named exactly
            // "MolecularWeightSecondary" edits the secondary assay; every other name edits the
            // matched assay.
            var kin = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x=>x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if ((sender as RadMaskedTextInput).Name == "MolecularWeightSecondary") kin = kin.SecondaryKineticAssay;
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            // Weight changes apply only when the selected assay is a kinetic file.
            if (assay != null && assay.Type == FileType.KineticFile)
            {
                // The typed text, with its unit, is parsed through MolecularWeightData so that its
                // numeric MolecularWeight can be tested.
                var mw = new MolecularWeightData();
                mw.MolecularWeightWithUnit = (e.Source as RadMaskedTextInput).Text;
                
                // A parsed weight of at least 0.001 causes the text to be rewritten from the
                // edited (primary or secondary) assay's analyte weight, in its unit format.
                // Smaller values leave the text as typed.
                if (mw.MolecularWeight >= 0.001)
                {
                    (e.Source as RadMaskedTextInput).Text =
                        new MolecularWeightData {MolecularWeight = kin.MolecularWeightAnalyte}
                            .MolecularWeightWithUnit;
                }
                // Stock concentration is ConcentrationMgMl / (1000 × analyte weight), formatted in
                // exponent notation; for example, 1 and 30000 give 1/3e7, stored as "3.33E-08".
                kin.StockConcentration = (Convert.ToDouble(kin.ConcentrationMgMl) / (1000 * kin.MolecularWeightAnalyte)).ToString("0.##E+00");
                // Secondary edits copy the weight into the main sample of every sample with type
                // Id 7; all other edits update type Ids 5 and 6.
                if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null)
                {
                    foreach (var sample in MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id == 7))
                        sample.Sample[sample.MainSampleIndex].MolecularWeight = kin.MolecularWeightAnalyte;
                }
                else
                {
                    foreach (var sample in MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id == 5 || x.Type.Id ==6))
                        sample.Sample[sample.MainSampleIndex].MolecularWeight = kin.MolecularWeightAnalyte;
                }
                // Undo is recorded for MolecularWeightAnalyte with the rewritten text and the
                // value stored in _oldValues under the box name.
                if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                {
                    // Uses the same Contains("Secondary") test as the sample update, so the undo
                    // entry targets the same assay whose samples were changed.
                    if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null)
                    {
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                            MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                            "MolecularWeightAnalyte", (e.Source as RadMaskedTextInput).Text, "string",
                            _oldValues[(e.Source as RadMaskedTextInput).Name]);
                    }
                    else
                    {
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                            MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay,
                            "MolecularWeightAnalyte", (e.Source as RadMaskedTextInput).Text, "string",
                            _oldValues[(e.Source as RadMaskedTextInput).Name]);
                    }
                }
                // Refreshes the assay whose weight was edited.
                UpdatePlotAndAutosampler(kin);
            }
        }
        private void MolecularWeight_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to FocusTextBox and then commits the weight directly through the
            // lost-focus handler.
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                MolecularWeight_OnLostFocus(sender, e);
            }
        }
        private void DissocTime_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the dissociation time the same way a focus change would.
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                DissocTime_OnLostFocus(sender, e);
            }
        }
        private void IncrementTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Acts only on Enter while the page is visible; the splitting factor is limited at
            // that moment.
            if(!IsVisible) return;
            if (e.Key == Key.Return)
            {
                // Picks the edited interaction the same way as the other handlers; the factor
                // limits below apply to its concentration parameters.
                var kin = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
                if (!kin.IsPrimaryInteraction)
                    kin = kin.SecondaryKineticAssay;
                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");

                // The largest factor is the (count − 1)th root of highest concentration /
                // CONCENTRATION_MINIMUM, rounded to one decimal, so that the lowest dilution does
                // not fall below that minimum. For example, a ratio of 1000 with 4 concentrations
                // gives 1000^(1/3) = 10.0.
                var maxSplittingFactor = Math.Round( Math.Pow(Convert.ToDouble(kin.AssayConcentrationParameters.ConcentrationHighest)/BioPhysics.CONCENTRATION_MINIMUM,
                                                  (1d/(kin.AssayConcentrationParameters.ConcentrationsCount - 1))),1);
                // A factor above the computed maximum is lowered to that maximum.
                if (kin.AssayConcentrationParameters.ConcentrationSplittingFactor > maxSplittingFactor)
                    kin.AssayConcentrationParameters.ConcentrationSplittingFactor = maxSplittingFactor;
                // The lower limit of 1 is applied second, so it wins if the computed maximum is
                // below 1.
                if (kin.AssayConcentrationParameters.ConcentrationSplittingFactor < 1)
                    kin.AssayConcentrationParameters.ConcentrationSplittingFactor = 1;
                // Refreshes the edited assay with the limited factor.
                UpdatePlotAndAutosampler(kin);
            }
        }
        private void DissocTime_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if(!IsVisible) return;
            // Like the association time, the dissociation time reaches the model through binding;
            // this handler only records undo.
            var kin = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kin == null)
                return;
            var isSecondaryInteraction = !kin.IsPrimaryInteraction;
            if (!kin.IsPrimaryInteraction)
                kin = kin.SecondaryKineticAssay;
            // Besides needing a stored old value, the box must have a non-empty name; the old
            // value is read by the sender's name.
            if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name) && (sender as RadMaskedTextInput).Name != string.Empty)
            {
                // The TimeDissociation entry goes to the secondary or primary assay according to
                // the flag captured above.
                if(isSecondaryInteraction)
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                    "TimeDissociation",
                    (e.Source as RadMaskedTextInput).Text, "string",
                    _oldValues[(sender as RadMaskedTextInput).Name]);
                else
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay,
                    "TimeDissociation",
                    (e.Source as RadMaskedTextInput).Text, "string",
                    _oldValues[(sender as RadMaskedTextInput).Name]);
            }
        }
        private void LigandNameKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the ligand name through the lost-focus handler.
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                LigandNameLostFocus(sender, e);
            }
        }
        private void LigandNameLostFocus(object sender, RoutedEventArgs e)
        {
            // An empty ligand name is refilled with a default: the chip's DefaultLigand, or
            // "His-tagged protein" when the selected kit's name contains "capture", ignoring case.
            if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName))
            {
                if (!MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedKit.ToLower().Contains("capture"))
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                else
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = "His-tagged protein";
            }
            // Recomputes the total run time after the name is settled.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Undo for LigandSampleName always targets SelectedAssay; there is no secondary branch
            // for the ligand.
            if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "LigandSampleName", (sender as RadMaskedTextInput).Text, "string",
                    _oldValues[(sender as RadMaskedTextInput).Name]);
            }
        }
        /// <summary>
        /// No IsVisible guard here; the handler runs whenever the box loses focus or Enter is
        /// pressed.
        /// </summary>
        private void AnalyteLostFocus(object sender, RoutedEventArgs e)
        {
            // The typed text becomes the name of every sample with type Id 7 for a secondary box,
            // and of type Ids 5 and 6 otherwise. A box whose name contains "Secondary" still takes
            // the second branch when no secondary assay exists.
            if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null)
            {
                foreach (var sample in MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id == 7))
                    sample.Name = (sender as RadMaskedTextInput).Text;
            }
            else
            {
                foreach (var sample in MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id == 5 || x.Type.Id == 6))
                    sample.Name = (sender as RadMaskedTextInput).Text;
            }
            // The empty-name test reads SelectedAssay.AnalyteSampleName in both branches, but the
            // default "Analyte" is written to the secondary assay for a secondary box.
            if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName))
            {
                if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null)
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AnalyteSampleName = "Analyte";
                else
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName = "Analyte";
            }
            // Undo follows the same secondary/primary split as the renaming; the primary branch
            // targets SelectedAssay instead of SelectedKineticAssay.
            if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
            {
                if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null)
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                        "AnalyteSampleName", (sender as RadMaskedTextInput).Text, "string",
                        _oldValues[(sender as RadMaskedTextInput).Name]);
                }
                else
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                        "AnalyteSampleName", (sender as RadMaskedTextInput).Text, "string",
                        _oldValues[(sender as RadMaskedTextInput).Name]);
                }
            }
            // Always refreshes SelectedKineticAssay, whichever interaction was edited.
            UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay);
        }
        private void AnalyteKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the analyte name through the lost-focus handler.
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                AnalyteLostFocus(sender, e);
            }
        }

        #endregion
    }
}
