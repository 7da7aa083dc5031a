/*
 * A dialog for editing the selected temperature assay's advanced settings: the functionalization
 * temperature and the exposure value and unit for the stop flow and melting steps. The constructor
 * snapshots those five values so Cancel can write them back, while each editor handler writes its
 * change straight into the assay as soon as it commits. Before each edit, a mouse enter stores the
 * control's current value under the control's name, and the commit handlers use that stored value
 * as the undo entry's old value or as a fallback text. Clicking the grid or pressing Return moves
 * focus to a hidden text box, which makes the focused editor lose focus and run its commit
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;

namespace Build.Pages.Properties.ThermalMelting
{
    /// <summary>
    /// Interaction logic for TemperatureAdvancedPopup.xaml
    /// </summary>
    public partial class TemperatureAdvancedPopup : ModernDialogWithoutButtons
    {
        /// <summary>
        /// Keyed by control Name and filled on mouse enter. A later hover over the same control
        /// overwrites the entry, so it holds the value seen at the most recent entry. Most handlers
        /// record an undo entry or fall back to this value only when the control's key is present.
        /// </summary>
        readonly Dictionary<string, string> _oldValues;
        /// <summary>
        /// These five snapshots are read once, when the dialog is built, and are only read again by
        /// Cancel_OnClick, which writes them back.
        /// </summary>
        private readonly string _selectedTemperatureFunctionalization;
        private readonly string _stopFlowExPoValue;
        private readonly string _stopFlowExPoUnit;
        private readonly string _meltingExPoValue;
        private readonly string _meltingExPoUnit;

        public TemperatureAdvancedPopup()
        {
            InitializeComponent();

            // The snapshots below are read through SelectedTemperatureAssay, so that assay must
            // already be set before the dialog is constructed.
            _oldValues = new Dictionary<string, string>();
            _selectedTemperatureFunctionalization = MainViewModel.VMProject.ProjectSelection.
                                                    SelectedTemperatureAssay.SelectedTemperatureFunctionalization;
            _stopFlowExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.StopFlowExPoValue;
            _stopFlowExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.StopFlowExPoUnit;
            _meltingExPoValue = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.MeltingExPoValue;
            _meltingExPoUnit = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.MeltingExPoUnit;
        }

        private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        /// <summary>
        /// The helper is called for both name and value on each entry, so a control that was
        /// hovered before keeps only the newest value.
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
        /// Edits have already been written to the assay by the commit handlers, so OK only closes
        /// the dialog.
        /// </summary>
        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Reverts the five properties on SelectedTemperatureAssay to their values at construction,
        /// discarding the live edits made in this dialog.
        /// </summary>
        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTemperatureFunctionalization =
                _selectedTemperatureFunctionalization;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.StopFlowExPoValue = _stopFlowExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.StopFlowExPoUnit = _stopFlowExPoUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.MeltingExPoValue = _meltingExPoValue;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.MeltingExPoUnit = _meltingExPoUnit;
            // The total time is recomputed after the revert, since the restored values can change
            // it.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            Close();
        }

        #region "Temperature"

        /// <summary>
        /// Moving focus to the hidden box takes it away from whichever editor held it, and that
        /// raises the editor's commit handler.
        /// </summary>
        private void AdvancedGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Set the Focus on this Location when its not still set
            FakeTextBox.Focus();
        }

        /// <summary>
        /// Commits a typed exposure value for the stop flow or melting text box, chosen by the
        /// sender's Name. A text box with any other name changes nothing.
        /// </summary>
        private void ExpoMcpsTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus events that arrive while the dialog is not shown change nothing.
            if (!IsVisible)
            {
                return;
            }
            if (!(sender is TextBox))
            {
                return;
            }
            // The assay to change is the first one in TemperatureAssayCollection whose Name equals
            // SelectedAssay's Name. If none matches, the edit is dropped.
            var assay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null)
            {
                return;
            }
            double value;
            // This parse uses the current culture. In contrast, the unit handler below reads the
            // stored value with commas turned into points and the invariant culture.
            if (double.TryParse(((TextBox)sender).Text, out value))
            {
                // Clamps to the range 0.1 to 2 and then rounds to one decimal. For example, "0.04"
                // becomes 0.1, "3" becomes 2, and "1.26" becomes 1.3.
                if (value < 0.1)
                {
                    value = 0.1;
                }
                if (value > 2)
                {
                    value = 2;
                }
                value = Math.Round(value, 1);

                if (((TextBox)sender).Name == "StopFlowExpoValueTextBox")
                {
                    // The "0.#" format drops a trailing zero, so 2.0 is stored as "2" and 1.3 as
                    // "1.3".
                    assay.StopFlowExPoValue = value.ToString("0.#");
                    // The undo entry pairs the new stored string with the text captured at mouse
                    // enter. It is skipped when nothing was captured.
                    if (_oldValues.ContainsKey(((TextBox)sender).Name))
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, assay, "StopFlowExPoValue", assay.StopFlowExPoValue, "string", _oldValues[((TextBox)sender).Name]);

                }
                else if (((TextBox)sender).Name == "MeltingExpoValueTextBox")
                {
                    assay.MeltingExPoValue = value.ToString("0.#");
                    if (_oldValues.ContainsKey(((TextBox)sender).Name))
                        MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, assay, "MeltingExPoValue", assay.MeltingExPoValue, "string", _oldValues[((TextBox)sender).Name]);
                }
            }
            else if (_oldValues.ContainsKey(((TextBox)sender).Name))
            {
                ((TextBox)sender).Text = _oldValues[((TextBox)sender).Name];
            }
        }

        /// <summary>
        /// Return commits at once: focus moves to the hidden box and the lost-focus handler is also
        /// called directly with the key event.
        /// </summary>
        private void ExpoMcpsTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                //Set the Focus on this Location when its not still set
                FakeTextBox.Focus();
                ExpoMcpsTextBox_LostFocus(sender, e);
            }
        }

        /// <summary>
        /// Copies the chosen exposure value text of the stop flow or melting combo box into the
        /// matched assay, then records an undo entry using the value stored for that box.
        /// </summary>
        private void ExpoLedRadCompoBox_Closed(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (!(sender is RadComboBox))
            {
                return;
            }
            var assay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null)
            {
                return;
            }
            // Unlike the other commit handlers, both branches read the stored old value without
            // checking that the key exists.
            if (((RadComboBox)sender).Name == "StopFlowExpoValueRadComboBox")
            {
                assay.StopFlowExPoValue = ((RadComboBox)sender).Text;
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, assay, "StopFlowExPoValue", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
            else if (((RadComboBox)sender).Name == "MeltingExpoValueRadComboBox")
            {
                assay.MeltingExPoValue = ((RadComboBox)sender).Text;
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, assay, "MeltingExPoValue", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
        }

        /// <summary>
        /// After a unit change, adjusts the matched assay's exposure value to fit the unit
        /// currently stored on the assay, then records an undo entry for the unit.
        /// </summary>
        private void ExpoUnitComboBox_Closed(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (!(sender is RadComboBox))
            {
                return;
            }
            var assay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (assay == null)
            {
                return;
            }
            if (((RadComboBox)sender).Name == "StopFlowExpoUnitComboBox")
            {
                if (assay.StopFlowExPoUnit == "LED")
                {
                    // For LED, any value below 2 becomes "1" and anything else becomes "2",
                    // because Math.Max(2, 1) is 2. For example, "1,5" is read as 1.5 and becomes
                    // "1", while "2.4" becomes "2".
                    assay.StopFlowExPoValue = Convert.ToDouble(assay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2 ? "1" : Math.Max(2, 1).ToString();
                }
                else
                {
                    // For any other unit, the value is only capped, so "2,7" becomes "2" and "0.5"
                    // stays as it is.
                    if (Convert.ToDouble(assay.StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2)
                    {
                        assay.StopFlowExPoValue = "2";
                    }
                }
                if(_oldValues.ContainsKey(((RadComboBox)sender).Name))
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, assay, "StopFlowExPoUnit", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
            else if (((RadComboBox)sender).Name == "MeltingExpoUnitComboBox")
            {
                // This branch repeats the stop flow rules for the melting exposure value and unit.
                if (assay.MeltingExPoUnit == "LED")
                {
                    assay.MeltingExPoValue = Convert.ToDouble(assay.MeltingExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) < 2 ? "1" : Math.Max(2, 1).ToString();
                }
                else
                {
                    if (Convert.ToDouble(assay.MeltingExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) > 2)
                    {
                        assay.MeltingExPoValue = "2";
                    }
                }
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, assay, "MeltingExPoUnit", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
            }
        }

        /// <summary>
        /// Commits a choice from the functionalization temperature drop-down. It writes the result
        /// to SelectedTemperatureAssay and recomputes the total time.
        /// </summary>
        private void RadComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            // A null text falls back first to the value stored at mouse enter and otherwise to
            // "25°C". Because of this, the stripping below never reads a null string.
            if (((RadComboBox)sender).Text == null && _oldValues.ContainsKey(((RadComboBox)sender).Name))
            {
                ((RadComboBox)sender).Text = _oldValues[((RadComboBox)sender).Name];
            }
            if (((RadComboBox)sender).Text == null && !_oldValues.ContainsKey(((RadComboBox)sender).Name))
            {

                ((RadComboBox)sender).Text = @"25°C";
            }
            // Only digits and the decimal point are kept, so any minus sign or unit text is
            // dropped before "°C" is appended, and a comma is read as a decimal point. For
            // example, "37,5°C" becomes "37.5°C" and "-5" becomes "5°C".
            string result = new string(((RadComboBox)sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox)sender).Text = result + "°C";
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTemperatureFunctionalization =
                ((RadComboBox)sender).Text;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // The undo entry is recorded only if a prior mouse enter on this combo box stored its
            // old value.
            if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperatureFunctionalization", MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTemperatureFunctionalization, "string", _oldValues[((RadComboBox)sender).Name]);
        }

        /// <summary>
        /// Commits a typed functionalization temperature. It clamps the value to the selected
        /// assay's chip range, stores it, and shows the high or low temperature warnings.
        /// </summary>
        private void RadComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // The text is stripped to digits and decimal separators before the range checks, with
            // a comma read as a decimal point, so a typed "30,5" becomes "30.5".
            if (((RadComboBox)sender).Text == null)
            {
                return;
            }
            string result = new string(((RadComboBox)sender).Text.Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(",", ".");
            ((RadComboBox)sender).Text = result;
            if (((RadComboBox)sender).Text != null)
            {
                // When stripping leaves nothing, the text becomes the stored value or "25°C". Such
                // a fallback still carries "°C", so the invariant parse below fails on it and the
                // else branch sets the same fallback again.
                if (string.IsNullOrEmpty(((RadComboBox)e.Source).Text))
                {
                    if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                    {
                        ((RadComboBox)sender).Text = _oldValues[((RadComboBox)sender).Name];
                    }
                    else
                    {
                        ((RadComboBox)sender).Text = @"25°C";
                    }
                }
                ((RadComboBox)e.Source).Text = ((RadComboBox)e.Source).Text.Replace(",", ".");
                double functionTemperature;
                // Clamping replaces the stripped digits with the chip limit. For example, with a
                // maximum of 60, a typed "70" becomes "60°C". A value inside the range keeps its
                // own digits.
                if (double.TryParse(((RadComboBox)sender).Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out functionTemperature))
                {
                    if (functionTemperature < MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum)
                        result = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMinimum.ToString();


                    if (functionTemperature > MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum)
                        result = MainViewModel.VMProject.ProjectSelection.SelectedAssay.ChipTemperatureMaximum.ToString();


                    ((RadComboBox)sender).Text = result + "°C";

                    // List.Add does not check for duplicates, so repeated commits can append the
                    // same entry more than once. The list is reset to the two presets the next
                    // time the drop-down opens.
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TemperatureCollectionFunctionalization.Add(((RadComboBox)sender).Text);
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTemperatureFunctionalization = ((RadComboBox)sender).Text;
                }
                else
                {
                    if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                    {
                        ((RadComboBox)sender).Text = _oldValues[((RadComboBox)sender).Name];
                    }
                    else
                    {
                        ((RadComboBox)sender).Text = @"25°C";
                    }
                }

                // The above-37 warning is shown only while IsFuncTempVisible is true and the final
                // text differs from the value stored at mouse enter. Re-committing an unchanged
                // value therefore does not warn again.
                if (MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible &&
                    Convert.ToDouble(((RadComboBox)sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) > 37)
                {
                    if (!_oldValues.ContainsKey(((RadComboBox)sender).Name) ||
                        ((RadComboBox)sender).Text != _oldValues[((RadComboBox)sender).Name])
                    {
                        var mySpacetext = "Functionalization Temperatures above 37°C can have negative influence on the Hybridization of your Conjugate. For more information please contact " + MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                        var myHeading = "Warning";
                        var myButtonText = "OK";
                        bool value;
                        // The flag returned with the dialog's check box is stored directly in
                        // IsFuncTempVisible and saved to the config file as "true" or "false".
                        // This flag is what the condition above tests on later commits.
                        ModernDialog.ShowMessageWithCheckBox(mySpacetext, myHeading, myButtonText, "Don't show again", out value);
                        MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible = value;
                        HelperForConfigFile.SaveParamInConfigFile("IsFuncTempVisible",
                                        MainViewModel.VMProject.ProjectSelection.IsFuncTempVisible ? "true" : "false"); 
                    }
                }

                // The below-25 warning has no suppression flag. It appears for every changed value
                // under 25°C, for example "24°C", and only the same changed-value check applies.
                if (Convert.ToDouble(((RadComboBox)sender).Text.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture) < 25)
                {
                    if (!_oldValues.ContainsKey(((RadComboBox)sender).Name) ||
                        ((RadComboBox)sender).Text != _oldValues[((RadComboBox)sender).Name])
                    {
                        var mySpacetext = "Functionalization Temperatures below 25°C can have negative influence on the Hybridization of your Conjugate. No tests regarding hybridization time and quality have been performed yet. For more information please contact " + MainViewModel.VMProject.ProjectSelection.EmailSupport + ".";
                        var myCaption = "Warning";
                        var myButton = "OK";
                        ModernDialog.ShowMessage(mySpacetext, myCaption, myButton);
                    }
                }

                //Undo Redo implementation
                if (_oldValues.ContainsKey(((RadComboBox)sender).Name))
                {
                    // The undo entry is recorded against SelectedAssay, using the final text
                    // including the "°C" suffix.
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperatureFunctionalization", ((RadComboBox)sender).Text, "string", _oldValues[((RadComboBox)sender).Name]);
                }
            }
        }

        /// <summary>
        /// Return only moves focus to the hidden box. Losing focus then runs the combo box's
        /// lost-focus commit, which is not called directly here.
        /// </summary>
        private void RadComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                FakeTextBox.Focus();
            }
        }

        /// <summary>
        /// Each opening replaces the list with a new collection holding only the two presets. Any
        /// values added by earlier lost-focus commits are dropped.
        /// </summary>
        private void RadComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TemperatureCollectionFunctionalization =
                new System.Collections.ObjectModel.ObservableCollection<string> { "25°C", "37°C" };
        }
        #endregion
    }
}
