/*
 * Code-behind for a kinetic assay settings view that applies edits from affinity sliders and text
 * boxes, electrode check boxes, the concentration grid and the temperature drop-down to the
 * KineticAssay whose Name matches ProjectSelection.SelectedAssay, and records undo entries through
 * MainViewModel.VMProject.UnDoObject. The slider ValueChanged handlers only raise
 * _sliderValueChanged; the mouse-up, lost-focus and Return-key handlers later consume that flag,
 * write any typed value, reset the chart zoom and push a single undo entry. Most handlers do
 * nothing while the view is not visible. Validation patterns are exposed as string properties, and
 * UpdatePlotAndAutosampler recalculates the plots, vial filling and total time for an assay.
 */
using Build.Common;
using Build.Common.Converter;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using MessageBox = System.Windows.MessageBox;
using Size = System.Windows.Size;


namespace Build.Pages.Properties.Kinetic
{
    /// <summary>
    /// Contains all the UI elements for the KineticAssay
    /// </summary>
    public partial class KineticSummary
    {
        /// <summary>
        /// Set by every slider ValueChanged handler and cleared once a change has been committed,
        /// so a whole slider drag yields one undo entry instead of one per intermediate value.
        /// </summary>
        private bool _sliderValueChanged;
        private bool _busy;

        private bool _isFirstSelectedElectrode;
        private readonly Dictionary<string, string> _oldValues;

        private List<int[]> _oldElectrodeValue;
        private List<int[]> _oldElectrodeSizingValue;
        private List<int[]> _oldElectrodeDissValue;
        /// <summary>
        /// Previous Kd, kon and koff values, handed to the undo system as the "before" state of an
        /// affinity change.
        /// </summary>
        private List<double> _oldAffinityValues;
        private List<string> _oldManualValues;

        #region Regex

        /// <summary>
        /// Unsigned decimal with an optional fraction, captured as "value": "12" and "0.5" match,
        /// "-3" and ".5" do not.
        /// </summary>
        private const string VALUE_REGEX = "(?<value>\\d+(\\.\\d+)?)";

        #region Associate & Dissociate

        /// <summary>
        /// Each validation property returns only the pattern text of a regex owned by the matching
        /// converter or data class.
        /// </summary>
        public string ValidationRegexForAssociationAndDissociationVolume
        {
            get { return ConvertVolumeToStringWithUnit.ValidationRegex; }
        }

        public string ValidationRegexForAssociationAndDissociationTime
        {
            get { return ConvertTimeToStringWithUnit.ValidationRegex; }
        }

        public string ValidationRegexForConcentrationHighest
        {
            get { return ConvertConcentrationToStringWithUnit.ValidationRegex; }
        }

        public static string MolecularWeightValidationRegex
        {
            get
            {
                return MolecularWeightData.RegexMain.ToString();
            }
        }
        public string ValidationRegexForMolecularWeight
        {
            get
            {
                return MolecularWeightValidationRegex;
            }
        }

        /// <summary>
        /// Accepts one or more ASCII letters, digits, hyphens, underscores, plus signs or spaces;
        /// an empty name fails the + quantifier.
        /// </summary>
        public string ValidationRegexForName
        {
            get
            {
                return new Regex("^[a-zA-Z0-9-_+ ]+$").ToString();
            }
        }
        #endregion

        #region Regeneration
        /// <summary>
        /// The trailing "))?)" closes the exponent group, then the "([Ee]" group opened in
        /// ValidationRegexForKineticParameters, makes it optional, and closes the outer group, so
        /// this constant only works inside that concatenation.
        /// </summary>
        private const string EXPONENT_REGEX = "(?<exponent>[+-]?\\d{1,2}))?)";

        /// <summary>
        /// Full pattern is a value, optional whitespace, then an optional E or e with an optional
        /// sign and one or two digits. "1.5E-9" and "2.0 e+12" match; "3e123" fails because the
        /// exponent has three digits, and "-1E5" fails because the value cannot be signed.
        /// </summary>
        public string ValidationRegexForKineticParameters
        {
            get
            {
                return new Regex("^" + VALUE_REGEX + "\\s*" + "(([Ee]" + EXPONENT_REGEX + "$").ToString();
            }
        }
        #endregion

        #endregion

        public KineticSummary()
        {
            InitializeComponent();
            _sliderValueChanged = false;
            _isFirstSelectedElectrode = false;
            _busy = false;
            _oldValues = new Dictionary<string, string>();
        }


        #region Methods

