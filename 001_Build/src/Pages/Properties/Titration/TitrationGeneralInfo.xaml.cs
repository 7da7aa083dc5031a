/*
 * Handles the user's edits on the titration general-info page and writes them into the assay
 * selected in MainViewModel.VMProject.ProjectSelection, which the handlers read afresh on each
 * event instead of keeping their own copy. Molecular weight, mg/ml concentration and stock
 * concentration are linked: editing the weight or mg/ml recomputes the stock, editing the stock
 * recomputes mg/ml, and each then reruns the ligand concentration plots, the vial filling and the
 * serial-dilution command. The temperature combo box shows a fixed preset list while its drop-down
 * is open and is cut back to the chosen entry when it closes, with _oldTemperature carrying the
 * earlier choice between those two events. The other handlers fill in default sample names, stop a
 * click from switching off a checked FPS toggle, rank the chosen ligand concentration and show
 * info dialogs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Build.Annotations;
using Build.Common;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.Titration
{
    public partial class TitrationGeneralInfo
    {
        public TitrationGeneralInfo()
        {
            // Builds the controls declared in XAML; the named elements used below, such as
            // TemperatureComboBox and FPSInfo, are assigned by this call.
            InitializeComponent();
        }

        /// <summary>
        /// Shows fixed help text about the analyte name and molecular weight in a dialog with one
        /// OK button; nothing in the assay changes.
        /// </summary>
        private void ShowInfoTextLigandAnalyte([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            const string text = "Specify here the name of the analyte as well as its molecular weight.\n\nIf you don't know the exact molecular weight, use an estimate.";
            const string caption = "Info";
            const string buttonText = "OK";

            ModernDialog.ShowMessage(text, caption, buttonText);
        }

        /// <summary>
        /// Commits the molecular weight when Return is released. A weight that parses is written
        /// through the binding, the stock concentration is recomputed from it, and the plots and
        /// vials are recalculated. Unlike the lost-focus path, this handler does not turn commas
        /// into dots itself and parses the text as it stands. Other keys, a hidden page or an assay
        /// that is not a titration leave everything unchanged.
        /// </summary>
        private void MolecularWeight_OnKeyUp([NotNull] object sender, [NotNull] KeyEventArgs e)
        {
            // Several handlers here return at once while the page is not visible, so events from a
            // hidden page change nothing in the selected assay.
            if (!IsVisible) return;
            if (e.Key != Key.Return) return;
            // The titration data and the generic assay are read separately: the type check and the
            // fallback weight come from the generic assay, while the stock and mg/ml values live
            // on the titration assay.
            TitrationAssay titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            // Only titration assays carry a molecular weight that drives the stock
            // concentration. Other assay types are left untouched.
            if (assay != null && assay.Type == Common.Enums.FileType.TitrationFile)
            {
                double temp;
                if (double.TryParse(((TextBox)e.Source).Text, out temp))
                {
                    // Only a weight that parses reaches the assay, through the box's binding.
                    ((TextBox)e.Source).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                    // Stock = mg/ml ÷ (1000 × weight), cut to one significant digit by the "0E+00"
                    // format: 1 mg/ml at a weight of 50000 gives 1 ÷ 50000000 = 2E-08.
                    // ConcentrationMgMl is converted with no parse check, so text in it that is
                    // not a number makes this line throw.
                    titrationAssay.StockConcentration = (Convert.ToDouble(titrationAssay.ConcentrationMgMl)/(1000*Convert.ToDouble(((TextBox)e.Source).Text))).ToString("0E+00");
                    // Automatic assays are recalculated through the project commands: the plot
                    // command runs twice, then vial filling. Manual assays call the helpers
                    // directly, filling vials from the manual volume, the volume without dead
                    // volume, the dead volume and the IsAutosampler48 flag.
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsAuto)
                    {
                        MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        MainViewModel.VMProject.CmdFillVialsTitration.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                    }
                    else
                    {
                        HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        HelperForFillVialsTitration.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                    }
                    // Runs after either recalculation branch, with an empty string as its
                    // parameter.
                    MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
                }
                else
                {
                    // A molecular weight that does not parse is not stored: the box shows the
                    // stored weight again, which the later conversions can read.
                    ((TextBox)e.Source).Text = assay.MolecularWeight;
                }
            }
        }

        /// <summary>
        /// Commits the molecular weight when the box loses focus. The steps match the Return path,
        /// but commas are first turned into dots, and an emptied box is handled separately.
        /// </summary>
        private void MolecularWeight_OnLostFocus([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            if (!IsVisible) return;
            TitrationAssay titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            if (assay != null && assay.Type == Common.Enums.FileType.TitrationFile)
            {
                // An empty box skips parsing and goes to the last branch, which puts the stored
                // weight back.
                if (!string.IsNullOrEmpty(((TextBox)e.Source).Text))
                {
                    ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
                    double temp;
                    if (double.TryParse(((TextBox)e.Source).Text, out temp))
                    {
                        // Only a weight that parses reaches the assay, through the box's binding; an
                        // emptied box is not written, so the branch below finds the stored weight.
                        ((TextBox)e.Source).GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                        // Same stock formula as MolecularWeight_OnKeyUp, using the text just
                        // written through the binding.
                        titrationAssay.StockConcentration = (Convert.ToDouble(titrationAssay.ConcentrationMgMl) / (1000 * Convert.ToDouble(((TextBox)e.Source).Text))).ToString("0E+00");
                        if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsAuto)
                        {
                            MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                            MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                            MainViewModel.VMProject.CmdFillVialsTitration.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        }
                        else
                        {
                            HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                            HelperForFillVialsTitration.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                        }
                        MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
                    }
                    else
                    {
                        // A weight that does not parse is not stored; the box shows the stored one again.
                        ((TextBox)e.Source).Text = assay.MolecularWeight;
                    }
                }
                else
                {
                    ((TextBox)e.Source).Text = assay.MolecularWeight;
                    titrationAssay.StockConcentration = (Convert.ToDouble(titrationAssay.ConcentrationMgMl) / (1000 * Convert.ToDouble(((TextBox)e.Source).Text))).ToString("0E+00");
                }
            }
        }

        /// <summary>
        /// Normalises free text typed into the temperature combo box. Commas become dots, a number
        /// is clamped to the 8–80 range and added as a new entry that becomes the selected
        /// temperature, and text that does not parse is replaced by 25.
        /// </summary>
        private void TemperatureComboBox_OnTextChanged([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            if (!IsVisible) return;
            if (TemperatureComboBox.Text != null)
            {
                ((Telerik.Windows.Controls.RadComboBox)e.Source).Text = ((Telerik.Windows.Controls.RadComboBox)e.Source).Text.Replace(",", ".");
                double myDouble;
                if (double.TryParse(TemperatureComboBox.Text, out myDouble))
                {
                    // Both bounds are tested against the parsed value, so 5 becomes "8" and 95
                    // becomes "80", while 8 and 80 pass unchanged.
                    if (myDouble < 8) TemperatureComboBox.Text = "8";
                    if (myDouble > 80) TemperatureComboBox.Text = "80";
                    // Each accepted change appends a fresh entry, so entries can build up until
                    // the drop-down handlers rebuild the collection.
                    var temperature = new TemperatureData { TemperatureWithUnit = TemperatureComboBox.Text };
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(temperature);
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature = temperature;
                }
                else
                {
                    // This includes the empty string, so clearing the box puts 25 back.
                    TemperatureComboBox.Text = "25";
                }
            }
        }

        /// <summary>
        /// Selected temperature saved when the drop-down opens.
        /// TemperatureComboBox_OnDropDownClosed restores it when the drop-down closes with nothing
        /// selected and null text.
        /// </summary>
        private TemperatureData _oldTemperature;
        /// <summary>
        /// While the drop-down is open, replaces the list with seven preset temperatures after
        /// saving the current selection.
        /// </summary>
        private void TemperatureComboBox_OnDropDownOpened([NotNull] object sender, [NotNull] EventArgs e)
        {
            if (!IsVisible) return;
            // Saved before Clear empties the list, so the choice that was in force when the
            // drop-down opened is still known when it closes.
            _oldTemperature = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Clear();
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 10 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 20 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 25 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 30 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 37 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 40 });
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(new TemperatureData { Temperature = 50 });
        }

        /// <summary>
        /// Cuts the list back when the drop-down closes. A picked temperature becomes the only
        /// entry. With no pick, null text restores the temperature saved on opening, and typed text
        /// is matched by value against the list or added as a new entry.
        /// </summary>
        private void TemperatureComboBox_OnDropDownClosed([NotNull] object sender, [NotNull] EventArgs e)
        {
            if (!IsVisible) return;
            if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature != null)
            {
                // Held in a local before Clear so it can be added back as the only entry and
                // selected again.
                TemperatureData temp = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature;
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Clear();
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(temp);
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature = temp;
            }
            else
            {
                // Falls back to _oldTemperature. That field keeps its earlier value, or null, if
                // the opening handler returned early while the page was hidden.
                if (TemperatureComboBox.Text == null)
                {
                    // Added only if absent, so the saved entry is never listed twice.
                    if (!MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Contains(_oldTemperature))
                    {
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(_oldTemperature);
                    }
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature = _oldTemperature;
                }
                else
                {
                    // The typed text is turned into a TemperatureData only to get its numeric
                    // Temperature for the comparison. Unlike the text-changed path, no 8–80 clamp
                    // is applied here.
                    var typed = new TemperatureData { TemperatureWithUnit = TemperatureComboBox.Text };
                    // Matching on Temperature rather than on the object means a typed value
                    // already in the list selects that entry instead of adding another;
                    // FirstOrDefault takes the first of equal values.
                    var temperature = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.FirstOrDefault(x => x.Temperature == typed.Temperature);
                    if (temperature == null)
                    {
                        temperature = typed;
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(temperature);
                    }
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature = temperature;
                }
            }
        }

        /// <summary>
        /// Shows fixed help text about the two measurement modes in a dialog with one OK button.
        /// </summary>
        private void ShowInfoTextFPS([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            const string text = "Choose between Molecular Dynamics and Proximity Sensing Mode.\n\nMolecular Dynamics\nIncludes electrical switching of nanolevers and provides dynamic response data (measurement of hydrodynamic friction).\n\nProximity Sensing\nHolds nanolevers in upward position only and provides fluorescence proximity data (measurement of changes to the molecular environment of the fluorophore).";
            const string caption = "Info";
            const string buttonText = "OK";

            ModernDialog.ShowMessage(text, caption, buttonText);
        }

        /// <summary>
        /// Filters keys in the temperature combo box and commits the text on Return. When the
        /// helper returns true, or the text already has more than four characters, the key is
        /// marked handled and the method stops. That early return also covers Return, so Return on
        /// a five-character text commits nothing here.
        /// </summary>
        private void TemperatureComboBox_OnKeyDown([NotNull] object sender, [NotNull] KeyEventArgs e)
        {

            if (!IsVisible) return;
            if (HelperForCheckUserInput.CheckCharIsValidForTemperatureField(e) || (((Telerik.Windows.Controls.RadComboBox)e.Source).Text != null && ((Telerik.Windows.Controls.RadComboBox)e.Source).Text.Count() > 4))
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Return)
            {
                // Focus moves to the FPSInfo element before the text is processed, which takes it
                // off the combo box.
                FPSInfo.Focus();
                if (TemperatureComboBox.Text != null)
                {
                    ((Telerik.Windows.Controls.RadComboBox)e.Source).Text = ((Telerik.Windows.Controls.RadComboBox)e.Source).Text.Replace(",", ".");
                    double myDouble;
                    if (double.TryParse(TemperatureComboBox.Text, out myDouble))
                    {
                        // Same clamp and fallback as TemperatureComboBox_OnTextChanged: below 8
                        // becomes 8, above 80 becomes 80, and text that does not parse becomes 25.
                        if (myDouble < 8) TemperatureComboBox.Text = "8";
                        if (myDouble > 80) TemperatureComboBox.Text = "80";
                        var temperature = new TemperatureData { TemperatureWithUnit = TemperatureComboBox.Text };
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TemperatureCollection.Add(temperature);
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTemperature = temperature;
                    }
                    else
                    {
                        TemperatureComboBox.Text = "25";
                    }
                }
            }
        }

        /// <summary>
        /// Ranks the chosen ligand concentration within the ascending list of offered
        /// concentrations, then recomputes the titration run time.
        /// </summary>
        private void ConcentrationLigandComboBox_OnDropDownClosed([NotNull] object sender, [NotNull] EventArgs e)
        {
            if (!IsVisible) return;
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
            // Sorting first makes the rank independent of list order. For entries 500, 100 and 250
            // the order is 100, 250, 500, so choosing 250 gives "Middle". The first test needs at
            // least one entry, and the later tests need three unless an earlier one matches. A
            // value that matches none leaves ConcentrationType as it was.
            var assayConcentrationList = titrationAssay.ConcentrationLigandCollection.OrderBy(x => x.Concentration).ToList();
            if (titrationAssay.SelectedConcentrationLigand == assayConcentrationList[0].Concentration)
            {
                titrationAssay.ConcentrationType = "Low";
            }
            else if (titrationAssay.SelectedConcentrationLigand == assayConcentrationList[1].Concentration)
            {
                titrationAssay.ConcentrationType = "Middle";
            }
            else if (titrationAssay.SelectedConcentrationLigand == assayConcentrationList[2].Concentration)
            {
                titrationAssay.ConcentrationType = "High";
            }


            // Run time is recalculated after ConcentrationType is set, and also when no rank
            // matched, from the selected assay, the selected chip and the whole selection.
            HelperForRunTime.GetRunTimeTitration(MainViewModel.VMProject.ProjectSelection.SelectedAssay, titrationAssay,
                MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
        }

        /// <summary>
        /// Shows fixed advice on the cNL concentration in a dialog with one OK button.
        /// </summary>
        private void ShowInfoConcentrationLigand([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            const string text = "It is recommended to use a cNL concentration of 500 nM.\nWhen working with lower cNL concentrations, the hybridization time \nis automatically increased to guarantee a completely functionalized surface.\n\nIf you're not sure about your cNL concentration or if your cNL is an RNA, select 100 nM.";
            const string caption = "Info";
            const string buttonText = "OK";

            ModernDialog.ShowMessage(text, caption, buttonText);
        }

        /// <summary>
        /// Filters molecular-weight keys and tidies the text on Return. The key is marked handled
        /// when the helper returns true or the text already has more than four characters. Unlike
        /// the temperature handler, the method does not return then, so Return still reaches the
        /// block below. There is no visibility or assay-type check here.
        /// </summary>
        private void MolecularWeight_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericField(e) || ((TextBox)e.Source).Text.Count() > 4) e.Handled = true;
            if (e.Key == Key.Return)
            {
                // An empty box gets the stored weight back before commas are turned into dots.
                if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight;
                }
                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            }
        }

        /// <summary>
        /// On Return, an empty ligand name in the assay becomes "Conjugate cNL". The test reads the
        /// assay property, not the box text.
        /// </summary>
        private void LigandNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = "Conjugate cNL";
                }
            }
        }

        /// <summary>
        /// Applies the same default ligand name as LigandNameKeyDown when the box loses focus.
        /// </summary>
        private void LigandNameLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.LigandSampleName = "Conjugate cNL";
            }
        }

        /// <summary>
        /// When the box loses focus, an empty analyte name in the assay becomes "Analyte"; the test
        /// reads the assay property.
        /// </summary>
        private void AnalyteLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName))
            {
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName = "Analyte";
            }
        }

        /// <summary>
        /// Applies the same default analyte name as AnalyteLostFocus when Return is pressed.
        /// </summary>
        private void AnalyteKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.AnalyteSampleName = "Analyte";
                }
            }
        }



        /// <summary>
        /// Swallows a left click on a toggle that is already checked, so a click can switch it on
        /// but not off. The null test and the two value tests together come to IsChecked being
        /// true.
        /// </summary>
        private void FpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var isChecked = (sender as ToggleButton).IsChecked;
            if (isChecked != null && (isChecked.Value && (bool)isChecked))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Applies the same rule to the other FPS toggle button.
        /// </summary>
        private void NoFpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var isChecked = (sender as ToggleButton).IsChecked;
            if (isChecked != null && (isChecked.Value && (bool)isChecked))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Records FPS as "Yes" on the titration assay whose Name equals the selected assay's name,
        /// found through TitrationAssayCollection rather than SelectedTitrationAssay. First throws
        /// if no assay matches, and takes the first one when names repeat.
        /// </summary>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            titrationAssay.SelectedFPS = "Yes";
        }

        /// <summary>
        /// Records "No" instead, with the same name lookup as ToggleButton_OnChecked.
        /// </summary>
        private void FpsToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            titrationAssay.SelectedFPS = "No";
        }

        /// <summary>
        /// Commits the mg/ml concentration when the box loses focus. Empty text takes the stored
        /// value and commas become dots. A number recomputes the stock and the dependent plots and
        /// vials, and at the end the box text is stored as ConcentrationMgMl.
        /// </summary>
        private void ConcentrationMgMl_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;
            }
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            double value;
            if (double.TryParse(((TextBox)e.Source).Text, out value))
            {
                // Stock = mg/ml ÷ (weight × 1000), using the value just parsed: 2.5 mg/ml at a
                // weight of 50000 gives 2.5 ÷ 50000000 = 5E-08. The stored molecular weight must
                // convert to a number.
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = (value / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight) * 1000)).ToString("0E+00");
                if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsAuto)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                    MainViewModel.VMProject.CmdFillVialsTitration.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                }
                else
                {
                    HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                    HelperForFillVialsTitration.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                }
                MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
            }
            else
            {
                // Text that does not parse is put back to the stored value, so the molecular
                // weight handlers that convert it later do not throw; the stock keeps its old value.
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;
            }
            // Runs on both paths after the recalculation above, so the assay receives either the
            // new value or the restored one.
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
        }

        /// <summary>
        /// Return-key version of ConcentrationMgMl_OnLostFocus, with the same steps but no
        /// visibility check. For any key, the helper's filter marks the key handled when it returns
        /// true.
        /// </summary>
        private void ConcentrationMgMl_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
                e.Handled = true;
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;
                }

                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
                double value;
                if (double.TryParse(((TextBox)e.Source).Text, out value))
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = (value / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight) * 1000)).ToString("0E+00");
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsAuto)
                    {
                        MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        MainViewModel.VMProject.CmdFillVialsTitration.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                    }
                    else
                    {
                        HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        HelperForFillVialsTitration.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                    }
                    MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
                }
                else
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl;
                }
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = ((TextBox)e.Source).Text;
            }
        }

        /// <summary>
        /// Commits a typed stock concentration and derives mg/ml from it, the reverse of the other
        /// handlers. Empty text takes the stored stock and commas become dots before parsing.
        /// </summary>
        private void StockConcentration_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible) return;
            if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
            {
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
            }
            ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
            double value;
            if (double.TryParse(((TextBox)e.Source).Text, out value))
            {
                // mg/ml = weight × 1000 × stock, taken from the typed value before rounding:
                // 4.2E-08 at a weight of 50000 gives about 2.1, while the stock itself is then
                // stored as "4E-08".
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight) * 1000 * value).ToString();
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = value.ToString("0E+00");
                if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsAuto)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                    MainViewModel.VMProject.CmdFillVialsTitration.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                }
                else
                {
                    HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                    HelperForFillVialsTitration.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                }
                MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
            }
            else
            {
                // Unparsable text is put back to the stored value, which the assay keeps (the box
                // does not write it); mg/ml and the plots are left as they were.
                ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
            }
        }

        /// <summary>
        /// Return-key version of StockConcentration_OnLostFocus, with the same steps but no
        /// visibility check.
        /// </summary>
        private void StockConcentration_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (HelperForCheckUserInput.CheckCharIsValidForNumericScientificField(e))
                e.Handled = true;
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(((TextBox)e.Source).Text))
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
                }
                ((TextBox)e.Source).Text = ((TextBox)e.Source).Text.Replace(",", ".");
                double value;
                if (double.TryParse(((TextBox)e.Source).Text, out value))
                {
                    // mg/ml is written before the stock is reformatted, so both come from the
                    // typed value and not from the rounded one.
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcentrationMgMl = (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedAssay.MolecularWeight) * 1000 * value).ToString();
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration = value.ToString("0E+00");
                    if (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IsAuto)
                    {
                        MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        MainViewModel.VMProject.CmdFillVialsTitration.Execute(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                    }
                    else
                    {
                        HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay);
                        HelperForFillVialsTitration.FillVialsManual(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ManualVolumeWithoutDeadVolume, MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                    }
                    MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
                }
                else
                {
                    ((TextBox)e.Source).Text = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.StockConcentration;
                }
            }
        }
    }
}
