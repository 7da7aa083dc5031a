/*
 * Code-behind for a popup that edits advanced settings of the selected kinetic assay and, when
 * there is one, its secondary assay: stock concentration in molar or mg/ml, exposure values and
 * units for the association, dissociation and stop-flow phases, functionalization temperature,
 * sampling rate and association concentration order. Text fields commit on LostFocus or on Return,
 * and combo boxes commit when their drop-down closes. Each commit validates or clamps the input
 * and writes it straight into the shared objects under MainViewModel.VMProject.ProjectSelection,
 * and many handlers then rerun the total-time command. An undo entry is recorded only if an
 * earlier MouseEnter stored the control's shown value in _oldValues; that value is also the
 * fallback for rejected input. Because edits reach the model at once, OK only closes the popup,
 * while Cancel writes back the values snapshotted in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.Kinetic
{
    public partial class KineticAdvancedPopup
    {
        /// <summary>
        /// Value each control showed when the pointer last entered it, keyed by control name.
        /// Handlers read it as the "before" value for undo entries and as the fallback when input
        /// is rejected. The entry is written on MouseEnter, so a control never hovered has no
        /// entry; the handlers then record no undo entry and fall back to the stored value.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;
        /// <summary>
        /// Snapshot fields, filled once in the constructor, that Cancel_OnClick writes back to the
        /// selected kinetic assay. They hold the model's values from when the popup was built, not
        /// what the controls show. Cancel therefore reverts every edit made here in one step and
        /// adds no undo entry.
        /// </summary>
        private readonly string _selectedTemperatureFunctionalization;
        private readonly string _assocExPoValue;
        private readonly string _assocExPoUnit;
        private readonly string _dissocExPoValue;
        private readonly string _dissocExPoUnit;
        private readonly string _stopFlowExPoValue;
        private readonly string _stopFlowExPoUnit;
        private readonly string _stockConcentration;
        private readonly string _concentrationMgMl;
        private readonly string _stockUnit;
        /// <summary>
        /// Secondary-assay snapshot. These three stay null when the selected assay had no secondary
        /// assay at construction, and Cancel writes them back only if a secondary assay exists when
        /// it runs.
        /// </summary>
        private readonly string _stockConcentrationSecondary;
        private readonly string _concentrationMgMlSecondary;
        private readonly string _stockUnitSecondary;
        private readonly string _assocConcOrder;
        /// <summary>
        /// Kept as the parsed double, matching the model property that
        /// SamplingRateTextBox_LostFocus writes, rather than as text with a unit.
        /// </summary>
        private readonly double _samplingRate;

        /// <summary>
        /// Takes the snapshot used by Cancel. InitializeComponent runs first so the XAML controls
        /// exist. Each read that follows dereferences SelectedKineticAssay, so it must be set
        /// before the popup is created. Opening the popup fixes the restore point: Cancel
        /// overwrites any later change to these properties, wherever it was made.
        /// </summary>
        public KineticAdvancedPopup()
        {
            InitializeComponent();
            _oldValues = new Dictionary<string, string>();
            _selectedTemperatureFunctionalization = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperatureFunctionalization;
            _assocExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssocExPoValue;
            _assocExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssocExPoUnit; 
            _dissocExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.DissocExPoValue;
            _dissocExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.DissocExPoUnit;
            _stopFlowExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StopFlowExPoValue;
            _stopFlowExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StopFlowExPoUnit;
            _stockConcentration = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration;
            _concentrationMgMl = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationMgMl;
            _stockUnit = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit;
            _samplingRate = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SamplingRate;

            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null)
            {
                _stockConcentrationSecondary = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.StockConcentration;
                _concentrationMgMlSecondary = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.ConcentrationMgMl;
                _stockUnitSecondary = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.SelectedStockUnit;
            }

            // The association concentration order is snapshotted outside the secondary branch
            // because Cancel derives both assays' AutosamplerOrderRegular from it.
            _assocConcOrder = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedAssocConcOrder;
        }

        /// <summary>
        /// Hover hook that every undo-recording handler below depends on. A box reached only by
        /// keyboard has no entry for the current value, so its commits record no undo and fall back
        /// to the model value when input is rejected.
        /// </summary>
        private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// Adds the entry or overwrites it, so it holds the value from the most recent MouseEnter,
        /// not the value from when the popup opened. Handlers look entries up by the control's
        /// Name, so HelperForUndoRedo.GetOldName must return that same name for a lookup to
        /// succeed.
        /// </summary>
        private void GetOldValue(object sender, MouseEventArgs e)
        {
            if (!_oldValues.ContainsKey(HelperForUndoRedo.GetOldName(sender, e))) _oldValues.Add(HelperForUndoRedo.GetOldName(sender, e), HelperForUndoRedo.GetOldValue(sender, e));
            else _oldValues[HelperForUndoRedo.GetOldName(sender, e)] = HelperForUndoRedo.GetOldValue(sender, e);
        }

        /// <summary>
        /// Shared LostFocus entry for both stock concentration boxes. It routes to the mg/ml
        /// handler or the molar handler according to the unit selected in the primary assay, and it
        /// does so for the secondary box too. In molar mode both boxes go to
        /// StockConcentration_OnLostFocus, which then switches to the secondary assay by box name.
        /// For any other unit value no conversion or validation runs and only the total time is
        /// recomputed.
        /// </summary>
        private void StockConcentrationTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox).Name == "StockConcentrationSecondaryTextBox")
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "mg/ml") ConcentrationMgMlSecondary_OnLostFocus(sender, e);
                else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "M") StockConcentration_OnLostFocus(sender, e);
            }
            else
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "mg/ml") ConcentrationMgMl_OnLostFocus(sender, e);
                else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "M") StockConcentration_OnLostFocus(sender, e);
            }
            
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Keystroke filter plus Return commit for the stock concentration boxes. The filter
        /// depends on the unit: the plain numeric check for mg/ml, the scientific check for molar.
        /// When the chosen check returns true, the key is marked handled, which keeps it out of the
        /// box, and the handler stops. Every other key except Return also stops at the Return test,
        /// so only Return reaches the dispatch below, which mirrors
        /// StockConcentrationTextBox_OnLostFocus.
        /// </summary>
        private void StockConcentrationTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "mg/ml")
            {
                if (HelperForCheckUserInput.CheckCharIsValidForNumericField(e))
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "M" && HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
            {
                e.Handled = true;
                return;
            }
            if (e.Key != Key.Return) return;
            // The delegated KeyDown handlers run the scientific filter again on this same Return
            // key before they commit.
            if ((sender as TextBox).Name == "StockConcentrationSecondaryTextBox")
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "mg/ml") ConcentrationMgMlSecondary_OnKeyDown(sender, e);
                else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "M") StockConcentration_OnKeyDown(sender, e);
            }
            else
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "mg/ml") ConcentrationMgMl_OnKeyDown(sender, e);
                else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit == "M") StockConcentration_OnKeyDown(sender, e);
            }
            
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Commits a molar stock concentration for the primary assay or, for the secondary box, for
        /// its secondary assay. The assay is found by matching SelectedAssay.Name in
        /// KineticAssayCollection. Input must parse and be no lower than the assay's highest
        /// analyte concentration. An accepted value is stored in the format "0.##E+00", and mg/ml
        /// is derived as MolecularWeightAnalyte × 1000 × molar. The early return while the popup is
        /// not visible means focus changes on a hidden popup commit nothing.
        /// </summary>
        private void StockConcentration_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticAssay == null) return;
            // Switching after the lookup means the secondary box edits the SecondaryKineticAssay
            // of the matching collection entry, which must be non-null for the steps below.
            if ((sender as TextBox).Name == "StockConcentrationSecondaryTextBox") kineticAssay = kineticAssay.SecondaryKineticAssay;
            // An empty box is refilled from the model, so clearing the field and leaving it
            // commits the stored value again. A decimal comma, as in "1,5E-05", is turned into
            // "1.5E-05" before parsing.
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text)) ((TextBox)e.Source).Text = kineticAssay.StockConcentration;
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            // be carefull with NaNs, use temp variable
            double temp;
            // If the text does not parse, the box is reset to the stored StockConcentration text
            // and neither the molar nor the mg/ml model value is changed.
            if (double.TryParse(((TextBox)e.Source).Text, out temp))
            {
                // Rejection path. A value below ConcentrationHighest is replaced by the hovered
                // value, or by the stored one, and both molar and mg/ml are rewritten from that
                // text. For example, with a highest concentration of 1E-05, typing 5E-06 restores
                // the earlier text. With MolecularWeightAnalyte 150 and a restored 2E-05, mg/ml
                // becomes 150 × 1000 × 0.00002 = 3.
                if (temp < Convert.ToDouble(kineticAssay.AssayConcentrationParameters.ConcentrationHighest))
                { 
                    ((TextBox)e.Source).Text = _oldValues.ContainsKey(((TextBox) sender).Name) ? _oldValues[((TextBox) sender).Name] : kineticAssay.StockConcentration;
                    kineticAssay.ConcentrationMgMl = (Convert.ToDouble(kineticAssay.MolecularWeightAnalyte) * 1000 * Convert.ToDouble(((TextBox)e.Source).Text)).ToString();
                    kineticAssay.StockConcentration = ((TextBox) e.Source).Text;
                    // The warning shows only while IsHighConcVisible is true. The flag then takes
                    // the dialog's check-box out value and is saved to the config file as "true"
                    // or "false".
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        var messageBoxText = "The stock concentration can not be below the highest analyte concentration used in your assay (" + kineticAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        const string caption = "Warning";
                        const string button = "OK";
                        bool dontShow;
                        ModernDialog.ShowMessageWithCheckBox(messageBoxText, caption, button, "Don\'t show again", out dontShow);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = dontShow;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible", MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false"); // Datei speichern
                    }
                }
                else
                {
                    // Accepted path. mg/ml is computed from the parsed double, and the molar value
                    // is stored reformatted, so 0.00012345 is kept as "1.23E-04".
                    kineticAssay.ConcentrationMgMl = (Convert.ToDouble(kineticAssay.MolecularWeightAnalyte) * 1000 * temp).ToString();
                    kineticAssay.StockConcentration = temp.ToString("0.##E+00");
                }
            }
            else ((TextBox)e.Source).Text = kineticAssay.StockConcentration;

            // An undo entry is added only for a hovered box, and it is added in every path,
            // rejection included, with the box's current text as the new value. The secondary box
            // uses the secondary-aware undo call so that undo targets the secondary assay.
            if (_oldValues.ContainsKey(((TextBox)sender).Name))
            {
                if ((sender as TextBox).Name == "StockConcentrationSecondaryTextBox") MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, kineticAssay, "StockConcentration", ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)sender).Name]);
                else MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "StockConcentration", ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)sender).Name]);
            }
            // Plots and autosampler vials are recalculated even after a rejection, because the
            // model values were rewritten in that path as well.
            UpdatePlotAndAutosampler(kineticAssay);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Return-key version of StockConcentration_OnLostFocus, with the same bounds, formatting
        /// and undo rules. Here the scientific filter may mark the key handled but does not end the
        /// handler, so the Return test still decides. Unlike the LostFocus version, it has no
        /// visibility guard.
        /// </summary>
        private void StockConcentration_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e)) e.Handled = true;
            if (e.Key != Key.Return) return;
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticAssay == null) return;
            if ((sender as TextBox).Name == "StockConcentrationSecondaryTextBox") kineticAssay = kineticAssay.SecondaryKineticAssay;
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text)) ((TextBox)e.Source).Text = kineticAssay.StockConcentration;
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            // be carefull with NaNs, use temp variable
            double temp;
            if (double.TryParse(((TextBox)e.Source).Text, out temp))
            {
                if (temp < Convert.ToDouble(kineticAssay.AssayConcentrationParameters.ConcentrationHighest)) 
                { 
                    ((TextBox)e.Source).Text = _oldValues.ContainsKey(((TextBox) sender).Name) ? _oldValues[((TextBox) sender).Name] : kineticAssay.StockConcentration;
                    kineticAssay.ConcentrationMgMl = (Convert.ToDouble(kineticAssay.MolecularWeightAnalyte) * 1000 * Convert.ToDouble(((TextBox)e.Source).Text)).ToString();
                    kineticAssay.StockConcentration = ((TextBox) e.Source).Text;
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        var messageBoxText = "The stock concentration can not be below the highest analyte concentration used in your assay (" + kineticAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        const string caption = "Warning";
                        const string button = "OK";
                        bool dontShow;
                        ModernDialog.ShowMessageWithCheckBox(messageBoxText, caption, button, "Don\'t show again", out dontShow);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = dontShow;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible", MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false"); // Datei speichern
                    }
                }
                else
                {
                    kineticAssay.ConcentrationMgMl = (Convert.ToDouble(kineticAssay.MolecularWeightAnalyte) * 1000 * temp).ToString();
                    kineticAssay.StockConcentration = temp.ToString("0.##E+00");
                }
            }
            else
                ((TextBox)e.Source).Text = kineticAssay.StockConcentration;

            if (_oldValues.ContainsKey(((TextBox)sender).Name))
            {
                if ((sender as TextBox).Name == "StockConcentrationSecondaryTextBox") MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, kineticAssay, "StockConcentration", ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)sender).Name]);
                else MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "StockConcentration", ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)sender).Name]);
            }
            UpdatePlotAndAutosampler(kineticAssay);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Commits an mg/ml stock concentration for the selected primary assay and derives the
        /// molar value as mg/ml ÷ (MolecularWeightAnalyte × 1000). The bound check runs on the
        /// molar value after it is formatted to "0.##E+00" and parsed back, so the rounded mantissa
        /// is what gets compared. It works on SelectedKineticAssay directly instead of the
        /// collection lookup the molar handlers use.
        /// </summary>
        private void ConcentrationMgMl_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text)) ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationMgMl;
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            // be carefull with NaNs, use temp variable
            double temp;
            if (double.TryParse(((TextBox)e.Source).Text, out temp))
            {
                // convert concentration
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration = (temp / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000)).ToString("0.##E+00");
                // Example: 1.5 mg/ml with MolecularWeightAnalyte 150 gives 1.5 ÷ 150000 = 1E-05,
                // stored as "1E-05". Against a highest concentration of 2E-05 that is too low, so
                // the input is rejected. The molar value is written before this check, so the
                // rejected figure stays in the model until the branch below overwrites it.
                if (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration) < Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest))
                {
                    ((TextBox)e.Source).Text = _oldValues.ContainsKey(((TextBox) sender).Name) ? _oldValues[((TextBox) sender).Name] : MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationMgMl;
                    // On rejection the molar value is derived again from the restored mg/ml value,
                    // so molar and mg/ml describe the same restored amount.
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration = (Convert.ToDouble(((TextBox) e.Source).Text) / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.MolecularWeightAnalyte) * 1000)).ToString("0.##E+00");
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        var messageBoxText = "The stock concentration can not be below the highest analyte concentration used in your assay (" + MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        const string caption = "Warning";
                        const string button = "OK";
                        bool dontShow;
                        ModernDialog.ShowMessageWithCheckBox(messageBoxText, caption, button, "Don\'t show again", out dontShow);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = dontShow;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible", MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false"); // Datei speichern
                    }
                }
                // Recalculation happens only inside the parse branch, so text that does not parse
                // skips plots and vials.
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay);
            }
            // The model's mg/ml is written from the box after the total-time command runs. The
            // undo entry is recorded against SelectedAssay under the property name
            // ConcentrationMgMl.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
            if (_oldValues.ContainsKey(((TextBox) sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "ConcentrationMgMl", ((TextBox) e.Source).Text, "string", _oldValues[((TextBox) sender).Name]);
        }

        /// <summary>
        /// Secondary-assay version of ConcentrationMgMl_OnLostFocus. It returns at once when there
        /// is no secondary assay. It uses the secondary assay's own molecular weight, highest
        /// concentration and secondary-aware undo call, so the two assays' conversions stay
        /// independent.
        /// </summary>
        private void ConcentrationMgMlSecondary_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible || MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay == null) return;
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text)) ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.ConcentrationMgMl;
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            // be carefull with NaNs, use temp variable
            double temp;
            if (double.TryParse(((TextBox)e.Source).Text, out temp))
            {
                // convert concentration
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.StockConcentration = (temp / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.MolecularWeightAnalyte) * 1000)).ToString("0.##E+00");
                if (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.StockConcentration) < Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationHighest))
                {
                    ((TextBox)e.Source).Text = _oldValues.ContainsKey(((TextBox) sender).Name) ? _oldValues[((TextBox) sender).Name] : MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.ConcentrationMgMl;
                    // On rejection the molar value is recomputed from the restored mg/ml value,
                    // using the secondary molecular weight.
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.StockConcentration = (Convert.ToDouble(((TextBox) e.Source).Text) / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.MolecularWeightAnalyte) * 1000)).ToString("0.##E+00");
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        var messageBoxText = "The stock concentration can not be below the highest analyte concentration used in your assay (" + MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        const string caption = "Warning";
                        const string button = "OK";
                        bool dontShow;
                        ModernDialog.ShowMessageWithCheckBox(messageBoxText, caption, button, "Don\'t show again", out dontShow);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = dontShow;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible", MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false"); // Datei speichern
                    }
                }
                // Only the secondary assay is passed on, and UpdatePlotAndAutosampler then looks
                // it up in the collection by the secondary assay's own name.
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay);
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
            if (_oldValues.ContainsKey(((TextBox) sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay, "ConcentrationMgMl", ((TextBox) e.Source).Text, "string", _oldValues[((TextBox) sender).Name]);
        }

        /// <summary>
        /// Return-key version of ConcentrationMgMlSecondary_OnLostFocus, with the same steps. The
        /// visibility and secondary-null guards come after the key test, so keys other than Return
        /// are only filtered.
        /// </summary>
        private void ConcentrationMgMlSecondary_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e)) e.Handled = true;
            if (e.Key != Key.Return)
                return;
            if (!IsVisible || MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay == null) return;
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text)) ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.ConcentrationMgMl;
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            // be carefull with NaNs, use temp variable
            double temp;
            if (double.TryParse(((TextBox)e.Source).Text, out temp))
            {
                // convert concentration
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.StockConcentration = (temp / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.MolecularWeightAnalyte) * 1000)).ToString("0.##E+00");
                if (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.StockConcentration) < Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationHighest))
                {
                    ((TextBox)e.Source).Text = _oldValues.ContainsKey(((TextBox) sender).Name) ? _oldValues[((TextBox) sender).Name] : MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.ConcentrationMgMl;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.StockConcentration = (Convert.ToDouble(((TextBox) e.Source).Text) / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.MolecularWeightAnalyte) * 1000)).ToString("0.##E+00");
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        var messageBoxText = "The stock concentration can not be below the highest analyte concentration used in your assay (" + MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        const string caption = "Warning";
                        const string button = "OK";
                        bool dontShow;
                        ModernDialog.ShowMessageWithCheckBox(messageBoxText, caption, button, "Don\'t show again", out dontShow);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = dontShow;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible", MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false"); // Datei speichern
                    }
                }
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay);
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
            if (_oldValues.ContainsKey(((TextBox) sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay, "ConcentrationMgMl", ((TextBox) e.Source).Text, "string", _oldValues[((TextBox) sender).Name]);
        }

        /// <summary>
        /// Return-key version of ConcentrationMgMl_OnLostFocus for the primary assay. It has no
        /// visibility guard and, like the other KeyDown commits, it runs the scientific key filter
        /// first.
        /// </summary>
        private void ConcentrationMgMl_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e)) e.Handled = true;
            if (e.Key != Key.Return)
                return;
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text)) ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationMgMl;
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            // be carefull with NaNs, use temp variable
            double temp;
            if (double.TryParse(((TextBox)e.Source).Text, out temp))
            {
                // convert concentration
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration = (temp / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000)).ToString("0.##E+00");
                if (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration) < Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest))
                {
                    ((TextBox)e.Source).Text = _oldValues.ContainsKey(((TextBox) sender).Name) ? _oldValues[((TextBox) sender).Name] : MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationMgMl;
                    // On rejection the molar value is derived from the restored text, which at
                    // this point equals the hovered value, or the stored one when none was hovered.
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration = (Convert.ToDouble(((TextBox) e.Source).Text) / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000)).ToString("0.##E+00");
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        var messageBoxText = "The stock concentration can not be below the highest analyte concentration used in your assay (" + MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssayConcentrationParameters.ConcentrationHighest + "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        const string caption = "Warning";
                        const string button = "OK";
                        bool dontShow;
                        ModernDialog.ShowMessageWithCheckBox(messageBoxText, caption, button, "Don\'t show again", out dontShow);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = dontShow;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible", MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false"); // Datei speichern
                    }
                }
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay);
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
            if (_oldValues.ContainsKey(((TextBox) sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "ConcentrationMgMl", ((TextBox) e.Source).Text, "string", _oldValues[((TextBox) sender).Name]);
        }

        /// <summary>
        /// Records the primary stock-unit change for undo, from the hovered unit to the model's
        /// current SelectedStockUnit, so the model must already hold the new unit when the
        /// drop-down closes. No concentration is converted here. When the box was never hovered,
        /// not even the total time is recomputed.
        /// </summary>
        private void StockUnit_OnDropDownClosed(object sender, System.EventArgs e)
        {
            if (!_oldValues.ContainsKey(((RadComboBox) sender).Name)) return;
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedStockUnit", MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit, "string", _oldValues[((RadComboBox) sender).Name]);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Same as StockUnit_OnDropDownClosed, but for the secondary assay's unit, using the
        /// secondary-aware undo call.
        /// </summary>
        private void StockUnit2_OnDropDownClosed(object sender, System.EventArgs e)
        {
            if (!_oldValues.ContainsKey(((RadComboBox) sender).Name)) return;
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay, "SelectedStockUnit", MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.SelectedStockUnit, "string", _oldValues[((RadComboBox) sender).Name]);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Recalculates derived data after a concentration change. The collection entry whose name
        /// matches the passed assay decides the kit and receives the vial fill, while the ligand
        /// time plots are computed on the passed object itself. If no entry matches, nothing is
        /// recalculated. If the kit name contains "capture" in any letter case and a secondary
        /// assay exists, the secondary's plots are computed too and its samples are merged into the
        /// passed assay's list.
        /// </summary>
        private void UpdatePlotAndAutosampler(KineticAssay KineticAssay)
        {
            var assay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == KineticAssay.Name);
            if (assay == null) return;
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(KineticAssay);
            if (assay.SelectedKit.ToLower().Contains("capture") && KineticAssay.SecondaryKineticAssay != null)
            {
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(KineticAssay.SecondaryKineticAssay);
                // The sample list is replaced by a new collection that leaves out every sample
                // whose Type.Id is 5. The secondary assay's samples are then appended to that new
                // collection.
                KineticAssay.SampleList = new ObservableCollection<Common.PropertyClasses.Project.SampleClasses.AssaySample>(KineticAssay.SampleList.Where(x => x.Type.Id != 5));
                foreach (var sample in KineticAssay.SecondaryKineticAssay.SampleList) KineticAssay.SampleList.Add(sample);
            }
            // Vials are filled and the total time recomputed only after the sample list is
            // rebuilt, so both use the merged samples.
            MainViewModel.VMProject.CmdFillVialsKinetic.Execute(assay);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Derives the autosampler order flag from the association concentration order. Exactly
        /// "Ascending" gives true, and any other value, null included, gives false. A secondary
        /// assay, when present, gets the same flag as the primary. No undo entry is recorded.
        /// </summary>
        private void AssocConcOrderSecondary_OnDropDownClosed(object sender, System.EventArgs e)
        {
            if (!IsVisible) return;
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay;
            if (kineticAssay == null) return;
            kineticAssay.AutosamplerOrderRegular = kineticAssay.SelectedAssocConcOrder == "Ascending";
            if (kineticAssay.SecondaryKineticAssay != null) kineticAssay.SecondaryKineticAssay.AutosamplerOrderRegular = kineticAssay.SelectedAssocConcOrder == "Ascending";
        }

        /// <summary>
        /// Closes without writing anything, because each handler above has already put its value
        /// into the model.
        /// </summary>
        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Writes the constructor snapshot back into SelectedKineticAssay and its secondary assay,
        /// then recomputes the total time and closes. The values are assigned through properties
        /// only, and no undo entries are added.
        /// </summary>
        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperatureFunctionalization = _selectedTemperatureFunctionalization;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssocExPoValue = _assocExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssocExPoUnit = _assocExPoUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.DissocExPoValue = _dissocExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.DissocExPoUnit = _dissocExPoUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StopFlowExPoValue = _stopFlowExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StopFlowExPoUnit = _stopFlowExPoUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.StockConcentration = _stockConcentration;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationMgMl = _concentrationMgMl;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedStockUnit = _stockUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SamplingRate = _samplingRate;

            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.StockConcentration = _stockConcentrationSecondary;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.ConcentrationMgMl = _concentrationMgMlSecondary;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.SelectedStockUnit = _stockUnitSecondary;
            }

            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedAssocConcOrder = _assocConcOrder;
            // AutosamplerOrderRegular is not snapshotted. It is derived again from the restored
            // order with the same "Ascending" rule as AssocConcOrderSecondary_OnDropDownClosed.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AutosamplerOrderRegular = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedAssocConcOrder == "Ascending";
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay != null) MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay.AutosamplerOrderRegular = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedAssocConcOrder == "Ascending";
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            Close();
        }

        /// <summary>
        /// Clicking empty grid space moves keyboard focus to FakeTextBox. The field that had focus
        /// loses it, and its LostFocus commit handler runs.
        /// </summary>
        private void AdvancedGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FakeTextBox.Focus();
        }

        /// <summary>
        /// Commits a typed exposure value for the association, dissociation or stop-flow phase,
        /// chosen by box name. A parsed value is clamped to 0.1–2, rounded to one decimal and
        /// stored in the format "0.#". For example, "2.57" becomes "2", "0.04" becomes "0.1" and
        /// "1.26" becomes "1.3". Unlike the concentration handlers, this one does not turn commas
        /// into points before parsing.
        /// </summary>
        private void ExpoMcpsTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            if (!(sender is TextBox)) return;
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticAssay == null) return;
            // If parsing fails, the box is reset to the hovered value or, if there is none, to the
            // stored value for that phase. The model is left unchanged and no undo entry is
            // written.
            double temp;
            if (double.TryParse(((TextBox)sender).Text, out temp))
            {
                if (temp < .1) temp = .1;
                if (temp > 2) temp = 2;
                temp = Math.Round(temp, 1);
                if (((TextBox)sender).Name == "AssocExpoValueTextBox")
                {
                    kineticAssay.AssocExPoValue = temp.ToString("0.#");
                    // With AssocDissocLocked set, the dissociation phase copies both value and
                    // unit from the association phase. The dissociation branch below copies the
                    // other way, and stop flow is never linked.
                    if (kineticAssay.AssocDissocLocked)
                    {
                        kineticAssay.DissocExPoValue = kineticAssay.AssocExPoValue;
                        kineticAssay.DissocExPoUnit = kineticAssay.AssocExPoUnit;
                    }
                    // The undo entry records the clamped value written to the model.
                    if (_oldValues.ContainsKey(((TextBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "AssocExPoValue", kineticAssay.AssocExPoValue, "string", _oldValues[((TextBox)sender).Name]);
                }
                else if (((TextBox)sender).Name == "DissocExpoValueTextBox")
                {
                    kineticAssay.DissocExPoValue = temp.ToString("0.#");
                    if (kineticAssay.AssocDissocLocked)
                    {
                        kineticAssay.AssocExPoValue = kineticAssay.DissocExPoValue;
                        kineticAssay.AssocExPoUnit = kineticAssay.DissocExPoUnit;
                    }
                    if (_oldValues.ContainsKey(((TextBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "DissocExPoValue", kineticAssay.DissocExPoValue, "string", _oldValues[((TextBox)sender).Name]);
                }
                else if (((TextBox)sender).Name == "StopFlowExpoValueTextBox")
                {
                    kineticAssay.StopFlowExPoValue = temp.ToString("0.#");
                    if (_oldValues.ContainsKey(((TextBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "StopFlowExPoValue", kineticAssay.StopFlowExPoValue, "string", _oldValues[((TextBox)sender).Name]);
                }
            }
            else if (_oldValues.ContainsKey(((TextBox)sender).Name))
                ((TextBox)sender).Text = _oldValues[((TextBox)sender).Name];
            else if (((TextBox)sender).Name == "AssocExpoValueTextBox") ((TextBox)sender).Text = kineticAssay.AssocExPoValue;
            else if (((TextBox)sender).Name == "DissocExpoValueTextBox") ((TextBox)sender).Text = kineticAssay.DissocExPoValue;
            else if (((TextBox)sender).Name == "StopFlowExpoValueTextBox") ((TextBox)sender).Text = kineticAssay.StopFlowExPoValue;
        }

        /// <summary>
        /// Return commits by moving focus to FakeTextBox and then calling the LostFocus handler
        /// directly, passing the key event as its RoutedEventArgs.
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
        /// Commits an exposure value picked in a combo box for one of the three phases. The combo's
        /// text is stored as it is, without parsing or clamping. The lock copies it, together with
        /// the unit, to the linked phase, as in the text box path.
        /// </summary>
        private void ExpoLedRadCompoBox_Closed(object sender, System.EventArgs e)
        {
            if (!IsVisible) return;
            if (!(sender is RadComboBox)) return;
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticAssay == null) return;
            if (((RadComboBox)sender).Name == "AssocExpoValueRadComboBox")
            {
                kineticAssay.AssocExPoValue = ((RadComboBox)sender).Text;
                if (kineticAssay.AssocDissocLocked)
                {
                    kineticAssay.DissocExPoValue = kineticAssay.AssocExPoValue;
                    kineticAssay.DissocExPoUnit = kineticAssay.AssocExPoUnit;
                }
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "AssocExPoValue", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
            else if (((RadComboBox) sender).Name == "DissocExpoValueRadComboBox")
            {
                kineticAssay.DissocExPoValue = ((RadComboBox)sender).Text;
                if (kineticAssay.AssocDissocLocked)
                {
                    kineticAssay.AssocExPoValue = kineticAssay.DissocExPoValue;
                    kineticAssay.AssocExPoUnit = kineticAssay.DissocExPoUnit;
                }
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "DissocExPoValue", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
            else if (((RadComboBox)sender).Name == "StopFlowExpoValueRadComboBox")
            {
                kineticAssay.StopFlowExPoValue = ((RadComboBox)sender).Text;
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "StopFlowExPoValue", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
        }

        private void ExpoUnitComboBox_Closed(object sender, System.EventArgs e)
        {
            if (!IsVisible) return;
            if (!(sender is RadComboBox)) return;
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticAssay == null) return;
            if (((RadComboBox)sender).Name == "AssocExpoUnitComboBox")
            {
                if (kineticAssay.AssocExPoUnit == "LED") kineticAssay.AssocExPoValue = Convert.ToDouble(kineticAssay.AssocExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2 ? (1).ToString() : (Math.Max(2, 1)).ToString();
                else if (Convert.ToDouble(kineticAssay.AssocExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2) kineticAssay.AssocExPoValue = (2).ToString();
                // The lock is applied after the adjustment, so the linked phase receives the
                // snapped value together with the new unit.
                if (kineticAssay.AssocDissocLocked)
                {
                    kineticAssay.DissocExPoValue = kineticAssay.AssocExPoValue;
                    kineticAssay.DissocExPoUnit = kineticAssay.AssocExPoUnit;
                }
                // The undo entry records the combo's text as the new unit. The value adjustment
                // above gets no undo entry of its own.
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "AssocExPoUnit", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
            else if (((RadComboBox)sender).Name == "DissocExpoUnitComboBox")
            {
                if (kineticAssay.DissocExPoUnit == "LED") kineticAssay.DissocExPoValue = Convert.ToDouble(kineticAssay.DissocExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2 ? (1).ToString() : (Math.Max(2, 1)).ToString();
                else if (Convert.ToDouble(kineticAssay.DissocExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2) kineticAssay.DissocExPoValue = (2).ToString();
                if (kineticAssay.AssocDissocLocked)
                {
                    kineticAssay.AssocExPoValue = kineticAssay.DissocExPoValue;
                    kineticAssay.AssocExPoUnit = kineticAssay.DissocExPoUnit;
                }
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "DissocExPoUnit", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
            else if (((RadComboBox)sender).Name == "StopFlowExpoUnitComboBox")
            {
                if (kineticAssay.StopFlowExPoUnit == "LED") kineticAssay.StopFlowExPoValue = Convert.ToDouble(kineticAssay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2 ? (1).ToString() : (Math.Max(2, 1)).ToString();
                else if (Convert.ToDouble(kineticAssay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2) kineticAssay.StopFlowExPoValue = (2).ToString();
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "StopFlowExPoUnit", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
        }

        /// <summary>
        /// Checking the lock makes the association phase win: its value and unit are copied to the
        /// dissociation phase at once, with no undo entry. The handlers above keep the two phases
        /// linked only while AssocDissocLocked is true.
        /// </summary>
        private void CheckBoxLock_OnChecked(object sender, RoutedEventArgs e)
        {
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticAssay == null) return;
            kineticAssay.DissocExPoValue = kineticAssay.AssocExPoValue;
            kineticAssay.DissocExPoUnit = kineticAssay.AssocExPoUnit;
        }

        /// <summary>
        /// Normalises the functionalization temperature picked from the list to "&lt;number&gt;°C".
        /// A null text falls back to the hovered value, or to "25°C" if nothing was hovered.
        /// </summary>
        private void RadComboBox_OnDropDownClosed(object sender, System.EventArgs e)
        {
            if (((RadComboBox)sender).Text == null && _oldValues.ContainsKey(((RadComboBox)sender).Name)) ((RadComboBox)sender).Text = _oldValues[((RadComboBox)sender).Name];
            if (((RadComboBox)sender).Text == null && !_oldValues.ContainsKey(((RadComboBox)sender).Name)) ((RadComboBox)sender).Text = "25°C";
            // Only digits and the decimal point are kept, so the unit is stripped before it is put
            // back. For example, "37°C" becomes "37", then "37°C".
            var removedText = new string(((RadComboBox)sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox)sender).Text = removedText + "°C";
            // The normalised text becomes the model's selection before the total time is
            // recomputed, so that calculation uses the new temperature.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperatureFunctionalization = ((RadComboBox)sender).Text;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Undo is recorded only if the combo box was hovered before it was opened, since the
            // entry is written on MouseEnter.
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperatureFunctionalization", MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperatureFunctionalization, "string", _oldValues[((RadComboBox)sender).Name]);
        }

        /// <summary>
        /// Commits a typed functionalization temperature. It strips everything but digits and the
        /// decimal point (a comma is read as one), clamps the value to the chip's minimum and
        /// maximum, appends "°C", and warns when the result is above 37 or below 25.
        /// </summary>
        private void RadComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            // A null Text leaves the box as it is.
            if (((RadComboBox) sender).Text == null) return;
            // Stripping first means "30 °C" and "30°C" both reduce to "30". The text has no unit
            // until a branch below adds one.
            var removedText = new string(((RadComboBox) sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox) sender).Text = removedText;
            if (((RadComboBox)sender).Text != null)
            {
                // When stripping leaves nothing, the fallback is the hovered text or "25°C", and
                // either may already end in "°C".
                if (string.IsNullOrEmpty(((RadComboBox)e.Source).Text))
                {
                    if (_oldValues.ContainsKey(((RadComboBox) sender).Name)) ((RadComboBox) sender).Text = _oldValues[((RadComboBox) sender).Name];
                    else ((RadComboBox)sender).Text = "25°C";
                }
                ((RadComboBox)e.Source).Text = ((RadComboBox)e.Source).Text.Replace(",", ".");
                // be carefull with NaNs, use temp variable
                double temp;
                // The parse runs on the stripped text, or on the fallback text when the box was
                // empty.
                if (double.TryParse(((RadComboBox)sender).Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out temp))
                {
                    // The bounds come from the selected assay's ChipTemperatureMinimum and
                    // ChipTemperatureMaximum and replace the digits with the bound's own text:
                    // with a minimum of 20, typing "15" gives "20°C". In-range input keeps its
                    // digits as typed, so "30.50" stays "30.50°C".
                    if (temp < MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum) removedText = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum.ToString();
                    if (temp > MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum) removedText = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum.ToString();
                    ((RadComboBox)sender).Text = removedText + "°C";
                    // The typed temperature is appended to the choices with no duplicate check, so
                    // committing "25°C" adds a second "25°C". RadComboBox_OnDropDownOpened resets
                    // the list to its two defaults the next time the drop-down opens.
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollectionFunctionalization.Add(((RadComboBox)sender).Text);
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedTemperatureFunctionalization = ((RadComboBox)sender).Text;
                }
                else
                {
                    // A fallback that carries "°C" also fails the NumberStyles.Float parse, so it
                    // ends up here and is set again unchanged. On this path
                    // SelectedTemperatureFunctionalization is not written.
                    if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) ((RadComboBox)sender).Text = _oldValues[((RadComboBox)sender).Name];
                    else ((RadComboBox)sender).Text = "25°C";
                }
                // The high-temperature warning follows the IsFuncTempVisible flag, which is stored
                // from the dialog's check box in the same way as IsHighConcVisible. It is skipped
                // when the text equals the hovered value, so committing an unchanged temperature
                // again shows nothing.
                if (MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible && Convert.ToDouble(((RadComboBox) sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) > 37)
                {
                    if (!_oldValues.ContainsKey(((RadComboBox) sender).Name) || ((RadComboBox) sender).Text != _oldValues[((RadComboBox) sender).Name])
                    {
                        var messageBoxText = "Functionalization Temperatures above 37°C can have negative influence on the Hybridization of your Conjugate. For more information please contact " + MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                        const string caption = "Warning";
                        const string button = "OK";
                        bool dontShow;
                        ModernDialog.ShowMessageWithCheckBox(messageBoxText, caption, button, "Don\'t show again", out dontShow);
                        MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible = dontShow;
                        HelperForConfigFile.SaveParamInConfigFile("IsFuncTempVisible", MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible ? "true" : "false"); // Datei speichern
                    }
                }

                // The low-temperature warning has no check box and no flag. Any changed value
                // below 25, such as "20°C", shows it each time.
                if (Convert.ToDouble(((RadComboBox) sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) < 25)
                {
                    if (!_oldValues.ContainsKey(((RadComboBox) sender).Name) || ((RadComboBox) sender).Text != _oldValues[((RadComboBox) sender).Name])
                    {
                        var messageBoxText = "Functionalization Temperatures below 25°C can have negative influence on the Hybridization of your Conjugate. No tests regarding hybridization time and quality have been performed yet. For more information please contact " + MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                        const string caption = "Warning";
                        const string button = "OK";
                        ModernDialog.ShowMessage(messageBoxText, caption, button);
                    }
                }

                // The undo entry takes the box's final text, which may be the clamped or fallback
                // value rather than what was typed.
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperatureFunctionalization", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
        }

        /// <summary>
        /// Return moves focus to FakeTextBox, so the combo box loses focus and its LostFocus
        /// handling commits the typed temperature.
        /// </summary>
        private void RadComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible) return;
            if (e.Key == Key.Return) FakeTextBox.Focus();
        }

        /// <summary>
        /// Each opening replaces the choice list with a new collection holding the two defaults,
        /// which drops temperatures that RadComboBox_OnLostFocus appended.
        /// </summary>
        private void RadComboBox_OnDropDownOpened(object sender, System.EventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollectionFunctionalization = new ObservableCollection<string>(){ "25°C", "37°C" };
        }

        /// <summary>
        /// Same Return pattern as the exposure boxes: focus moves to FakeTextBox, then the
        /// LostFocus handler is called directly with the key event.
        /// </summary>
        private void SamplingRateTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FakeTextBox.Focus();
                SamplingRateTextBox_LostFocus(sender, e);
            }
        }

        /// <summary>
        /// Commits the sampling rate text through SamplingRateData. A rate of 0 counts as invalid
        /// and starts a fallback chain: the typed text, then the hovered text, then "1 Hz". Any
        /// rate below 0.01 is raised to "0.01 Hz", so a parsed 0.005 ends as 0.01. This handler has
        /// no visibility guard.
        /// </summary>
        private void SamplingRateTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box first takes the hovered text or "1 Hz", then goes through the same
            // parsing as typed input.
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
            {
                if (_oldValues.ContainsKey(((TextBox) sender).Name)) ((TextBox)sender).Text = _oldValues[((TextBox)sender).Name];
                else ((TextBox)sender).Text = "1 Hz";
            }
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            // The text is handed to SamplingRateData through SamplingRateWithUnit, and only its
            // SamplingRate result is checked below.
            var temp = new SamplingRateData { SamplingRateWithUnit = ((TextBox)e.Source).Text };

            // This fallback uses the hovered value only when an earlier MouseEnter on this box
            // recorded one.
            if (temp.SamplingRate == 0 && _oldValues.ContainsKey(((TextBox)sender).Name)) temp = new SamplingRateData { SamplingRateWithUnit = _oldValues[((TextBox)sender).Name] };
            if (temp.SamplingRate == 0) temp = new SamplingRateData { SamplingRateWithUnit = "1 Hz" };
            if (temp.SamplingRate < 0.01)
            {
                ((TextBox)sender).Text = "0.01 Hz";
                temp = new SamplingRateData { SamplingRateWithUnit = "0.01 Hz" };
            }

            // The model receives the double, while the box and the undo entry get the text with
            // its unit as SamplingRateData returns it.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SamplingRate = temp.SamplingRate;
            ((TextBox)sender).Text = temp.SamplingRateWithUnit;
            if (_oldValues.ContainsKey(((TextBox)sender).Name)) MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SamplingRate", temp.SamplingRateWithUnit, "string", _oldValues[((TextBox)sender).Name]);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
    }
}