        /// <summary>
        /// ActualizePlotsAfterAffinityValueChanged method
        /// </summary>
        private void ActualizePlotsAfterAffinityValueChanged()
        {
            if (!IsVisible) 
                return;

            // The assay is found by Name in KineticAssayCollection rather than taken from
            // SelectedAssay directly, so a missing match ends the update without change.
            KineticAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticAssay == null) 
                return;

            // Captured before kineticAssay is reassigned below, because after the swap
            // IsPrimaryInteraction would describe the secondary assay instead of the selection.
            var isSecondaryValueSelected = !kineticAssay.IsPrimaryInteraction;

            if (!kineticAssay.IsPrimaryInteraction)
            {
                kineticAssay = kineticAssay.SecondaryKineticAssay;
            }
            if (kineticAssay == null) 
                return;

            HelperForUndoRedo.CheckIfDefinedProteinForKinetics(kineticAssay);

            // Only the chart that matches the edited interaction is returned to its unzoomed view.
            if (isSecondaryValueSelected)
            {
                UndoZoom(LigandsTimeChartAssociationDissociationSecondary);
            }
            else
            {
                UndoZoom(LigandsTimeChartAssociationDissociation);
            }
            // The order Kd, kon, koff matches the "Kd,kon,koff" key passed to the undo call and
            // the order expected of _oldAffinityValues.
            var valueKdKonKoff = new List<double> { kineticAssay.AssayKineticsParameters.DissociationConstant, kineticAssay.AssayKineticsParameters.OnRate, kineticAssay.AssayKineticsParameters.OffRate };

            if (isSecondaryValueSelected)
            {
                // Secondary and primary edits go to separate undo methods; returning here keeps
                // the primary entry from being recorded as well.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeAffinitySecondaryValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "Kd,kon,koff", valueKdKonKoff, "double", _oldAffinityValues);
                return; 
            }
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeAffinityValue(MainViewModel.VMProject.ProjectSelection, kineticAssay, "Kd,kon,koff", valueKdKonKoff, "double", _oldAffinityValues);
        }
        #endregion
        #region EventHandlers
        /// <summary>
        /// UIElement_OnKeyDown event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;

