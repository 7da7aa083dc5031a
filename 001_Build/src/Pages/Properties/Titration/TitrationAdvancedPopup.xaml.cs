/*
 * Edits the advanced settings of the selected titration assay in a popup: analyte stock
 * concentration in mg/ml or molar, stop-flow exposure value and unit, and functionalization
 * temperature. The mouse-enter handler stores the hovered control's current value in _oldValues
 * under that control's name. The commit handlers (lost focus, Return key, dropdown close) read
 * that value back as the old side of an undo entry. Changes go straight into
 * MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay and are followed by
 * CmdGetTotalTime, so Cancel restores the values the constructor saved while OK only closes.
 * Concentration edits also keep the mg/ml and molar fields in step and refresh plots and vials.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.Titration;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Key = System.Windows.Input.Key;
using TextBox = System.Windows.Controls.TextBox;
using RadComboBox = Telerik.Windows.Controls.RadComboBox;

namespace Build.Pages.Properties.Titration
{
    public partial class TitrationAdvancedPopup
    {
        /// <summary>
        /// Holds the last value captured on mouse entry, keyed by the control name from
        /// HelperForUndoRedo.GetOldName. Commit handlers look entries up by the sender's Name. The
        /// concentration handlers fall back to the current model value when no entry exists. The
        /// stock-unit, exposure-value text box, exposure-unit and temperature handlers record undo
        /// only when an entry exists.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;

        /// <summary>
        /// These six assay values are read once in the constructor and written back by Cancel.
        /// Edits made while the popup is open go straight to the model, so these fields hold the
        /// values from before the popup opened.
        /// </summary>
        private readonly string _selectedTemperatureFunctionalization;
        private readonly string _stopFlowExPoValue;
        private readonly string _stopFlowExPoUnit;
        private readonly string _stockConcentration;
        private readonly string _concentrationMgMl;
        private readonly string _stockUnit;

        /// <summary>
        /// Reads SelectedTitrationAssay six times, so a titration assay must be selected before the
        /// popup is constructed. The values are taken after InitializeComponent and, being
        /// readonly, are never refreshed.
        /// </summary>
        public TitrationAdvancedPopup()
        {
            InitializeComponent();
            _oldValues = new Dictionary<string, string>();

            _selectedTemperatureFunctionalization = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperatureFunctionalization;
            _stopFlowExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StopFlowExPoValue;
            _stopFlowExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StopFlowExPoUnit;
            _stockConcentration = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
            _concentrationMgMl = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;
            _stockUnit = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit;
        }

        /// <summary>
        /// Hovering over a control is what captures its value for undo, so a commit made without
        /// any earlier mouse entry finds no entry for that control.
        /// </summary>
        private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// Adds the value on the first entry and overwrites it on later ones. The stored value is
        /// therefore the one seen at the most recent mouse entry, not the one from when the popup
        /// opened.
        /// </summary>
        private void GetOldValue(object sender, MouseEventArgs e)
        {
            if (!_oldValues.ContainsKey(HelperForUndoRedo.GetOldName(sender, e)))
                _oldValues.Add(HelperForUndoRedo.GetOldName(sender, e),
                    HelperForUndoRedo.GetOldValue(sender, e));
            else
                _oldValues[HelperForUndoRedo.GetOldName(sender, e)] =
                    HelperForUndoRedo.GetOldValue(sender, e);
        }

        /// <summary>
        /// The same text box serves both units, so the unit decides which commit runs: "mg/ml" goes
        /// through ConcentrationMgMl_OnLostFocus and "M" through StockConcentration_OnLostFocus.
        /// Any other unit commits nothing and only recalculates the total time. The IsVisible guard
        /// skips the commit when focus is lost while the popup is not visible.
        /// </summary>
        private void StockConcentrationTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == "mg/ml")
                ConcentrationMgMl_OnLostFocus(sender, e);
            else if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == "M")
                StockConcentration_OnLostFocus(sender, e);

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

        }

        /// <summary>
        /// Key filtering also depends on the unit: "mg/ml" uses the plain numeric check and "M" the
        /// scientific check. When the check returns true, the key is marked handled and the method
        /// returns at once, so that key never reaches the Return branch below.
        /// </summary>
        private void StockConcentrationTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == "mg/ml")
            {
                if (HelperForCheckUserInput.CheckCharIsValidForNumericField(e))
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == "M")
            {
                if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
                {
                    e.Handled = true;
                    return;
                }
            }

            // On Return the unit-specific key-down handler performs the commit. It runs its own
            // scientific key check on the same event before reaching its Return branch.
            if (e.Key == Key.Return)
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == "mg/ml")
                    ConcentrationMgMl_OnKeyDown(sender, e);
                else if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == "M")
                    StockConcentration_OnKeyDown(sender, e);

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Commits a mg/ml entry and derives the molar StockConcentration as mg/ml divided by
        /// molecular weight times 1000, formatted "0E+00" with one significant digit. Example: 3
        /// mg/ml with MolecularWeightAnalyte 150000 gives 3 / 150000000 = "2E-08". If the molar
        /// result is below ConcentrationHighest, the previous text is restored instead. Undo
        /// records the final text against the captured or current old value.
        /// </summary>
        private void ConcentrationMgMl_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            // The old value is the mouse-enter capture for this box, or the model's current
            // ConcentrationMgMl when nothing was captured.
            var oldValue = _oldValues.TryGetValue(((TextBox) sender).Name, out var capturedValue)
                ? capturedValue
                : MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;

            // An emptied box is refilled with the model value. A comma is then turned into a point
            // before parsing with the current culture.
            if (String.IsNullOrEmpty(((TextBox) e.Source).Text))
                ((TextBox) e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;

            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            if (double.TryParse(((TextBox)e.Source).Text, out var tempValue))
            {
                // The derived molar value is stored before the range check, so the comparison
                // below uses the rounded string; 4.7E-08 would be stored and compared as "5E-08".
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = (tempValue / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000)).ToString("0E+00");

                // The entry is rejected when the derived molar value is below the highest analyte
                // concentration of the assay. Example: with ConcentrationHighest 1E-07, the 2E-08
                // above is rejected and the box reverts to the old text.
                if (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration) < Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationHighest))
                {
                    ((TextBox)e.Source).Text = oldValue;
                    // The text has just been reset to the old value, and the
                    // molar value is rebuilt from that same text so the two fields stay
                    // consistent.
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = (Convert.ToDouble(((TextBox)e.Source).Text) / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000)).ToString("0E+00");

                    // The warning appears only while IsHighConcVisible is true. The dialog's
                    // checkbox output is then stored in IsHighConcVisible and saved to the config
                    // file as "true" or "false", which decides whether later rejections show the
                    // dialog.
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        string content = "The stock concentration can not be below the highest analyte concentration used in your assay (" + MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        const string title = "Warning";
                        const string okButton = "OK";

                        ModernDialog.ShowMessageWithCheckBox(content, title, okButton,
                            "Don't show again", out var myBoolean);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = myBoolean;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible",MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                    }
                }
                // Plots, vials and total time are refreshed whenever the text parsed, including
                // after a rejection, because StockConcentration was rewritten in both cases.
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
            }

            else
                ((TextBox) e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;

            // Whatever text the box ends with becomes ConcentrationMgMl: accepted, reverted, or
            // reset to the model value after a failed parse. An undo entry is added even when that
            // text equals oldValue.
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl =
                ((TextBox) e.Source).Text;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                MainViewModel.VMProject.ProjectSelection,
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay,
                "ConcentrationMgMl", ((TextBox) e.Source).Text, "string",
                oldValue);
        }

        /// <summary>
        /// Handles the Return key the same way ConcentrationMgMl_OnLostFocus handles focus loss:
        /// same old-value lookup, derivation, rejection rule and undo entry. A rejected key is
        /// marked handled, but the method does not return, so the Return branch still runs for that
        /// event.
        /// </summary>
        private void ConcentrationMgMl_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
            {
                e.Handled = true;
            }

            if (e.Key == Key.Return)
            {
                var oldValue = _oldValues.TryGetValue(((TextBox) sender).Name, out var capturedValue)
                    ? capturedValue
                    : MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;

                if (String.IsNullOrEmpty(((TextBox)e.Source).Text))
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;

                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
                if (double.TryParse(((TextBox)e.Source).Text, out var tempValue))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = (tempValue / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000)).ToString("0E+00");


                    // The entry is rejected when the rounded molar value is below
                    // ConcentrationHighest. The old text is restored and the molar value rebuilt
                    // from it, as on focus loss.
                    if (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration) < Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationHighest))
                    {
                        ((TextBox)e.Source).Text = oldValue;
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = (Convert.ToDouble(((TextBox)e.Source).Text) / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000)).ToString("0E+00");

                        if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                        {
                            string content = "The stock concentration can not be below the highest analyte concentration used in your assay (" + MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                            const string title = "Warning";
                            const string okButton = "OK";

                            ModernDialog.ShowMessageWithCheckBox(content, title, okButton,
                                "Don't show again", out var myBoolean);
                            MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = myBoolean;
                            HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible",MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                        }
                    }

                    UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                }

                // The text is written back and recorded for undo with the old value captured at
                // the top of the Return branch.
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl =
                    ((TextBox)e.Source).Text;
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay,
                    "ConcentrationMgMl", ((TextBox)e.Source).Text, "string",
                    oldValue);
            }
        }

        /// <summary>
        /// Commits a molar entry and derives ConcentrationMgMl as molecular weight times 1000 times
        /// the molar value. Example: 2E-08 M with MolecularWeightAnalyte 150000 gives about 3
        /// mg/ml. An accepted value is stored reformatted as "0E+00", while ConcentrationMgMl uses
        /// the unrounded input. So "2.4E-08" is stored as "2E-08" but gives about 3.6 mg/ml.
        /// </summary>
        private void StockConcentration_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            // The old value is the captured text for this box, or the model's current
            // StockConcentration when nothing was captured.
            var oldValue = _oldValues.TryGetValue(((TextBox) sender).Name, out var capturedValue)
                ? capturedValue
                : MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;

            if (String.IsNullOrEmpty(((TextBox)e.Source).Text))
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;

            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            if (double.TryParse(((TextBox)e.Source).Text, out var tempValue))
            {
                // The typed molar value itself, not a rounded copy, is compared with
                // ConcentrationHighest; with 1E-07 as the highest, 5E-08 is rejected.
                if (tempValue < Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationHighest))
                {
                    ((TextBox)e.Source).Text = oldValue;
                    // On rejection both fields are rebuilt from the restored old text, and
                    // StockConcentration keeps that text without reformatting.
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000 * Convert.ToDouble(((TextBox)e.Source).Text)).ToString();
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = ((TextBox)e.Source).Text;

                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        string content = "The stock concentration can not be below the highest analyte concentration used in your assay (" + MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        const string title = "Warning";
                        const string okButton = "OK";

                        ModernDialog.ShowMessageWithCheckBox(content, title, okButton,
                            "Don't show again", out var myBoolean);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = myBoolean;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible",MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                    }
                }
                else
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000 * tempValue).ToString();
                    // The molar value is reformatted to one significant digit only here, in the
                    // accepted path.
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = tempValue.ToString("0E+00");
                }
                // The refresh runs after both accepted and rejected values, but not after a failed
                // parse.
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
            }
            else
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
            }


            // After a failed parse the box was reset to the model's StockConcentration, which
            // stays unchanged; the undo entry is still added in every case.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                MainViewModel.VMProject.ProjectSelection,
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay,
                "StockConcentration", ((TextBox)e.Source).Text, "string",
                oldValue);
        }

        /// <summary>
        /// Handles the Return key the same way StockConcentration_OnLostFocus handles focus loss:
        /// same rejection rule, derivation and undo entry. A rejected key is marked handled but
        /// does not stop the Return branch.
        /// </summary>
        private void StockConcentration_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
            {
                e.Handled = true;
            }

            if (e.Key == Key.Return)
            {
                var oldValue = _oldValues.TryGetValue(((TextBox) sender).Name, out var capturedValue)
                    ? capturedValue
                    : MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;

                if (String.IsNullOrEmpty(((TextBox)e.Source).Text))
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;

                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
                if (double.TryParse(((TextBox)e.Source).Text, out var tempValue))
                {
                
                    // The same strict comparison as on focus loss: a value equal to
                    // ConcentrationHighest is accepted.
                    if (tempValue < Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationHighest))
                    {
                        ((TextBox)e.Source).Text = oldValue;
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000 * Convert.ToDouble(((TextBox)e.Source).Text)).ToString();
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = ((TextBox)e.Source).Text;

                        if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                        {
                            string content = "The stock concentration can not be below the highest analyte concentration used in your assay (" + MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                            const string title = "Warning";
                            const string okButton = "OK";

                            ModernDialog.ShowMessageWithCheckBox(content, title, okButton,
                                "Don't show again", out var myBoolean);
                            MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = myBoolean;
                            HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible",MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                        }
                    }
                    else
                    {
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000 * tempValue).ToString();
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = tempValue.ToString("0E+00");
                    }
                    UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                }
                else
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
                }

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay,
                    "StockConcentration", ((TextBox)e.Source).Text, "string",
                    oldValue);
            }
        }

        /// <summary>
        /// Records a stock-unit change for undo only when a mouse entry captured the unit
        /// beforehand, and recalculates the total time only in that case. The entry targets
        /// SelectedAssay while the new value is read from SelectedTitrationAssay. No concentration
        /// is converted here; the unit only decides which commit the stock text box runs next.
        /// </summary>
        private void StockUnit_OnDropDownClosed(object sender, EventArgs e)
        {
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "SelectedStockUnit",
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit, "string",
                    _oldValues[((RadComboBox)sender).Name]);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Runs the ligand concentration plots, vial filling and total time, in that order, for the
        /// given assay. Each caller then runs CmdGetTotalTime once more.
        /// </summary>
        private void UpdatePlotAndAutosampler(TitrationAssay titrationAssay)
        {
            MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationAssay);
            MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationAssay);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Edits are already written to the model as they are committed, so OK only closes the
        /// popup.
        /// </summary>
        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Writes the six saved values back to the assay and recalculates the total time. Undo
        /// entries added while the popup was open remain, and
        /// TemperatureCollectionFunctionalization is not restored.
        /// </summary>
        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperatureFunctionalization = _selectedTemperatureFunctionalization;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StopFlowExPoValue = _stopFlowExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StopFlowExPoUnit = _stopFlowExPoUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = _stockConcentration;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = _concentrationMgMl;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit = _stockUnit;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            Close();
        }

        /// <summary>
        /// Clicking the grid moves focus to FakeTextBox, so the editor that had focus raises its
        /// LostFocus event.
        /// </summary>
        private void AdvancedGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FakeTextBox.Focus();
        }

        /// <summary>
        /// Commits the stop-flow exposure value typed into a text box. Parsing uses the current
        /// culture with no comma replacement. Unparseable text is replaced by the captured value,
        /// or without one by the assay's current value, and nothing is stored.
        /// </summary>
        private void ExpoMcpsTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            if (!(sender is TextBox))
                return;
            // FirstOrDefault matches by name, so if names repeat, only the first matching
            // titration assay is edited; with no match nothing happens.
            var assay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x =>
                x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null)
                return;
          
            
            // The value is clamped to the range 0.1 to 2, rounded to one decimal and formatted
            // "0.#": "5" becomes "2", "0.04" becomes "0.1", "1.26" becomes "1.3".
            if (double.TryParse(((TextBox)sender).Text, out var vResult))
            {
                if (vResult < 0.1)
                    vResult = 0.1;
                if (vResult > 2)
                    vResult = 2;

                vResult = Math.Round(vResult, 1);
                // Only the box named StopFlowExpoValueTextBox writes the value; any other box
                // using this handler only has its text reset on a failed parse.
                if (((TextBox)sender).Name == "StopFlowExpoValueTextBox")
                {
                    // The assay gets the clamped value, and the undo entry records it, when the
                    // mouse entered the box before and so recorded the old value.
                    assay.StopFlowExPoValue = vResult.ToString("0.#");
                    if (_oldValues.ContainsKey(((TextBox)sender).Name))
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                            MainViewModel.VMProject.ProjectSelection, assay,
                            "StopFlowExPoValue", assay.StopFlowExPoValue, "string", _oldValues[((TextBox)sender).Name]);
                }
            }
            else
            {
                ((TextBox)sender).Text = _oldValues.ContainsKey(((TextBox)sender).Name) ? _oldValues[((TextBox)sender).Name] : assay.StopFlowExPoValue;
            }
        }

        /// <summary>
        /// Return moves focus to FakeTextBox and then runs the text-box commit directly, passing
        /// the key event as its routed-event argument.
        /// </summary>
        private void ExpoMcpsTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FakeTextBox.Focus();
                ExpoMcpsTextBox_LostFocus(sender, e);
            }
        }

        /// <summary>
        /// Stores the chosen exposure value from the combo box named StopFlowExpoValueRadComboBox
        /// and records it for undo. The old value is read by indexer, so a mouse entry must have
        /// captured one for this control, or the lookup throws KeyNotFoundException.
        /// </summary>
        private void ExpoLedRadCompoBox_Closed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            if (!(sender is RadComboBox))
                return;
            var assay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x =>
                x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null)
                return;

            if (((RadComboBox)sender).Name == "StopFlowExpoValueRadComboBox")
            {
                assay.StopFlowExPoValue = ((RadComboBox)sender).Text;
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, assay,
                    "StopFlowExPoValue", ((RadComboBox)sender).Text, "string",
                    _oldValues[((RadComboBox)sender).Name]);
            }

        }

        /// <summary>
        /// After the exposure unit changes, the stored exposure value is forced into that unit's
        /// range. For "LED" it becomes "1" below 2 and "2" otherwise, since Math.Max(2, 1) is 2.
        /// For any other unit, values above 2 become "2" and smaller ones stay, so "3.5" becomes
        /// "2". The value is parsed with the invariant culture after a comma-to-point swap, so it
        /// must be numeric.
        /// </summary>
        private void ExpoUnitComboBox_Closed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            if (!(sender is RadComboBox))
                return;
            var assay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x =>
                x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null)
                return;

            if (((RadComboBox)sender).Name == "StopFlowExpoUnitComboBox")
            {
                if (assay.StopFlowExPoUnit == "LED")
                {
                    assay.StopFlowExPoValue = Convert.ToDouble(assay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2
                        ? 1.ToString()
                        : Math.Max(2, 1).ToString();
                }
                else
                {
                    if (Convert.ToDouble(assay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2)
                        assay.StopFlowExPoValue = "2";
                }

                // Undo is recorded only with a captured old unit, and the exposure-value
                // adjustment above is not part of that entry.
                if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection, (Assay)assay,
                        "StopFlowExPoUnit", ((RadComboBox) sender).Text, "string",
                        _oldValues[((RadComboBox) sender).Name]);
                }
                    
            }
        }

        /// <summary>
        /// Commits the functionalization temperature chosen from the dropdown. A null text falls
        /// back to the captured value, and with no capture to "25°C". Unlike the lost-focus
        /// handler, there is no clamp to the chip range and no warning.
        /// </summary>
        private void RadComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (((RadComboBox) sender).Text == null)
            {
                if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
                {
                    ((RadComboBox) sender).Text = _oldValues[((RadComboBox) sender).Name];
                }
                
            }

            if (((RadComboBox) sender).Text == null)
            {
                if (!_oldValues.ContainsKey(((RadComboBox) sender).Name))
                {
                    ((RadComboBox) sender).Text = "25°C";
                }
            }

            // Only digits and the decimal point are kept and "°C" is reattached. For example,
            // "37 °C" stays "37°C", and "37,5°C" becomes "37.5°C".
            var temp = new string(((RadComboBox) sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox) sender).Text = temp + "°C";

            // The normalized text goes to the model, then the total time is recalculated and, when
            // an old value was captured, undo records the change.
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperatureFunctionalization = ((RadComboBox) sender).Text;

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                   MainViewModel.VMProject.ProjectSelection,
                   MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperatureFunctionalization",
                   MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperatureFunctionalization, "string",
                   _oldValues[((RadComboBox) sender).Name]);
        }

        /// <summary>
        /// Commits typed temperature text in these steps: strip it, refill it when empty, parse it
        /// with the invariant culture, clamp it to the chip range, add it to the dropdown list and
        /// store it as SelectedTemperatureFunctionalization. Warnings follow for values above 37
        /// and below 25, and undo is recorded when an old value was captured.
        /// </summary>
        private void RadComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            // Every non-digit but the decimal point is stripped before parsing, including "°C" and
            // the minus sign, and a comma is read as a decimal point. For example, "12,5°C"
            // becomes "12.5", and negative values cannot be entered.
            if (((RadComboBox) sender).Text == null)
                return;
            var temp = new string(((RadComboBox) sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox) sender).Text = temp;
                if (((RadComboBox) sender).Text != null)
            {
                // An empty result is refilled with the captured value or "25°C". Refilled text
                // ending in "°C", such as "25°C", fails the invariant parse below, so the else
                // branch runs and SelectedTemperatureFunctionalization is not updated on this
                // path.
                if (String.IsNullOrEmpty(((RadComboBox) e.Source).Text))
                {
                    if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
                    {
                        ((RadComboBox) sender).Text = _oldValues[((RadComboBox) sender).Name];
                    }
                    else
                    {
                        ((RadComboBox) sender).Text = "25°C";
                    }
                }

                ((RadComboBox) e.Source).Text = ((RadComboBox) e.Source).Text.Replace(",", ".");
                // Parsing uses a point as the decimal separator. Example: with
                // ChipTemperatureMinimum 15, "10" ends as "15°C".
                if (double.TryParse(((RadComboBox) sender).Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var tempValue))
                {
                    // Out-of-range input is replaced by the chip minimum or maximum, while
                    // in-range input keeps its stripped text.
                    if (tempValue < MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum)
                    {
                        temp = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum.ToString();
                    }

                    if (tempValue > MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum)
                    {
                        temp = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum.ToString();
                    }

                    ((RadComboBox) sender).Text = temp + "°C";
                    // Add does not check for an existing entry, so committing "37°C" puts a second
                    // "37°C" in the list until RadComboBox_OnDropDownOpened replaces it.
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollectionFunctionalization.Add(((RadComboBox)sender).Text);
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperatureFunctionalization = ((RadComboBox)sender).Text;
                }
                else
                {
                    if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                    {
                        ((RadComboBox)sender).Text = _oldValues[((RadComboBox)sender).Name];
                    }
                    else
                    {
                        ((RadComboBox) sender).Text = "25°C";
                    }
                }

                // The above-37 warning appears only while IsFuncTempVisible is true, and only when
                // the text differs from the captured value or nothing was captured, so
                // recommitting an unchanged temperature stays silent. The dialog's checkbox output
                // is stored in IsFuncTempVisible and saved to the config file.
                if (MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible)
                {
                    if (Convert.ToDouble(((RadComboBox) sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) > 37)
                    {
                        if (!_oldValues.ContainsKey(((RadComboBox) sender).Name) ||
                            ((RadComboBox) sender).Text != _oldValues[((RadComboBox) sender).Name])
                        {
                            string content = "Functionalization Temperatures above 37°C can have negative influence on the Hybridization of your Conjugate. For more information please contact " +
                                                   MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                            const string title = "Warning";
                            const string okButton = "OK";

                            ModernDialog.ShowMessageWithCheckBox(content, title, okButton,
                                "Don't show again", out var myBoolean);
                            MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible = myBoolean;
                            HelperForConfigFile.SaveParamInConfigFile("IsFuncTempVisible", MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible ? "true" : "false");
                        }
                    }
                }

                // The below-25 warning has no suppression flag but uses the same change check.
                // Because the test is strict, 25°C does not trigger it, while 20°C does.
                if (Convert.ToDouble(((RadComboBox)sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) < 25)
                {
                    if (!_oldValues.ContainsKey(((RadComboBox)sender).Name) ||
                        ((RadComboBox)sender).Text != _oldValues[((RadComboBox)sender).Name])
                    {
                        string content = "Functionalization Temperatures below 25°C can have negative influence on the Hybridization of your Conjugate. No tests regarding hybridization time and quality have been performed yet. For more information please contact "+ MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                        const string title = "Warning";
                        const string okButton = "OK";

                        ModernDialog.ShowMessage(content, title, okButton);
                    }
                }


                // Undo records the final text, after clamping, against the captured value.
                if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection,
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperatureFunctionalization",
                        ((RadComboBox) sender).Text, "string",
                        _oldValues[((RadComboBox) sender).Name]);

            }
        }

        /// <summary>
        /// Return moves focus to FakeTextBox, so the combo box loses focus and raises its LostFocus
        /// event.
        /// </summary>
        private void RadComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;

            if (e.Key == Key.Return)
            {
                FakeTextBox.Focus();
            }
        }

        /// <summary>
        /// Each dropdown opening replaces the list with a new collection holding only "25°C" and
        /// "37°C". This discards any temperatures the lost-focus commit added.
        /// </summary>
        private void RadComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollectionFunctionalization = new ObservableCollection<string>() { "25°C", "37°C" };
        }
    }
}
