/*
 * Handles the kinetic summary's parameter inputs: the temperature combo boxes and the
 * highest-concentration, concentration-count and splitting-factor boxes for the primary and
 * secondary assay. A typical handler first pushes the typed text into the assay through the box's
 * binding and finds the assay in KineticAssayCollection by the selected assay's name. It then
 * clamps the value to its allowed range and records an undo entry whose old value comes from
 * _oldValues under the control's Name. Finally it recomputes total time or refreshes plot and
 * autosampler. Enter-key handlers call the lost-focus handlers, so both paths apply the same
 * rules.
 */
using Build.Common.Enums;
using Build.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common.PropertyClasses.Project.Simulations;

namespace Build.Pages.Properties.Kinetic
{
    /// <summary>
    /// Interaktionslogik für KineticSummary.xaml
    /// </summary>
    public partial class KineticSummary : UserControl
    {
        /// <summary>
        /// Rebuilds the primary temperature list on each opening. The seven presets 10, 20, 25, 30,
        /// 37, 40 and 50 replace whatever was there, so a custom value added by
        /// TemperaturePrimaryComboBox_OnDropDownClosed is gone after the next opening.
        /// </summary>
        private void TemperaturePrimaryComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            // Returns at once while the control is not visible, so a hidden page changes nothing;
            // most methods below start with the same check.
            if (!IsVisible)
                return;

            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Clear();
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Add(new TemperatureData() { Temperature = 10d });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Add(new TemperatureData() { Temperature = 20d });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Add(new TemperatureData() { Temperature = 25d });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Add(new TemperatureData() { Temperature = 30d });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Add(new TemperatureData() { Temperature = 37d });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Add(new TemperatureData() { Temperature = 40d });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Add(new TemperatureData() { Temperature = 50d });
            // The property is then given a new ObservableCollection built from the same items, so
            // it holds a new instance rather than the one just filled; the drop-down is then set
            // open again.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection = new System.Collections.ObjectModel.ObservableCollection<TemperatureData>(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection);
            (sender as RadComboBox).IsDropDownOpen = true;
        }
        /// <summary>
        /// Runs after a temperature is picked or typed. A value is added to TemperatureCollection
        /// only if no entry has the same TemperatureWithUnit text, so repeating a value adds
        /// nothing.
        /// </summary>
        private void TemperatureComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;

