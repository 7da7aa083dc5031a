using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;
using WashAssay = Build.Common.PropertyClasses.Project.Wash.WashAssay;

namespace Build.Pages.Properties
{
    /// <summary>
    /// Interaction logic for Wash.xaml
    /// </summary>
    public partial class Wash : UserControl
    {
        private readonly Dictionary<string, string> _oldValues;
        private string _controlName;
        private string _cleaningSolution;

        public Wash()
        {
            // The page edits the selected assay: the typed selection that its bindings and
            // handlers use follows it, since loading or pasting an assay is all that sets it
            // otherwise.
            var washAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay as WashAssay;
            if (washAssay != null)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedWashAssay = washAssay;
            }
            InitializeComponent();
            // Maps a control name to its value at the last MouseEnter. These entries become the
            // "old" side of the undo entries.
            _oldValues = new Dictionary<string, string>();
            // The name last shown before the solution list opened.
            _cleaningSolution = "";
        }

        /// <summary>
        /// Moves on to the autosampler page and warns when there are not enough autosampler positions.
        /// </summary>
        /// <param name="sender">Next-button</param>
        /// <param name="e">Button_Click</param>
        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            // The page moves on only from the Properties tab, and never for calibration files.
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedMainTab == "Properties"
                && MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type != FileType.Calibration)
            {
                if (MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(MainViewModel.VMProject
                    .ProjectSelection.AssayCollection))
                {
                    MainViewModel.VMProject.CmdGoToAutosampler.Execute(MainViewModel.VMProject.ProjectSelection
                        .AssayCollection);
                }

                // This check runs whether or not the navigation command could execute. A false
                // ShouldSaveScript is reported as too few autosampler positions.
                if (!MainViewModel.VMProject.ProjectSelection.ShouldSaveScript)
                {
                    const string message = "Not enough available autosampler positions. Please reduce number of samples.";
                    const string header = "Info";
                    const string buttonText = "OK";
                    ModernDialog.ShowMessage(message, header, buttonText);
                }
            }
        }

        private void ShowInfoTextNeedle(object sender, RoutedEventArgs e)
        {
            const string message = "Recommended wash solutions are\n - 1 M NaCl\n - 6 M Urea\n - " +
                                   "5% DMSO" + "\nPlease check with the switchSENSE Compatibility Sheet in Help if you" +
                                   " want to use other wash solutions.";
            const string header = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(message, header, buttonText);
        }

        /// <summary>
        /// Inserts WashAssay properties in resulting dictionary for later undo/redo actions
        /// </summary>
        /// <param name="sender">Name of control</param>
        /// <param name="e">MouseEnter-event</param>
        private void GetOldValue(object sender, MouseEventArgs e)
        {
            // This adds the value or overwrites it, so each control keeps only the value seen at
            // its latest MouseEnter.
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
        /// Ensures that at least one checkbox (regular or reverse chip wash) is checked
        /// </summary>
        /// <param name="sender">RadioButton "Regular Chip Wash"</param>
        /// <param name="e">Click-event</param>
        private void WithNeedleRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!MainViewModel.VMProject.ProjectSelection.SelectedWashAssay.WithNeedle &&
                !MainViewModel.VMProject.ProjectSelection.SelectedWashAssay.WithChannel)
            {
                // The two checkboxes may never both be off. Unchecking the last one turns the
                // other on, and that forced change gets its own undo entry before the one for the
                // clicked box.
                MainViewModel.VMProject.ProjectSelection.SelectedWashAssay.WithChannel = true;
                // manually register state "WithChannelRadioButton_Checked"
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "WithChannel", "true", "bool", "false");
            }

            // The total time is recomputed after the forced change, so it reflects the final pair
            // of flags.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            // The clicked box's own entry is written only after the mouse has entered it and
            // stored its old value; a box toggled by keyboard alone is not recorded.
            if (_oldValues.ContainsKey(((CheckBox) sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "WithNeedle", MainViewModel.VMProject.ProjectSelection.SelectedWashAssay.WithNeedle.ToString(), "bool",
                    _oldValues[((CheckBox) sender).Name]);
            }
        }

        /// <summary>
        /// Ensures that at least one checkbox (regular or reverse chip wash) is checked
        /// </summary>
        /// <param name="sender">RadioButton "Reverse Chip Wash"</param>
        /// <param name="e">Click-event</param>
        private void WithChannelRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!MainViewModel.VMProject.ProjectSelection.SelectedWashAssay.WithNeedle &&
                !MainViewModel.VMProject.ProjectSelection.SelectedWashAssay.WithChannel)
            {
                // This mirrors the regular-wash handler, with the two flags swapped.
                MainViewModel.VMProject.ProjectSelection.SelectedWashAssay.WithNeedle = true;
                // manually register state "WithNeedleRadioButton_Checked"
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "WithNeedle", "true", "bool", "false");
            }

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            if (_oldValues.ContainsKey(((CheckBox) sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "WithChannel", MainViewModel.VMProject.ProjectSelection.SelectedWashAssay.WithChannel.ToString(),
                    "bool", _oldValues[((CheckBox) sender).Name]);
            }
        }

        /// <summary>
        /// Catches old value of Chip Wash properties
        /// </summary>
        /// <param name="sender">Control (RadioButton)</param>
        /// <param name="e">MouseEvent-event</param>
        private void GetOldValueNeedle(object sender, MouseEventArgs e)
        {
            // Both checkboxes use this handler, and each gets its own key from its control name.
            // The value stored is the hovered box's own flag (WithNeedle or WithChannel).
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
        /// Assures that free text input is written into sample name
        /// </summary>
        /// <param name="sender">RadComboBox "SolutionCollection"</param>
        /// <param name="e">LostFocus-event</param>
        private void SolutionCollection_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var sample = MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.FirstOrDefault();
            WashAssay properties = MainViewModel.VMProject.ProjectSelection.SelectedWashAssay;

            // An empty text is replaced by the default name, which the lines below then read.
            if (string.IsNullOrEmpty(((RadComboBox) sender).Text))
            {
                ((RadComboBox) sender).Text = @"Cleaning Solution";
            }

            if (sample != null)
            {
                sample.Name = ((RadComboBox) sender).Text;
            }

            // check whether Solution name in combobox is already in collection, add in case of a new solution
            if (properties.SolutionCollection.All(x => x != ((RadComboBox) sender).Text))
            {
                properties.SolutionCollection.Add(((RadComboBox) sender).Text);
            }

            properties.SolutionName = ((RadComboBox) sender).Text;

            // The wash counts as running buffer only on an exact match with the buffer entry built
            // when the list opens. For example, buffer "PBS" matches only "PBS (Buffer)".
            properties.WithRunningBuffer = properties.SolutionName ==
                                           (MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name
                                            + " (Buffer)");

            // Any solution other than the running buffer forces the regular chip wash on. The
            // reverse wash is left as it is.
            if (!properties.WithRunningBuffer)
                properties.WithNeedle = true;

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            // An undo entry is written only after the mouse has entered the box and stored its old
            // value. A commit that comes first is not recorded.
            if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "SolutionName", ((RadComboBox) sender).Text.ToString(), "string",
                    _oldValues[((RadComboBox) sender).Name]);
            }

            // The solution's vial, the last of the wash assay, takes the solution's name, so the
            // rack holds the solution under the name the script picks it up by.
            properties.VialParameters.Last().Sample = properties.SolutionName;

            // set name of substance in substance page when wash solution is changed
            if (properties.SampleList.Any())
            {
                // Keeps the first sample of the wash assay named after the solution, so the
                // substance page shows the same name.
                properties.SampleList.First().Name = properties.SolutionName;
            }
        }

        /// <summary>
        /// Assures that pressing Enter after free text input writes this input into sample name
        /// </summary>
        /// <param name="sender">RadComboBox "SolutionCollection"</param>
        /// <param name="e">KeyDown-event</param>
        private void SolutionCollection_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var sample = MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.FirstOrDefault();
                WashAssay properties = MainViewModel.VMProject.ProjectSelection.SelectedWashAssay;

                if (string.IsNullOrEmpty(((RadComboBox) sender).Text))
                {
                    ((RadComboBox) sender).Text = @"Cleaning Solution";
                }

                if (sample != null)
                {
                    sample.Name = ((RadComboBox) sender).Text;
                }

                // check whether Solution name in combobox is already in collection, add in case of a new solution
                if (properties.SolutionCollection.All(x => x != ((RadComboBox) sender).Text))
                {
                    properties.SolutionCollection.Add(((RadComboBox) sender).Text);
                }

                properties.SolutionName = ((RadComboBox) sender).Text;

                // automatically select "WithNeedle" if it is not already selected
                if (!properties.WithRunningBuffer)
                    properties.WithNeedle = true;

                // Here WithNeedle is forced from the WithRunningBuffer value of the previous
                // solution, because the flag is recomputed only after this check.
                properties.WithRunningBuffer = properties.SolutionName ==
                                               (MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name
                                                + " (Buffer)");

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

                if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                        MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                        "SolutionName", ((RadComboBox) sender).Text.ToString(), "string",
                        _oldValues[((RadComboBox) sender).Name]);
                }

                // The solution's vial, the last of the wash assay, takes the solution's name, so
                // the rack holds the solution under the name the script picks it up by.
                properties.VialParameters.Last().Sample = properties.SolutionName;

                // set name of substance in substance page when wash solution is changed
                if (properties.SampleList.Any())
                {
                    properties.SampleList.First().Name = properties.SolutionName;
                }
            }
        }

        /// <summary>
        /// Checks whether dropdown list is still empty or not
        /// </summary>
        /// <param name="sender">RadComboBox "SolutionCollection"</param>
        /// <param name="e">Selected-event</param>
        private void SolutionCollectionComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            var sample = MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.FirstOrDefault();
            WashAssay properties = MainViewModel.VMProject.ProjectSelection.SelectedWashAssay;

            // An empty name after closing means the user dismissed the list without picking an
            // item. The saved name is restored and re-added, since opening the list dropped it.
            if (string.IsNullOrEmpty(properties.SolutionName))
            {
                if (properties.SolutionCollection.All(x => x != _cleaningSolution))
                {
                    properties.SolutionCollection.Add(_cleaningSolution);
                }

                properties.SolutionName = _cleaningSolution;
            }

            // check whether Solution name in combobox is already in collection, add in case of a new solution
            if (properties.SolutionCollection.All(x => x != properties.SolutionName))
            {
                properties.SolutionCollection.Add(properties.SolutionName);
            }

            if (sample != null)
            {
                sample.Name = properties.SolutionName;
            }

            // automatically select "WithNeedle" if it is not already selected
            properties.WithRunningBuffer = properties.SolutionName ==
                                           (MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name
                                            + " (Buffer)");

            if (!properties.WithRunningBuffer)
                properties.WithNeedle = true;

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            if (_oldValues.ContainsKey(((RadComboBox) sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(
                    MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                    "SolutionName", ((RadComboBox) sender).Text, "string", _oldValues[((RadComboBox) sender).Name]);
            }

            // The solution's vial, the last of the wash assay, takes the solution's name, so the
            // rack holds the solution under the name the script picks it up by.
            properties.VialParameters.Last().Sample = properties.SolutionName;

            // set name of substance in substance page when wash solution is changed
            if (properties.SampleList.Any())
            {
                properties.SampleList.First().Name = properties.SolutionName;
            }
        }

        private void SolutionCollectionComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            WashAssay properties = MainViewModel.VMProject.ProjectSelection.SelectedWashAssay;
            // Saves the name shown before the list opens. If the list closes with nothing chosen,
            // this name is put back.
            _cleaningSolution = properties.SolutionName;

            // Each time the list opens it is replaced by the three defaults, so names typed
            // earlier leave the list. The buffer entry is built from the current buffer name with
            // " (Buffer)" appended.
            properties.SolutionCollection = new ObservableCollection<string>
            {
                MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Name + " (Buffer)",
                "Regeneration solution", "7M Urea solution"
            };
        }

        /// <summary>
        /// Runs the whole text-commit path with the combo box as sender and a null event, so moving
        /// the mouse off the page commits typed text just like losing focus does.
        /// </summary>
        private void WashWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            SolutionCollection_OnLostFocus(SolutionCollectionComboBox, null);
        }
    }
}