            // Return moves keyboard focus to the primary association/dissociation chart, taking it
            // off the field that was being edited.
            if (Keyboard.IsKeyDown(Key.Return))
                LigandsTimeChartAssociationDissociation.Focus();
        }
        #region Affinity
        private void SliderMouseUp_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A plain click without dragging leaves the flag false, so no undo entry is created.
            if (_sliderValueChanged)
            {
                ActualizePlotsAfterAffinityValueChanged();
                _sliderValueChanged = false;
            }
        }

        /// <summary>
        /// LostFocus event for the Kd,kon and koff textBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KineticParameters_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Typed values are applied only while _sliderValueChanged is set. When the view is
            // hidden or no assay is found, the method returns before clearing the flag, so it
            // stays set for the next commit.
            if (_sliderValueChanged)
            {
                if (!IsVisible)
                    return;

                var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
                if (kineticAssay == null)
                    return;

                // A secondary interaction writes into SecondaryKineticAssay, the same swap used by
                // ActualizePlotsAfterAffinityValueChanged.
                if (!kineticAssay.IsPrimaryInteraction)
                {
                    kineticAssay = kineticAssay.SecondaryKineticAssay;
                }

                if (kineticAssay == null)
                    return;
                var textBox = sender as RadMaskedTextInput;
                var name = textBox.Name;

                double doubleToValidate;
                // When the text does not parse, no parameter is changed, but the plots are still
                // reset and an undo entry with the current values is still recorded below.
                var isDouble = double.TryParse(textBox.Text, out doubleToValidate);

                if (isDouble)
                {
                    // Contains rather than equality, so any box whose name includes "KdTextBox",
                    // "KonTextBox" or "KoffTextBox" (for example with a suffix) writes the same
                    // parameter of whichever assay was chosen above.
                    if (name.Contains("KdTextBox"))
                        kineticAssay.AssayKineticsParameters.DissociationConstant = doubleToValidate;
                    else if (name.Contains("KonTextBox"))
                        kineticAssay.AssayKineticsParameters.OnRate = doubleToValidate;
                    else if (name.Contains("KoffTextBox"))
                        kineticAssay.AssayKineticsParameters.OffRate = doubleToValidate;
                }

                ActualizePlotsAfterAffinityValueChanged();
                _sliderValueChanged = false;
            }
        }

        /// <summary>
        /// KeyDown event for the Kd,kon and koff textBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KineticParameters_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Return takes the same commit path as leaving the field; other keys are ignored.
            if (e.Key == Key.Return)
            {
                KineticParameters_OnLostFocus(sender, e);
            }
        }

        /// <summary>
        /// Sliders ValueChanged event - to actualize the kon,koff and kD
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KdSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Every slider handler below only marks a pending change; the commit happens on
            // mouse-up or lost focus.
            _sliderValueChanged = true;
        }

        /// <summary>
        /// Sliders ValueChanged event - to actualize the kon,koff and kD
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KonSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        /// <summary>
        /// Sliders ValueChanged event - to actualize the kon,koff and kD
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KoffSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        private void KdSlider2_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        private void KonSlider2_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        private void KoffSlider2_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _sliderValueChanged = true;
        }

        #endregion

        #region Plot

        /// <summary>
        /// MouseDoubleClick event for the Association/Dissociation Plot
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LigandsTimeChartAssociationDissociationSecondary_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible)
                return;

            UndoZoom(LigandsTimeChartAssociationDissociationSecondary);
        }
        private void LigandsTimeChartAssociationDissociation_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible)
                return;

            UndoZoom(LigandsTimeChartAssociationDissociation);
        }

        /// <summary>
        /// Undo Zoom - used for the Dissociation/Association plot
        /// </summary>
        /// <param name="chart"></param>
        private static void UndoZoom(RadCartesianChart chart)
        {
            // A zoom of 1 by 1 with zero pan offset is the chart's full, unzoomed view.
            chart.Zoom = new Size(1, 1);
            chart.PanOffset = new Point(0, 0);
        }

        #endregion

        #region Regeneration

        /// <summary>
        /// Deselect All Electrodes
        /// </summary>
        private void DeselectAllElectrodes()
        {
            // First throws when no assay matches, unlike the FirstOrDefault lookups used
            // elsewhere. Each electrode becomes {0, 0}, the value that the filters in
            // electrodeAssociation_OnClick treat as "not selected".
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            kineticAssay.Electrode1 = new int[2];
            kineticAssay.Electrode2 = new int[2];
            kineticAssay.Electrode3 = new int[2];
            kineticAssay.Electrode4 = new int[2];
            kineticAssay.Electrode5 = new int[2];
            kineticAssay.Electrode6 = new int[2];
        }

        /// <summary>
        /// electrode Checkbox checked property - RegenerationTab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void electrodeAssociation_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            var checkBox = sender as System.Windows.Controls.CheckBox;
            if (checkBox == null)
                return;

            // Electrode1 to Electrode6 hold {electrodeNr, 0} while selected and {0, 0} otherwise,
            // and ElectrodeNr lists the selected pairs; this handler keeps both in step.
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            if (kineticAssay == null)
                return;
            int[] electrode = new int[2];
            // Unchecking the only remaining electrode is refused: its property is set back to {n,
            // 0} and ElectrodeNr is untouched. Example: with ElectrodeNr = [{3,0}], unchecking box
            // 3 restores Electrode3 to {3, 0} and returns.
            if (!checkBox.IsChecked.Value && kineticAssay.ElectrodeNr.Count == 1)
            {
                if (checkBox.Name.Contains("1"))
                {
                    kineticAssay.Electrode1 = new[] { 1, 0 };
                }
                else if (checkBox.Name.Contains("2"))
                {
                    kineticAssay.Electrode2 = new[] { 2, 0 };
                }
                else if (checkBox.Name.Contains("3"))
                {
                    kineticAssay.Electrode3 = new[] { 3, 0 };
                }
                else if (checkBox.Name.Contains("4"))
                {
                    kineticAssay.Electrode4 = new[] { 4, 0 };
                }
                else if (checkBox.Name.Contains("5"))
                {
                    kineticAssay.Electrode5 = new[] { 5, 0 };
                }
                else if (checkBox.Name.Contains("6"))
                {
                    kineticAssay.Electrode6 = new[] { 6, 0 };
                }
                return;
            }
            // The digits are tested in order 1 to 6 and the first one found in the check box name
            // wins; a name with no digit 1 to 6 falls back to electrode 1.
            var electrodeNr = 1;
            if (checkBox.Name.Contains("1")) 
                electrodeNr = 1;
            else if (checkBox.Name.Contains("2")) 
                electrodeNr = 2;
            else if (checkBox.Name.Contains("3")) 
                electrodeNr = 3;
            else if (checkBox.Name.Contains("4")) 
                electrodeNr = 4;
            else if (checkBox.Name.Contains("5")) 
                electrodeNr = 5;
            else if (checkBox.Name.Contains("6")) 
                electrodeNr = 6;

            // Checking an electrode replaces the whole selection, even an empty one. Only one
            // electrode is kept, as {electrodeNr, 0}.
            if (checkBox.IsChecked.Value)
            {
                // Example: ElectrodeNr = [{2,0},{4,0}], checking box 5 sets all six properties to
                // {0,0}, leaves ElectrodeNr = [{5,0}], and Electrode5 receives {5, 0} further
                // down.
                DeselectAllElectrodes();
                kineticAssay.ElectrodeNr.Clear();
                kineticAssay.ElectrodeNr.Add(new[] { electrodeNr, 0 });
                electrode = new[] { electrodeNr, 0 };
            }
            else
            {
                // Entries whose first value is this electrode are removed. Then, while no entry
                // with a nonzero first value names this electrode in its second slot, the first
                // {0, n} entry is removed as well, hence the break after one removal.
                for (var i = 0; i < kineticAssay.ElectrodeNr.Count; i++)
                {
                    if (kineticAssay.ElectrodeNr[i][0] == electrodeNr)
                    {
                        kineticAssay.ElectrodeNr.RemoveAt(i);
                    }
                    if (!kineticAssay.ElectrodeNr.Any(x => (x[0] != 0 && x[1] == electrodeNr)))
                    {
                        if (kineticAssay.ElectrodeNr.Any(x => (x[0] == 0 && x[1] == electrodeNr)))
                        {
                            foreach (var t in kineticAssay.ElectrodeNr)
                            {
                                if (t[0] == 0 && t[1] == electrodeNr)
                                {
                                    kineticAssay.ElectrodeNr.Remove(t);
                                    break;
                                }
                            }
                        }
                    }
                }
                // An unchecked electrode's property is reset to {0, 0}.
                electrode = new int[2];
            }
            if (checkBox.Name.Contains("1"))
            {
                kineticAssay.Electrode1 = electrode;
            }
            else if (checkBox.Name.Contains("2"))
            {
                kineticAssay.Electrode2 = electrode;
            }
            else if (checkBox.Name.Contains("3"))
            {
                kineticAssay.Electrode3 = electrode;
            }
            else if (checkBox.Name.Contains("4"))
            {
                kineticAssay.Electrode4 = electrode;
            }
            else if (checkBox.Name.Contains("5"))
            {
                kineticAssay.Electrode5 = electrode;
            }
            else if (checkBox.Name.Contains("6"))
            {
                kineticAssay.Electrode6 = electrode;
            }
            // ElectrodeNr is replaced by new list instances instead of edited in place, so the
            // property setter receives a different object; the second assignment also drops all
            // {0, 0} pairs.
            kineticAssay.ElectrodeNr = new List<int[]>(kineticAssay.ElectrodeNr);
            kineticAssay.ElectrodeNr = new List<int[]>(kineticAssay.ElectrodeNr.Where(x => x[0] != 0 || x[1] != 0));

            // The old value list gets the same {0, 0} filter so both sides of the undo entry are
            // in the same form.
            _oldElectrodeValue = new List<int[]>(_oldElectrodeValue.Where(x => x[0] != 0 || x[1] != 0));

            // Total time is recalculated before the undo entry is recorded, after the electrode
            // selection has been changed.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeElectrodeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedAssay, "Electrode", kineticAssay.ElectrodeNr, "listarrayint", _oldElectrodeValue);
        }

        #endregion

        /// <summary>
        /// Ensures a valid splitting factor and adds the edited ligand concentration to the collection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible)
                return;

            // First throws when no assay matches the selected name, and it runs before the click
            // count and file type are checked.
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            const int MINFACTOR = 1;
            // Only a single click is handled; the second press of a double click has ClickCount 2
            // and is skipped.
            if (e.ClickCount == 1)
            {
                if (assay != null && assay.Type == FileType.KineticFile)
                {
                    // Values below 1 are clamped to 1, for example 0 becomes 1, while larger
                    // factors stay as they are.
                    if (kineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor < MINFACTOR)
                    {
                        kineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor = MINFACTOR;
                    }

                    // This branch works on SelectedKineticAssay, which may differ from the assay
                    // found by name above. The edited concentration is appended only when it is
                    // non-null and every existing entry differs from it under !=, so the same
                    // value is not added twice.
                    if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit != null)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        {
                            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcentrationLigandCollection.Add(
                                new ConcentrationData
                                {
                                    ConcentrationWithUnit = MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit
                                });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// InfoButton Info for the Regeneration Tab - Pump Rate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowInfoTextPumpRate(object sender, RoutedEventArgs e)
        {
            // Static help text shown in a modal dialog with a single OK button; it does not read
            // or change the assay.
            string text =
                "During the association phase, the pump rate should be chosen high enough so the Kinetics are not limited by mass-transport (diffusion) of Analyte molecules to the sensor surface.\n" +
                "kon < 1E5 1/Ms -> flow rate 0 – 10 µl/min \n" +
                "kon ~ 1E6 1/Ms -> flow rate 10 – 100 µl/min\n" +
                "kon > 1E7 1/Ms -> flow rate >> 100 µl/min (switchSENSE: up to 4000 µl/min possible)\n\n" +
                "These are approximate values for switchSENSE surfaces, which are optimized with respect to very low nanolever densities (typically <1E10 nanolevers/cm^2), so that mass-transport effects during the association phase are minimal. Likewise, rebinding effects during the dissociation phase are usually negligible and can be avoided by applying low to moderate flow rates (1-10 µl/min)." +
                "Note that other biosensors usually feature 10 – 10,000x higher Ligand densities, which in turn necessitates higher flow rates to avoid mass-transport-limited Kinetics.";
            ModernDialog.ShowMessage(text, "Info", "OK");
        }

        /// <summary>
        /// InfoButton Info for the Regeneration Tab - Modes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowInfoTextRegenerationModes(object sender, RoutedEventArgs e)
        {
            // Static help text about the two regeneration modes, shown the same way as the pump
            // rate help.
            string text =
                "Regeneration between injections means that Analyte\nand Ligand are removed of the surface by a pH 13\nsolution and the surface is loaded with fresh Ligand\nprior to each anlyte injection.\n\n" +
                "No Regeneration between injections means that the\nanalyte is injected with increasing concentrations\nwithout removal of Analyte and Ligand. Less Ligand is\nneeded.";
            ModernDialog.ShowMessage(text, "Info", "OK");
        }

        private void TemperatureComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            // Each opening of the drop-down rebuilds the same seven fixed temperatures, so earlier
            // entries are discarded and not duplicated.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Clear();
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 10 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 20 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 25 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 30 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 37 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 40 });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 50 });
            // Assigning a new ObservableCollection with the same items hands the property setter a
            // different instance after the in-place additions.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection = new ObservableCollection<TemperatureData>(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.TemperatureCollection);
        }
        #endregion
        /// <summary>
        /// Updates UI and is visible used to update when new Plot was calculated in Background
        /// </summary>
        /// <param name="uiElement"></param>
        public static void Refresh(UIElement uiElement)
        {
            // Invoke blocks until the delegate runs at Render priority, so dispatcher work queued
            // at a higher priority, such as data binding, is processed first; this lets results
            // computed in the background reach the screen.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }

        private void UpdatePlotAndAutosampler(KineticAssay kineticAssay, bool updateExcitationPower = false)
        {
            // Looked up again by Name; when the assay is not in KineticAssayCollection the method
            // returns before recalculating anything.
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.FirstOrDefault(x => x.Name == kineticAssay.Name);
            if (selectedAssay == null)
                return;
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(kineticAssay);

            // The kit check ignores case through ToLower, and applies only when a secondary assay
            // exists.
            if (selectedAssay.SelectedKit.ToLower().Contains("capture") && kineticAssay.SecondaryKineticAssay != null)
            {
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(kineticAssay.SecondaryKineticAssay);
                // Samples with Type.Id 5 are removed before the secondary samples are appended, so
                // repeated calls do not pile up copies of those entries.
                kineticAssay.SampleList = new ObservableCollection<AssaySample>(kineticAssay.SampleList.Where(x => x.Type.Id != 5));
                foreach (var sample in kineticAssay.SecondaryKineticAssay.SampleList)
                {
                    kineticAssay.SampleList.Add(sample);
                }
            }

            // Vial filling runs after the sample lists are merged, so it sees the combined list
            // when the capture branch was taken.
            MainViewModel.VMProject.CmdFillVialsKinetic.Execute(selectedAssay);

            // Excitation power parameters are reset only when the caller asks for it; total time
            // is recalculated last, after the plots and vials.
            if (updateExcitationPower)
            {
                kineticAssay.SetExPoParametersForKinetics();
            }
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
    }
}
