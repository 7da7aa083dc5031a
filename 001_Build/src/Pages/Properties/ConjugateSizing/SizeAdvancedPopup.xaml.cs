/*
 * Edits the selected size assay's advanced settings (the functionalization temperature and the
 * stop-flow exposure value and unit) and writes each change straight to the view model as soon as
 * it is committed. The constructor snapshots those three values so Cancel can put them back, while
 * OK simply closes. Hovering over a control records its current value in _oldValues under the
 * control's Name, and every later edit of that control sends this value to the undo object as the
 * old value. Pressing Return or clicking the grid moves focus to FakeTextBox, which makes the
 * edited control lose focus and run its LostFocus handler to commit the input.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Build.Common;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.ConjugateSizing
{
    public partial class SizeAdvancedPopup : ModernDialogWithoutButtons
    {
        /// <summary>
        /// Maps a control's Name to the value it showed when the mouse last entered it. Entries are
        /// overwritten on each hover and never removed, so an edit without an earlier hover
        /// produces no undo entry.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;
        /// <summary>
        /// Snapshot of the assay's settings at the moment the dialog was built. Cancel restores
        /// these three values.
        /// </summary>
        private readonly string _selectedTemperatureFunctionalization;
        private readonly string _stopFlowExPoValue;
        private readonly string _stopFlowExPoUnit;
        /// <summary>
        /// Dereferences SelectedSizeAssay, so an assay has to be selected before the dialog is
        /// constructed.
        /// </summary>
        public SizeAdvancedPopup()
        {
            InitializeComponent();
            _oldValues = new Dictionary<string, string>();
            _selectedTemperatureFunctionalization = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTemperatureFunctionalization;
            _stopFlowExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.StopFlowExPoValue;
            _stopFlowExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.StopFlowExPoUnit;
        }

        private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// The key and value both come from HelperForUndoRedo for the same sender, and the
        /// overwrite branch keeps only the most recent hover per control.
        /// </summary>
        private void GetOldValue(object sender, MouseEventArgs e)
        {
            if (!_oldValues.ContainsKey(HelperForUndoRedo.GetOldName(sender, e)))
            {
                _oldValues.Add(HelperForUndoRedo.GetOldName(sender, e), HelperForUndoRedo.GetOldValue(sender, e));
            }
            else
            {
                _oldValues[HelperForUndoRedo.GetOldName(sender, e)] = HelperForUndoRedo.GetOldValue(sender, e);
            }
        }

        /// <summary>
        /// Edits were already stored on the assay while the dialog was open, so OK has nothing left
        /// to save.
        /// </summary>
        private void Ok_OnClick(object sender,RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Restores the snapshot and reruns CmdGetTotalTime so the computed total time matches the
        /// restored settings. Undo entries added during the dialog are left in place.
        /// </summary>
        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTemperatureFunctionalization = _selectedTemperatureFunctionalization;
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.StopFlowExPoValue = _stopFlowExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.StopFlowExPoUnit = _stopFlowExPoUnit;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            this.Close();
        }

        /// <summary>
        /// Moving focus to FakeTextBox takes it away from the control being edited, which fires
        /// that control's LostFocus commit.
        /// </summary>
        private void AdvancedGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FakeTextBox.Focus();
        }

        private void ExpoMcpsTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Ignores focus loss once the dialog is no longer visible, for example while it is
            // closing.
            if (!IsVisible)
                return;
            if (!(sender is TextBox))
                return;

            // The assay is found by matching the selected assay's Name in SizeAssayCollection, not
            // through SelectedSizeAssay.
            var sizeAssay =
                    MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.FirstOrDefault(
                        x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (sizeAssay == null)
                return;

            // Parses with the current culture, clamps the result to the range 0.1 to 2 and rounds
            // it to one decimal place. For example "0.04" becomes 0.1, "3" becomes 2 and "1.26"
            // becomes 1.3. Format "0.#" then writes "1.3", and 2.0 is written as "2".
            if (Double.TryParse(((TextBox)sender).Text, out double result))
            {
                if (result < 0.1)
                    result = 0.1;
                if (result > 2)
                    result = 2;
                result = Math.Round(result, 1);
                // Only the text box with this Name stores its value. Any other sender is parsed
                // and clamped, but nothing is saved.
                if (((TextBox)sender).Name == "StopFlowExpoValueTextBox")
                {
                    sizeAssay.StopFlowExPoValue = result.ToString("0.#");
                    if (_oldValues.ContainsKey(((TextBox)sender).Name))
                    {
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                            MainViewModel.VMProject.ProjectSelection, sizeAssay, "StopFlowExPoValue", sizeAssay.StopFlowExPoValue,
                            "string", _oldValues[((TextBox)sender).Name]);
                    }
                }
            }
            else if (_oldValues.ContainsKey(((TextBox)sender).Name))
            {
                ((TextBox)sender).Text = _oldValues[((TextBox)sender).Name];
            }

        }

        /// <summary>
        /// Calls the LostFocus handler directly after moving focus, so the value is committed on
        /// Return even if no focus change event reaches it.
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
        /// The combo's text is stored without parsing or clamping, unlike the text box path.
        /// </summary>
        private void ExpoLedRadCompoBox_Closed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            if (!(sender is RadComboBox))
                return;
            var sizeAssay =
                    MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.FirstOrDefault(
                        x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (sizeAssay == null)
                return;

            if (((RadComboBox)sender).Name == "StopFlowExpoValueRadComboBox")
            {
                sizeAssay.StopFlowExPoValue = ((RadComboBox)sender).Text;
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, sizeAssay, "StopFlowExPoValue", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }

        }

        /// <summary>
        /// Adjusts the stored exposure value to fit the unit now held on the assay.
        /// </summary>
        private void ExpoUnitComboBox_Closed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            if (!(sender is RadComboBox))
                return;
            var sizeAssay =
                MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.FirstOrDefault(
                    x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (sizeAssay == null)
                return;

            if (((RadComboBox)sender).Name == "StopFlowExpoUnitComboBox")
            {
                // For "LED" the value snaps to "1" when it is below 2 and to "2" otherwise, so
                // "0.5" becomes "1" and "2.0" becomes "2". For other units the value is only
                // capped, so "3,5" is read as 3.5 and becomes "2" while "1.5" is kept. A comma is
                // turned into a dot and parsing uses the invariant culture, so either separator is
                // accepted.
                if(sizeAssay.StopFlowExPoUnit == "LED")
                {
                    sizeAssay.StopFlowExPoValue = (Convert.ToDouble(sizeAssay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2) ? (1).ToString() : (Math.Max(2, 1)).ToString();
                }
                else
                    if (Convert.ToDouble(sizeAssay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2)
                        sizeAssay.StopFlowExPoValue = (2).ToString();

                // Only the unit change is recorded for undo, with the combo's Text as the new
                // value. The adjustment to the exposure value above gets no undo entry of its own.
                if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection, sizeAssay, "StopFlowExPoUnit",
                        ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox) sender).Name]);
                }
            }
        }

        /// <summary>
        /// A null text falls back to the hovered value, or to "25°C" if none was recorded. The text
        /// is then normalized.
        /// </summary>
        private void RadComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (((RadComboBox)sender).Text == null && _oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                ((RadComboBox)sender).Text = _oldValues[((RadComboBox) sender).Name];
            }
            else if ((((RadComboBox)sender).Text == null && !_oldValues.ContainsKey(((RadComboBox)sender).Name)))
            {
                ((RadComboBox) sender).Text = "25°C";
                
            }

            // Only the digits and the decimal point are kept and the unit is re-appended. For
            // example "30.5 °C" becomes "30.5" and then "30.5°C".
            var selectedTemp = new string(((RadComboBox) sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox) sender).Text = selectedTemp + "°C";
            
            // Stores the temperature and recomputes the total time. The undo entry below targets
            // SelectedAssay, even though the value is written to SelectedSizeAssay.
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTemperatureFunctionalization = ((RadComboBox)sender).Text;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperatureFunctionalization",
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTemperatureFunctionalization, "string", _oldValues[((RadComboBox) sender).Name]);
            }

        }

        /// <summary>
        /// Normalizes the typed temperature, clamps it to the chip's limits, stores it, shows
        /// warnings for values that are out of range and records an undo entry.
        /// </summary>
        private void RadComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            // The unit is stripped, with a comma read as a decimal point, so the remaining text can
            // be parsed as a number. Empty text is then replaced by the hovered value, or by "25°C".
            if (((RadComboBox) sender).Text == null)
                return;
            var selectedTemp = new string(((RadComboBox) sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox) sender).Text = selectedTemp;
            if (((RadComboBox) sender).Text != null)
            {
                // Text that is empty after stripping, such as "abc", becomes the hovered value or
                // "25°C". Because "25°C" still has its unit, the invariant parse below fails for
                // it and the else branch sets "25°C" again.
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
                // Out-of-range values are replaced by the bound's string. For example, with a
                // maximum of 60 the input "75" becomes "60°C". The result is appended to the
                // preset list and selected.
                if (Double.TryParse(((RadComboBox) sender).Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double result))
                {
                    if (result < MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum)
                    {
                        selectedTemp = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum.ToString();
                    }
                    if (result > MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum)
                    {
                        selectedTemp = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum.ToString();
                    }

                    ((RadComboBox)sender).Text = selectedTemp + "°C";
                    // Added values last only until the dropdown next opens, because opening
                    // rebuilds the list.
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.TemperatureCollectionFunctionalization.Add(((RadComboBox)sender).Text);
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTemperatureFunctionalization =  ((RadComboBox)sender).Text;
                }
                else
                {
                    if(_oldValues.ContainsKey(((RadComboBox)sender).Name))
                    ((RadComboBox)sender).Text = _oldValues[((RadComboBox)sender).Name];
                    else
                    {
                        ((RadComboBox)sender).Text = "25°C";
                    }
                }

                // Shows the 37°C warning only while IsFuncTempVisible is set, and skips it when
                // the text equals the hovered value, meaning it is unchanged. The bool returned by
                // the checkbox dialog is assigned to IsFuncTempVisible and saved to the config
                // file as "true" or "false".
                if (MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible &&
                    Convert.ToDouble(((RadComboBox) sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) > 37)
                {
                    if (_oldValues.ContainsKey(((RadComboBox) sender).Name) &&
                        ((RadComboBox) sender).Text == _oldValues[((RadComboBox) sender).Name])
                    {
                    }
                    else
                    {
                        var message = "Functionalization Temperatures above 37°C can have negative influence on the Hybridization of your Conjugate. For more information please contact " +
                                      MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                        const string caption = "Warning";
                        const string okText = "OK";
                        ModernDialog.ShowMessageWithCheckBox(message,
                            caption, okText, "Don't show again", out bool isFunctemp);
                        MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible = isFunctemp;
                        HelperForConfigFile.SaveParamInConfigFile("IsFuncTempVisible", MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible ? "true" : "false");
                    }
                }
                // The warning for temperatures below 25°C uses the same check for an unchanged
                // value but has no option to stop showing it.
                if (Convert.ToDouble(((RadComboBox)sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) < 25)
                {
                    if (_oldValues.ContainsKey(((RadComboBox)sender).Name) &&
                        ((RadComboBox)sender).Text == _oldValues[((RadComboBox)sender).Name])
                    {
                    }
                    else
                    {
                        var message = "Functionalization Temperatures below 25°C can have negative influence on the Hybridization of your Conjugate. No tests regarding hybridization time and quality have been performed yet. For more information please contact " + MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                        const string caption = "Warning";
                        const string okText = "OK";
                        ModernDialog.ShowMessage(message, caption, okText);
                    }
                }

                // Records the final text, after clamping, as the new value against SelectedAssay.
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                        "SelectedTemperatureFunctionalization", ((RadComboBox) sender).Text, "string",
                        _oldValues[((RadComboBox) sender).Name]);
                }

            }
        }

        /// <summary>
        /// Return only moves focus, and the resulting LostFocus does the commit.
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
        /// Each time the dropdown opens, the list is reset to the two presets, discarding
        /// temperatures added in LostFocus.
        /// </summary>
        private void RadComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.TemperatureCollectionFunctionalization =
                new ObservableCollection<string> { "25°C", "37°C" };
        }
    }
}
