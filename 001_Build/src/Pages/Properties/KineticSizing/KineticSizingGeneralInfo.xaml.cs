/*
 * Edits the general information of a kinetic sizing assay: analyte molecular weight, stock
 * concentration and its mg/ml twin, temperature, ligand concentration, kit, FPS mode and default
 * sample names. Every handler reads and writes the assays held in
 * MainViewModel.VMProject.ProjectSelection (SelectedKineticSizingAssay and SelectedAssay), and the
 * only page-level state is the temperature saved when its drop-down opens. The two concentrations
 * are tied by stock = mg/ml / (1000 × weight). Stock or mg/ml edits rerun the ligand time plots
 * and the vial filling, while weight edits recompute the stock and refill the vials. Auto mode
 * recalculates through the project's commands and manual mode through the helper methods;
 * temperature and FPS changes take the same path through AddBuffer when the temperature is not 25
 * and FPS is on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;

namespace Build.Pages.Properties.KineticSizing
{
    public partial class KineticSizingGeneralInfo
    {
        /// <summary>
        /// Selection saved when the temperature drop-down opens. The close handler puts it back
        /// when the drop-down closes with nothing selected and no typed text. It stays null until
        /// the drop-down has been opened once while the page is visible.
        /// </summary>
        private TemperatureData _oldTemperature;

        public KineticSizingGeneralInfo()
        {
            InitializeComponent();
        }

        #region INFO Button

        /// <summary>
        /// Shows a modal info dialog about the analyte name and weight; it reads and changes no
        /// assay state.
        /// </summary>
        private void ShowInfoTextLigandAnalyte(object sender, RoutedEventArgs e)
        {
            var content = "Specify here the name of the analyte as well as its molecular weight.\n\n" +
                          "If you don't know the exact molecular weight, use an estimate.";

            const string title = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(content, title, buttonText);
        }

        #endregion

        #region Text Boxes

        /// <summary>
        /// On Return, pushes the typed weight into the assay, recomputes the stock concentration
        /// from the mg/ml value and then refills the vials. When MolecularWeight_OnKeyDown is wired
        /// to the same box, it runs first for the same key, so an empty box has already been
        /// refilled with the stored weight and commas have become dots by the time this reads it.
        /// </summary>
        private void MolecularWeight_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Skipped while the page is not visible, so no assay state changes then.
            if (!IsVisible)
                return;

            if (e.Key != Key.Return)
                return;

            // The kinetic sizing assay receives the new stock, while the general assay holds the
            // weight and the type checked below.
            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;

            // Only kinetic sizing assays carry this molecular-weight-to-stock link; every other assay
            // type is ignored here.
            if (selectedAssay == null || selectedAssay.Type != FileType.KineticSizingFile)
                return;

            // The typed weight reaches the assay through the box's binding before it is read here.
            ((TextBox) e.Source).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            // The branch is chosen by whether the assay's stored weight parses, while the division
            // converts the box's own text. Example: 2 mg/ml and a weight of 40 give 2 / (1000 ×
            // 40) = 0.00005, stored as "5E-05".
            double d;
            if (double.TryParse(selectedAssay.MolecularWeight, out d))
            {
                // update stock conc.
                selectedKineticSizingAssay.StockConcentration =
                    (Convert.ToDouble(selectedKineticSizingAssay.ConcentrationMgMl) /
                     (1000*Convert.ToDouble(((TextBox) e.Source).Text))).ToString("0.##E+00");

                // Vials are refilled only when the fill command allows it for this assay; when
                // CanExecute is false, neither the auto nor the manual fill runs.
                if (MainViewModel.VMProject.CmdFillVialsKineticSizing.CanExecute(selectedKineticSizingAssay))
                {
                    // Auto mode fills through the project command. Manual mode passes the assay's
                    // manual volume, the volume without dead volume and the dead volume to the
                    // manual fill helper, together with the IsAutosampler48 flag and the chip.
                    if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsAuto)
                    {
                        if (
                            MainViewModel.VMProject.CmdFillVialsKineticSizing.CanExecute(
                                selectedKineticSizingAssay))
                        {
                            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(selectedKineticSizingAssay);
                        }
                    }
                    else
                        HelperForFillVialsKineticSizing.FillVialsManual(
                            selectedKineticSizingAssay.ManualVolume,
                            MainViewModel.VMProject.ProjectSelection.SelectedAssay, selectedKineticSizingAssay,
                            selectedKineticSizingAssay.ManualVolumeWithoutDeadVolume,
                            selectedKineticSizingAssay.ManualDeadVolume,
                            MainViewModel.VMProject.ProjectSelection.IsAutosampler48,
                            MainViewModel.VMProject.ProjectSelection.SelectedChip,
                            MainViewModel.VMProject.ProjectSelection);
                }
            }
            else
            {
                // A stored weight that does not parse is replaced with "0" in the assay, and the
                // stock concentration is left as it was.
                selectedAssay.MolecularWeight = "0";
            }
        }

        /// <summary>
        /// Runs the same recomputation as the Return path when the weight box loses focus, but
        /// cleans and parses the box text first. There are three outcomes: a parsable entry is
        /// committed and recalculated, an unparsable one is replaced by the stored weight, and an
        /// empty box is refilled from the stored weight with the stock recomputed from it.
        /// </summary>
        private void MolecularWeight_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;
            var selectedAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;

            if (selectedAssay == null || selectedAssay.Type != FileType.KineticSizingFile)
                return;

            // An entry such as "52,3" becomes "52.3" before it is parsed and committed.
            if (!string.IsNullOrEmpty(((TextBox) e.Source).Text))
            {
                ((TextBox) e.Source).Text = ((TextBox) e.Source).Text.Replace(",", ".");

                double d;
                if (double.TryParse(((TextBox) e.Source).Text, out d))
                {
                    // The typed weight reaches the assay through the box's binding only when it
                    // parses; an emptied box is not written, so the branch below finds the stored
                    // weight.
                    ((TextBox) e.Source).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

                    // update stock conc.
                    selectedKineticSizingAssay.StockConcentration =
                        (Convert.ToDouble(selectedKineticSizingAssay.ConcentrationMgMl) /
                         (1000*Convert.ToDouble(((TextBox) e.Source).Text))).ToString("0.##E+00");

                    // Vial filling follows the same CanExecute gate and auto/manual split as in
                    // the Return handler.
                    if (MainViewModel.VMProject.CmdFillVialsKineticSizing.CanExecute(selectedKineticSizingAssay))
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsAuto)
                        {
                            if (
                                MainViewModel.VMProject.CmdFillVialsKineticSizing.CanExecute(
                                    selectedKineticSizingAssay))
                            {
                                MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(selectedKineticSizingAssay);
                            }
                        }
                        else
                            HelperForFillVialsKineticSizing.FillVialsManual(
                                selectedKineticSizingAssay.ManualVolume,
                                MainViewModel.VMProject.ProjectSelection.SelectedAssay, selectedKineticSizingAssay,
                                selectedKineticSizingAssay.ManualVolumeWithoutDeadVolume,
                                selectedKineticSizingAssay.ManualDeadVolume,
                                MainViewModel.VMProject.ProjectSelection.IsAutosampler48,
                                MainViewModel.VMProject.ProjectSelection.SelectedChip,
                                MainViewModel.VMProject.ProjectSelection);
                    }
                }
                else
                {
                    // Text that does not parse (dots pass the key filter) is put back to the
                    // stored weight, which the assay keeps, as the stock boxes do.
                    ((TextBox) e.Source).Text = selectedAssay.MolecularWeight;
                }
            }
            else
            {
                ((TextBox) e.Source).Text = selectedAssay.MolecularWeight;

                // update stock conc.
                selectedKineticSizingAssay.StockConcentration =
                    (Convert.ToDouble(selectedKineticSizingAssay.ConcentrationMgMl)/
                     (1000*Convert.ToDouble(((TextBox) e.Source).Text))).ToString("0.##E+00");
            }
        }

        #endregion

        #region Temperature

        /// <summary>
        /// Cleans and clamps text typed into the temperature box, then adds it to
        /// TemperatureCollection as a new entry and selects it. Numbers below 8 are raised to 8 and
        /// numbers above 50 are lowered to 50: typing "5" stores "8" and typing "60" stores "50".
        /// Text that does not parse is replaced with "25", and the current selection stays.
        /// </summary>
        private void TemperatureComboBox_OnTextChanged(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            // A null text skips the whole handler, including the extra-buffer check.
            if (TemperatureComboBox.Text != null)
            {
                ((Telerik.Windows.Controls.RadComboBox) e.Source).Text =
                    ((Telerik.Windows.Controls.RadComboBox) e.Source).Text.Replace(",", ".");

                double d;
                if (double.TryParse(TemperatureComboBox.Text, out d))
                {
                    // Both limits are tested against the parsed number, so at most one of them
                    // rewrites the text; the new entry is built from the clamped text.
                    if (d < 8)
                        TemperatureComboBox.Text = "8";
                    if (d > 50)
                        TemperatureComboBox.Text = "50";

                    //User added number into combobox. Add it to the temperatureCollection
                    var typedTemperature = new TemperatureData { TemperatureWithUnit = TemperatureComboBox.Text };
                    // Each accepted text adds a new entry, even when an entry with the same text
                    // is already listed; the drop-down handlers rebuild the list later.
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(
                        typedTemperature);
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature =
                        typedTemperature;
                }
                else
                {
                    TemperatureComboBox.Text = "25";
                }

                // When the selected temperature is not 25 and SelectedFPS is "Yes", both
                // extra-buffer flags are set and the plots and vials are recalculated through
                // AddBuffer. The test reads SelectedTemperature, so after an unparsable entry it
                // checks the selection that was already there. This page only ever sets these
                // flags to true.
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature != null && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.Temperature != 25 && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedFPS == "Yes")
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferAssociation = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferDissociation = true;

                    AddBuffer();
                }
            }
        }

        /// <summary>
        /// Rebuilds the choice list each time the drop-down opens. The current selection is saved
        /// in _oldTemperature, then TemperatureCollection is emptied and refilled with seven
        /// presets from 10 to 50, all inside the 8–50 range that typed values are clamped to. Typed
        /// entries added earlier are dropped from the list here.
        /// </summary>
        private void TemperatureComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;

            // Saved before the list is cleared; the presets added next are new objects, so the
            // saved entry is no longer in the list afterwards.
            _oldTemperature = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature;

            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Clear();

            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData { TemperatureWithUnit = "10" });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData { TemperatureWithUnit = "20" });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData { TemperatureWithUnit = "25" });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData { TemperatureWithUnit = "30" });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData { TemperatureWithUnit = "37" });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData { TemperatureWithUnit = "40" });
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(new TemperatureData { TemperatureWithUnit = "50" });
        }

        /// <summary>
        /// Settles the selection when the drop-down closes and shrinks the list again. If an item
        /// is chosen, the list is reduced to that one item, which is assigned again as
        /// SelectedTemperature. If nothing is selected and there is no text, the saved
        /// _oldTemperature is restored. Otherwise the typed text is matched against the list by
        /// TemperatureWithUnit.
        /// </summary>
        private void TemperatureComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;

            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature != null)
            {
                // The selection is held in a local so that the same object is put back into the
                // emptied list and reassigned.
                var selectedTemperature =
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature;

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Clear();

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(
                    selectedTemperature);
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature =
                    selectedTemperature;
            }
            else if (TemperatureComboBox.Text == null)
            {
                // The list was rebuilt from new preset objects at open, so unless the collection's
                // equality check matches the saved entry to one of them, it is added back before
                // being selected.
                if (
                    !MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Contains(
                        _oldTemperature))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(
                        _oldTemperature);
                }
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature =
                    _oldTemperature;
            }
            else
            {
                // Typed text is neither cleaned nor clamped here. Example: with the presets
                // listed, typing "37" finds the existing "37" entry and selects it without adding
                // anything. Typing "33" adds a new entry, which First then returns.
                var typedTemperature = new TemperatureData { TemperatureWithUnit = TemperatureComboBox.Text };
                if (
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.All(
                        x => x.TemperatureWithUnit != typedTemperature.TemperatureWithUnit))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(
                        typedTemperature);
                }

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature =
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.First(
                        x => x.TemperatureWithUnit == typedTemperature.TemperatureWithUnit);
            }

            // Applies the same extra-buffer rule as the text handler, after whichever of the three
            // branches set the selection.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature != null && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.Temperature != 25 && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedFPS == "Yes")
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferAssociation = true;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferDissociation = true;

                AddBuffer();
            }
        }

        /// <summary>
        /// Filters keys in the temperature box. On Return it moves focus to FPSInfo and commits the
        /// text the same way as the text-changed handler. A key is swallowed when the input helper
        /// returns true for it, or once the text holds five or more characters; either way the
        /// method returns before the Return branch, so Return does nothing here at that length.
        /// </summary>
        private void TemperatureComboBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;

            //block faulty characters
            if (HelperForCheckUserInput.CheckCharIsValidForTemperatureField(e)
                || (((Telerik.Windows.Controls.RadComboBox) e.Source).Text != null &&
                    ((Telerik.Windows.Controls.RadComboBox) e.Source).Text.Count() > 4))
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Return)
            {
                // set focus to next element
                FPSInfo.Focus();

                if (TemperatureComboBox.Text != null)
                {
                    ((Telerik.Windows.Controls.RadComboBox) e.Source).Text =
                        ((Telerik.Windows.Controls.RadComboBox) e.Source).Text.Replace(",", ".");

                    double d;
                    if (double.TryParse(TemperatureComboBox.Text, out d))
                    {
                        // Applies the same 8–50 clamp and appends a new entry, as the text-changed
                        // handler does.
                        if (d < 8)
                            TemperatureComboBox.Text = "8";
                        if (d > 50)
                            TemperatureComboBox.Text = "50";

                        //User added number into combobox. Add it to the temperatureCollection
                        var typedTemperature = new TemperatureData { TemperatureWithUnit = TemperatureComboBox.Text };
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TemperatureCollection.Add(
                            typedTemperature);
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature =
                            typedTemperature;
                    }
                    else
                    {
                        // Unparsable text falls back to "25" without changing the selection.
                        TemperatureComboBox.Text = "25";
                    }

                    // Then applies the extra-buffer rule shared by all temperature handlers.
                    if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature != null && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.Temperature != 25 && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedFPS == "Yes")
                    {
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferAssociation = true;
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferDissociation = true;

                        AddBuffer();
                    }
                }
            }
        }

        #endregion

        #region Concentration Ligand

        /// <summary>
        /// Runs when the ligand concentration drop-down closes. It copies the edited choice into
        /// SelectedConcentrationLigand and classifies that value by its rank among the collection's
        /// values.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;

            var assay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;
            // The choice reaches SelectedConcentrationLigandEdit through the box's binding; the
            // script and the vials read it in nM as SelectedConcentrationLigand.
            assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;

            // Ligand concentrations are held in M, so they are taken in nM and sorted here. The
            // lowest maps to "Low", the second to "Middle" and the third to "High". A selection
            // that matches none of these leaves ConcentrationType unchanged.
            var values = assay.ConcentrationLigandCollection.Select(x => Math.Round(x.Concentration * 1e9, 6)).OrderBy(x => x).ToList();
            // Example: entries of 1E-08, 1E-07 and 5E-07 give 10, 100 and 500 after scaling; a
            // selection of 100 equals values[1] and sets "Middle". Rounding to six places strips
            // any floating-point residue the multiplication leaves, so equal values compare
            // exactly. Every index that is reached must exist: an empty collection throws at
            // values[0], and a selection missing from a two-entry list throws at values[2].
            if (assay.SelectedConcentrationLigand == values[0])
            {
                assay.ConcentrationType = "Low";
            }
            else if (assay.SelectedConcentrationLigand == values[1])
            {
                assay.ConcentrationType = "Middle";
            }
            else if (assay.SelectedConcentrationLigand == values[2])
            {
                assay.ConcentrationType = "High";
            }
        }

        /// <summary>
        /// Shows a modal info dialog about the recommended cNL concentration; no assay state is
        /// touched.
        /// </summary>
        private void ShowInfoConcentrationLigand(object sender, RoutedEventArgs e)
        {
            var content = "It is recommended to use a cNL concentration of 500 nM.\n" +
                          "When working with lower cNL concentrations, the hybridization time \n" +
                          "is automatically increased to guarantee a completely functionalized surface.\n\n" +

                          "If you're not sure about your cNL concentration or if your cNL is an RNA, " +
                          "select 100 nM.";

            const string title = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(content, title, buttonText);        
        }

        #endregion


        #region Kit

        /// <summary>
        /// Applies a kit choice. It finds the kinetic sizing assay whose Name equals the selected
        /// assay's name (First throws if none does), sets it up through
        /// KineticSizingSummary.SetUpKit, sets the regeneration flag and rebuilds the concentration
        /// lists. On the MPC481, MPC482 and MPC2482 chips it also switches the ligand tooltip and
        /// the default ligand name to match the kit.
        /// </summary>
        private void KitComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // The kit is set up as the summary's kit drop-down sets it up (a capture kit builds
            // the secondary assay that its script needs).
            KineticSizingSummary.SetUpKit(selectedKineticSizingAssay);

            // Every capture kit except "Sandwich Format" regenerates the surface.
            if (selectedKineticSizingAssay.SelectedKit != "Sandwich Format")
                selectedKineticSizingAssay.IsRegenerate = true;
            else
                selectedKineticSizingAssay.IsRegenerate = false;

            // The concentration lists are rebuilt on every kit change, on every chip.
            HelperForConcentrationCollections.UpdateConcentrationCollections(MainViewModel.VMProject.ProjectSelection);

            if (MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC481 || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC482 || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC2482)
            {
                // Only the two kits named here change the tooltip or the name; any other kit
                // leaves both as they are.
                if (selectedKineticSizingAssay.SelectedKit == "Conjugate Hybridization")
                {
                    // The tooltip is set on the last ligand vial only.
                    if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.VialParameters.Any(x => x.SelectedType == VialType.Ligand))
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay.VialParameters.Last(x => x.SelectedType == VialType.Ligand).ShowLigandTooltip = true;

                    // The name is swapped only while it still holds the other kit's default, so a
                    // ligand name the user typed is kept.
                    if (selectedKineticSizingAssay.LigandSampleName == "His-tagged protein")
                        selectedKineticSizingAssay.LigandSampleName = "Conjugate cNL";
                }
                else if (selectedKineticSizingAssay.SelectedKit == "Capture: His-tag")
                {
                    // The His-tag kit hides the tooltip on the last ligand vial again and restores
                    // its own default name.
                    if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.VialParameters.Any(x => x.SelectedType == VialType.Ligand))
                        MainViewModel.VMProject.ProjectSelection.SelectedAssay.VialParameters.Last(x => x.SelectedType == VialType.Ligand).ShowLigandTooltip = false;

                    if (selectedKineticSizingAssay.LigandSampleName == "Conjugate cNL")
                        selectedKineticSizingAssay.LigandSampleName = "His-tagged protein";
                }
            }
            

        }

        /// <summary>
        /// Shows a modal dialog describing the two FPS modes; it reads and changes nothing.
        /// </summary>
        private void ShowInfoTextFPS(object sender, RoutedEventArgs e)
        {
            var content = "Choose between Molecular Dynamics and Proximity Sensing Mode.\n\n" +
                          "Molecular Dynamics\n" +
                          "Includes electrical switching of nanolevers and provides dynamic response data (measurement of hydrodynamic friction).\n\n" +

                          "Proximity Sensing\n" +
                          "Holds nanolevers in upward position only and provides fluorescence proximity data " +
                          "(measurement of changes to the molecular environment of the fluorophore).";

            const string title = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(content, title, buttonText);
        }

        /// <summary>
        /// Shows a modal dialog about choosing a capture type; it reads and changes nothing.
        /// </summary>
        private void ShowInfoTextCapture(object sender, RoutedEventArgs e)
        {
            var content = "Select \"Covalent\" if your ligand is a nucleic acid (e.g. DNA or RNA) or covalently attached to a cNL.\n\n" +
                          "Select \"NTA\" if your ligand is a His-tagged protein.\n\n" +
                          "Select \"Sandwich\"  if you would like to build a sandwich assay and your ligand is already immobilized on the surface.";

            const string title = "Info";
            const string buttonText = "OK";
            ModernDialog.ShowMessage(content, title, buttonText);
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Recalculates after the extra-buffer flags have been set: ligand time plots first, then
        /// vial filling, then the serial dilution command with an empty parameter. In auto mode
        /// both steps go through the project commands, executed here without a CanExecute check. In
        /// manual mode the helpers are called directly with the assay's manual volumes, the
        /// IsAutosampler48 flag and the chip. Every caller sets AddExtraBufferAssociation and
        /// AddExtraBufferDissociation before calling it.
        /// </summary>
        void AddBuffer()
        {
            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;
            if (selectedKineticSizingAssay.IsAuto)
            {
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(selectedKineticSizingAssay);
                MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(selectedKineticSizingAssay);
            }
            else
            {
                HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(selectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                HelperForFillVialsKineticSizing.FillVialsManual(selectedKineticSizingAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, selectedKineticSizingAssay, selectedKineticSizingAssay.ManualVolumeWithoutDeadVolume, selectedKineticSizingAssay.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
            }
            MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
        }

        #endregion

        #region Text Boxes

        /// <summary>
        /// Filters keys in the weight box and, on Return, prepares the text for
        /// MolecularWeight_OnKeyUp: an empty box gets the stored weight and commas become dots. A
        /// key is swallowed when the input helper returns true or the text already has five or more
        /// characters. Unlike the temperature box, the method does not return there, so Return is
        /// still prepared at that length. It has no visibility check.
        /// </summary>
        private void MolecularWeight_OnKeyDown(object sender, KeyEventArgs e)
        {
            //block faulty characters
            if (HelperForCheckUserInput.CheckCharIsValidForNumericField(e)
                || ((TextBox)e.Source).Text.Count() > 4)
            {
                e.Handled = true;
            }

            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(((TextBox) e.Source).Text))
                {
                    ((TextBox) e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight;
                }

                ((TextBox) e.Source).Text = ((TextBox) e.Source).Text.Replace(",", ".");
            }
        }

        #endregion

        /// <summary>
        /// On Return with an empty ligand name, fills in the kit's default: "His-tagged protein"
        /// for the His-tag capture kit, and "Conjugate cNL" for any other kit. The test reads the
        /// assay's stored name, not the box text.
        /// </summary>
        private void LigandNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName))
            {
                // set default ligand name if textbox is empty
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedKit != "Capture: His-tag")
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = "Conjugate cNL";
                }
                else
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = "His-tagged protein";
                }
            }
        }

        /// <summary>
        /// Applies the same kit-dependent default as on Return when the box loses focus; a
        /// non-empty name is left untouched.
        /// </summary>
        private void LigandNameLostFocus(object sender, RoutedEventArgs e)
        {            
            // set default ligand name if textbox is empty
            if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName))
            {
                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedKit != "Capture: His-tag")
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = "Conjugate cNL";
                }
                else
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = "His-tagged protein";
                }
            }
        }

        /// <summary>
        /// Falls back to "Analyte" when the stored analyte name is empty as the box loses focus.
        /// </summary>
        private void AnalyteLostFocus(object sender, RoutedEventArgs e)
        {
            // set name to "Analyte" if textbox is empty
            if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName = "Analyte";
            }
        }

        /// <summary>
        /// Return variant of the same fallback; other keys pass through unchanged.
        /// </summary>
        private void AnalyteKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName))
            {
                // set name to "Analyte" if textbox is empty
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName = "Analyte";
            }
        }

        /// <summary>
        /// Switches the assay to FPS. It clears IsSizing and, when the selected temperature is not
        /// 25, sets both extra-buffer flags and recalculates. Unlike in the temperature handlers,
        /// no SelectedFPS test guards the buffer step. SelectedFPS becomes "Yes" only after
        /// AddBuffer has run, so the recalculation sees the earlier value.
        /// </summary>
        private void FpsToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            selectedKineticSizingAssay.IsSizing = false;

            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature != null && MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTemperature.Temperature != 25)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferAssociation = true;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.AddExtraBufferDissociation = true;

                AddBuffer();
            }

            selectedKineticSizingAssay.SelectedFPS = "Yes";
        }

        /// <summary>
        /// Sets SelectedFPS to "No" only; IsSizing and the extra-buffer flags keep whatever values
        /// they had.
        /// </summary>
        private void FpsToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            selectedKineticSizingAssay.SelectedFPS = "No";
        }

        /// <summary>
        /// Swallows a click on an already checked button, so a checked button cannot be turned off
        /// by clicking it. FpsToggleButton_OnPreviewMouseLeftButtonDown applies the same rule to
        /// the other button.
        /// </summary>
        private void NoFpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // prevent selecting a ToggleButton when IsChecked == true
            if ((sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked == true)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Once the FPS button is checked, a click on it is swallowed before the button sees it.
        /// </summary>
        private void FpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // prevent selecting a ToggleButton when IsChecked == true
            if ((sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked == true)
            {
                e.Handled = true;
            }
        }

        private void StockConcentration_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration;
            }

            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");

            double result;
            // The stock is reformatted with at most two decimals in the mantissa, so 1.234E-05 is
            // stored as "1.23E-05".
            if (double.TryParse(((TextBox)e.Source).Text, out result))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl =
                    (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight) * 1000 * result).ToString();

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration =
                    result.ToString("0.##E+00");
            }
            else
            {
                // Unparsable text is put back to the stored value, which the assay keeps (the box
                // does not write it). The plot and vial recalculation below still runs.
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration;
            }

            // The plots and vials are recalculated in every case, just as AddBuffer does, but
            // without touching the extra-buffer flags.
            if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsAuto)
            {
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
                MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
            }
            else
            {
                HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                HelperForFillVialsKineticSizing.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
            }
            MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
        }

        /// <summary>
        /// Return path of the stock box, with the same steps as on lost focus: refilling an empty
        /// box, replacing commas, deriving mg/ml, and recalculating for both parse outcomes. Keys
        /// that the scientific-number helper reports are swallowed. There is no length limit and no
        /// visibility check.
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
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration;
                }

                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");

                double result;
                if (double.TryParse(((TextBox)e.Source).Text, out result))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl =
                        (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight) * 1000 * result).ToString();

                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration =
                        result.ToString("0.##E+00");
                }
                else
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration;
                }

                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsAuto)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
                    MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
                }
                else
                {
                    HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                    HelperForFillVialsKineticSizing.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                }
                MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
            }
        }

        /// <summary>
        /// Commits the mg/ml box on lost focus and derives the stock: stock = mg/ml / (weight ×
        /// 1000). Example: 1.5 mg/ml with a weight of 150 gives 1.5 / 150000 = 1E-05. Unlike with
        /// the stock box, the plots and vials are recalculated only when the text parses.
        /// </summary>
        private void ConcentrationMgMl_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl;
            }

            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");

            double result;
            if (double.TryParse(((TextBox)e.Source).Text, out result))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration =
                    (result / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight) * 1000)).ToString("0.##E+00");

                if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsAuto)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
                    MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
                }
                else
                {
                    HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                    HelperForFillVialsKineticSizing.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                }
                MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
            }
            else
            {
                // Text that does not parse is put back to the stored value, so the molecular
                // weight handlers that convert it later do not throw; nothing is recalculated.
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl;
            }
            // The box text is written to ConcentrationMgMl in both branches: after a successful
            // parse it is the cleaned entry, otherwise it is the restored stored value, which
            // leaves ConcentrationMgMl unchanged.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
        }

        /// <summary>
        /// Return path of the mg/ml box, with the same steps as on lost focus. Keys that the
        /// scientific-number helper reports are swallowed, with no length limit and no visibility
        /// check.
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
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl;
                }

                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");

                double result;
                if (double.TryParse(((TextBox)e.Source).Text, out result))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.StockConcentration =
                        (result / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight) * 1000)).ToString("0.##E+00");

                    if (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.IsAuto)
                    {
                        MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
                        MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay);
                    }
                    else
                    {
                        HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                        HelperForFillVialsKineticSizing.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                    }
                    MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
                }
                else
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl;
                }
                // As on lost focus, the box text ends up in ConcentrationMgMl whichever branch
                // ran.
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
            }
        }
    }
}
