/*
 * Code-behind for a popup that edits advanced settings of the selected kinetic sizing assay. It
 * covers the stock concentration in molar or mg/ml for the assay and for its optional secondary
 * assay, the exposure values and units for association, dissociation and stop flow, the
 * functionalization temperature and the association concentration order. The constructor snapshots
 * the current values so Cancel can write them back, while OK just closes and keeps every committed
 * edit. Mouse enter on a control stores that control's current value in a dictionary keyed by
 * control name, and commit handlers read it as the previous value for undo entries and as the text
 * to restore when input is rejected. Text boxes commit on lost focus or Return and combo boxes
 * commit when their drop-down closes; concentration commits also rerun the ligand time plots and
 * vial filling through UpdatePlotAndAutosampler, and most commits end by recomputing the project's
 * total time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Build.Common;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;
using TextBox = System.Windows.Controls.TextBox;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// Interaction logic for KineticSizingAdvancedPopup.xaml
    /// </summary>
    public partial class KineticSizingAdvancedPopup
    {
        /// <summary>
        /// Previous values keyed by control name, written by GetOldValue and overwritten on every
        /// later entry, so each entry holds the value seen the last time the pointer entered that
        /// control. Handlers use it as the undo "before" value and as the fallback text for
        /// rejected input. Some handlers read it through the indexer and so need an entry to exist
        /// for their control.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;
        /// <summary>
        /// Snapshot of the selected assay's value at construction, read only by Cancel_OnClick to
        /// restore the assay when the user discards the popup; the fields below serve the same
        /// purpose.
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
        /// The three secondary snapshots are taken only when the assay had a secondary assay at
        /// construction; otherwise they stay null.
        /// </summary>
        private readonly string _stockConcentrationSecondary;
        private readonly string _concentrationMgMlSecondary;
        private readonly string _stockUnitSecondary;
        private readonly string _assocConcOrder;

        /// <summary>
        /// Captures the state that Cancel restores. The selected kinetic sizing assay must already
        /// be set before the popup is built, since every snapshot is read from it here.
        /// </summary>
        public KineticSizingAdvancedPopup()
        {
            InitializeComponent();
            _oldValues = new Dictionary<string, string>();
            _selectedTemperatureFunctionalization = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperatureFunctionalization;
            _assocExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssocExPoValue;
            _assocExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssocExPoUnit;
            _dissocExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissocExPoValue;
            _dissocExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissocExPoUnit;
            _stopFlowExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StopFlowExPoValue;
            _stopFlowExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StopFlowExPoUnit;
            _stockConcentration = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration;
            _concentrationMgMl = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl;
            _stockUnit = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedStockUnit;
            // The secondary values are read under this guard because an assay need not have a
            // secondary assay.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
            {
                _stockConcentrationSecondary = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.StockConcentration;
                _concentrationMgMlSecondary = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.ConcentrationMgMl;
                _stockUnitSecondary = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.SelectedStockUnit;
            }
            _assocConcOrder = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedAssocConcOrder;
        }

        /// <summary>
        /// Records the combo box's current value before the user changes it, which gives the
        /// drop-down and lost-focus handlers their old value.
        /// </summary>
        private void RadComboBox_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        #region Global

        /// <summary>
        /// Stores the value the helper reports for the control under the name the helper reports.
        /// The if/else lets a repeated mouse enter replace the earlier capture, since
        /// Dictionary.Add would throw on a duplicate key. The method has a mouse event handler
        /// signature, so it can also be wired to controls directly and not only through
        /// RadComboBox_MouseEnter.
        /// </summary>
        private void GetOldValue(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!_oldValues.ContainsKey(HelperForUndoRedo.GetOldName(sender, e)))
            {
                _oldValues.Add(HelperForUndoRedo.GetOldName(sender, e), HelperForUndoRedo.GetOldValue(sender, e));
            }
            else
            {
                _oldValues[HelperForUndoRedo.GetOldName(sender, e)] =
                    HelperForUndoRedo.GetOldValue(sender, e);
            }
        }

        #endregion

        #region Concentration

        /// <summary>
        /// Routes a lost focus to the molar or mg/ml handler. Each box's route is chosen by the
        /// unit of its own assay.
        /// </summary>
        private void StockConcentrationTextBox_OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // The secondary box is recognised only by its control name. Every other sender,
            // including the primary box, is routed by the primary assay's unit.
            if (((TextBox) sender).Name == "StockConcentrationSecondaryTextBox" )
            {
                // The secondary box uses the secondary's stock unit to choose its handler.
                var secondaryAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay;
                // When there is no secondary assay, or its unit is neither "mg/ml" nor "M",
                // neither branch runs and nothing is committed, though the total time below is
                // still recomputed.
                if (secondaryAssay != null &&
                    secondaryAssay.SelectedStockUnit ==
                    "mg/ml")
                {
                    ConcentrationMgMlSecondary_OnLostFocus(sender, e);
                }
                else if (secondaryAssay != null &&
                    secondaryAssay.SelectedStockUnit == "M")
                {
                    StockConcentration_OnLostFocus(sender, e);
                }
            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedStockUnit == "mg/ml")
            {
                ConcentrationMgMl_OnLostFocus(sender, e);
            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedStockUnit == "M")
            {
                StockConcentration_OnLostFocus(sender, e);
            }
            // Runs after whichever handler was chosen. The molar and mg/ml lost-focus handlers
            // already recompute the total time themselves, so this call repeats it.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Filters keys and, on Return, commits through the same unit-based routing as the
        /// lost-focus handler. Which character filter applies depends on the primary assay's unit:
        /// the plain numeric filter for mg/ml and the scientific-field filter for molar.
        /// </summary>
        private void StockConcentrationTextBox_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedStockUnit == "mg/ml")
            {
                if (HelperForCheckUserInput.CheckCharIsValidForNumericField(e))
                {
                    // A true result from the helper marks the key handled, so the text box does
                    // not receive it, and the method stops, so a rejected key never triggers a
                    // commit.
                    e.Handled = true;
                    return;
                }
            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedStockUnit == "M")
            {
                if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
                {
                    e.Handled = true;
                    return;
                }
            }
            // Only Return commits. Any other accepted key falls through to the text box unchanged.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (((TextBox)sender).Name == "StockConcentrationSecondaryTextBox")
                {
                    // The null-conditional read yields null when there is no secondary assay,
                    // which matches neither unit, so Return then commits nothing for the secondary
                    // box.
                    if (
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay?.SelectedStockUnit ==
                        "mg/ml")
                    {
                        ConcentrationMgMlSecondary_OnKeyDown(sender, e);
                    }
                    else if (
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay?.SelectedStockUnit == "M")
                    {
                        StockConcentration_OnKeyDown(sender, e);
                    }
                }
                else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedStockUnit == "mg/ml")
                {
                    ConcentrationMgMl_OnKeyDown(sender, e);
                }
                else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedStockUnit == "M")
                {
                    StockConcentration_OnKeyDown(sender, e);
                }
                // Runs only for Return, after the chosen handler.
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Commits a stock concentration typed in molar, for either the primary or the secondary
        /// text box. A value below the assay's highest concentration is rejected: the text reverts
        /// to the value captured on mouse enter, or to the stored stock when none was captured, and
        /// the mg/ml figure is rebuilt from that reverted value.
        /// </summary>
        private void StockConcentration_OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Nothing is committed while the popup is not visible.
            if (!IsVisible) return;
            //Get assay and check if SelectedKineticSizingAssay is secondary or primary if secondary cast e.Source to textbox der textbox kommt von der PopUp und hat keine Zuweisung zum assay, dadurch kann secondary nicht bestimmt werden.
            var assay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                    x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // The assay is found by the selected assay's name rather than taken from
            // SelectedKineticSizingAssay, and with no match nothing is committed. For the
            // secondary box, the match's secondary assay is used from here on.
            if (assay == null) return;
            if (((TextBox)sender).Name == "StockConcentrationSecondaryTextBox")
            {
                assay = assay.SecondaryKineticAssay;
            }

            // When the pointer never entered the box, the stored stock serves as the old value, so
            // undo and revert still have something to use.
            string oldStockConcentration;
            if (!_oldValues.TryGetValue(((TextBox)sender).Name, out oldStockConcentration))
            {
                oldStockConcentration = assay.StockConcentration;
            }

            // An emptied box is refilled with the stored stock before parsing, so clearing the
            // field restores the value instead of failing to parse.
            if (string.IsNullOrEmpty(((TextBox) e.Source).Text))
            {
                ((TextBox) e.Source).Text = assay.StockConcentration;
            }

            ((TextBox) e.Source).Text = ((TextBox) e.Source).Text.Replace(",", ".");

            double dStockConcentration;

            // TryParse uses the current culture on the text whose commas were turned into points
            // just above. Text it cannot read is replaced by the stored stock in the else branch
            // below, and that value is what the undo entry records.
            if (double.TryParse(((TextBox)e.Source).Text, out dStockConcentration))
            {
                // The stock must not be below the highest concentration used in the assay. For
                // example, with a highest concentration of 1E-06 M, typing 5E-07 is rejected,
                // while 1E-06 or 2E-06 is accepted, because only a strictly smaller value fails.
                if (dStockConcentration < assay.AssayConcentrationParameters.ConcentrationHighest)
                {
                    ((TextBox) e.Source).Text = oldStockConcentration;
                    // The mg/ml value is rebuilt from the reverted text as molecular weight × 1000
                    // × molar stock. With a molecular weight of 150 and a stock of 1E-06, this
                    // gives 150 × 1000 × 1E-06 = 0.15.
                    assay.ConcentrationMgMl = (Convert.ToDouble(assay.MolecularWeightAnalyte)*1000*
                                                     Convert.ToDouble(((TextBox) e.Source).Text)).ToString();
                    assay.StockConcentration = ((TextBox) e.Source).Text;
                    // The warning appears only while this flag is set. The dialog's check box
                    // result is written back to the flag and saved to the config file, so the
                    // choice is kept there.
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        string message = "The stock concentration can not be below the highest analyte concentration used in your assay (" +
                                         assay.AssayConcentrationParameters.ConcentrationHighest +
                                         "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        string title = "Warning";
                        string button = "OK";
                        bool isHighConcVisible;
                        ModernDialog.ShowMessageWithCheckBox(message, title, button, "Don't show again",
                            out isHighConcVisible);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = isHighConcVisible;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible",
                            MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                    }

                }
                else
                {
                    // For accepted input, mg/ml is derived from the parsed number at full
                    // precision, while the stock is stored with at most two mantissa decimals. For
                    // example, 1.2345E-05 is stored as "1.23E-05".
                    assay.ConcentrationMgMl = (Convert.ToDouble(assay.MolecularWeightAnalyte)*1000*dStockConcentration).ToString();
                    assay.StockConcentration = dStockConcentration.ToString("0.##E+00");
                }
            }
            else
            {
                ((TextBox) e.Source).Text = assay.StockConcentration;
            }

            // The undo entry records the box text as it now stands: the reverted old value on
            // rejection, the stored stock on a parse failure, or the typed text with points on
            // acceptance. It is paired with the captured or stored old value.
            if (((TextBox)sender).Name == "StockConcentrationSecondaryTextBox")
            {
                // Secondary edits go through the secondary-specific undo entry, which receives the
                // secondary assay chosen above.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, assay, "StockConcentration",((TextBox) e.Source).Text, "string", oldStockConcentration);
            }
            else
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, assay, "StockConcentration", ((TextBox) e.Source).Text, "string", oldStockConcentration);
            }
            // Refreshes plots and vials for the assay whose stock was edited, then recomputes the
            // total time again.
            UpdatePlotAndAutosampler(assay);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Return-key counterpart of StockConcentration_OnLostFocus with the same rejection and
        /// conversion rules. It skips the visibility check and reads the old value straight from
        /// the captured values. That read requires the pointer to have entered the box before
        /// Return was pressed; otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        private void StockConcentration_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // A rejected key is marked handled without returning, so the Return check below still
            // runs.
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
            {
                e.Handled = true;
            }
            if (e.Key == System.Windows.Input.Key.Return)
            {
                //Get assay and check if SelectedKineticSizingAssay is secondary or primary
                var assay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                    x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
                // With no assay matching the selected assay's name, Return does nothing.
                if (assay == null) return;
                if (((TextBox)sender).Name == "StockConcentrationSecondaryTextBox")
                {
                    assay = assay.SecondaryKineticAssay;
                }

                // An emptied box is refilled with the stored stock before parsing, as on lost
                // focus.
                if (string.IsNullOrEmpty(((TextBox) e.Source).Text))
                {
                    ((TextBox) e.Source).Text = assay.StockConcentration;
                }

                ((TextBox) e.Source).Text = ((TextBox) e.Source).Text.Replace(",", ".");

                double dStockConcentration;

                if (double.TryParse(((TextBox)e.Source).Text, out dStockConcentration))
                {
                    // Same rule as on lost focus: below the assay's highest concentration, the
                    // captured text is restored and mg/ml is rebuilt from it.
                    if (dStockConcentration < assay.AssayConcentrationParameters.ConcentrationHighest)
                    {
                        ((TextBox) e.Source).Text = _oldValues[((TextBox) sender).Name];
                        assay.ConcentrationMgMl = (Convert.ToDouble(assay.MolecularWeightAnalyte)*1000*
                                                         Convert.ToDouble(((TextBox) e.Source).Text)).ToString();
                        assay.StockConcentration = ((TextBox) e.Source).Text;

                        if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                        {
                            string message = "The stock concentration can not be below the highest analyte concentration used in your assay (" +
                                             assay.AssayConcentrationParameters.ConcentrationHighest +
                                             "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                            string title = "Warning";
                            string button = "OK";
                            bool isHighConcVisible;
                            ModernDialog.ShowMessageWithCheckBox(message, title, button, "Don't show again", out isHighConcVisible);
                            MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = isHighConcVisible;
                            HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible",
                                MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                        }

                    }
                    else
                    {
                        // Accepted input is stored as in the lost-focus path. For example, 2.5E-06
                        // with a molecular weight of 150 gives 150 × 1000 × 2.5E-06 = 0.375 mg/ml
                        // and a stored stock of "2.5E-06".
                        assay.ConcentrationMgMl = (Convert.ToDouble(assay.MolecularWeightAnalyte)*1000*dStockConcentration).ToString();
                        assay.StockConcentration = dStockConcentration.ToString("0.##E+00");
                    }
                }
                else
                {
                    ((TextBox) e.Source).Text = assay.StockConcentration;
                }

                // Both undo variants take the captured value as the old value.
                if (((TextBox) sender).Name == "StockConcentrationSecondaryTextBox")
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection,
                    assay, "StockConcentration", ((TextBox) e.Source).Text, "string", _oldValues[((TextBox) sender).Name]);
                }
                else
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                        assay, "StockConcentration", ((TextBox) e.Source).Text, "string", _oldValues[((TextBox) sender).Name]);
                }
                UpdatePlotAndAutosampler(assay);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Commits a stock typed in mg/ml for the primary assay. The molar stock is derived as
        /// mg/ml ÷ (molecular weight × 1000) and checked against the highest assay concentration.
        /// On rejection, both the text and the molar stock are put back from the captured or stored
        /// mg/ml value.
        /// </summary>
        private void ConcentrationMgMl_OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsVisible) return;
            // Without a captured value, the stored mg/ml serves as the old value.
            string oldConcentrationMgMl;
            if (!_oldValues.TryGetValue(((TextBox)sender).Name, out oldConcentrationMgMl))
            {
                oldConcentrationMgMl = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl;
            }
            // An empty box takes the stored mg/ml before parsing.
            if (string.IsNullOrEmpty(((TextBox) e.Source).Text))
            {
                ((TextBox) e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl;
            }

            ((TextBox) e.Source).Text = ((TextBox) e.Source).Text.Replace(",", ".");

            double dStockConcentration;

            if (double.TryParse(((TextBox) e.Source).Text, out dStockConcentration))
            {
                // Worked example: 0.15 mg/ml with a molecular weight of 150 gives 0.15 / (150 ×
                // 1000) = 1E-06, stored as "1E-06". The molecular weight is read from
                // SelectedAssay.
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration =
                    (dStockConcentration/
                     (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte)*
                      1000)).ToString("0.##E+00");
                // The check parses the formatted stock just written, so it compares the rounded
                // value rather than the exact quotient.
                if (
                    Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration) <
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssayConcentrationParameters.ConcentrationHighest)
                {
                    ((TextBox) e.Source).Text = oldConcentrationMgMl;
                    // On rejection, the molar stock is recomputed from the old mg/ml, so it
                    // matches the restored text.
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration =
                        (Convert.ToDouble(oldConcentrationMgMl)/
                         (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                                           MolecularWeightAnalyte)*
                          1000)).ToString("0.##E+00");
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        string message = "The stock concentration can not be below the highest analyte concentration used in your assay (" +
                                         MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                                             AssayConcentrationParameters.ConcentrationHighest +
                                         "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        string title = "Warning";
                        string button = "OK";
                        bool isHighConcVisible;
                        ModernDialog.ShowMessageWithCheckBox(message, title, button, "Don't show again", out isHighConcVisible);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = isHighConcVisible;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible", MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                    }
                }
                // The plot refresh runs here, before ConcentrationMgMl is written below, so at
                // that point only the molar stock holds the new value.
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
            }
            else
            {
                ((TextBox) e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl;
            }

            // These steps run even when parsing failed. An unparsable text is then replaced by the
            // stored mg/ml value before it is stored and recorded for undo.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // The box text is stored as mg/ml unchanged, so accepted input keeps the digits typed
            // and is not reformatted.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl = ((TextBox) e.Source).Text;
            // Undo is recorded against SelectedAssay with the mg/ml text and the old mg/ml value.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                "ConcentrationMgMl", ((TextBox) e.Source).Text, "string", oldConcentrationMgMl);
        }

        /// <summary>
        /// Secondary-assay counterpart of ConcentrationMgMl_OnLostFocus. It applies the same
        /// derivation, rejection and fallbacks to SelectedKineticSizingAssay.SecondaryKineticAssay.
        /// </summary>
        private void ConcentrationMgMlSecondary_OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsVisible) return;
            // Without a secondary assay the box has nothing to write to, so the handler leaves at
            // once.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay == null) return;
            string oldConcentrationMgMl;
            if (!_oldValues.TryGetValue(((TextBox)sender).Name, out oldConcentrationMgMl))
            {
                oldConcentrationMgMl = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.ConcentrationMgMl;
            }
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.ConcentrationMgMl;
            }

            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");

            double dStockConcentration;

            if (double.TryParse(((TextBox)e.Source).Text, out dStockConcentration))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.StockConcentration =
                    (dStockConcentration /
                     (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.MolecularWeightAnalyte) *
                      1000)).ToString("0.##E+00");
                // A derived stock equal to the highest concentration passes; only a strictly
                // smaller one is rejected.
                if (
                Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.StockConcentration) <
                Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationHighest))
                {
                    ((TextBox)e.Source).Text = oldConcentrationMgMl;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.StockConcentration =
                        (Convert.ToDouble(oldConcentrationMgMl) /
                         (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.MolecularWeightAnalyte) *
                          1000)).ToString("0.##E+00");
                    if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                    {
                        string message = "The stock concentration can not be below the highest analyte concentration used in your assay (" +
                                         MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.
                                             AssayConcentrationParameters.ConcentrationHighest +
                                         "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                        string title = "Warning";
                        string button = "OK";
                        bool isHighConcVisible;
                        ModernDialog.ShowMessageWithCheckBox(message, title, button, "Don't show again", out isHighConcVisible);
                        MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = isHighConcVisible;
                        HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible",
                            MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                    }
                }
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay);
            }
            else
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.ConcentrationMgMl;
            }

            // As in the primary handler, the total time, the stored mg/ml and the undo entry are
            // updated on every path, including a failed parse whose text was replaced by the
            // stored value.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection,
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay, "ConcentrationMgMl", ((TextBox)e.Source).Text, "string", oldConcentrationMgMl);
        }

        /// <summary>
        /// Return-key version of ConcentrationMgMlSecondary_OnLostFocus. The visibility and
        /// secondary checks run only once Return is seen. The old value comes from the captured
        /// values through the indexer, so the pointer must have entered the box first.
        /// </summary>
        private void ConcentrationMgMlSecondary_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
            {
                e.Handled = true;
            }
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (!IsVisible) return;
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay == null) return;
                if (string.IsNullOrEmpty(((TextBox) e.Source).Text))
                {
                    ((TextBox) e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.ConcentrationMgMl;
                }

                ((TextBox) e.Source).Text = ((TextBox) e.Source).Text.Replace(",", ".");

                double dStockConcentration;

                // Worked example: 0.375 mg/ml with a secondary molecular weight of 150 gives 0.375
                // / 150000 = 2.5E-06.
                if (double.TryParse(((TextBox) e.Source).Text, out dStockConcentration))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.StockConcentration =
                        (dStockConcentration/
                         (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.
                                           MolecularWeightAnalyte)*
                          1000)).ToString("0.##E+00");
                    if (
                        Convert.ToDouble(
                            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.StockConcentration) <
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationHighest)
                    {
                        ((TextBox) e.Source).Text = _oldValues[((TextBox) sender).Name];
                        // The molar stock is rebuilt from the captured mg/ml, so it matches the
                        // restored text.
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.StockConcentration =
                            (Convert.ToDouble(_oldValues[((TextBox) sender).Name])/
                             (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                                               SecondaryKineticAssay.MolecularWeightAnalyte)*
                              1000)).ToString("0.##E+00");
                        if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                        {
                            string message = "The stock concentration can not be below the highest analyte concentration used in your assay (" +
                                             MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.
                                                 AssayConcentrationParameters.ConcentrationHighest +
                                             "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                            string title = "Warning";
                            string button = "OK";
                            bool isHighConcVisible;
                            ModernDialog.ShowMessageWithCheckBox(message, title, button, "Don't show again",
                                out isHighConcVisible);
                            MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = isHighConcVisible;
                            HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible",
                                MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                        }
                    }

                    // Refreshes the secondary assay's plots. UpdatePlotAndAutosampler looks that
                    // assay up by name in the assay collection and does nothing without a match.
                    UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay);
                }

                // These final steps run for Return whether or not the text parsed.
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.ConcentrationMgMl = ((TextBox) e.Source).Text;
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay,
                    "ConcentrationMgMl", ((TextBox) e.Source).Text, "string", _oldValues[((TextBox) sender).Name]);
            }
        }

        /// <summary>
        /// Return-key version of ConcentrationMgMl_OnLostFocus for the primary assay. It has no
        /// visibility check and reads the captured old value through the indexer, which needs a
        /// prior mouse enter on the box.
        /// </summary>
        private void ConcentrationMgMl_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
            {
                e.Handled = true;
            }
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (string.IsNullOrEmpty(((TextBox) e.Source).Text))
                {
                    ((TextBox) e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl;
                }
                ((TextBox) e.Source).Text = ((TextBox) e.Source).Text.Replace(",", ".");

                double dStockConcentration;

                if (double.TryParse(((TextBox) e.Source).Text, out dStockConcentration))
                {
                    // The stock is derived with the molecular weight of SelectedAssay. For
                    // example, 1.2 mg/ml at a weight of 60 gives 1.2 / 60000 = 2E-05.
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration =
                        (dStockConcentration/
                         (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte)*
                          1000)).ToString("0.##E+00");
                    if (
                        Convert.ToDouble(
                            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration) <
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssayConcentrationParameters.
                            ConcentrationHighest)
                    {
                        ((TextBox) e.Source).Text = _oldValues[((TextBox) sender).Name];
                        // On rejection, the stock is recomputed from the restored text, which is
                        // the captured mg/ml.
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration =
                            (Convert.ToDouble(((TextBox) e.Source).Text)/
                             (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte)*
                              1000)).ToString("0.##E+00");
                        if (MainViewModel.VMProject.ProjectSelection.IsHighConcVisible)
                        {
                            string message = "The stock concentration can not be below the highest analyte concentration used in your assay (" +
                                             MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.
                                                 AssayConcentrationParameters.ConcentrationHighest +
                                             "M).\nIf the highest analyte concentration is higher than your analyte stock concentration, please adjust it in your assay";
                            string title = "Warning";
                            string button = "OK";
                            bool isHighConcVisible;
                            ModernDialog.ShowMessageWithCheckBox(message, title, button, "Don't show again",
                                out isHighConcVisible);
                            MainViewModel.VMProject.ProjectSelection.IsHighConcVisible = isHighConcVisible;
                            HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible",
                                MainViewModel.VMProject.ProjectSelection.IsHighConcVisible ? "true" : "false");
                        }
                    }

                    UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
                }


                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl = ((TextBox) e.Source).Text;
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "ConcentrationMgMl", ((TextBox) e.Source).Text, "string", _oldValues[((TextBox) sender).Name]);
            }
        }

        /// <summary>
        /// The drop-down closing writes nothing to the assay itself. It records an undo entry from
        /// the captured unit to the unit the selected assay now holds, then recomputes the total
        /// time. The stored stock and mg/ml values are left as they are when the unit changes.
        /// </summary>
        private void StockUnit_OnDropDownClosed(object sender, EventArgs e)
        {
            // Without a captured value there is no old unit, so there is no undo entry and no
            // total-time update.
            if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                "SelectedStockUnit", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedStockUnit, "string", _oldValues[((RadComboBox)sender).Name]);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Same as StockUnit_OnDropDownClosed for the secondary assay's unit, recorded through the
        /// secondary undo entry.
        /// </summary>
        private void StockUnit2_OnDropDownClosed(object sender, EventArgs e)
        {
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay,
                "SelectedStockUnit", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.SelectedStockUnit, "string", _oldValues[((RadComboBox)sender).Name]);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Refreshes derived data after a concentration change. The assay is matched by name in the
        /// collection, and with no match nothing is recalculated. The time-plot command runs for
        /// the passed assay, while vial filling runs for the collection entry.
        /// </summary>
        private void UpdatePlotAndAutosampler(Common.PropertyClasses.Project.KineticSizing.KineticSizingAssay kineticSizingAssay)
        {
            var assaySource = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == kineticSizingAssay.Name);
            if (assaySource == null) return;

            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kineticSizingAssay);

            // The kit name is compared in lower case, so any kit whose name contains "capture" in
            // any casing takes this branch.
            if (assaySource.SelectedKit.ToLower().Contains("capture"))
            {
                if (kineticSizingAssay.SecondaryKineticAssay != null)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(
                        kineticSizingAssay.SecondaryKineticAssay);
                    // SampleList is replaced by a new collection that keeps only samples whose
                    // type id is not 5, and the secondary's samples are then appended to it. For
                    // example, three primary samples of which one has type id 5, plus two
                    // secondary samples, leave a list of four.
                    kineticSizingAssay.SampleList =
                        new ObservableCollection<Common.PropertyClasses.Project.SampleClasses.AssaySample>(
                            kineticSizingAssay.SampleList.Where(
                                x => x.Type.Id != 5));
                    foreach (var sample in kineticSizingAssay.SecondaryKineticAssay.SampleList)
                    {
                        kineticSizingAssay.SampleList.Add(sample);
                    }
                }
            }
            // Vial filling and the total time come last, after the plots and any sample merge
            // above.
            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(assaySource);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Derives the autosampler order flag from the primary assay's chosen order: true only for
        /// exactly "Ascending", false for any other value including null. The secondary assay, if
        /// present, takes the same flag from the primary's order.
        /// </summary>
        private void AssocConcOrderSecondary_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible) return;
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;
            if (kineticSizingAssay != null)
            {
                kineticSizingAssay.AutosamplerOrderRegular = (kineticSizingAssay.SelectedAssocConcOrder =="Ascending");
                if (kineticSizingAssay.SecondaryKineticAssay != null)
                {
                    kineticSizingAssay.SecondaryKineticAssay.AutosamplerOrderRegular = (kineticSizingAssay.SelectedAssocConcOrder == "Ascending");
                }
            }
        }

        #endregion

        #region Expo

        /// <summary>
        /// Closes without touching the assay, since each edit was already written when its control
        /// committed.
        /// </summary>
        private void Ok_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Discards the popup's edits by writing back the constructor's snapshots, then rederives
        /// the autosampler order flags from the restored order the same way
        /// AssocConcOrderSecondary_OnDropDownClosed does. No undo entries are added and plots are
        /// not recalculated here; only the total time is recomputed.
        /// </summary>
        private void Cancel_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperatureFunctionalization = _selectedTemperatureFunctionalization;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssocExPoValue = _assocExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AssocExPoUnit = _assocExPoUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissocExPoValue = _dissocExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.DissocExPoUnit = _dissocExPoUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StopFlowExPoValue = _stopFlowExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StopFlowExPoUnit = _stopFlowExPoUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration = _stockConcentration;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl = _concentrationMgMl;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedStockUnit = _stockUnit;
            // Secondary values are restored only while a secondary assay exists.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.StockConcentration = _stockConcentrationSecondary;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.ConcentrationMgMl = _concentrationMgMlSecondary;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.SelectedStockUnit = _stockUnitSecondary;
            }
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedAssocConcOrder = _assocConcOrder;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AutosamplerOrderRegular =
                (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedAssocConcOrder ==
                 "Ascending");
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay != null)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SecondaryKineticAssay.
                    AutosamplerOrderRegular =
                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedAssocConcOrder ==
                     "Ascending");
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            Close();
        }

        /// <summary>
        /// Moving focus to FakeTextBox takes it away from the control being edited. That raises the
        /// control's LostFocus handler, which commits the edit.
        /// </summary>
        private void AdvancedGrid_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FakeTextBox.Focus();
        }


        /// <summary>
        /// Commits an exposure value typed for association, dissociation or stop flow, chosen by
        /// the sender's name. A parsed value is clamped to 0.1–2 and rounded to one decimal. For
        /// example, "0.04", "3" and "1.26" are stored as "0.1", "2" and "1.3" through the "0.#"
        /// format.
        /// </summary>
        private void ExpoMcpsTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsVisible) return;
            if(!(sender is TextBox)) return;
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // The assay is looked up by the selected assay's name, and with no match nothing is
            // committed or reverted.
            if (kineticSizingAssay == null) return;

            double dInput;
            // Parsing uses the current culture. Text that does not parse reverts to the captured
            // value, or to the stored one when nothing was captured, and records no undo entry.
            if (double.TryParse(((TextBox)sender).Text, out dInput))
            {
                if (dInput < 0.1)
                {
                    dInput = 0.1;
                }
                if (dInput > 2)
                {
                    dInput = 2;
                }
                // Math.Round uses banker's rounding by default, so an exact midpoint rounds to the
                // even digit: 1.25 becomes 1.2.
                dInput = Math.Round(dInput, 1);
                if (((TextBox)sender).Name == "AssocExpoValueTextBox")
                {
                    string oldAssocExPoValue;
                    if (!_oldValues.TryGetValue(((TextBox)sender).Name, out oldAssocExPoValue))
                    {
                        oldAssocExPoValue = kineticSizingAssay.AssocExPoValue;
                    }
                    kineticSizingAssay.AssocExPoValue = dInput.ToString("0.#");
                    // When association and dissociation are locked, the dissociation value and
                    // unit follow the association ones, so the pair stays equal.
                    if (kineticSizingAssay.AssocDissocLocked)
                    {
                        kineticSizingAssay.DissocExPoValue = kineticSizingAssay.AssocExPoValue;
                        kineticSizingAssay.DissocExPoUnit = kineticSizingAssay.AssocExPoUnit;
                    }
                    // The undo entry records the clamped value that was stored in the assay.
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                        kineticSizingAssay, "AssocExPoValue", kineticSizingAssay.AssocExPoValue, "string", oldAssocExPoValue);
                }
                else if (((TextBox)sender).Name == "DissocExpoValueTextBox")
                {
                    // Mirror image of the association branch: when locked, the association value
                    // and unit follow the dissociation ones.
                    string oldDissocExPoValue;
                    if (!_oldValues.TryGetValue(((TextBox)sender).Name, out oldDissocExPoValue))
                    {
                        oldDissocExPoValue = kineticSizingAssay.DissocExPoValue;
                    }
                    kineticSizingAssay.DissocExPoValue = dInput.ToString("0.#");
                    if (kineticSizingAssay.AssocDissocLocked)
                    {
                        kineticSizingAssay.AssocExPoValue = kineticSizingAssay.DissocExPoValue;
                        kineticSizingAssay.AssocExPoUnit = kineticSizingAssay.DissocExPoUnit;
                    }
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticSizingAssay, "DissocExPoValue", kineticSizingAssay.DissocExPoValue, "string", oldDissocExPoValue);
                }
                else if (((TextBox) sender).Name == "StopFlowExpoValueTextBox")
                {
                    // Stop flow has no lock partner, so only its own value changes.
                    string oldStopFlowExPoValue;
                    if (!_oldValues.TryGetValue(((TextBox)sender).Name, out oldStopFlowExPoValue))
                    {
                        oldStopFlowExPoValue = kineticSizingAssay.StopFlowExPoValue;
                    }
                    kineticSizingAssay.StopFlowExPoValue = dInput.ToString("0.#");
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticSizingAssay, "StopFlowExPoValue", kineticSizingAssay.StopFlowExPoValue, "string", oldStopFlowExPoValue);
        
                }
            }
            else if (_oldValues.ContainsKey(((TextBox) sender).Name))
            {
                ((TextBox) sender).Text = _oldValues[((TextBox) sender).Name];
            }
            else if (((TextBox)sender).Name == "AssocExpoValueTextBox") ((TextBox)sender).Text = kineticSizingAssay.AssocExPoValue;
            else if (((TextBox)sender).Name == "DissocExpoValueTextBox") ((TextBox)sender).Text = kineticSizingAssay.DissocExPoValue;
            else if (((TextBox)sender).Name == "StopFlowExpoValueTextBox") ((TextBox)sender).Text = kineticSizingAssay.StopFlowExPoValue;
        }

        /// <summary>
        /// Return moves focus away and then calls the commit directly with the same sender.
        /// </summary>
        private void ExpoMcpsTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                FakeTextBox.Focus();
                ExpoMcpsTextBox_LostFocus(sender, e);
            }
        }

        /// <summary>
        /// Commits an exposure value picked from a list. The combo text is stored as it is, with no
        /// clamping, and mirrored to the partner when locked. The undo entry reads the captured
        /// value through the indexer, so a mouse enter must have recorded one for that combo.
        /// </summary>
        private void ExpoLedRadCompoBox_Closed(object sender, EventArgs e)
        {
            if (!IsVisible) return;
            if(!(sender is RadComboBox)) return;
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                    x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticSizingAssay == null) return;

            // Senders are told apart by control name, and a name matching none of the three
            // branches changes nothing.
            if(((RadComboBox)sender).Name == "AssocExpoValueRadComboBox")
            {
                kineticSizingAssay.AssocExPoValue = ((RadComboBox)sender).Text;
                if (kineticSizingAssay.AssocDissocLocked)
                {
                    kineticSizingAssay.DissocExPoValue = kineticSizingAssay.AssocExPoValue;
                    kineticSizingAssay.DissocExPoUnit = kineticSizingAssay.AssocExPoUnit;
                }
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                    kineticSizingAssay, "AssocExPoValue", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
            else if (((RadComboBox)sender).Name == "DissocExpoValueRadComboBox")
            {
                kineticSizingAssay.DissocExPoValue = ((RadComboBox)sender).Text;
                if (kineticSizingAssay.AssocDissocLocked)
                {
                    kineticSizingAssay.AssocExPoValue = kineticSizingAssay.DissocExPoValue;
                    kineticSizingAssay.AssocExPoUnit = kineticSizingAssay.DissocExPoUnit;
                }
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                    kineticSizingAssay, "DissocExPoValue", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
            else if (((RadComboBox)sender).Name == "StopFlowExpoValueRadComboBox")
            {
                kineticSizingAssay.StopFlowExPoValue = ((RadComboBox)sender).Text;
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                    kineticSizingAssay, "StopFlowExPoValue", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);

            }
        }


        /// <summary>
        /// Fits the exposure value to a newly chosen unit. The unit is read from the assay, so the
        /// selection must already be in the assay when the drop-down closes. Under "LED" the value
        /// becomes "1" below 2 and "2" otherwise: 1.5 gives "1" and 3.7 gives "2". Under any other
        /// unit, a value above 2 is cut to "2", so 2.4 gives "2" while 0.7 stays.
        /// </summary>
        private void ExpoUnitComboBox_Closed(object sender, EventArgs e)
        {
            if (!IsVisible) return;
            if (!(sender is RadComboBox)) return;
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticSizingAssay == null) return;

            if (((RadComboBox)sender).Name == "AssocExpoUnitComboBox")
            {
                if (kineticSizingAssay.AssocExPoUnit == "LED")
                {
                    // Math.Max(2, 1) is 2, so the LED result is either "1" or "2". The current
                    // value is parsed with the invariant culture after commas are turned into
                    // points.
                    kineticSizingAssay.AssocExPoValue = Convert.ToDouble(kineticSizingAssay.AssocExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2 ? 1.ToString() : Math.Max(2, 1).ToString();
                }
                else
                {
                    if (Convert.ToDouble(kineticSizingAssay.AssocExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2)
                    {
                        kineticSizingAssay.AssocExPoValue = "2";
                    }
                }
                // Locking copies both value and unit to the dissociation side after the value was
                // fitted.
                if (kineticSizingAssay.AssocDissocLocked)
                {
                    kineticSizingAssay.DissocExPoValue = kineticSizingAssay.AssocExPoValue;
                    kineticSizingAssay.DissocExPoUnit = kineticSizingAssay.AssocExPoUnit;
                }
                // The undo entry records the unit change only; a value changed by the fitting
                // above gets no entry of its own.
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticSizingAssay, "AssocExPoUnit", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
                }
            }
            else if (((RadComboBox)sender).Name == "DissocExpoUnitComboBox")
            {
                if (kineticSizingAssay.DissocExPoUnit == "LED")
                {
                    kineticSizingAssay.DissocExPoValue = Convert.ToDouble(kineticSizingAssay.DissocExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2 ? 1.ToString() : Math.Max(2, 1).ToString();
                }
                else
                {
                    if (Convert.ToDouble(kineticSizingAssay.DissocExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2)
                    {
                        kineticSizingAssay.DissocExPoValue = "2";
                    }
                }
                if (kineticSizingAssay.AssocDissocLocked)
                {
                    kineticSizingAssay.AssocExPoValue = kineticSizingAssay.DissocExPoValue;
                    kineticSizingAssay.AssocExPoUnit = kineticSizingAssay.DissocExPoUnit;
                }
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, kineticSizingAssay, "DissocExPoUnit", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
                }
            }
            else if (((RadComboBox) sender).Name == "StopFlowExpoUnitComboBox")
            {
                // Stop flow follows the same fitting rules but has no lock partner.
                if (kineticSizingAssay.StopFlowExPoUnit == "LED")
                {
                    kineticSizingAssay.StopFlowExPoValue = Convert.ToDouble(kineticSizingAssay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2 ? 1.ToString() : Math.Max(2, 1).ToString();
                }
                else
                {
                    if (Convert.ToDouble(kineticSizingAssay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2)
                    {
                        kineticSizingAssay.StopFlowExPoValue = "2";
                    }
                }
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                        kineticSizingAssay, "StopFlowExPoUnit", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
                }
            }
        }

        /// <summary>
        /// Checking the lock copies the association value and unit to dissociation at once; later
        /// edits keep them equal through the lock branches in the commit handlers. No undo entry is
        /// recorded for this copy.
        /// </summary>
        private void CheckBoxLock_OnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                    x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticSizingAssay == null) return;
            kineticSizingAssay.DissocExPoValue = kineticSizingAssay.AssocExPoValue;
            kineticSizingAssay.DissocExPoUnit = kineticSizingAssay.AssocExPoUnit;
        }

        /// <summary>
        /// Normalizes a temperature picked from the list to a number followed by "°C", for example
        /// "37°C" → "37" → "37°C". A null text falls back to the captured value, or to 25°C when
        /// nothing was captured.
        /// </summary>
        private void RadComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            // A captured value restores a null text, and the default below takes over only when no
            // capture exists.
            if (((RadComboBox) sender).Text == null && _oldValues.ContainsKey(((RadComboBox) sender).Name))
            {
                ((RadComboBox)sender).Text = _oldValues[((RadComboBox) sender).Name];
            }

            if (((RadComboBox)sender).Text == null && !_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                ((RadComboBox)sender).Text = "25°C";
            }

            // Every non-digit except the decimal point, a comma being read as one, is dropped
            // before the unit is appended.
            string sTemp = new string(((RadComboBox)sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox)sender).Text = sTemp + "°C";
            // The picked temperature is stored without the chip minimum and maximum clamp used for
            // typed input, and it is not added to the list.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperatureFunctionalization = ((RadComboBox)sender).Text;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // The undo entry reads the captured value through the indexer, so it needs a mouse
            // enter on this combo beforehand.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                "SelectedTemperatureFunctionalization", MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperatureFunctionalization, "string", _oldValues[((RadComboBox)sender).Name]);
        }

        /// <summary>
        /// Commits a typed temperature. The text is stripped to digits and the decimal point,
        /// clamped to the chip's minimum and maximum, and stored with "°C".
        /// </summary>
        private void RadComboBox_OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Commits only while the popup is visible.
            if (!IsVisible) return;
            if (((RadComboBox)sender).Text == null) return;
            // Stripping keeps digits, points and commas and then turns commas into points, so
            // "30,5 °C" becomes "30.5".
            string sTemp = new string(((RadComboBox)sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox)sender).Text = sTemp;

            if (((RadComboBox)sender).Text != null)
            {
                // An empty result falls back to the captured value or "25°C". Such a fallback
                // still carries "°C", so the invariant parse below fails on it, and the text is
                // set again from the captured value or the default.
                if (string.IsNullOrEmpty(((RadComboBox)e.Source).Text))
                {
                    if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                    {
                        ((RadComboBox)sender).Text = _oldValues[((RadComboBox)sender).Name];
                    }
                    else
                    {
                        ((RadComboBox)sender).Text = "25°C";

                    }
                }

                ((RadComboBox)e.Source).Text = ((RadComboBox) e.Source).Text.Replace(",", ".");

                double dInput;

                // Clamping replaces the stripped text by the chip limit itself. With a minimum of
                // 20 and a maximum of 45, "50" becomes "45°C" and "30.5" stays "30.5°C". The
                // limits are written with their default ToString.
                if (double.TryParse(((RadComboBox)sender).Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dInput))
                {
                    if (dInput < MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum)
                    {
                        sTemp = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum.ToString();
                    }
                    if (dInput > MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum)
                    {
                        sTemp = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum.ToString();
                    }
                    ((RadComboBox) sender).Text = sTemp + "°C";
                    // Each successful commit appends the text to the temperature list without
                    // checking for duplicates, then selects it. The list is rebuilt with only the
                    // two defaults each time the drop-down opens.
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollectionFunctionalization.Add(((RadComboBox)sender).Text);
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperatureFunctionalization = ((RadComboBox)sender).Text;
                }
                else if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                {
                    ((RadComboBox) sender).Text = _oldValues[((RadComboBox) sender).Name];
                }
                else
                {
                    ((RadComboBox) sender).Text = "25°C";
                }

                // The high-temperature warning needs the flag and a value above 37. It is skipped
                // when the text equals the captured one, so recommitting an unchanged temperature
                // does not warn again. The dialog's check box result is saved as the new flag.
                if (MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible && (Convert.ToDouble(((RadComboBox)sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) > 37))
                {
                    if (!_oldValues.ContainsKey(((RadComboBox)sender).Name) || ((RadComboBox)sender).Text != _oldValues[((RadComboBox)sender).Name])
                    {
                        string message = "Functionalization Temperatures above 37°C can have negative influence on the Hybridization of your Conjugate. For more information please contact " + MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                        string title = "Warning";
                        string button = "OK";
                        bool functempCheckBoxSet;
                        ModernDialog.ShowMessageWithCheckBox(message, title, button, "Don't show again", out functempCheckBoxSet);
                        MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible = functempCheckBoxSet;
                        HelperForConfigFile.SaveParamInConfigFile("IsFuncTempVisible",
                                MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible ? "true" : "false");
                    }
                }
                // The text is parsed after "°C" is removed, so it must hold only a number at this
                // point.
                if (Convert.ToDouble(((RadComboBox)sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) < 25)
                {
                    // The low-temperature warning has no don't-show-again flag. It appears
                    // whenever a value below 25 differs from the captured one, for example "20°C"
                    // after a captured "25°C".
                    if (!_oldValues.ContainsKey(((RadComboBox)sender).Name) || ((RadComboBox)sender).Text != _oldValues[((RadComboBox)sender).Name])
                    {
                        string message = "Functionalization Temperatures below 25°C can have negative influence on the Hybridization of your Conjugate. No tests regarding hybridization time and quality have been performed yet. For more information please contact " + MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                        string title = "Warning";
                        string button = "OK";
                        ModernDialog.ShowMessage(message, title, button);
                    }
                }
                // The undo entry is recorded only when a value was captured, and it is written
                // even if the text is unchanged.
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "SelectedTemperatureFunctionalization", ((RadComboBox) sender).Text, "string", _oldValues[((RadComboBox) sender).Name]);
                }
            }
        }

        /// <summary>
        /// Return only moves focus to FakeTextBox; the commit happens in RadComboBox_OnLostFocus
        /// when focus leaves the combo.
        /// </summary>
        private void RadComboBox_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!IsVisible) return;
            if (e.Key == System.Windows.Input.Key.Return)
            {
                FakeTextBox.Focus();
            }
        }

        /// <summary>
        /// Each opening replaces the list with a new collection holding only "25°C" and "37°C", so
        /// temperatures added by typed commits disappear from the list the next time it opens.
        /// </summary>
        private void RadComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollectionFunctionalization = new ObservableCollection<string>() { "25°C", "37°C" };
        }

        #endregion
    }
}