            TemperatureData selectedTemperature = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature;

            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.All(x => x.TemperatureWithUnit != selectedTemperature.TemperatureWithUnit))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Add(selectedTemperature);
            }

            // In static mode any temperature other than 25 sets both extra-buffer flags before
            // AddBuffer(false) runs; at exactly 25 the flags are left as they are.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedMeasurement == MeasurementMode.StaticMode && selectedTemperature.Temperature != 25d)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferAssociation = true;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AddExtraBufferDissociation = true;
                AddBuffer(false);
            }

            // Association flow is capped at 200 in both places it is stored, AssociationFlow and
            // AssociationFluidicParameters.Flow, so 250 becomes 200 in both; dissociation flow is
            // not touched here.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssociationFlow > 200d)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssociationFlow =
                   200d;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssociationFluidicParameters.Flow =
                    200d;
            }

            // The warning is off only from 20 to 25 inclusive: 20 and 25 clear it, while 10 or 37
            // set it.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature.Temperature < 20d ||
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature.Temperature > 25d)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsDissRateWarning = true;
            }
            else
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsDissRateWarning = false;

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            // An undo entry is written only when _oldValues holds a value under this combo box's
            // Name; the new value is stored as its TemperatureWithUnit text, typed "string",
            // against SelectedAssay.
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                        "SelectedTemperature", MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperature.TemperatureWithUnit, "string", _oldValues[((RadComboBox)sender).Name]);

            // Focus moves to RegInfoButton so the combo box no longer holds it once the choice is
            // made.
            RegInfoButton.Focus();

            // Must stay after the IsDissRateWarning update, because the popup check reads that
            // flag.
            ShowPopupWarningForFlowGreater200AndTempNotEqual25();
        }

        /// <summary>
        /// Shows the inadvisable-combination popup only when all three hold: the warning flag is
        /// set, IsDissRatePopupVisible is true and dissociation flow is above 200. For example, a
        /// temperature of 37 with dissociation flow 250 shows it, since the association cap does
        /// not lower this flow.
        /// </summary>
        private void ShowPopupWarningForFlowGreater200AndTempNotEqual25()
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsDissRateWarning && MainViewModel.VMProject.ProjectSelection.IsDissRatePopupVisible && MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.DissociationFluidicParameters.Flow > 200d)
            {
                Common.PropertyClasses.Project.UIPopupAdministration.UiPopupAdministrator.CreatePopupForParameterCombinationInadvisable(MainViewModel.VMProject.ProjectSelection);
            }
        }

        /// <summary>
        /// Primary counterpart of TemperatureComboBox_OnDropDownClosed with only the list,
        /// total-time and undo steps; it has no buffer, flow or warning logic.
        /// </summary>
        private void TemperaturePrimaryComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;

            TemperatureData selectedTemperature = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedPrimaryTemperature;

            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.All(x => x.TemperatureWithUnit != selectedTemperature.TemperatureWithUnit))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.PrimaryTemperatureCollection.Add(selectedTemperature);
            }
            // The selected object is written back after it may have been added, so the selection
            // refers to the instance now held in PrimaryTemperatureCollection.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedPrimaryTemperature = selectedTemperature;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                        "SelectedPrimaryTemperature", MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedPrimaryTemperature.TemperatureWithUnit, "string", _oldValues[((RadComboBox)sender).Name]);

            RegInfoButton.Focus();
        }
        /// <summary>
        /// Enter moves focus to FocusTextBox and then runs the lost-focus logic directly, so
        /// pressing Enter and leaving the box take the same path.
        /// </summary>
        private void HighConcentration_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;

            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                HighConcentration_OnLostFocus(sender, e);
            }
        }
        /// <summary>
        /// Unlike most handlers here it has no IsVisible check. It raises the stock concentration
        /// when the highest assay concentration exceeds it and records undo for the primary or
        /// secondary box.
        /// </summary>
        private void HighConcentration_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // The typed value reaches the assay through the box's binding before it is read here.
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            // First throws InvalidOperationException if no assay in KineticAssayCollection has
            // SelectedAssay's name.
            KineticAssay selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            // The secondary assay is edited only when the interaction is not primary and the
            // source box's name contains "Secondary"; otherwise the matched assay itself is used.
            if (!selectedKineticAssay.IsPrimaryInteraction && ((RadMaskedTextInput)e.Source).Name.Contains("Secondary"))
                selectedKineticAssay = selectedKineticAssay.SecondaryKineticAssay;

            // Stock is not left below the highest concentration. If it is, stock is raised and
            // ConcentrationMgMl becomes MolecularWeightAnalyte × 1000 × highest, with the weight
            // taken from SelectedAssay even for the secondary assay. For example, weight 150 and
            // highest 0.002 give 300.
            if (selectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest >
                Convert.ToDouble(selectedKineticAssay.StockConcentration))
            {
                selectedKineticAssay.StockConcentration = selectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest.ToString();
                selectedKineticAssay.ConcentrationMgMl = (MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte * 1000 *
                                                          selectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest).ToString();
            }

            if (selectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest >
                Convert.ToDouble(selectedKineticAssay.StockConcentration))
            {
                selectedKineticAssay.StockConcentration = selectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest.ToString();
                selectedKineticAssay.ConcentrationMgMl = (MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte * 1000 *
                                                          selectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest).ToString();
            }

            // The primary undo entry is stored as "string", the text with unit that the box shows,
            // under ConcentrationHighestWithUnit; the secondary one as "double".
            if (((RadMaskedTextInput)e.Source).Name == "HighConcentration" && _oldValues.ContainsKey(((RadMaskedTextInput)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay,
                    "ConcentrationHighestWithUnit", ((RadMaskedTextInput)e.Source).Text, "string", _oldValues[((RadMaskedTextInput)e.Source).Name]);

            // Secondary edits use the InSecondary variant, with SecondaryKineticAssay as target
            // and ConcentrationHighest as the property name.
            if (((RadMaskedTextInput)e.Source).Name == "HighConcentrationSecondary" && _oldValues.ContainsKey(((RadMaskedTextInput)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                    "ConcentrationHighest", ((RadMaskedTextInput)e.Source).Text, "double", _oldValues[((RadMaskedTextInput)e.Source).Name]);
        }

        /// <summary>
        /// Shared lost-focus handler for the count and splitting-factor boxes of both assays. It
        /// clamps the edited value, writes it back into the box, records undo and refreshes plot
        /// and autosampler.
        /// </summary>
        private void ParameterLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            // The typed value reaches the assay through the box's binding before it is read here.
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            KineticAssay selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (!selectedKineticAssay.IsPrimaryInteraction && ((RadMaskedNumericInput)e.Source).Name.Contains("Secondary"))
                selectedKineticAssay = selectedKineticAssay.SecondaryKineticAssay;

            // Contains matches both NumOfConcentrations and NumOfConcentrationsSecondary, so one
            // clamp serves both boxes.
            if (((RadMaskedNumericInput)e.Source).Name.Contains("NumOfConcentrations"))
            {
                // Negative counts become 1, and zero passes unchanged. Without the 48 autosampler
                // the maximum is 11 with an extra association buffer and 12 otherwise, so 15
                // becomes 11 or 12. With it the maximum is 30, so 40 becomes 30.
                if (selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount < 0)
                    selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount = 1;
                else if (selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount > (selectedKineticAssay.AddExtraBufferAssociation ? 11 : 12) && !MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                    selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount = selectedKineticAssay.AddExtraBufferAssociation ? 11 : 12;
                else if (selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount > 30 && MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                    selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount = 30;

                // A count of zero turns on the extra association buffer, which also lowers the
                // non-48 count limit to 11 on the next edit.
                if (selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount == 0)
                    selectedKineticAssay.AddExtraBufferAssociation = true;

                ((RadMaskedNumericInput)e.Source).Text = selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount.ToString();
            }

            if (((RadMaskedNumericInput)e.Source).Name.Contains("IncrementTextBox"))
            {
                // This is the largest factor that still lets the series fall from the highest
                // concentration to BioPhysics.CONCENTRATION_MINIMUM in count − 1 steps, rounded to
                // one decimal. For example, a ratio of 1000 with 4 concentrations gives 1000^(1/3)
                // = 10.0. With a count of 1 the exponent is 1/0, which is infinity in double
                // arithmetic, so a ratio above 1 gives no upper cap.
                double maxSplittingFactor = Math.Round(
                    Math.Pow(selectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest / BioPhysics.CONCENTRATION_MINIMUM, 1.0 / (selectedKineticAssay.AssayConcentrationParameters.ConcentrationsCount - 1)),
                    1);
                if (selectedKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor > maxSplittingFactor)
                    selectedKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = maxSplittingFactor;
                // The lower bound is applied last, so when the maximum comes out below 1, as with
                // a highest concentration under the minimum, the factor ends at 1.
                if (selectedKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor < 1d)
                    selectedKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = 1d;

                ((RadMaskedNumericInput)e.Source).Text = selectedKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString();
            }

            // Undo entries come after the text rewrite, so they record the clamped value. Primary
            // boxes use InsertInUnDoRedoForChangeValue on SelectedKineticAssay and secondary boxes
            // use the InSecondary variant on its SecondaryKineticAssay, each only when _oldValues
            // has the box's Name.
            if (((RadMaskedNumericInput)e.Source).Name == "NumOfConcentrations" && _oldValues.ContainsKey(((RadMaskedNumericInput)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay,
                    "AssayConcentrationParameters.ConcentrationsCount", ((RadMaskedNumericInput)e.Source).Text, "int", _oldValues[((RadMaskedNumericInput)e.Source).Name]);

            if (((RadMaskedNumericInput)e.Source).Name == "IncrementTextBox" && _oldValues.ContainsKey(((RadMaskedNumericInput)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay,
                    "AssayConcentrationParameters.ConcentrationSplittingFactor", ((RadMaskedNumericInput)e.Source).Text, "double", _oldValues[((RadMaskedNumericInput)e.Source).Name]);

            if (((RadMaskedNumericInput)e.Source).Name == "NumOfConcentrationsSecondary" && _oldValues.ContainsKey(((RadMaskedNumericInput)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                    "AssayConcentrationParameters.ConcentrationsCount", ((RadMaskedNumericInput)e.Source).Text, "int", _oldValues[((RadMaskedNumericInput)e.Source).Name]);

            if (((RadMaskedNumericInput)e.Source).Name == "IncrementTextBoxSecondary" && _oldValues.ContainsKey(((RadMaskedNumericInput)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                   MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                   "AssayConcentrationParameters.ConcentrationSplittingFactor", ((RadMaskedNumericInput)e.Source).Text, "double", _oldValues[((RadMaskedNumericInput)e.Source).Name]);

            // The plot and autosampler update gets the assay looked up again by name, not the
            // secondary one, even when a secondary box was edited.
            UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name), true);
        }


        /// <summary>
        /// Lost-focus handler for the secondary assay's boxes; it always edits
        /// SecondaryKineticAssay, with no IsPrimaryInteraction test as in ParameterLostFocus.
        /// </summary>
        private void ConcentrationLostFocusSecondary(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            // The typed value reaches the assay through the box's binding before it is read here.
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            // An emptied count or factor box is refilled from the secondary assay's current value
            // before any clamping.
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
            {
                if (((TextBox)e.Source).Name == "NumOfConcentrationsSecondary")
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount.ToString();
                if (((TextBox)e.Source).Name == "IncrementTextBoxSecondary")
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString();
            }
            KineticAssay selectedKineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            // Here the lower bound is 1, so both 0 and negative counts become 1; the upper limits
            // match ParameterLostFocus.
            if (selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount < 1)
                selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount = 1;
            else if (selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount > (selectedKineticAssay.SecondaryKineticAssay.AddExtraBufferAssociation ? 11 : 12) && !MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount = selectedKineticAssay.SecondaryKineticAssay.AddExtraBufferAssociation ? 11 : 12;
            else if (selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount > 30 && MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount = 30;

            // Count and factor are both clamped on every call, whichever box lost focus, using the
            // same maximum-factor formula as ParameterLostFocus.
            double maxSplittingFactor = Math.Round(Math.Pow(selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationHighest / BioPhysics.CONCENTRATION_MINIMUM, 1.0 / (selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount - 1)), 1);
            if (selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor > maxSplittingFactor)
                selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = maxSplittingFactor;
            if (selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor < 1d)
                selectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = 1d;

            // The clamped values are not written back into the box text here, so these undo
            // entries record the text as the box shows it.
            if (((TextBox)e.Source).Name == "NumOfConcentrationsSecondary" && _oldValues.ContainsKey(((TextBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                    "AssayConcentrationParameters.ConcentrationsCount", ((TextBox)e.Source).Text, "int", _oldValues[((TextBox)e.Source).Name]);

            if (((TextBox)e.Source).Name == "IncrementTextBoxSecondary" && _oldValues.ContainsKey(((TextBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                    "AssayConcentrationParameters.ConcentrationSplittingFactor", ((TextBox)e.Source).Text, "double", _oldValues[((TextBox)e.Source).Name]);

            // Association and dissociation volume boxes only get undo entries, under AssVolume and
            // DisVolume as "string"; no range check applies to them.
            if (((TextBox)e.Source).Name == "SecondaryAssociationVolume" && _oldValues.ContainsKey(((TextBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                    "AssVolume", ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)e.Source).Name]);

            if (((TextBox)e.Source).Name == "SecondaryDissociationVolume" && _oldValues.ContainsKey(((TextBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay,
                    "DisVolume", ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)e.Source).Name]);

            // Total time is recomputed after every secondary edit, including edits to the volume
            // boxes.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        ///     The dissociation volume manual changed.
        /// </summary>
        /// <param name="calculateTime">
        ///     The calculate time.
        /// </param>
        private void DissociationVolumeManualChanged(bool calculateTime)
        {
            // Nothing happens while the control is hidden; otherwise total time is recomputed only
            // when calculateTime is true.
            if (!IsVisible)
                return;

            if (calculateTime)
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Enter runs ParameterLostFocus in place without moving focus;
        /// ParameterKeyDownValueWithPoint below behaves the same way.
        /// </summary>
        private void ParameterKeyDownScientific(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;

            if (e.Key == Key.Return)
            {
                ParameterLostFocus(sender, e);
            }
        }
        /// <summary>
        /// Unlike the other two parameter key handlers, this one moves focus to CaptureInfo before
        /// running ParameterLostFocus.
        /// </summary>
        private void ParameterKeyDownValueWithoutPoint(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;

            if (e.Key == Key.Return)
            {
                CaptureInfo.Focus();
                ParameterLostFocus(sender, e);
            }
        }
        private void ParameterKeyDownValueWithPoint(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;

            if (e.Key == Key.Return)
            {
                ParameterLostFocus(sender, e);
            }
        }
        /// <summary>
        /// Enter runs the secondary lost-focus logic without moving focus away from the box.
        /// </summary>
        private void ConcentrationKeyDownSecondary(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;

            if (e.Key == Key.Return)
            {
                ConcentrationLostFocusSecondary(sender, e);
            }
        }
    }
}
