/*
 * Code-behind for the titration summary page: its handlers take what the user types, picks, drags
 * or toggles, clamp or normalize it, write it into the selected titration assay held by the
 * project view model, then refresh what depends on it and record an undo entry. Mouse-enter
 * handlers snapshot a control's current value into _oldValues, or the electrode and affinity
 * lists, so that the later lost-focus, Enter-key or drop-down-closed handler can hand both old and
 * new values to the undo/redo object. Enter-key handlers move focus to FocusTextBox and then call
 * the matching lost-focus handler, so both ways of leaving a box share one commit path. Most edits
 * end with UpdatePlotAndAutosampler or the total-time command, and most handlers return at once
 * while the page is not visible. Electrode checkboxes and right-button drag and drop maintain
 * ElectrodeNrSize, a list of two-int pairs that marks measured electrodes and reference
 * electrodes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Build.Common;
using Build.Common.Converter;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.Simulations;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace Build.Pages.Properties.Titration
{
    /// <summary>
    /// Interaction logic for TitrationSummary.xaml
    /// </summary>
    public partial class TitrationSummary
    {
        /// <summary>
        /// Set by any of the three slider ValueChanged handlers while the page is visible and
        /// cleared once the plots are refreshed. The mouse-up handler checks it, so a whole slider
        /// drag leads to one plot refresh and one undo entry on release rather than one per value
        /// step.
        /// </summary>
        private bool _sliderValueChanged;
        private bool _busy;
        /// <summary>
        /// An unsigned decimal with an optional fractional part: "12" and "0.5" match, ".5" and
        /// "-1" do not.
        /// </summary>
        private const string VALUE_REGEX = @"(?<value>\d+(\.\d+)?)";
        /// <summary>
        /// Not a complete pattern on its own: its two trailing closing parentheses close the groups
        /// opened before [Ee] in ValidationRegexForKineticParameters, and the final "?" makes the
        /// whole exponent part optional. The exponent has an optional sign and one or two digits.
        /// </summary>
        private const string EXPONENT_REGEX = @"(?<exponent>[+-]?\d{1,2}))?)";
        /// <summary>
        /// The incubation time and highest concentration boxes take their validation pattern from
        /// the converter classes, so the text a box accepts has the same format as the text its
        /// converter parses.
        /// </summary>
        public string ValidationRegexForIncubationTime => ConvertTimeToStringWithUnit.ValidationRegex;
        public string ValidationRegexForConcentrationHighest => ConvertConcentrationToStringWithUnit.ValidationRegex;

        /// <summary>
        /// Static, so one instance is built when the type initializes; it is read only for its
        /// RegexMain pattern.
        /// </summary>
        private static readonly MolecularWeightData MolecularWeightData = new MolecularWeightData();
        public static string MolecularWeightValidationRegex => MolecularWeightData.RegexMain.ToString();
        public string ValidationRegexForMolecularWeight => MolecularWeightValidationRegex;
        /// <summary>
        /// Letters, digits, hyphen, underscore, plus and space, at least one character: "Ligand 1"
        /// and "A-2_b+" pass, "Ligand#1" and "" fail. A new Regex is built on every read and then
        /// turned back into its pattern string.
        /// </summary>
        public string ValidationRegexForName => new Regex(@"^[a-zA-Z0-9-_+ ]+$").ToString();

        /// <summary>
        /// The composed pattern is ^value\s*(([Ee]exponent))?)$, so "1.5e-3", "2E10", "3 e+05" and
        /// "1.5" all match, while "1e100" (three exponent digits), "-1e5" and "e5" do not.
        /// </summary>
        public string ValidationRegexForKineticParameters =>
          new Regex($@"^{VALUE_REGEX}\s*(([Ee]{EXPONENT_REGEX}$").ToString();

        /// <summary>
        /// Keyed by control Name, holding the control's text as it was when the mouse entered it.
        /// Lost-focus and drop-down-closed handlers look the entry up by sender.Name as the undo
        /// old value; those that index it without ContainsKey need the mouse-enter snapshot to have
        /// run for that control first.
        /// </summary>
        private readonly Dictionary<string, string> _oldValues;
        /// <summary>
        /// Snapshot of the assay's ElectrodeNrSize, taken on mouse-enter or lazily on the first
        /// checkbox click, and passed as the old value of electrode undo entries. The List copy
        /// constructor copies only the list, so the snapshot holds the same int[] pairs as the
        /// assay's list, not copies of them.
        /// </summary>
        private List<int[]> _oldElectrodeSizingValue;
        /// <summary>
        /// Kd, kon and koff in that order, filled by GetOldAffinityValue; the order must match the
        /// new values built in ActualizePlotsAfterAffinityValueChanged.
        /// </summary>
        private List<double> _oldAffinityValues;
        /// <summary>
        /// Five strings in a fixed order: the IsAuto flag, highest concentration, concentration
        /// count, splitting factor and incubation time, matching the new-value list of
        /// AutoGenerateButton_OnClick.
        /// </summary>
        private List<string> _oldManualValues;

        public TitrationSummary()
        {
            InitializeComponent();
            // The chart only exists after InitializeComponent, so the grid-line annotations must
            // be added after it.
            AddLogarithmicAxisAnnotations();
            _sliderValueChanged = false;
            _busy = false;
            // Created here and never replaced, so snapshots taken by the mouse-enter handlers live
            // for the whole lifetime of the page.
            _oldValues = new Dictionary<string, string>();
        }

        /// <summary>
        /// Enter moves focus away from the numeric box and then runs ParameterLostFocus with the
        /// key event as its routed args, so pressing Enter clamps, records undo and refreshes the
        /// plot in the same way as leaving the box.
        /// </summary>
        private void ParameterKeyDownValueWithPoint(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                ParameterLostFocus(sender, e);
            }
        }

        /// <summary>
        /// Inserts or overwrites the snapshot for the control, so each key always holds the value
        /// from the most recent mouse-enter; the helper provides both the key and the value.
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
        /// Shared refresh after any concentration-related change: the concentration plots are
        /// recalculated, the vials refilled, the excitation power parameters set, and the total
        /// time is computed last, after the other three steps have run.
        /// </summary>
        private void UpdatePlotAndAutosampler(TitrationAssay titrationAssay)
        {
            MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationAssay);
            MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationAssay);
            titrationAssay.SetExPoParametersForTitration();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        #region logarithmic plot

        /// <summary>
        /// Adds vertical grid lines at i·10^j for i 1..9 and j -20..19, which is 40 decades of 9
        /// lines each, 360 annotations in all, giving the horizontal axis the minor grid of a log
        /// scale. For j = -9 the lines fall at 1e-9, 2e-9, ..., 9e-9; the whole range runs from
        /// 1e-20 to 9e19.
        /// </summary>
        private void AddLogarithmicAxisAnnotations()
        {
            for (var j = -20; j < 20; j++)
            {
                for (var i = 1; i < 10; i++)
                {
                    var annotation = new Telerik.Windows.Controls.ChartView.CartesianGridLineAnnotation
                    {
                        Axis = LigandsConcentrationChart.HorizontalAxis,
                        Value = Math.Pow(10, j) * i
                    };
                    LigandsConcentrationChart.Annotations.Add(annotation);
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks the live keyboard state rather than e.Key; when Return is down, focus moves to
        /// the chart and so leaves the box that raised the event.
        /// </summary>
        private void UIElement_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (Keyboard.IsKeyDown(Key.Return))
            {
                LigandsConcentrationChart.Focus();
            }
        }

        /// <summary>
        /// Runs the refresh only when a slider actually changed value during the press, then clears
        /// the flag so a plain click without a change does nothing.
        /// </summary>
        private void SliderMouseUp_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_sliderValueChanged)
            {
                ActualizePlotsAfterAffinityValueChanged();
                _sliderValueChanged = false;
            }
        }

        /// <summary>
        /// A typed constant reaches the assay through its box's binding; the plots follow once
        /// the binding has written it.
        /// </summary>
        private void KineticParameters_OnSourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Clearing the flag afterwards keeps a later slider mouse-up from refreshing and
            // recording undo a second time for the same value.
            ActualizePlotsAfterAffinityValueChanged();
            _sliderValueChanged = false;
        }

        /// <summary>
        /// Only marks that a change happened; the refresh waits for the mouse-up so that dragging
        /// does not recompute the plots at every step.
        /// </summary>
        private void KdSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsVisible)
            {
                return;
            }
            _sliderValueChanged = true;
        }

        /// <summary>
        /// Same marking as the Kd slider.
        /// </summary>
        private void KonSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsVisible)
            {
                return;
            }
            _sliderValueChanged = true;
        }

        /// <summary>
        /// Same marking as the Kd slider.
        /// </summary>
        private void KoffSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsVisible)
            {
                return;
            }
            _sliderValueChanged = true;
        }

        /// <summary>
        /// Recomputes everything that depends on Kd, kon and koff and records one undo entry for
        /// all three values together, with _oldAffinityValues as the old side.
        /// </summary>
        private void ActualizePlotsAfterAffinityValueChanged()
        {
            if (!IsVisible)
            {
                return;
            }

            // The assay is found by matching its Name with the selected assay's Name; when no
            // titration assay matches, nothing is refreshed or recorded.
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (titrationAssay == null)
            {
                return;
            }

            // Precedes the zoom reset and the plot refresh, so the helper's check runs on the
            // assay before any value below is recomputed.
            HelperForUndoRedo.CheckIfDefinedProteinForTitration(titrationAssay);
            // The zoom is reset so the recomputed curves show over the full axis range rather than
            // inside an old zoom window.
            UndoZoom(LigandsConcentrationChart);
            // If auto calculated time parameters are chosen
            if (titrationAssay.IsAuto)
            {
                // Auto mode sets incubation to three time constants of the slowest observed
                // binding rate (kon·cLowest + koff), converted from seconds to minutes. Example:
                // kon = 1e5, cLowest = 1e-8, koff = 1e-3 gives kobs = 2e-3 1/s, so 3 / 2e-3 = 1500
                // s, which is 25 min. A faster binding is held at the 10 s floor, below which the
                // assay throws.
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IncubationTime = Math.Max(TitrationAssay.TEN_SECONDS_IN_MINUTES, 3 / (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayKineticsParameters.OnRate * MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationLowest + MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayKineticsParameters.OffRate) / 60);
            }
            // Runs after the auto incubation time is written, so the refresh and the total time
            // already see the new incubation time.
            UpdatePlotAndAutosampler(titrationAssay);

            // Order Kd, kon, koff must match the "Kd,kon,koff" key and the order in
            // _oldAffinityValues.
            var newValues = new List<double> { titrationAssay.AssayKineticsParameters.DissociationConstant, titrationAssay.AssayKineticsParameters.OnRate, titrationAssay.AssayKineticsParameters.OffRate };
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeAffinityValue(MainViewModel.VMProject.ProjectSelection, titrationAssay, "Kd,kon,koff", newValues, "double", _oldAffinityValues);
        }

        /// <summary>
        /// A double-click on the chart returns it to the unzoomed view.
        /// </summary>
        private void LigandsConcentrationChart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            UndoZoom(LigandsConcentrationChart);
        }

        /// <summary>
        /// Zoom 1×1 with zero pan offset is the chart's unzoomed view.
        /// </summary>
        private static void UndoZoom(Telerik.Windows.Controls.RadCartesianChart chart)
        {
            chart.Zoom = new Size(1, 1);
            chart.PanOffset = new Point(0, 0);
        }

        /// <summary>
        /// Normalizes typed temperature text and clamps it to 8..75: empty text becomes "25 °C", a
        /// comma becomes a dot so "37,5 °C" parses, and "5 °C" becomes 8 with the box showing "8
        /// °C" ("90 °C" gives 75). The value is then added to the list when new, made the selected
        /// temperature, and an undo entry is recorded.
        /// </summary>
        private void TemperatureComboBox_OnTextChanged(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // A null text ends here without changes; an empty text is replaced by the 25 °C
            // default on the next step.
            if (((Telerik.Windows.Controls.RadComboBox)e.Source).Text == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(((Telerik.Windows.Controls.RadComboBox)e.Source).Text))
            {
                ((Telerik.Windows.Controls.RadComboBox)e.Source).Text = @"25 °C";
            }
            ((Telerik.Windows.Controls.RadComboBox)e.Source).Text = ((Telerik.Windows.Controls.RadComboBox)e.Source).Text.Replace(",", @".");
            // The TemperatureData parses the normalized text, and its numeric Temperature is what
            // the range checks below compare.
            var tempdata = new TemperatureData { TemperatureWithUnit = ((Telerik.Windows.Controls.RadComboBox)e.Source).Text };
            // Temperature checking - should be in correct range
            if (tempdata.Temperature < 8)
            {
                tempdata.Temperature = 8;
                ((Telerik.Windows.Controls.RadComboBox)sender).Text = @"8 °C";
            }
            if (tempdata.Temperature > 75)
            {
                tempdata.Temperature = 75;
                ((Telerik.Windows.Controls.RadComboBox)sender).Text = @"75 °C";
            }

            // Entries are compared by their formatted text, so a typed temperature is added only
            // when no entry has exactly the same text; this keeps the combo box able to select it.
            if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.All(x => x.TemperatureWithUnit != tempdata.TemperatureWithUnit))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(tempdata);
            }
            ((Telerik.Windows.Controls.RadComboBox)sender).Text = tempdata.TemperatureWithUnit;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature.TemperatureWithUnit = tempdata.TemperatureWithUnit;

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Needs a snapshot in _oldValues under the combo box's Name, so the mouse-enter
            // handler must have run for it first.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperature", MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature.TemperatureWithUnit, "string", _oldValues[((Telerik.Windows.Controls.RadComboBox)sender).Name]);
        }

        /// <summary>
        /// Opening the drop-down rebuilds the list as the fixed set 10, 20, 25, 30, 37, 40 and 50,
        /// so a custom temperature typed earlier is no longer listed until it is picked again.
        /// </summary>
        private void TemperatureComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // Kept before the list is cleared, because clearing and replacing the list affects the
            // selection.
            var selectedTemperature = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Clear();
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 10 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 20 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 25 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 30 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 37 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 40 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 50 });

            // Assigns a new collection instance rather than keeping the cleared one, so the
            // assay's property gets a new object and the combo box gets a new items source.
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection = new System.Collections.ObjectModel.ObservableCollection<TemperatureData>(
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection);
            // The rebuilt list no longer holds the selected entry, so the drop-down's binding has
            // cleared the assay's temperature; the assay keeps it until another is picked.
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature = selectedTemperature;
        }

        /// <summary>
        /// After a pick, a selected temperature missing from the preset list (such as a custom
        /// value kept from before the opening) is added back so the combo box can still show it;
        /// total time and an undo entry follow.
        /// </summary>
        private void TemperatureComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var temp = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature;
            if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.All(x => x.TemperatureWithUnit != temp.TemperatureWithUnit))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(temp);
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedTemperature", MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature.TemperatureWithUnit, "string", _oldValues[((Telerik.Windows.Controls.RadComboBox)sender).Name]);
            Ligandinfo.Focus();  //Give Focus to another uielement to prevent problems with multiple Temperature values
        }

        /// <summary>
        /// Commits a new analyte molecular weight, but only for titration files and only when a
        /// snapshot exists for the box. It then derives the molar stock concentration, copies the
        /// weight into matching samples, refreshes the plots and the total time, and records undo.
        /// </summary>
        private void MolecularWeight_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (!_oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name))
            {
                return;
            }
            // The typed weight reaches the assay through the box's binding before it is read here.
            ((Telerik.Windows.Controls.RadMaskedTextInput)sender).GetBindingExpression(Telerik.Windows.Controls.RadMaskedTextInput.ValueProperty)?.UpdateSource();
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            var project = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            if (project != null && project.Type == Common.Enums.FileType.TitrationFile)
            {
                // Here we set stock concentration   
                if (new MolecularWeightData { MolecularWeightWithUnit = ((Telerik.Windows.Controls.RadMaskedTextInput)e.Source).Text }.MolecularWeight >= 0.001)
                {
                    ((Telerik.Windows.Controls.RadMaskedTextInput)e.Source).Text = new MolecularWeightData { MolecularWeight = project.MolecularWeightAnalyte }.MolecularWeightWithUnit;
                }
                // Molar stock = mg/ml ÷ (1000 × molecular weight), formatted with up to two
                // decimals. Example: 1 mg/ml with weight 150 gives 1 / 150000 ≈ 6.67e-6, shown as
                // "6.67E-06"; with weight 50 it gives "2E-05".
                titrationAssay.StockConcentration = (Convert.ToDouble(titrationAssay.ConcentrationMgMl) / (1000.0 * titrationAssay.MolecularWeightAnalyte)).ToString(@"0.##E+00");

                // Only samples whose type Id is 5 or 6 receive the new weight, written into the
                // entry at their MainSampleIndex.
                foreach (AssaySample sample in MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id == 5 || x.Type.Id == 6))
                {
                    sample.Sample[sample.MainSampleIndex].MolecularWeight = project.MolecularWeightAnalyte;
                }

                UpdatePlotAndAutosampler(titrationAssay);

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                if (_oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name))
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "MolecularWeightAnalyte", ((Telerik.Windows.Controls.RadMaskedTextInput)e.Source).Text, "string", _oldValues[((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name]);
                }
            }
        }

        /// <summary>
        /// Enter moves focus away and runs the lost-focus commit for the highest concentration.
        /// </summary>
        private void HighConcentration_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                HighConcentration_OnLostFocus(sender, e);
            }
        }

        /// <summary>
        /// Commits the highest concentration and keeps the stock at least that high. Example:
        /// highest 1e-5 with stock "5E-06" and molecular weight 50 raises the stock to 1e-5 and
        /// sets mg/ml to 1000 × 1e-5 × 50 = 0.5.
        /// </summary>
        private void HighConcentration_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // The typed concentration reaches the assay through the box's binding before it is read here.
            ((Telerik.Windows.Controls.RadMaskedTextInput)sender).GetBindingExpression(Telerik.Windows.Controls.RadMaskedTextInput.TextProperty)?.UpdateSource();
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            if (titrationAssay.AssayConcentrationParameters.ConcentrationHighest > Convert.ToDouble(titrationAssay.StockConcentration))
            {
                titrationAssay.StockConcentration = titrationAssay.AssayConcentrationParameters.ConcentrationHighest.ToString();
                titrationAssay.ConcentrationMgMl = (1000 * titrationAssay.AssayConcentrationParameters.ConcentrationHighest * MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte).ToString();
            }
            // Undo is recorded only when the box has a snapshot from the mouse-enter handler.
            if (_oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "AssayConcentrationParameters.ConcentrationHighest",
                    titrationAssay.AssayConcentrationParameters.ConcentrationHighest.ToString(), "double", _oldValues[((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name]);
            }
        }

        /// <summary>
        /// Shared commit for the concentration-count box and the splitting-factor box, told apart
        /// by the control's Name. It clamps the value, writes the clamped text back into the box,
        /// records undo and always refreshes the plots.
        /// </summary>
        private void ParameterLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // The typed count or factor reaches the assay through the box's binding before it is read here.
            ((Telerik.Windows.Controls.RadMaskedNumericInput)sender).GetBindingExpression(Telerik.Windows.Controls.RadMaskedNumericInput.TextProperty)?.UpdateSource();
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            // Count rules: at least 2; without the 48-position autosampler at most 11, or 10 when
            // the extra buffer (blank run) is on, with a notice; with it at most 30. Example: 15
            // typed with the blank run on the 96-well tray becomes 10; 1 becomes 2; 40 on the 48
            // autosampler becomes 30.
            if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name == "NumOfConcentrations")
            {
                const int maxConcRunBufferConcentrationSamplePlate = 10;
                const int maxConcAutosampler = 30;
                if (titrationAssay.AssayConcentrationParameters.ConcentrationsCount < 2)
                {
                    titrationAssay.AssayConcentrationParameters.ConcentrationsCount = 2;
                }
                else if (titrationAssay.AssayConcentrationParameters.ConcentrationsCount > (titrationAssay.AddExtraBuffer ? maxConcRunBufferConcentrationSamplePlate : maxConcRunBufferConcentrationSamplePlate + 1) && !MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                {
                    titrationAssay.AssayConcentrationParameters.ConcentrationsCount = titrationAssay.AddExtraBuffer ? maxConcRunBufferConcentrationSamplePlate : maxConcRunBufferConcentrationSamplePlate + 1;
                    ShowConcentrationNumberLimitedMessage();
                }
                else if (titrationAssay.AssayConcentrationParameters.ConcentrationsCount > 30 && MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                {
                    titrationAssay.AssayConcentrationParameters.ConcentrationsCount = maxConcAutosampler;
                }
                ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text = titrationAssay.AssayConcentrationParameters.ConcentrationsCount.ToString();
            }
            if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name == "IncrementTextBox")
            {

                // Largest factor f for which highest ÷ f^(count−1) stays at or above
                // CONCENTRATION_MINIMUM, rounded to one decimal. Example: a ratio highest ÷
                // minimum of 1000 with count 4 gives 1000^(1/3) = 10.0.
                var max = Math.Round(Math.Pow(titrationAssay.AssayConcentrationParameters.ConcentrationHighest / BioPhysics.CONCENTRATION_MINIMUM, 1 / ((double)(titrationAssay.AssayConcentrationParameters.ConcentrationsCount - 1))), 1);

                if (titrationAssay.AssayConcentrationParameters.ConcentrationSplittingFactor > max)
                {
                    // The cast to int drops the fraction, so a maximum of 3.7 sets the factor to
                    // 3.
                    titrationAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = (int)max;
                }

                // A factor of 1 or less would not dilute at all, so it is raised to 1.01.
                if (titrationAssay.AssayConcentrationParameters.ConcentrationSplittingFactor <= 1)
                {
                    titrationAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = 1.01;
                }
                ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text = titrationAssay.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString(CultureInfo.CurrentCulture);
            }
            // The undo entries use the text shown after clamping, so undo and redo go between the
            // snapshot and the value actually applied.
            if (_oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedNumericInput)sender).Name))
            {
                if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name == "NumOfConcentrations")
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "AssayConcentrationParameters.ConcentrationsCount",
                        ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text, "int", _oldValues[((Telerik.Windows.Controls.RadMaskedNumericInput)sender).Name]);
                }
                if (((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Name == "IncrementTextBox")
                {
                    MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "AssayConcentrationParameters.ConcentrationSplittingFactor",
                        ((Telerik.Windows.Controls.RadMaskedNumericInput)e.Source).Text, "double", _oldValues[((Telerik.Windows.Controls.RadMaskedNumericInput)sender).Name]);
                }
            }

            // Runs whether or not an undo entry was recorded.
            UpdatePlotAndAutosampler(titrationAssay);
        }

        /// <summary>
        /// Checking or unchecking an electrode checkbox edits ElectrodeNrSize: a pair [n, 0] marks
        /// electrode n as measured, [n, r] marks it measured against reference r, and [0, r] marks
        /// r as a reference. The box's own ElectrodeNSize property is set to match, then undo and
        /// total time follow.
        /// </summary>
        private void electrodeSize_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var send = sender as CheckBox;
            if (send == null)
            {
                return;
            }
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (selectedAssay == null)
            {
                return;
            }
            // When no mouse-enter snapshot exists yet, the list before this click is used as the
            // undo old value.
            if (_oldElectrodeSizingValue == null)
            {
                _oldElectrodeSizingValue = new List<int[]>(selectedAssay.ElectrodeNrSize);
            }
            // User cann`t remove last electrode
            if (!send.IsChecked.Value)
            {
                if (
                  selectedAssay.ElectrodeNrSize.Count(x => x[0] != 0 || x[1] != 0) == 1)
                {
                    send.IsChecked = true;
                    return;
                }
            }
            // The electrode number comes from the first of the digits 1 to 6 found in the checkbox
            // Name, checked in that order, so a name containing both "1" and "2" resolves to 1; a
            // name with none of them keeps the default 1.
            var electrodeNr = 1;
            var sizing = new int[2];
            if (send.Name.Contains("1"))
            {
                electrodeNr = 1;
            }
            else if (send.Name.Contains("2"))
            {
                electrodeNr = 2;
            }
            else if (send.Name.Contains("3"))
            {
                electrodeNr = 3;
            }
            else if (send.Name.Contains("4"))
            {
                electrodeNr = 4;
            }
            else if (send.Name.Contains("5"))
            {
                electrodeNr = 5;
            }
            else if (send.Name.Contains("6"))
            {
                electrodeNr = 6;
            }
            if (send.IsChecked.Value)
            {
                // A checked box adds [n, 0], which is electrode n measured with no reference yet.
                selectedAssay.ElectrodeNrSize.Add(new[] { electrodeNr, 0 });
                sizing = new[] { electrodeNr, 0 };
            }
            else
            {
                // Remove electrode
                for (var i = 0; i < selectedAssay.ElectrodeNrSize.Count; i++)
                {
                    if (selectedAssay.ElectrodeNrSize[i][0] == electrodeNr)
                    {
                        selectedAssay.ElectrodeNrSize.RemoveAt(i);
                    }
                    if (!selectedAssay.ElectrodeNrSize.Any(x => x[0] != 0 && x[1] == electrodeNr))
                    {
                        if (selectedAssay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == electrodeNr))
                        {
                            foreach (var electrodePair in selectedAssay.ElectrodeNrSize.Where(electrodePair => electrodePair[0] == 0 && electrodePair[1] == electrodeNr))
                            {
                                selectedAssay.ElectrodeNrSize.Remove(electrodePair);
                                break;
                            }
                        }
                    }
                }
                sizing = new[] { 0, 0 };
            }
            // Same digit order as above, so the property written belongs to the electrode whose
            // pair was just added or removed: [n, 0] when checked, [0, 0] when unchecked.
            if (send.Name.Contains("1"))
            {
                selectedAssay.Electrode1Size = sizing;
            }
            else if (send.Name.Contains("2"))
            {
                selectedAssay.Electrode2Size = sizing;
            }
            else if (send.Name.Contains("3"))
            {
                selectedAssay.Electrode3Size = sizing;
            }
            else if (send.Name.Contains("4"))
            {
                selectedAssay.Electrode4Size = sizing;
            }
            else if (send.Name.Contains("5"))
            {
                selectedAssay.Electrode5Size = sizing;
            }
            else if (send.Name.Contains("6"))
            {
                selectedAssay.Electrode6Size = sizing;
            }

            // A new list instance is assigned, then [0, 0] pairs are filtered out; the snapshot is
            // filtered the same way so both undo sides have the same shape.
            selectedAssay.ElectrodeNrSize = new List<int[]>(selectedAssay.ElectrodeNrSize);
            selectedAssay.ElectrodeNrSize = new List<int[]>(selectedAssay.ElectrodeNrSize.Where(x => x[0] != 0 || x[1] != 0));
            _oldElectrodeSizingValue = new List<int[]>(_oldElectrodeSizingValue.Where(x => x[0] != 0 || x[1] != 0));

            // Records the whole pair list before and after as one undo entry.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "ElectrodeSizing", selectedAssay.ElectrodeNrSize, "listarrayint", _oldElectrodeSizingValue);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Shows the selected assay's measurement-type info text in a dialog.
        /// </summary>
        private void ShowInfoTextFPS(object sender, RoutedEventArgs e)
        {
            ModernDialog.ShowMessage(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MeasurementTypeInfoMessage(), @"Info", @"OK");
        }

        /// <summary>
        /// Enter moves focus away and runs the temperature text commit with the key event as its
        /// routed args.
        /// </summary>
        private void TemperatureComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                TemperatureComboBox_OnTextChanged(sender, e);
            }
        }

        private void ShowInfoConcentrationLigand(object sender, RoutedEventArgs e)
        {
            const string message = @"The concentration of your Ligand determines how fast the sensor surface can be fully functionalized with your Ligand. Recommended concentrations of your ligand depend on the chip type you have selected. The recommended concentration for your Ligand is " + "{0}nM. If you select a lower concentration the hybridization time for the surface functionalization is automatically adjusted down to a concentration of {1}nM." + "\n" + "You can also enter any other concentration, however the automatic time adjustment will choose the next lowest recommended concentration to determine the time neccessary for full functionalization." + "\n" + "Be aware, that if you choose to functionalize the surface with a Ligand concentration below {2}nM it can not be guaranteed that the surface will be fully functionalized which can lead to artifacts in your experiment. For further information please contact {3}.";
            const string title = @"Info";
            const string button = "OK";
            string infoMessage = string.Format(message, MainViewModel.VMProject.ProjectSelection.SelectedChip.ConcentrationList.OrderBy(x => Convert.ToDouble(x)).Last(), MainViewModel.VMProject.ProjectSelection.SelectedChip.ConcentrationList.OrderBy(x => Convert.ToDouble(x)).First(), MainViewModel.VMProject.ProjectSelection.SelectedChip.ConcentrationList.OrderBy(x => Convert.ToDouble(x)).First(), MainViewModel.VMProject.ProjectSelection.EmailSupport);
            ModernDialog.ShowMessage(infoMessage, title, button);
        }

        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            // Acts only on the Properties tab and for a file type other than InitialValue.
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedMainTab == @"Properties" && MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type != Common.Enums.FileType.InitialValue)
            {
                if (MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(MainViewModel.VMProject.ProjectSelection.AssayCollection))
                {
                    MainViewModel.VMProject.CmdGoToAutosampler.Execute(MainViewModel.VMProject.ProjectSelection.AssayCollection);
                }

                // ShouldSaveScript is read after the command has had its chance to run; when it is
                // false, the positions notice is shown, whether or not the command could execute.
                if (!MainViewModel.VMProject.ProjectSelection.ShouldSaveScript)
                {
                    const string messagePositions = "Not enough available autosampler positions. Please reduce number of samples.";
                    const string title = "Info";
                    const string button = "OK";
                    ModernDialog.ShowMessage(messagePositions, title, button);
                }
            }
        }

        /// <summary>
        /// Static info text about automatic serial dilution.
        /// </summary>
        private void showInfoText(object sender, RoutedEventArgs e)
        {
            const string message = "Click here to enable an automatic serial dilution of your Analyte." + "\n" + "Note that an automatic dilution is not allowed for association volumes larger than 300ul." + "\n" + "Reduce the association volume if required.";
            const string title = "Info";
            const string button = "OK";
            ModernDialog.ShowMessage(message, title, button);
        }

        /// <summary>
        /// Shows the 11/10 concentration notice only while the flag is set; the check box's out
        /// value becomes the new flag and is saved to the config file as "true" or "false", so the
        /// choice lasts beyond this session.
        /// </summary>
        private void ShowConcentrationNumberLimitedMessage()
        {
            if (MainViewModel.VMProject.ProjectSelection.IsAnalyteConcentrationLimitationMessageVisible)
            {
                const string message = "Titrations with 96-Well Tray are limited to a maximum of 11 Analyte concentrations. " + "\n" +
                                       "Performing a Blank run reduces the maximum number of Analyte concentrations to 10.";
                ModernDialog.ShowMessageWithCheckBox(message,"Info","OK", "Don't show again",  out bool showAgain);
                MainViewModel.VMProject.ProjectSelection.IsAnalyteConcentrationLimitationMessageVisible = showAgain;
                HelperForConfigFile.SaveParamInConfigFile("IsAnalyteConcentrationLimitationMessageVisible", MainViewModel.VMProject.ProjectSelection.IsAnalyteConcentrationLimitationMessageVisible ? "true" : "false");
            }
        }

        /// <summary>
        /// While the question is switched off it returns Yes, so the caller acts as if the user
        /// agreed to cut the count to 10.
        /// </summary>
        private MessageBoxResult ShowConcentrationNumberLimitedMessageByBlank()
        {
            if (!MainViewModel.VMProject.ProjectSelection.IsAnalyteConcentrationLimitationBlankMessageVisible)
            {
                return MessageBoxResult.Yes;
            }
            const string message = "Titrations with 96-Well Tray are limited to a maximum of 11 Analyte concentrations. " + "\n" +
                                   "Performing a Blank run reduces the maximum number of Analyte concentrations to 10." +
                                   "\n\n" +
                                   "Do you want to set the Blank run and reduce the number of Analte concentrations ?";
            // The check box's out value is stored as the new visibility flag and written to the
            // config file before the answer is returned.
            var result = ModernDialog.ShowMessageWithCheckBox(message, "Info", "YesNo", "Don't show again", out bool showAgain);
            MainViewModel.VMProject.ProjectSelection.IsAnalyteConcentrationLimitationBlankMessageVisible = showAgain;
            HelperForConfigFile.SaveParamInConfigFile("IsAnalyteConcentrationLimitationBlankMessageVisible", MainViewModel.VMProject.ProjectSelection.IsAnalyteConcentrationLimitationBlankMessageVisible ? "true" : "false");
            return result;                          
        }

        /// <summary>
        /// Handles switching the blank run on or off
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddBuffer_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            // The 10-concentration limit with a blank run applies only without the 48-position
            // autosampler.
            if (!MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
            {
                // Yes keeps the blank run and cuts the count to 10; No turns the blank run off and
                // keeps the count; any other answer changes neither.
                if (titrationAssay.AddExtraBuffer && Convert.ToDouble(titrationAssay.AssayConcentrationParameters.ConcentrationsCount) > 10)
                {
                    switch (ShowConcentrationNumberLimitedMessageByBlank())
                    {
                        case MessageBoxResult.Yes:
                            titrationAssay.AssayConcentrationParameters.ConcentrationsCount = 10;
                            break;
                        case MessageBoxResult.No:
                            // If user selects he wants to see all concentrations, deselcet buffer
                            titrationAssay.AddExtraBuffer = false;
                            break;
                    }
                }
            }
            UpdatePlotAndAutosampler(titrationAssay);
            // The old value is taken as the negation of the current flag. After a No above, the
            // entry records false as new and true as old.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "AddExtraBuffer",
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AddExtraBuffer.ToString(), "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AddExtraBuffer).ToString());
        }

        /// <summary>
        /// Enter moves focus away and runs the analyte molecular weight commit.
        /// </summary>
        private void MolecularWeight_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                MolecularWeight_OnLostFocus(sender, e);
            }
        }

        /// <summary>
        /// Refills the ligand concentration list from the selected chip's concentration list,
        /// appending " nM" to each entry, so "50" becomes "50 nM". A new collection instance is
        /// then assigned to the assay's property.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var projektselection = MainViewModel.VMProject.ProjectSelection;
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            selectedAssay.ConcentrationLigandCollection.Clear();
            foreach (string concentrationItem in projektselection.SelectedChip.ConcentrationList)
            {
                selectedAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentrationItem + @" nM" });
            }
            selectedAssay.ConcentrationLigandCollection = new System.Collections.ObjectModel.ObservableCollection<ConcentrationData>(
                    selectedAssay.ConcentrationLigandCollection);
        }

        /// <summary>
        /// Closing the drop-down commits through the lost-focus handler; that handler does not read
        /// its routed args, so passing null is accepted.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            ConcentrationLigandComboBox_OnLostFocus(sender, null);
        }
        /// <summary>
        /// Commits a ligand concentration only when the text differs from the mouse-enter snapshot.
        /// An empty or zero entry is replaced by the snapshot text, or by the first list entry when
        /// the snapshot is empty, and the plot update is then skipped.
        /// </summary>
        private void ConcentrationLigandComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (!_oldValues.ContainsKey(((Telerik.Windows.Controls.RadComboBox)sender).Name))
            {
                return;
            }

            if (((Telerik.Windows.Controls.RadComboBox)sender).Text != _oldValues[((Telerik.Windows.Controls.RadComboBox)sender).Name])
            {
                var trueOrFalse = true;
                // Parsed in nM, so a bare "50" is read as 50 nM; a result of 0 counts as invalid
                // input together with empty text.
                var concentrationData = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = ((Telerik.Windows.Controls.RadComboBox)sender).Text };

                if (string.IsNullOrEmpty(((Telerik.Windows.Controls.RadComboBox)sender).Text) || concentrationData.Concentration == 0)
                {
                    ((Telerik.Windows.Controls.RadComboBox)sender).Text = !string.IsNullOrEmpty(_oldValues[((Telerik.Windows.Controls.RadComboBox)sender).Name]) ? _oldValues[((Telerik.Windows.Controls.RadComboBox)sender).Name] : MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationLigandCollection.FirstOrDefault().ConcentrationWithUnit;
                    // When Empty value, don´t update plot
                    trueOrFalse = false;
                }
                ((Telerik.Windows.Controls.RadComboBox)sender).Text = ((Telerik.Windows.Controls.RadComboBox)sender).Text.Replace(",", @".");
                Ligandinfo.Focus();  //Give Focus to another uielement to prevent problems with empty list
                // Parsed again because the text may have been replaced and comma-normalized since
                // the first parse.
                concentrationData = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = ((Telerik.Windows.Controls.RadComboBox)sender).Text };
                // Added without a duplicate check so the combo box has an entry to show the value;
                // the list is rebuilt from the chip list at the next opening.
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationLigandCollection.Add(concentrationData);
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationLigandCollection = new System.Collections.ObjectModel.ObservableCollection<ConcentrationData>(
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationLigandCollection);
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = concentrationData.ConcentrationWithUnit;
                // Passes the parsed concentration and the flag that is false when an empty or zero
                // entry was replaced, so the helper gets both the value and whether it came from a
                // valid entry.
                HelperForConcentrationCollections.UpdateConcentrationForTitration(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedConcentrationLigandEdit.Concentration, trueOrFalse);

                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "SelectedConcentrationLigandEdit", MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit, "string", _oldValues[((Telerik.Windows.Controls.RadComboBox)sender).Name]);
            }
        }

        /// <summary>
        /// Enter only moves focus away; unlike the other Enter handlers it calls no commit handler
        /// itself.
        /// </summary>
        private void ConcentrationLigandComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
            }
        }

        /// <summary>
        /// Enter moves focus away and runs the ligand name commit.
        /// </summary>
        private void LigandNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                LigandNameLostFocus(sender, e);
            }
        }

        /// <summary>
        /// The name itself reaches the model through the box's binding; this handler recomputes the
        /// total time and records undo when a snapshot exists.
        /// </summary>
        private void LigandNameLostFocus(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            if (_oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "LigandSampleName", ((Telerik.Windows.Controls.RadMaskedTextInput)sender).Text, "string", _oldValues[((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name]);
            }
        }

        /// <summary>
        /// Copies the analyte name into every sample whose type Id is 5 or 6, then recomputes the
        /// total time and records undo when a snapshot exists.
        /// </summary>
        private void AnalyteLostFocus(object sender, RoutedEventArgs e)
        {
            foreach (AssaySample samples in MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Where(x => x.Type.Id == 5 || x.Type.Id == 6))
            {
                samples.Name = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AnalyteSampleName;
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            if (_oldValues.ContainsKey(((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "AnalyteSampleName", ((Telerik.Windows.Controls.RadMaskedTextInput)sender).Text, "string", _oldValues[((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name]);
            }
        }

        /// <summary>
        /// Enter moves focus away and runs the analyte name commit.
        /// </summary>
        private void AnalyteKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                AnalyteLostFocus(sender, e);
            }
        }

        /// <summary>
        /// Enter moves focus away and runs the incubation time commit.
        /// </summary>
        private void IncubationKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                IncubationLostFocus(sender, e);
            }
        }

        private void IncubationLostFocus(object sender, RoutedEventArgs e)
        {
            // When the parsed time is at least 1/6, the box is rewritten from the model's
            // incubation time in its formatted form, once its binding has written the typed time.
            ((Telerik.Windows.Controls.RadMaskedTextInput)sender).GetBindingExpression(Telerik.Windows.Controls.RadMaskedTextInput.ValueProperty)?.UpdateSource();
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay; if (new TimeData { TimeWithUnit = ((Telerik.Windows.Controls.RadMaskedTextInput)e.Source).Text }.Time >= 1.0 / 6)
            {
                ((Telerik.Windows.Controls.RadMaskedTextInput)e.Source).Text = new TimeData { Time = titrationAssay.IncubationTime }.TimeWithUnit;
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // The snapshot holds formatted text, so it is parsed back to a number string to match
            // the "double" type of the new value.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, titrationAssay, "IncubationTime", titrationAssay.IncubationTime.ToString(), "double", new TimeData { TimeWithUnit = _oldValues[((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name] }.Time.ToString());
        }

        /// <summary>
        /// Builds the stopped-flow explanation with the per-electrode measurement time: 20 s with
        /// sizing, otherwise 2 × timePoint. Example: an NTA chip with molecular weights 50 + 60 =
        /// 110 (below 150) gives timePoint 20, so 40 s per electrode.
        /// </summary>
        private void ShowInfoTextAnalysisModes(object sender, RoutedEventArgs e)
        {
            var project = MainViewModel.VMProject.ProjectSelection;
            var titrationAssay = project.TitrationAssayCollection.First(x => x.Name == project.SelectedAssay.Name);
            if (titrationAssay == null)
            {
                return;
            }
            // 10 is the value for chips outside both named groups.
            var timePoint = 10;
            var sum = titrationAssay.MolecularWeightAnalyte + titrationAssay.MolecularWeightLigand;
            // These four chips use 20 below a weight sum of 150 and 10 from 150 up.
            if (project.SelectedChip.SelectedChipName == Common.Enums.ChipName.SA4Plus ||
                project.SelectedChip.SelectedChipName == Common.Enums.ChipName.NTA ||
                project.SelectedChip.SelectedChipName == Common.Enums.ChipName.NTA_Short || project.SelectedChip.SelectedChipName == Common.Enums.ChipName.NiNtaChip)
            {
                if (sum < 150)
                {
                    timePoint = 20;
                }
                else if (sum >= 150)
                {
                    timePoint = 10;
                }
            }
            else if (project.SelectedChip.SelectedChipName == Common.Enums.ChipName.Ab_Capture_Small ||
                     project.SelectedChip.SelectedChipName == Common.Enums.ChipName.Ab_Capture_Medium ||
                     project.SelectedChip.SelectedChipName == Common.Enums.ChipName.Ab_Capture_Large || project.SelectedChip.SelectedChipName == Common.Enums.ChipName.Ab_Capture_Super)
            {
                if (sum < 150)
                {
                    timePoint = 10;
                }
                else if (sum >= 150)
                {
                    timePoint = 5;
                }
            }
            const string title = "Info";
            const string button = "OK";
            var message = "Stopped flow is the main measurement for a Titration assay. It is performed" + "\n"
                          + "before and after each subsequent sample injection." + "\n" + "\n"
                          + "During a stopped flow measurement no flow is applied above selected " + project.ElectrodeNotation + @"s." + "\n"
                          + "The " + project.ElectrodeNotation + "s are measured successively, each for " + (((titrationAssay.IsSizing) ? 20 : (2 * timePoint))) + " seconds." + "\n" + "\n"
                          + "Stopped flow can optionally be performed as a Sizing at 25°C in a " + project.BufferOrList + " buffer." + "\n"
                          + "This option requires " + project.BufferOrList + " to be set as running buffer." + "\n" + "\n"
                          + "Selecting " + "additional " + project.ElectrodeNotation + "s increases the measurement time, but enhances the" + "\n"
                          + "accuracy of the results.";

            ModernDialog.ShowMessage(message, title, button);
        }

        /// <summary>
        /// The flag is set through the control's binding; this handler recomputes the total time
        /// and records undo with the negated flag as the old value.
        /// </summary>
        private void SetToAllClicked(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "IsIncubationTimeManualChanged",
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsIncubationTimeManualChanged.ToString(), "bool",
                (!MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsIncubationTimeManualChanged).ToString());
        }

        /// <summary>
        /// Swallowing the press on an already checked toggle keeps a click from unchecking it, so
        /// one of the mode toggles always stays on.
        /// </summary>
        private void NoFpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as ToggleButton).IsChecked == true)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Recomputes the total time before the press is handled, then blocks unchecking an already
        /// checked toggle in the same way as the other toggle.
        /// </summary>
        private void FpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            if ((sender as ToggleButton).IsChecked == true)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The toggles set the measurement mode through their binding; the excitation power and
        /// the time follow it, as they do for the measurement drop-down.
        /// </summary>
        private void FpsToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SetExPoParametersForTitration();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Turning sizing on forces the temperature to 25 °C. In static mode with an empty
        /// electrode list, electrodes 2 and 4 are set as defaults; excitation parameters, total
        /// time and undo follow.
        /// </summary>
        private void SizeModeCheckBox_OnValueChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            var titrationAssay= MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            if(titrationAssay.IsSizing) {
                //when sizing is enabled, set temperature to 25 °C
                titrationAssay.SelectedTemperature.Temperature = 25;
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // Applies only in static mode when no electrode pair exists, so an existing selection
            // is never overwritten.
            if (titrationAssay.IsSizing && titrationAssay.SelectedMeasurement==Common.Enums.MeasurementMode.StaticMode && !titrationAssay.ElectrodeNrSize.Any())
            {
                titrationAssay.ElectrodeNrSize.Clear();
                // Element 0 of each pair is set to the electrode number, and the assay's own
                // arrays are added, so later in-place edits to these arrays also show up in the
                // list.
                titrationAssay.Electrode2Size[0] = 2;
                titrationAssay.ElectrodeNrSize.Add(titrationAssay.Electrode2Size);
                titrationAssay.Electrode4Size[0] = 4;
                titrationAssay.ElectrodeNrSize.Add(titrationAssay.Electrode4Size);
                // A new list instance is assigned after the edits.
                titrationAssay.ElectrodeNrSize = new List<int[]>(titrationAssay.ElectrodeNrSize);
            }
            titrationAssay.SetExPoParametersForTitration();
            // The total time runs a second time because the excitation parameters were set after
            // the first run.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "IsSizing", MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsSizing.ToString(), "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsSizing).ToString());
        }

        /// <summary>
        /// The flag comes through the binding; only the total time is recomputed.
        /// </summary>
        private void AutoDilutionCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Marks the wheel event handled so the chart does not act on it, then raises a copy on the
        /// chart's parent so scrolling over the chart still scrolls the page.
        /// </summary>
        private void LigandsConcentrationChart_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            };
            var parent = ((System.Windows.Controls.Control)sender).Parent as UIElement;
            parent?.RaiseEvent(eventArg);
        }

        /// <summary>
        /// Flips the autosampler order flag; with no selected assay the click does nothing.
        /// </summary>
        private void AutosamplerOrder_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            TitrationAssay selectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            if (selectedAssay != null)
            {
                selectedAssay.AutosamplerOrderRegular = !selectedAssay.AutosamplerOrderRegular;
            }
        }

        /// <summary>
        /// Sends the commit to the mg/ml or the molar handler according to the selected stock unit;
        /// any other unit only recomputes the total time.
        /// </summary>
        private void StockConcentrationTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == @"mg/ml")
            {
                ConcentrationMgMl_OnLostFocus(sender, e);
            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == @"M")
            {
                StockConcentration_OnLostFocus(sender, e);
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// For each unit a helper checks the key, and when it returns true the key is marked
        /// handled and nothing else runs; mg/ml uses the numeric check and M the scientific one.
        /// Enter then dispatches to that unit's key handler.
        /// </summary>
        private void StockConcentrationTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == @"mg/ml")
            {
                if (HelperForCheckUserInput.CheckCharIsValidForNumericField(e))
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == @"M")
            {
                if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
                {
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Return)
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == @"mg/ml")
                {
                    ConcentrationMgMl_OnKeyDown(sender, e);
                }
                else if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedStockUnit == @"M")
                {
                    StockConcentration_OnKeyDown(sender, e);
                }
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Commits a mg/ml stock and derives the molar stock as mg/ml ÷ (molecular weight × 1000),
        /// formatted with no decimals. Example: "2,5" becomes "2.5"; with weight 50 this gives
        /// 5e-5, "5E-05", while 6.67e-6 would show as "7E-06".
        /// </summary>
        private void ConcentrationMgMl_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;
            }
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", @".");
            // Parsed with the invariant culture after the comma is replaced, so a dot always
            // separates the decimals; when parsing fails the molar stock is left as it was.
            if (double.TryParse(((TextBox)e.Source).Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var valueInMg))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = (valueInMg / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000)).ToString(@"0E+00");
            }

            // Stored as typed even when parsing failed above.
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
            UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "ConcentrationMgMl", ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)sender).Name]);
        }

        /// <summary>
        /// Key-level version of the mg/ml commit for Enter, using the scientific character check; a
        /// key the check flags is marked handled but still reaches the Enter branch.
        /// </summary>
        private void ConcentrationMgMl_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
            {
                e.Handled = true;
            }

            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;
                }
                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", @".");
                if (double.TryParse(((TextBox)e.Source).Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var value))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = (value / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000)).ToString(@"0E+00");
                }

                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "ConcentrationMgMl",
                    ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)sender).Name]);
            }
        }

        /// <summary>
        /// Commits a molar stock: mg/ml = molecular weight × 1000 × molar, and the stock is
        /// reformatted. Example: 2e-5 M with weight 50 gives 1 mg/ml and "2E-05"; unparseable text
        /// is reset to the current stock.
        /// </summary>
        private void StockConcentration_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
            }
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", @".");
            // Parsed with the current culture, unlike the invariant parse on the mg/ml path.
            if (double.TryParse(((TextBox)e.Source).Text, out var valueMolar))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000 * valueMolar).ToString();
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = valueMolar.ToString(@"0E+00");
            }
            else
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
            }
            UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
            // Undo is recorded only when a snapshot exists; the refresh above runs either way.
            if (_oldValues.ContainsKey(((TextBox)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "StockConcentration", ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)sender).Name]);
            }
        }

        /// <summary>
        /// Key-level version of the molar commit for Enter; its undo entry indexes the snapshot
        /// without checking for it.
        /// </summary>
        private void StockConcentration_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
            {
                e.Handled = true;
            }

            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
                }
                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", @".");
                if (double.TryParse(((TextBox)e.Source).Text, out var valueMolar))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeightAnalyte) * 1000 * valueMolar).ToString();
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = valueMolar.ToString(@"0E+00");
                }
                else
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
                }
                UpdatePlotAndAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "StockConcentration",
                    ((TextBox)e.Source).Text, "string", _oldValues[((TextBox)sender).Name]);
            }
        }

        /// <summary>
        /// Same commit as the analyte weight, without the stock, sample or plot updates: the box is
        /// rewritten from the model when the weight is at least 0.001, then total time and undo
        /// follow.
        /// </summary>
        private void MolecularWeightLigand_OnLostFocus(object sender, RoutedEventArgs e)
        {
            ((Telerik.Windows.Controls.RadMaskedTextInput)sender).GetBindingExpression(Telerik.Windows.Controls.RadMaskedTextInput.ValueProperty)?.UpdateSource();
            var project = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            if (project != null && project.Type == Common.Enums.FileType.TitrationFile)
            {
                if (new MolecularWeightData { MolecularWeightWithUnit = ((Telerik.Windows.Controls.RadMaskedTextInput)e.Source).Text }.MolecularWeight >= 0.001)
                {
                    ((Telerik.Windows.Controls.RadMaskedTextInput)e.Source).Text = new MolecularWeightData { MolecularWeight = project.MolecularWeightLigand }.MolecularWeightWithUnit;
                }
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "MolecularWeightLigand", ((Telerik.Windows.Controls.RadMaskedTextInput)e.Source).Text, "string", _oldValues[((Telerik.Windows.Controls.RadMaskedTextInput)sender).Name]);
            }
        }

        /// <summary>
        /// Enter moves focus away and runs the ligand weight commit.
        /// </summary>
        private void MolecularWeightLigand_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                MolecularWeightLigand_OnLostFocus(sender, e);
            }
        }
        /// <summary>
        /// Snapshots the combo box's current value for the undo entry of its later commit.
        /// </summary>
        private void RadComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        private void ElectrodeSize_OnDrop(object sender, DragEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            // The drag payload is the checkbox Content. Its first character is read as the
            // electrode number, so the Content must start with a single digit; a payload that is
            // no string or does not start with a digit, such as a file or text dropped from
            // another application, is ignored.
            var dragText = e.Data.GetData(typeof(string)) as string;
            if (string.IsNullOrEmpty(dragText) || dragText[0] < '0' || dragText[0] > '9')
            {
                return;
            }
            // Only the first character is used, so Content "3" and "3a" both mean electrode 3.
            var electNr = dragText[0];
            var refElectrode = Convert.ToInt16(electNr.ToString());
            var selected = false;
            var send = sender as CheckBox;
            if (send == null)
            {
                return;
            }
            // Same lookup by Name as elsewhere in the page.
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (selectedAssay == null)
            {
                return;
            }
            // Same digit-order rule as the checkbox click: the first of 1 to 6 found in the Name,
            // default 1.
            var electrodeNr = 1;
            var sizing = new int[2];
            if (send.Name.Contains("1"))
            {
                electrodeNr = 1;
            }
            else if (send.Name.Contains("2"))
            {
                electrodeNr = 2;
            }
            else if (send.Name.Contains("3"))
            {
                electrodeNr = 3;
            }
            else if (send.Name.Contains("4"))
            {
                electrodeNr = 4;
            }
            else if (send.Name.Contains("5"))
            {
                electrodeNr = 5;
            }
            else if (send.Name.Contains("6"))
            {
                electrodeNr = 6;
            }
            // Acts only when an electrode is not dropped on itself, the dragged electrode is not
            // itself measured against a reference, and the target is not already a reference for
            // any pair; any other drop is ignored.
            if (refElectrode != electrodeNr && !selectedAssay.ElectrodeNrSize.Any(x => x[0] == refElectrode && x[1] != 0) && selectedAssay.ElectrodeNrSize.All(x => x[1] != electrodeNr))
            {
                // A target already measured gets its reference updated in place; otherwise a new
                // [target, reference] pair is added. Example: dropping electrode 3 onto unmeasured
                // electrode 1 adds [1, 3].
                for (var i = 0; i < selectedAssay.ElectrodeNrSize.Count; i++)
                {
                    if (selectedAssay.ElectrodeNrSize[i][0] == electrodeNr)
                    {
                        selected = true;
                        selectedAssay.ElectrodeNrSize[i][1] = refElectrode;
                        sizing = new[] { electrodeNr, refElectrode };
                    }
                }
                if (!selected)
                {
                    selectedAssay.ElectrodeNrSize.Add(new[] { electrodeNr, refElectrode });
                    sizing = new[] { electrodeNr, refElectrode };
                }

                if (send.Name.Contains("1"))
                {
                    selectedAssay.Electrode1Size = sizing;
                }
                else if (send.Name.Contains("2"))
                {
                    selectedAssay.Electrode2Size = sizing;
                }
                else if (send.Name.Contains("3"))
                {
                    selectedAssay.Electrode3Size = sizing;
                }
                else if (send.Name.Contains("4"))
                {
                    selectedAssay.Electrode4Size = sizing;
                }
                else if (send.Name.Contains("5"))
                {
                    selectedAssay.Electrode5Size = sizing;
                }
                else if (send.Name.Contains("6"))
                {
                    selectedAssay.Electrode6Size = sizing;
                }

                // Marks the dropped electrode as a reference and records the undo entry, after the
                // target's own property has been set.
                SetElectrodeAsReferenceSize(selectedAssay, refElectrode);
                // A new list instance is assigned after the in-place edits.
                selectedAssay.ElectrodeNrSize = new List<int[]>(selectedAssay.ElectrodeNrSize);
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            }
        }

        /// <summary>
        /// Marks electrode referenceElectrode as a reference: its ElectrodeRSize becomes [0, r], a
        /// [0, r] marker is added when missing, and the first pair measuring r is removed, since a
        /// reference is not measured itself. The six cases differ only in r; any other value skips
        /// the switch and only filters, recomputes and records.
        /// </summary>
        private void SetElectrodeAsReferenceSize(Common.PropertyClasses.Project.Titration.TitrationAssay assay, int referenceElectrode)
        {
            switch (referenceElectrode)
            {
                case 1:
                    // Set ref electrode
                    assay.Electrode1Size = new int[] { 0, 1 };
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 1))
                    {
                        // The marker added is the same array instance as Electrode1Size.
                        assay.ElectrodeNrSize.Add(assay.Electrode1Size);
                    }
                    // Dont add refEl to measurement sizing
                    foreach (int[] electrodePair in assay.ElectrodeNrSize)
                    {
                        if (electrodePair[0] == 1)
                        {
                            // Removing the pair ends the loop at once, so only the first match is
                            // removed and enumeration stops right after the list changes.
                            assay.ElectrodeNrSize.Remove(electrodePair);
                            break;
                        }
                    }
                    break;
                case 2:
                    // Set ref electrode
                    assay.Electrode2Size = new int[] { 0, 2 };
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 2))
                    {
                        assay.ElectrodeNrSize.Add(assay.Electrode2Size);
                    }
                    // Dont add refEl to measurement sizing
                    foreach (int[] electrodePair in assay.ElectrodeNrSize)
                    {
                        if (electrodePair[0] == 2)
                        {
                            assay.ElectrodeNrSize.Remove(electrodePair);
                            break;
                        }
                    }
                    break;
                case 3:
                    // Set ref electrode
                    assay.Electrode3Size = new int[] { 0, 3 };
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 3))
                    {
                        assay.ElectrodeNrSize.Add(assay.Electrode3Size);
                    }
                    // Dont add refEl to measurement sizing
                    foreach (int[] electrodePair in assay.ElectrodeNrSize)
                    {
                        if (electrodePair[0] == 3)
                        {
                            assay.ElectrodeNrSize.Remove(electrodePair);
                            break;
                        }
                    }
                    break;
                case 4:
                    // Set ref electrode
                    assay.Electrode4Size = new int[] { 0, 4 };
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 4))
                    {
                        assay.ElectrodeNrSize.Add(assay.Electrode4Size);
                    }
                    // Dont add refEl to measurement sizing
                    foreach (int[] electrodePair in assay.ElectrodeNrSize)
                    {
                        if (electrodePair[0] == 4)
                        {
                            assay.ElectrodeNrSize.Remove(electrodePair);
                            break;
                        }
                    }
                    break;
                case 5:
                    // Set ref electrode
                    assay.Electrode5Size = new int[] { 0, 5 };
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 5))
                    {
                        assay.ElectrodeNrSize.Add(assay.Electrode5Size);
                    }
                    // Dont add refEl to measurement sizing
                    foreach (int[] electrodePair in assay.ElectrodeNrSize)
                    {
                        if (electrodePair[0] == 5)
                        {
                            assay.ElectrodeNrSize.Remove(electrodePair);
                            break;
                        }
                    }
                    break;
                case 6:
                    // Set ref electrode
                    assay.Electrode6Size = new int[] { 0, 6 };
                    if (!assay.ElectrodeNrSize.Any(x => x[0] == 0 && x[1] == 6))
                    {
                        assay.ElectrodeNrSize.Add(assay.Electrode6Size);
                    }
                    // Dont add refEl to measurement sizing
                    foreach (int[] electrodePair in assay.ElectrodeNrSize)
                    {
                        if (electrodePair[0] == 6)
                        {
                            assay.ElectrodeNrSize.Remove(electrodePair);
                            break;
                        }
                    }
                    break;
            }
            // Pairs [0, 0] are dropped from both the assay list and the snapshot so the undo sides
            // match.
            assay.ElectrodeNrSize = new List<int[]>(assay.ElectrodeNrSize.Where(x => x[0] != 0 || x[1] != 0));
            _oldElectrodeSizingValue = new List<int[]>(_oldElectrodeSizingValue.Where(x => x[0] != 0 || x[1] != 0));

            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "ElectrodeSizing", assay.ElectrodeNrSize, "listarrayint", _oldElectrodeSizingValue);
        }

        /// <summary>
        /// A right-button press starts a move drag whose data is the checkbox Content;
        /// ElectrodeSize_OnDrop reads the electrode number from its first character.
        /// </summary>
        private void Electrode_OnMouseMove(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            if (e.RightButton == MouseButtonState.Pressed)
            {
                var send = sender as CheckBox;
                if (send == null)
                {
                    return;
                }
                var dragData = new DataObject(send.Content);
                DragDrop.DoDragDrop(send, dragData, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Taken when the mouse enters the electrode area; the old value for electrode undo
        /// entries.
        /// </summary>
        private void GetOldElectrodeSizingValue(object sender, MouseEventArgs e)
        {
            _oldElectrodeSizingValue = new List<int[]>(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ElectrodeNrSize);
        }

        /// <summary>
        /// Taken on mouse-enter in the order Kd, kon, koff, which must match the new values
        /// recorded after a change.
        /// </summary>
        private void GetOldAffinityValue(object sender, MouseEventArgs e)
        {
            _oldAffinityValues = new List<double> { MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayKineticsParameters.DissociationConstant, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayKineticsParameters.OnRate, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayKineticsParameters.OffRate };
        }

        /// <summary>
        /// Opens the presets dialog modally; this handler changes nothing itself.
        /// </summary>
        private void PresetsButton_OnClick(object sender, RoutedEventArgs e)
        {
            var form = new TitrationInteractionPopup();
            form.ShowDialog();
        }

        /// <summary>
        /// Switches the assay to automatic parameters: warnings are cleared, the current manual
        /// values are kept as the undo old side, and the concentration parameters are recalculated,
        /// then the plots refresh and one undo entry covers all five values.
        /// </summary>
        private void AutoGenerateButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (titrationAssay == null)
            {
                return;
            }
            titrationAssay.CHighWarning = @"";
            titrationAssay.CLowWarning = @"";
            titrationAssay.CPointsWarning = @"";
            // The first entry is the literal "false", so the undo old side always restores manual
            // mode.
            _oldManualValues = new List<string> { "false", titrationAssay.AssayConcentrationParameters.ConcentrationHighest.ToString(), titrationAssay.AssayConcentrationParameters.ConcentrationsCount.ToString(), titrationAssay.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString(), titrationAssay.IncubationTime.ToString() };
            titrationAssay.IsAuto = true;
            titrationAssay.AutoCalculateConcentrationParameters();
            UpdatePlotAndAutosampler(titrationAssay);

            var newManualValues = new List<string> { titrationAssay.IsAuto.ToString(), titrationAssay.AssayConcentrationParameters.ConcentrationHighest.ToString(), titrationAssay.AssayConcentrationParameters.ConcentrationsCount.ToString(), titrationAssay.AssayConcentrationParameters.ConcentrationSplittingFactor.ToString(), titrationAssay.IncubationTime.ToString() };

            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeToAutoValue(MainViewModel.VMProject.ProjectSelection, titrationAssay, "IsAuto", newManualValues, "bool", _oldManualValues);
        }

        /// <summary>
        /// Opens the advanced settings dialog modally.
        /// </summary>
        private void AdvancedButton_OnClick(object sender, RoutedEventArgs e)
        {
            var form = new TitrationAdvancedPopup();
            form.ShowDialog();
        }

        /// <summary>
        /// After a measurement mode is picked, the excitation parameters are set before the total
        /// time is computed; undo is recorded when a snapshot exists.
        /// </summary>
        private void MeasurementComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (selectedAssay == null)
            {
                return;
            }
            selectedAssay.SetExPoParametersForTitration();
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            if (_oldValues.ContainsKey(((Telerik.Windows.Controls.RadComboBox)sender).Name))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "SelectedMeasurement",
                    ((Telerik.Windows.Controls.RadComboBox)sender).Text, "bool", _oldValues[((Telerik.Windows.Controls.RadComboBox)sender).Name]);
        }

        /// <summary>
        /// Static mode restores IsSizing from IsSizingOld; any other mode saves it there and turns
        /// sizing off. Example: sizing on, switching away stores true and turns sizing off;
        /// switching back to static turns it on again.
        /// </summary>
        private void MeasurementComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (selectedAssay == null)
            {
                return;
            }
            if (selectedAssay.SelectedMeasurement == Common.Enums.MeasurementMode.StaticMode)
            {
                selectedAssay.IsSizing = selectedAssay.IsSizingOld;
            }
            else
            {
                selectedAssay.IsSizingOld = selectedAssay.IsSizing;
                selectedAssay.IsSizing = false;
            }
        }

        /// <summary>
        /// Snapshots the masked box's current value for the undo entry of its later commit.
        /// </summary>
        private void RadMaskedTextInput_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }
    }
}
