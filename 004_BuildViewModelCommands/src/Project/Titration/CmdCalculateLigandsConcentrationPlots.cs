/*
 * Builds the ligand concentration series and occupancy plots for a titration assay. Execute finds
 * the TitrationAssay matching the passed Assay by name and loads preset Kd, Kon and Koff for the
 * selected protein through ControlSettings. It then either runs the automatic path here or hands
 * the assay to HelperForCalculateLigandsConcentrationPlots. The automatic path builds a geometric
 * series centred on Kd, writes its range out as text and parses it back, and may cap the series at
 * the stock concentration and set warnings. It then derives an incubation time and two plots. Much
 * of this reads and writes MainViewModel's SelectedTitrationAssay rather than the assay found by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.Titration;
using Build.ViewModel;

namespace Build.ViewModel.Commands.Project.Titration
{
    /// <summary>
    /// WPF command whose parameter names the titration assay to compute; the target is looked up by
    /// that assay's name.
    /// </summary>
    public class CmdCalculateLigandsConcentrationPlots:ICommand
    {
        /// <summary>
        /// Enabled only when the parameter is an Assay of type TitrationFile; a null or differently
        /// typed parameter disables it.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            var assay = parameter as Assay;
            if (assay == null)
            {
                return false;
            }
            if (assay.Type != FileType.TitrationFile)
            {
                return false;
            }
            return true;
        }

        public void Execute(object parameter)
        {
            var assay = parameter as Assay;
            if (assay == null)
            {
                return;
            }
            if (assay.Type != FileType.TitrationFile)
            {
                return;
            }
            // The assay is matched by Name in the selection's collection. With duplicate names the
            // first match is used, and no match ends the command silently.
            var titrationAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x => x.Name == assay.Name);
            if (titrationAssay == null)
            {
                return;
            }
            // IsManualCalc is captured before ControlSettings and written back after it, so the
            // value in effect afterwards is the one held before the preset step.
            bool isManualCalc = titrationAssay.IsManualCalc;

            // ControlSettings writes the presets into SelectedTitrationAssay, which is the same
            // object as titrationAssay only when the selected assay is the one found by name.
            ControlSettings();
            titrationAssay.IsManualCalc = isManualCalc;
            if (titrationAssay.IsAuto)
            {
                CalculateLigandsConcentrationPlotsAuto(titrationAssay);
                // The samples that the script reads follow the series, as the manual helper's do.
                titrationAssay.UpdateEverything();
            }
            else
            {
                // Non-automatic assays go to the shared helper instead of the series built here.
                HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(titrationAssay);
            }
        }

        /// <summary>
        /// Produces the series, warnings, incubation time and plots for an automatic assay. With
        /// IsAuto false the series stays empty and nothing below changes.
        /// </summary>
        private void CalculateLigandsConcentrationPlotsAuto(TitrationAssay titrationAssay)
        {
            double concentrationFactor = 0;
            List<double> concentrations = new List<double>(); ;
            if (titrationAssay.IsAuto)
            {
                // Any spacing other than 5, 7 or 9 is reset to 7, so one of the three series below
                // is always built.
                if (titrationAssay.ConcentrationSpacing != 5 && titrationAssay.ConcentrationSpacing != 7 && titrationAssay.ConcentrationSpacing != 9)
                {
                    titrationAssay.ConcentrationSpacing = 7;
                }
                if (titrationAssay.ConcentrationSpacing == 5)
                {
                    // The spacing is the point count: Kd times the factor raised to -n through n,
                    // so Kd sits in the middle. Example: Kd 1e-6 with spacing 7 and factor 3 runs
                    // from 1e-6 / 27, about 3.7e-8, up to 2.7e-5.
                    concentrationFactor = 5;
                    concentrations.Clear();
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, -2));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, -1));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 0));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 1));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 2));
                }
                else if (titrationAssay.ConcentrationSpacing == 7)
                {
                    concentrationFactor = 3;
                    concentrations.Clear();
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, -3));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, -2));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, -1));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 0));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 1));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 2));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 3));
                }
                else if (titrationAssay.ConcentrationSpacing == 9)
                {
                    concentrationFactor = 2.5;
                    concentrations.Clear();
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, -4));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, -3));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, -2));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, -1));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 0));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 1));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 2));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 3));
                    concentrations.Add(titrationAssay.Kd * Math.Pow(concentrationFactor, 4));
                }
                // The range goes out as two-digit scientific text, "3.7E-08" and "2.7E-05" for the
                // example above. It is written to SelectedTitrationAssay and read back from
                // titrationAssay below, so the parsed Chigh carries only that rounding; ConcFactor
                // and ConcNumber use the current culture.
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Clow = concentrations.Min().ToString("0.0E+00",CultureInfo.InvariantCulture);
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Chigh = concentrations.Max().ToString("0.0E+00", CultureInfo.InvariantCulture);
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcFactor = concentrationFactor.ToString();
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.ConcNumber = concentrations.Count.ToString();

                //Calculation of the Concentration range
                double concNumber;
                double concCHigh;
                double concFactor;
                double stockConcentration;
                // The assay shows Chigh, like the other values, in the current culture, so all are
                // parsed with the current culture.
                if (Double.TryParse(titrationAssay.ConcNumber, out concNumber) && Double.TryParse(titrationAssay.Chigh, out concCHigh) && Double.TryParse(titrationAssay.ConcFactor, out concFactor))
                {
                    // The rebuild runs only when a nonzero Chigh exceeds a parsable stock
                    // concentration and the factor is above 1. Otherwise the spacing series is
                    // kept and none of the warnings below are touched, so they keep their earlier
                    // text.
                    if (concCHigh!=0 && concFactor>1 && Double.TryParse(titrationAssay.StockConcentration, out stockConcentration) && concCHigh>stockConcentration)
                    {
                        concCHigh = stockConcentration;
                        titrationAssay.Chigh = titrationAssay.StockConcentration;
                        concentrations.Clear();
                        // Rebuilds concNumber points that end at the stock concentration and fall
                        // by concFactor per step. Example: stock 1e-5, factor 3 and 7 points run
                        // from 1e-5 / 729, about 1.4e-8, up to 1e-5.
                        for (int i = 1; i <= concNumber; i++)
                        {
                            concentrations.Add(concCHigh * Math.Pow(concFactor, -concNumber + i));
                        }

                        if (concentrations.Count > 0)
                        {
                            // concentrations[0] is the lowest point because the series is built in
                            // ascending order.
                            if (concentrations[0] > titrationAssay.Kd / 10.0)
                            {
                                titrationAssay.CLowWarning = "lowest concentration is higher than KD/10";
                            }
                            else
                            {
                                titrationAssay.CLowWarning = "";
                            }
                            // Counts points strictly between Kd/10 and Kd*10. With Kd 1e-6 and the
                            // stock example, 1.2e-7, 3.7e-7, 1.1e-6 and 3.3e-6 fall inside while
                            // 1e-5 sits on the bound, so four points clear the warning. No point
                            // inside the window also leaves the warning empty.
                            if (concentrations.Any(x => x > titrationAssay.Kd / 10.0 && x < titrationAssay.Kd * 10.0))
                            {
                                if (concentrations.Count(x => x > titrationAssay.Kd / 10.0 && x < titrationAssay.Kd * 10.0) < 4)
                                {
                                    titrationAssay.CPointsWarning = "less than 4 points are within KD/10 and KD*10";
                                }
                                else
                                {
                                    titrationAssay.CPointsWarning = "";
                                }
                            }
                            else
                            {
                                titrationAssay.CPointsWarning = "";
                            }
                            if (concentrations.Max() > 10.0)
                            {
                                // FindIndex gives the count of points below 10, and the series is
                                // rebuilt to end at the last of them, which reproduces those same
                                // points. Example: stock 100 with factor 3 and 7 points gives
                                // 0.14, 0.41, 1.2, 3.7, 11, 33 and 100; the index is 4, so four
                                // points up to 3.7 are kept.
                                concNumber = concentrations.FindIndex(x => x >= 10.0);
                                // With zero or one point below 10 the series is left as it is, but
                                // the warning text and ConcNumber are still set.
                                if (concNumber > 1)
                                {
                                    concCHigh = concentrations[(int)concNumber - 1];
                                    concentrations.Clear();
                                    for (int i = 1; i <= concNumber; i++)
                                    {
                                        // This rebuild ends at concCHigh, the highest point below
                                        // 10 M.
                                        concentrations.Add(concCHigh * Math.Pow(concFactor, -concNumber + i));
                                    }
                                }
                                titrationAssay.CHighWarning = "The concentration cannot be larger 10M.";  
                                titrationAssay.WarningMessage3 = "";  
                                titrationAssay.ConcNumber = concentrations.Count.ToString();
                            }
                            else
                            {
                                titrationAssay.CHighWarning = "";
                            }
                            // Clow is refreshed from the possibly shortened series, while Chigh
                            // keeps the stock text.
                            titrationAssay.Clow = concentrations.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);

                            // This check runs last and sets CHighWarning in both cases, so it
                            // decides the final text of that field.
                            if (concentrations.Max() < titrationAssay.Kd * 10.0)
                            {
                                titrationAssay.CHighWarning = "highest concentration is lower than KD*10";
                            }
                            else
                            {
                                titrationAssay.CHighWarning = "";
                            }
                        }
                    }
                    
                }
            }
            if (concentrations.Any())
            {
                // The time to equilibrium is about 3 / (Kon * Cmin + Koff) seconds, divided by 60
                // to give minutes. Example: Kon 1.2e7, Cmin 1e-9 and Koff 0.061 give 3 / 0.073,
                // about 41 s, shown as 0.7; never less than the 10 s the assay accepts.
                MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IncubationTime = Math.Max(TitrationAssay.TEN_SECONDS_IN_MINUTES, Convert.ToDouble(((3 / (Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kon) * concentrations.Min() + Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Koff)))/60).ToString("0.#")));
                
                
            }
            // Both plots need at least two points; a single point leaves the existing plots in
            // place.
            if (concentrations.Count() > 1)
            {
                LigandsConcentrationPlot ligandsConcentrationPlot = new LigandsConcentrationPlot();

                for (int i = 0; i < concentrations.Count(); i++)
                {
                    LigandsConcentrationItem ligandsConcentrationItem = new LigandsConcentrationItem();
                    ligandsConcentrationItem.Concentration = concentrations[i];
                    // Percentage bound, C / (Kd + C) * 100: 50 at C = Kd, and 90 at C = 9 * Kd.
                    ligandsConcentrationItem.Ligands = concentrations[i]/(titrationAssay.Kd + concentrations[i])*100.0;
                    ligandsConcentrationPlot.LigandsConcentrationList.Add(ligandsConcentrationItem);
                }
                titrationAssay.LigandsConcentrationPlotList = ligandsConcentrationPlot;

                // The smooth line samples the same range in 10000 equal linear steps, starting
                // from the first and lowest point. The step > 0 test keeps the loop from running
                // when both ends are equal.
                LigandsConcentrationPlot ligandsConcentrationPlotLine = new LigandsConcentrationPlot();
                double index2 = concentrations.First();
                double maxX = concentrations.Last();
                double step1 = (maxX - index2) / 10000.0;
                while (step1 > 0 && index2 <= maxX)
                {
                    LigandsConcentrationItem ligandsConcentrationItem = new LigandsConcentrationItem();
                    ligandsConcentrationItem.Concentration = index2;
                    ligandsConcentrationItem.Ligands = index2 / (titrationAssay.Kd + index2) * 100.0;
                    ligandsConcentrationPlotLine.LigandsConcentrationList.Add(ligandsConcentrationItem);
                    index2 += step1;
                }
                titrationAssay.LigandsConcentrationPlotLine = ligandsConcentrationPlotLine;
                if (titrationAssay.LigandsConcentrationPlotList.LigandsConcentrationList.Count > 0)
                {
                    // MaxX is the last and therefore highest point of the series.
                    titrationAssay.MaxX = titrationAssay.LigandsConcentrationPlotList.LigandsConcentrationList.Last().Concentration;
                }
            }
        }

        /// <summary>
        /// Loads Kd, Kon and Koff for the selected preset label; a label that matches no case
        /// leaves the three values unchanged. In every preset Kd equals Koff / Kon, for example
        /// 0.061 / 12000000, about 5.08e-9.
        /// </summary>
        private void ControlSettings()
        {
            // Matching is on the whole label text, so a label must agree character for character,
            // spaces included.
            switch (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedProtein)
            {
                case "Kd =   5 nM | Pol 1(KF) – DNA       | DNA binding protein: DNA polymerase 1 binding to dsDNA":
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kd = 0.00000000508;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kon = 12000000;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Koff = 0.061;
                }
                    break;
                case "Kd =  25 nM | Acetazolamide – CAII  | Strong interaction of a small molecule with a protein (carbonic anhydrase)":
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kd = 0.0000000263;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kon = 3000000;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Koff = 0.079;
                }
                    break;
                case "Kd =   1 µM | Furosemide – CAII     | Moderate interaction of a small molecule with a protein (carbonic anhydrase)":
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kd = 0.000000968;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kon = 63000;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Koff = 0.061;
                }
                    break;
                case "Kd =  50 µM | Sulpiride – CAII      | Weak interaction of a small molecule with a protein (carbonic anhydrase)":
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kd = 0.0000475;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kon = 8000;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Koff = 0.38;
                }
                    break;
                case "Kd =  10 µM | Ca2+ – Calmodulin     | Binding of calcium ion to a protein":
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kd = 0.00000833;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kon = 60000000;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Koff = 500;
                }
                    break;
                case "Kd =   1 mM | O2 – Myoglobin        | Interaction of oxygen with a protein":
                {
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kd = 0.00065;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kon = 20000;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Koff = 13;
                }
                    break;
            }
        }

        /// <summary>
        /// Handlers are only stored in this field; unlike the kinetic sizing command, this event is
        /// not tied to CommandManager.RequerySuggested.
        /// </summary>
        private EventHandler _canExecuteChanged;
        public event EventHandler CanExecuteChanged
        {
            add { _canExecuteChanged += value; }
            remove { _canExecuteChanged -= value; }
        }
    }
}
