/*
 * Event handlers for the kinetic sizing summary page: blank-buffer checkboxes, association and
 * dissociation times, the dissociation mode checkbox, molecular weights, the concentration
 * increment and the ligand name. Most handlers find the assay in KineticSizingAssayCollection
 * whose Name matches the selected assay. If that entry is not a primary interaction, they switch
 * to its SecondaryKineticAssay, change it, and record an undo/redo step with the old text kept in
 * _oldValues under the control's Name. Most then refresh the plot and autosampler and rerun
 * CmdGetTotalTime. The Enter-key handlers move focus to FocusTextBox and then call the matching
 * lost-focus handler directly.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.Simulations;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    ///     Interaction logic for KineticSizingSummary.xaml
    /// </summary>
    public partial class KineticSizingSummary
    {
        /// <summary>
        /// Handles both blank-buffer checkboxes; the clicked box's Name decides whether the
        /// association or dissociation flag is meant, and AddBuffer then keeps the two flags
        /// consistent before the undo step is recorded.
        /// </summary>
        private void AddBuffer_OnClick(object sender, RoutedEventArgs e)
        {
            // Like the other handlers, does nothing while the page is not visible, so no value is
            // changed and no undo step is added.
            if (!IsVisible)
                return;
            var firstOrDefault = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (firstOrDefault == null)
                return;
            // Captured before the swap below, because the undo calls must later know whether to
            // target the secondary assay.
            var dissOnlyIsSelected = !firstOrDefault.IsPrimaryInteraction;
            if (!firstOrDefault.IsPrimaryInteraction)
                firstOrDefault = firstOrDefault.SecondaryKineticAssay;

            // With no association blank and zero concentrations, the count is raised to 1 so the
            // assay keeps at least one concentration.
            if (!firstOrDefault.AddExtraBufferAssociation && firstOrDefault.AssayConcentrationParameters.ConcentrationsCount == 0)
                firstOrDefault.AssayConcentrationParameters.ConcentrationsCount =
                    1;

            // A name containing "Ass" marks the association checkbox; any other sender counts as
            // the dissociation side for AddBuffer.
            var isAssCheckBox = (sender as CheckBox).Name.Contains("Ass");
            AddBuffer(isAssCheckBox);
            // Unless the 48-position autosampler is selected, an association blank limits the
            // concentrations to 11, e.g. a count of 14 becomes 11.
            if (!MainViewModel.VMProject.ProjectSelection.IsAutosampler48 && firstOrDefault.AddExtraBufferAssociation && firstOrDefault.AssayConcentrationParameters.ConcentrationsCount > 11)
                firstOrDefault.AssayConcentrationParameters.ConcentrationsCount = 11;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            if (isAssCheckBox)
            {
                // Undo + Redo
                if (dissOnlyIsSelected)
                {
                    // The flag's current value is passed first and its negation last, the same
                    // positions that carry the new text and the stored old text in the lost-focus
                    // handlers; the flag is read from SelectedKineticSizingAssay, not from the
                    // entry found above.
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "AddExtraBufferAssociation", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.AddExtraBufferAssociation.ToString(), "bool",
                        (!MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.AddExtraBufferAssociation).ToString());
                }
                else
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "AddExtraBufferAssociation", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferAssociation.ToString(), "bool",
                        (!MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferAssociation).ToString());
                }
            }
            else if ((sender as CheckBox).Name.Contains("Diss"))
            {
                if (dissOnlyIsSelected)
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "AddExtraBufferDissociation", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.AddExtraBufferDissociation.ToString(), "bool",
                        (!MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.AddExtraBufferDissociation).ToString());
                }
                else
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "AddExtraBufferDissociation", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferDissociation.ToString(), "bool",
                        (!MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferDissociation).ToString());
                }
            }

            // Passes the collection entry itself, not its secondary, to the refresh.
            UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name));
        }

        /// <summary>
        /// Enforces that a dissociation blank needs an association blank, asking the user when the
        /// association blank is the one being removed.
        /// </summary>
        private void AddBuffer(bool isAssCheckBox)
        {
            
            var firstOrDefault = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (firstOrDefault == null)
                return;
            if (!firstOrDefault.IsPrimaryInteraction)
                firstOrDefault = firstOrDefault.SecondaryKineticAssay;
            // Dissociation on with association off after an association click means the
            // association blank was just cleared; the dialog decides whether both go or both stay.
            if (firstOrDefault is { AddExtraBufferDissociation: true, AddExtraBufferAssociation: false } && isAssCheckBox) 
                switch (ShowAssociationBlankMessage())
                {
                    // Yes removes both blanks; this is also the result whenever the message is
                    // switched off.
                    case MessageBoxResult.Yes:
                    firstOrDefault.AddExtraBufferAssociation = false;

                    firstOrDefault.AddExtraBufferDissociation = false;

                    break;
                    // No restores the association blank, so both stay on.
                    case MessageBoxResult.No:
                        firstOrDefault.AddExtraBufferAssociation =             true;
                        firstOrDefault.AddExtraBufferDissociation = true;
                        break;
                }
            // Clicking the dissociation box into this state turns the association blank on
            // automatically; after a Yes or No above the state can no longer match here.
            if (firstOrDefault is { AddExtraBufferDissociation: true, AddExtraBufferAssociation: false } && !isAssCheckBox) 
            { 
                firstOrDefault.AddExtraBufferAssociation = true;
            }

            // SecondaryKineticAssay may be null after the swap; the property patterns above are
            // false for null, and this check skips the refresh.
            if (firstOrDefault != null)
                UpdatePlotAndAutosampler(firstOrDefault);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Returns Yes without showing anything once the message has been switched off, so removing
        /// both blanks is the default.
        /// </summary>
        private static MessageBoxResult ShowAssociationBlankMessage()
        {
            if (!MainViewModel.VMProject.ProjectSelection.IsAssociationBlankMessageVisible)
            {
                return MessageBoxResult.Yes;
            }
            
            var msg = "Blank for dissociation is selected. \nIt is not possbible to run a blank for the dissociation without an association blank.\n\nDo you want to remove the blank for the dissociation as well?";
            const string caption = "Info";
            const string buttons = "YesNo";

            // The dialog's checkbox result comes back through visible; it is stored on the
            // selection and persisted as "true" or "false" so the choice survives restarts.
            var result = ModernDialog.ShowMessageWithCheckBox(msg, caption, buttons, "Don't show again", out var visible);
            MainViewModel.VMProject.ProjectSelection.IsAssociationBlankMessageVisible = visible;
            HelperForConfigFile.SaveParamInConfigFile("IsAssociationBlankMessageVisible", MainViewModel.VMProject.ProjectSelection.IsAssociationBlankMessageVisible ? "true" : "false");
            
            return result;
        }

        /// <summary>
        /// Only records an undo step for the association time; the typed value itself reaches the
        /// model elsewhere.
        /// </summary>
        private void AssociationManualModeTimeChangedLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            var firstOrDefault = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (firstOrDefault == null)
                return;

            var dissOnlyIsSelected = !firstOrDefault.IsPrimaryInteraction;
            if (!firstOrDefault.IsPrimaryInteraction)
                firstOrDefault = firstOrDefault.SecondaryKineticAssay;
            // Undo + Redo
            if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
            {
                if (dissOnlyIsSelected)
                {
                    // The new value is the box's current text and the old value the text stored
                    // under the control's Name.
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "TimeAssociation", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(e.Source as RadMaskedTextInput).Name]);
                }
                else
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "TimeAssociation", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(e.Source as RadMaskedTextInput).Name]);
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, picks the secondary assay by a kit name containing "capture"
        /// (case-insensitive), not by IsPrimaryInteraction.
        /// </summary>
        private void DissociationModeCheckBox_OnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!IsVisible)
                return;
            // First throws when no assay matches the selected name, so the null check below only
            // covers a missing secondary.
            var firstAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (firstAssay.SelectedKit.ToLower().Contains("capture"))
                firstAssay = firstAssay.SecondaryKineticAssay;

            if (firstAssay == null)
                return;
            
            IsAssociationOnly(firstAssay);

            // Undo + Redo
            if (firstAssay.SelectedKit.ToLower().Contains("capture"))
            {
                // Click fires after the box has toggled: the new value is IsChecked and the old value
                // is its negation, as in the AddBuffer calls.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "IsIndividualDissociations", (sender as CheckBox).IsChecked.ToString(), "bool", (!(sender as CheckBox).IsChecked).ToString());
            }
            else
            {
                // The checkbox has already toggled when Click fires, so IsChecked is the new value
                // and its negation the old one.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "IsIndividualDissociations", (sender as CheckBox).IsChecked.ToString(), "bool", (!(sender as CheckBox).IsChecked).ToString());
            }

            UpdatePlotAndAutosampler(firstAssay, true);
        }

        /// <summary>
        /// Applies a typed molecular weight to the primary assay, or to the secondary one for the
        /// "MolecularWeightSecondary" box, copies it into the matching samples, recalculates the
        /// stock concentration and records undo.
        /// </summary>
        private void MolecularWeight_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            // The typed weight reaches the assay through the box's binding before it is read here.
            (sender as RadMaskedTextInput).GetBindingExpression(RadMaskedTextInput.ValueProperty)?.UpdateSource();
            //for knnectic sizing, MW is currently only for analyte -> the assay is always primary or secondary (capture kits!)
            var primaryOrSecondaryAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // Only the box with this exact name targets the secondary assay.
            if ((sender as RadMaskedTextInput).Name == "MolecularWeightSecondary")
            {
                primaryOrSecondaryAssay = primaryOrSecondaryAssay.SecondaryKineticAssay;
            }

            var selAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            // The remaining work runs only when the selected assay is a kinetic sizing file.
            if (selAssay != null && selAssay.Type == FileType.KineticSizingFile)
            {

                // Parses the typed text, unit included, through MolecularWeightData to test
                // whether it is a usable weight.
                var molecularWeightTest = new MolecularWeightData { MolecularWeightWithUnit = (e.Source as RadMaskedTextInput).Text };
                // For a weight of at least 0.001, the text is rewritten from the assay's stored
                // weight in the standard unit format; smaller or unparsable input is left as
                // typed.
                if (molecularWeightTest.MolecularWeight >= 0.001)
                {
                    (e.Source as RadMaskedTextInput).Text = new MolecularWeightData
                    {
                        MolecularWeight = primaryOrSecondaryAssay.MolecularWeightAnalyte
                    }.MolecularWeightWithUnit;
                }
                
                // Stock concentration is ConcentrationMgMl divided by 1000 times the weight, in
                // scientific notation; e.g. "1" and 50000 give 1 / 50,000,000 = 2E-08.
                primaryOrSecondaryAssay.StockConcentration = (Convert.ToDouble(primaryOrSecondaryAssay.ConcentrationMgMl) / (1000 * primaryOrSecondaryAssay.MolecularWeightAnalyte)).ToString("0.##E+00");

                // The secondary box updates samples whose type Id is 7; otherwise samples with
                // type Id 5 or 6 take the weight.
                if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
                {
                    var mw = MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id == 7);
                    foreach (var assaySample in mw)
                    {
                        // Only the entry at MainSampleIndex of each sample receives the weight.
                        assaySample.Sample[assaySample.MainSampleIndex].MolecularWeight = primaryOrSecondaryAssay.MolecularWeightAnalyte;
                    }
                }
                else
                {
                    var mw = MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id is 5 or 6);
                    foreach (var assaySample in mw)
                    {
                        assaySample.Sample[assaySample.MainSampleIndex].MolecularWeight = primaryOrSecondaryAssay.MolecularWeightAnalyte;
                    }
                }

                // Undo + Redo
                if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                {
                    //ligand mw change
                    if ((sender as RadMaskedTextInput).Name.Contains("Secondary") && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
                    {
                        // The text recorded as the new value is the one rewritten above when the
                        // input was accepted.
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection,
                            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, 
                            "MolecularWeightAnalyte", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(e.Source as RadMaskedTextInput).Name]);
                    }
                    //analyte mw change
                    else
                    {
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay,
                            "MolecularWeightAnalyte", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(e.Source as RadMaskedTextInput).Name]);
                    }

                }
                UpdatePlotAndAutosampler(primaryOrSecondaryAssay);
            }
        }

        /// <summary>
        /// Enter commits the weight: focus leaves the box, then the lost-focus handler runs with
        /// the key event as its routed arguments.
        /// </summary>
        private void MolecularWeight_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;
            FocusTextBox.Focus();
            MolecularWeight_OnLostFocus(sender, e);
        }

        private void DissocTime_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;
            FocusTextBox.Focus();
            DissocTime_OnLostFocus(sender, e);
        }

        /// <summary>
        /// On Enter, keeps the concentration splitting factor between 1.0 and the factor that spans
        /// the highest concentration down to the minimum in the current number of steps.
        /// </summary>
        private void IncrementTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;
            if (e.Key != Key.Return )
                return;
            var firstOrDefault = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // Unlike the other handlers, there is no null check here, so a missing assay or
            // secondary throws.
            if (!firstOrDefault.IsPrimaryInteraction)
                firstOrDefault = firstOrDefault.SecondaryKineticAssay;
            ((TextBox) e.Source).Text = ((TextBox) e.Source).Text.Replace(",", ".");

            // Increment is the (count - 1)th root of highest / minimum, rounded to one decimal;
            // e.g. a ratio of 1000 with 4 concentrations gives 1000^(1/3) = 10.0. With a count of
            // 1 the exponent is infinite, and for a ratio above 1 the cap is infinite and does not
            // limit the factor.
            var concentrationIncrement = Math.Round(Math.Pow(firstOrDefault.AssayConcentrationParameters.ConcentrationHighest / BioPhysics.CONCENTRATION_MINIMUM, (1.0 / (firstOrDefault.AssayConcentrationParameters.ConcentrationsCount - 1))),1);

            // A factor of 12 against an increment of 10 is lowered to 10.
            if (firstOrDefault.AssayConcentrationParameters.ConcentrationSplittingFactor > concentrationIncrement)
            {
                firstOrDefault.AssayConcentrationParameters.ConcentrationSplittingFactor = concentrationIncrement;
            }

            // Applied after the cap, so a cap below 1 (a ratio under 1) still ends at 1.0.
            if (firstOrDefault.AssayConcentrationParameters.ConcentrationSplittingFactor < 1.0)
            {
                firstOrDefault.AssayConcentrationParameters.ConcentrationSplittingFactor = 1.0;
            }

            UpdatePlotAndAutosampler(firstOrDefault, true);
        }

        /// <summary>
        /// A dissociation time of exactly zero clears all dissociation electrode settings; then an
        /// undo step is recorded for the time.
        /// </summary>
        private void DissocTime_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            var firstOrDefault = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (firstOrDefault == null)
                return;
            var dissOnlyIsSelected = !firstOrDefault.IsPrimaryInteraction;
            if (!firstOrDefault.IsPrimaryInteraction)
                firstOrDefault = firstOrDefault.SecondaryKineticAssay;

            // Text that does not parse as a number leaves the electrode settings unchanged.
            if (double.TryParse((e.Source as RadMaskedTextInput).Text, out var dissTimeNewValue) && dissTimeNewValue == 0)
            {
                // Each of the six electrodes gets a fresh two-element zero array, and the
                // dissociation electrode numbers are emptied.
                firstOrDefault.Electrode1Diss = new[] { 0, 0 };
                firstOrDefault.Electrode2Diss = new[] { 0, 0 };
                firstOrDefault.Electrode3Diss = new[] { 0, 0 };
                firstOrDefault.Electrode4Diss = new[] { 0, 0 };
                firstOrDefault.Electrode5Diss = new[] { 0, 0 };
                firstOrDefault.Electrode6Diss = new[] { 0, 0 };
                firstOrDefault.ElectrodeNrDiss.Clear();
            }
            // Undo + Redo
            if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name) && (sender as RadMaskedTextInput).Name != string.Empty)
            {
                
                if (dissOnlyIsSelected)
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "TimeDissociation", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(sender as RadMaskedTextInput).Name]);
                }
                else
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "TimeDissociation", (e.Source as RadMaskedTextInput).Text, "string", _oldValues[(sender as RadMaskedTextInput).Name]);
                }

            }
        }

        /// <summary>
        /// Enter commits the ligand name the same way the molecular weight and dissociation time
        /// boxes do.
        /// </summary>
        private void LigandNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;
            FocusTextBox.Focus();
            LigandNameLostFocus(sender, e);
        }


        /// <summary>
        /// Replaces an empty ligand name with a default, reruns the total time and records undo
        /// against the selected assay; unlike the other handlers it has no visibility guard.
        /// </summary>
        private void LigandNameLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName))
            {
                //Null values are not allowed -> if null -> use default values                
                if (!MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedKit.ToLower().Contains("capture"))
                {
                    // Non-capture kits take the default ligand of the selected chip; capture kits
                    // always use the fixed text below.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                }
                else
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = "His-tagged protein";
                }
            }
            
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            // Undo + Redo
            if (_oldValues.ContainsKey((sender as RadMaskedTextInput).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "LigandSampleName", (sender as RadMaskedTextInput).Text, "string", _oldValues[(sender as RadMaskedTextInput).Name]);
        }
    }
}
