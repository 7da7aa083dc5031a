/*
 * Simulates binding curves for the selected kinetic assay and stores them on it for plotting.
 * Execute first loads preset Kd, Kon and Koff through ControlSettings. When Kd matches Koff/Kon,
 * it picks a concentration series, either automatically from a spacing choice or manually from
 * Chigh, factor and count. It builds an association curve and a following dissociation curve for
 * each concentration, then picks a second series for an equilibrium plot of percent bound against
 * concentration. All state is read from and written to
 * MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, and one list, values11, carries
 * the first series into the time plots before being overwritten by the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Build.Common.PropertyClasses.Project.Kinetics;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses;
using System.Windows.Forms;
using System.Globalization;

namespace Build.ViewModel.Commands.Project.Kinetics
{
    public class CmdCalculateLigandsTimePlots : ICommand
    {
        #region Implementation of ICommand

        /// <summary>
        /// Always enabled; Execute works on the currently selected kinetic assay and ignores the
        /// parameter.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Results are not returned; warnings, times, concentration strings and plot lists are
        /// written back onto the selected assay.
        /// </summary>
        public void Execute(object parameter)
        {
            // The two manual flags are read before ControlSettings and written back after it, so
            // they end with the values they had on entry, whatever happens while Kd, Kon and Koff
            // are assigned.
            var isMan = (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).IsManualCalc;
            var isMan2 = (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).IsManualCalc2;
            // ControlSettings must run first, because every calculation below reads the Kd, Kon
            // and Koff it may set from the selected protein.
            ControlSettings();
            (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).IsManualCalc = isMan;
            (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).IsManualCalc2 = isMan2;

            //Wireing depending on Kd
            if (Math.Abs((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd - (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff / (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kon) < 0.001)
            {
                #region Settings

                // Everything below runs only when Kd and Koff/Kon differ by less than 0.001 in
                // absolute terms, for example 5.0e-5 / 4.0e4 = 1.25e-9. numFactor1 holds the ratio
                // between neighbouring concentrations and ends up in ConcFactor or ConcFactor2.
                double numFactor1 = 0;

                // values11 first holds the concentration series for the time plots, ascending
                // whenever its factor exceeds 1, and is reused later for the equilibrium series.
                var values11 = new List<double>();

                // ConcLow = 1/(100·Kon) separates two regimes. For Kon = 4.0e4 it is 2.5e-7, above
                // Kd = 1.25e-9, so the association time is a fixed 300 s. For Kon = 6.0e7 it is
                // about 1.7e-10, below Kd = 8.33e-6, so the time becomes 1/Koff = 1/500 = 0.002 s.
                double ConcLow = 1 / (100.0 * (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kon);

                double timeAssociationStep2 = 0;

                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.PrimaryScreen;
                // The screen width in pixels sets the sampling step, so each curve gets about half
                // as many points as the primary screen has pixel columns.
                int screenWidth = screen.Bounds.Width;


                if (ConcLow >= (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd)
                {
                    timeAssociationStep2 = 300;
                }
                else
                {
                    timeAssociationStep2 = 1.0 / (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff;
                }

                // Short association times set the warning; otherwise it is cleared, so an earlier
                // warning does not linger.
                if (timeAssociationStep2 < 5)
                {
                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).WarningMessage = "switchSENSE® works best with association times > 5s";
                }
                else
                {
                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).WarningMessage = "";
                }

                (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).TimeTotalAssociation = timeAssociationStep2.ToString();

                #endregion
                #region Autocalc (ComboBox)

                // In the automatic series, ConcentrationSpacing is the number of points (3, 4 or
                // 5) and picks the factor (3, 2.5 or 2). LigantsTimePlotList is cleared before the
                // new curves are added.
                if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).IsAuto)
                {
                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).LigantsTimePlotList.Clear();

                    if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationSpacing == 3)
                    {
                        // When ConcLow is at or above Kd, the series is placed around ConcLow;
                        // otherwise it starts at Kd and climbs. With ConcLow = 2.5e-7 the
                        // three-point series is 8.3e-8, 2.5e-7 and 7.5e-7.
                        if (ConcLow >= (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd)
                        {
                            numFactor1 = 3;

                            values11.Clear();
                            values11.Add(ConcLow * Math.Pow(numFactor1, -1));
                            values11.Add(ConcLow * Math.Pow(numFactor1, 0));
                            values11.Add(ConcLow * Math.Pow(numFactor1, 1));
                        }
                        else
                        {
                            numFactor1 = 3;

                            values11.Clear();
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 0));
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 1));
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 2));
                        }
                    }
                    else if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationSpacing == 4)
                    {
                        if (ConcLow >= (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd)
                        {
                            numFactor1 = 2.5;

                            values11.Clear();
                            values11.Add(ConcLow * Math.Pow(numFactor1, -2));
                            values11.Add(ConcLow * Math.Pow(numFactor1, -1));
                            values11.Add(ConcLow * Math.Pow(numFactor1, 0));
                            values11.Add(ConcLow * Math.Pow(numFactor1, 1));
                        }
                        else
                        {
                            numFactor1 = 2.5;

                            values11.Clear();
                            // For example, Kd = 5.08e-9 with Kon = 1.2e7 gives ConcLow ≈ 8.3e-10,
                            // below Kd, so the series is 5.08e-9, 1.27e-8, 3.18e-8 and 7.94e-8.
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 0));
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 1));
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 2));
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 3));
                        }
                    }
                    else if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationSpacing == 5)
                    {
                        if (ConcLow >= (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd)
                        {
                            numFactor1 = 2;

                            values11.Clear();
                            values11.Add(ConcLow * Math.Pow(numFactor1, -2));
                            values11.Add(ConcLow * Math.Pow(numFactor1, -1));
                            values11.Add(ConcLow * Math.Pow(numFactor1, 0));
                            values11.Add(ConcLow * Math.Pow(numFactor1, 1));
                            values11.Add(ConcLow * Math.Pow(numFactor1, 2));
                        }
                        else
                        {
                            numFactor1 = 2;

                            values11.Clear();
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 0));
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 1));
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 2));
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 3));
                            values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 4));
                        }
                    }

                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Clow = values11.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);
                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Chigh = values11.Max().ToString("0.0E+00", CultureInfo.InvariantCulture);

                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcFactor = numFactor1.ToString();
                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcNumber = values11.Count.ToString();
                }
                    #endregion
                //Own values
                else if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).IsManualCalc)
                {
                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).LigantsTimePlotList.Clear();

                    #region Calc Values

                    // The first manual series is built from the ConcNumber, Chigh and ConcFactor
                    // text fields, and only Clow and, after capping, ConcNumber are written back.
                    values11.Clear();

                    int m;
                    double a;
                    double f;
                    // The manual series is a*f^(i-m) for i = 1..m, so the last value equals Chigh
                    // and each earlier value is divided by f. For example, m = 4, a = 1e-6 and f =
                    // 2 give 1.25e-7, 2.5e-7, 5e-7 and 1e-6. Chigh is read in invariant format
                    // first, then in the current culture; the other fields use the current culture.
                    // If any field fails to parse, values11 stays empty and no curves are drawn.
                    if ((int.TryParse((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcNumber, out m)) &&
                    (double.TryParse((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Chigh, NumberStyles.Float, CultureInfo.InvariantCulture, out a) ||
                     double.TryParse((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Chigh, out a)) &&
                    (double.TryParse((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcFactor, out f)))
                    {
                        for (int i = 1; i <= m; i++)
                        {
                            values11.Add(a * Math.Pow(f, -m + i));
                        }

                        if (values11.Count > 0)
                        {
                            // When any value exceeds 10, m becomes the number of values below 10.
                            // The series is rebuilt from those values only when that m is above 1,
                            // and the new m is written back to ConcNumber.
                            if (values11.Max() > 10)
                            {
                                // Max above 10 guarantees a value of at least 10, so FindIndex
                                // does not return -1 here. For example, m = 5, a = 100 and f = 10
                                // give 0.01, 0.1, 1, 10 and 100; the first value at or above 10 is
                                // at index 3, so m = 3.
                                m = values11.FindIndex(x => x >= 10);

                                // When the first value is already at least 10 (m = 0) or only one
                                // value lies below 10 (m = 1), the series is kept unchanged, but
                                // ConcNumber is still rewritten to m.
                                if (m > 1)
                                {
                                    // The largest value below 10 becomes the new top, so m = 3
                                    // with a = 1 rebuilds the series as 0.01, 0.1 and 1.
                                    a = values11[m - 1];
                                    values11.Clear();

                                    for (int i = 1; i <= m; i++)
                                    {
                                        values11.Add(a * Math.Pow(f, -m + i));
                                    }
                                }

                                (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CHighWarning = "The concentration cannot be larger 10M.";
                                (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).WarningMessage = "";

                                (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).WarningMessage2 = "";

                                (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcNumber = m.ToString("0", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CHighWarning = "";
                            }

                            (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Clow = values11.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);
                        }
                    }

                    #endregion
                }

                // One LigandsTimePlot is built per concentration in values11, and an empty series
                // adds no curves.
                for (int y = 0; y < values11.Count; y++)
                {
                    // exponent2 is the negative observed rate, -(Kon·c + Koff). The association
                    // curve is c/(c + Kd)·(1 - e^(exponent2·t))·100, the percent bound rising
                    // towards the equilibrium level c/(c + Kd).
                    var exponent2 = -((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kon * values11[y] + (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff);

                    var ligandsSimulationAssociation = new LigandsTimePlot();

                    ligandsSimulationAssociation.Concentration = values11[y].ToString("0.0E+00", CultureInfo.InvariantCulture);


                    // GetColor receives the index, so the colour follows the position of the
                    // concentration in values11, not its value.
                    ligandsSimulationAssociation.ColorForOverlayAss = ColorsPaletteForOverlay.GetColor(y);

                    //--> if colors should be same in association and dissociation
                    ligandsSimulationAssociation.ColorForOverlayDis = ColorsPaletteForOverlay.GetColor(y);

                    double xTime1 = 0;

                    // The step is 2·total/screenWidth, so about screenWidth/2 points are sampled.
                    // For 300 s on a 1920-pixel screen the step is 0.3125 s and the loop adds 960
                    // points.
                    double incrementStepCount = 2 * (timeAssociationStep2 / screenWidth);

                    // xTime1 and currentIncrementedTime advance together, and the loop stops
                    // before reaching the total, so the last sample lies within one step below it.
                    for (double currentIncrementedTime = 0; currentIncrementedTime < timeAssociationStep2;)
                    {
                        var x = new LigantsTimeItem();

                        x.Time = xTime1;
                        x.Ligands = values11[y] / (values11[y] + (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd) * (1 - Math.Exp(exponent2 * xTime1)) * 100;

                        ligandsSimulationAssociation.LigantsTimeListAss.Add(x);

                        xTime1 += incrementStepCount;
                        currentIncrementedTime += incrementStepCount;
                    }

                    // The last association sample supplies the start time and the starting percent
                    // of the dissociation curve, so the two parts join.
                    var actLigAss = ligandsSimulationAssociation.LigantsTimeListAss.Last().Time;
                    var xLig = ligandsSimulationAssociation.LigantsTimeListAss.Last().Ligands;

                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).WarningMessage2 = "";
                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Mark2 = "";

                    // The dissociation time depends only on Koff, so each concentration gets the
                    // same total and the same step.
                    double timeDissociationStep2;

                    #region workaround

                    // The first candidate is t1 = 4/(1 + (1500·Koff)^-0.75)/Koff, used when it is
                    // under 6 h (21,600 s). For Koff = 5.0e-5, (0.075)^-0.75 ≈ 6.98, so t1 ≈
                    // 4/7.98/5.0e-5 ≈ 10,000 s.
                    if ((4.0 / (1 + Math.Pow(1500 * (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff, -0.75)) * (1 / (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff)) < 6 * 3600)
                    {
                        timeDissociationStep2 = 4.0 / (1 + Math.Pow(1500 * (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff, -0.75)) * (1 / (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff);
                        // Every branch recomputes incrementStepCount from its own total, since the
                        // association step does not fit the dissociation range.
                        incrementStepCount = 2 * (timeDissociationStep2 / screenWidth);
                    }
                    else if (Math.Exp(-6 * 3600 * (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff) < 0.9)
                    {
                        // This branch is reached when t1 reaches 6 h but e^(-Koff·6 h) < 0.9,
                        // meaning more than 10% of the bound ligand leaves within 6 h; the curve
                        // is then cut at 6 h.
                        timeDissociationStep2 = 6 * 3600;
                        incrementStepCount = 2 * (timeDissociationStep2 / screenWidth);
                    }
                    else
                    {
                        // For slow off-rates, e^(-0.105) ≈ 0.90, so 0.105/Koff is the time for a
                        // decay of about 10%, capped at 10 h. For Koff = 1.0e-6, t1 ≈ 30,000 s
                        // fails the first test, e^(-0.0216) ≈ 0.98 fails the second, and
                        // 0.105/Koff = 105,000 s exceeds 10 h, so 36,000 s is used.
                        var markerSpatz = 0.105 / (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff;

                        if (markerSpatz < 10 * 3600)
                        {
                            timeDissociationStep2 = 0.105 / (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff;
                            incrementStepCount = 2 * (timeDissociationStep2 / screenWidth);
                        }
                        else
                        {
                            timeDissociationStep2 = 10 * 3600;
                            incrementStepCount = 2 * (timeDissociationStep2 / screenWidth);

                            // Since e^(-0.051) ≈ 0.95, 0.051/Koff is the time for about a 5%
                            // decay. When even that exceeds 10 h the marker and message are set,
                            // as for Koff = 1.0e-6, where it is 51,000 s.
                            if ((0.051 / (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff) >
                                10 * 3600)
                            {
                                (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Mark2 = "!";
                                (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).WarningMessage2 =
                                    "No significant signal change (<5%) after 10h";
                            }
                        }
                    }



                    #endregion

                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).TimeTotalDissociation = timeDissociationStep2.ToString();


                    // xTime1 restarts at zero because it measures time since dissociation began,
                    // while the plotted time is offset by actLigAss.
                    xTime1 = 0;

                    // The loop runs while the index is below total/step, giving about
                    // screenWidth/2 points. Each point is xLig·e^(-Koff·t), the association end
                    // level decaying at the off-rate.
                    for (int currentIncrement = 0; currentIncrement < timeDissociationStep2 / incrementStepCount; currentIncrement++)
                    {
                        var x = new LigantsTimeItem();

                        x.Time = actLigAss + xTime1;
                        x.Ligands = xLig / 100.0 * (Math.Exp(-(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Koff * xTime1)) * 100;

                        ligandsSimulationAssociation.LigantsTimeListDis.Add(x);

                        xTime1 += incrementStepCount;
                    }

                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).LigantsTimePlotList.Add(ligandsSimulationAssociation);
                }

                (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).LigantsTimePlotList = new ObservableCollection<LigandsTimePlot>((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).LigantsTimePlotList);

                #region Equalibrium part

                // In the equilibrium series, values11 is overwritten with concentrations centred
                // on Kd. The counts are 7, 9 or 11 with factors 3.5, 3 or 2.5, so in each of the
                // three Kd is the middle point, and ConcentrationTickCount is the count minus 3.
                if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).IsAuto)
                {
                    if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationSpacing2 == 7)
                    {
                        numFactor1 = 3.5;

                        values11.Clear();
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -3));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -2));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -1));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 0));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 1));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 2));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 3));

                        (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationTickCount = 4;
                    }
                    else if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationSpacing2 == 9)
                    {
                        numFactor1 = 3;

                        values11.Clear();
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -4));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -3));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -2));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -1));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 0));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 1));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 2));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 3));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 4));

                        (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationTickCount = 6;
                    }
                    else if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationSpacing2 == 11)
                    {
                        numFactor1 = 2.5;

                        values11.Clear();
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -5));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -4));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -3));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -2));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, -1));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 0));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 1));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 2));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 3));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 4));
                        values11.Add((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * Math.Pow(numFactor1, 5));

                        (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationTickCount = 8;
                    }

                    // Clow2 and Chigh2 are Kd divided and multiplied by the factor to the
                    // outermost power. Kd = 1.25e-9 with 7 points gives 1.25e-9/42.875 ≈ 2.9e-11
                    // and 1.25e-9·42.875 ≈ 5.4e-8, written as "2.9E-11" and "5.4E-08".
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Clow2 = values11.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Chigh2 = values11.Max().ToString("0.0E+00", CultureInfo.InvariantCulture);

                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcFactor2 = numFactor1.ToString();
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.ConcNumber2 = values11.Count.ToString();
                }
                    #endregion
                //own values
                else if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.IsManualCalc2)
                {
                    // Parsing and series building are wrapped so that an exception is only written
                    // to the console, and values11 keeps whatever it held when the exception was
                    // thrown.
                    try
                    {

                        #region Calc Values

                        values11.Clear();

                        double m2;
                        double a2;
                        double f2;
                        // Unlike the first manual series, the count is parsed as a double and
                        // truncated for the loop, Chigh2 must be non-zero, and points are added
                        // only when the factor exceeds 1. For m2 = 5, a2 = 1e-6 and f2 = 2 the
                        // series is 6.25e-8, 1.25e-7, 2.5e-7, 5e-7 and 1e-6.
                        if ((double.TryParse((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcNumber2, out m2)) &&
                            (double.TryParse((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Chigh2, NumberStyles.Float, CultureInfo.InvariantCulture, out a2) ||
                             double.TryParse((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Chigh2, out a2)) &&
                            (double.TryParse((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcFactor2, out f2)) && a2 != 0)
                        {
                            if (f2 > 1)
                            {
                                for (int i = 1; i <= (int) m2; i++)
                                {
                                    values11.Add(a2 * Math.Pow(f2, -m2 + i));
                                }
                            }

                            if (values11.Count > 0)
                            {
                                // Because the factor exceeds 1, values11[0] is the smallest
                                // concentration, and it is compared with Kd/10.
                                if (values11[0] > (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd / 10.0)
                                {
                                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CLowWarning2 = "lowest concentration is higher than KD/10";
                                }
                                else
                                {
                                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CLowWarning2 = "";
                                }

                                // Points strictly between Kd/10 and Kd·10 are counted. Fewer than
                                // four sets CPointsWarning2, while none at all clears it, just as
                                // four or more do.
                                if (values11.Any(x => (x > (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd / 10.0) && (x < (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * 10)))
                                {
                                    if (values11.Count(x => (x > (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd / 10.0) && (x < (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * 10)) < 4)
                                    {
                                         (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CPointsWarning2 = "less than 4 points are within KD/10 and KD*10";
                                    }
                                    else
                                    {
                                        (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CPointsWarning2 = "";
                                    }
                                }
                                else
                                {
                                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CPointsWarning2 = "";
                                }

                                // The 10 cap works as in the first manual series: m2 becomes the
                                // index of the first value at or above 10. When that index is
                                // above 1, the series is rebuilt below 10, and m2 is written to
                                // ConcNumber2.
                                if (values11.Max() > 10)
                                {
                                    m2 = values11.FindIndex(x => x >= 10);

                                    if (m2 > 1)
                                    {
                                        a2 = values11[(int) m2 - 1];
                                        values11.Clear();

                                        for (int i = 1; i <= (int) m2; i++)
                                        {
                                            values11.Add(a2 * Math.Pow(f2, -m2 + i));
                                        }
                                    }

                                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CHighWarning2 = "The concentration cannot be larger 10M.";
                                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).WarningMessage3 = "";
                                   
                                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcNumber2 =
                                    m2.ToString();
                                }
                                else
                                {
                                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CHighWarning2 = "";
                                }

                                // Clow2 is updated from the possibly shortened series, while
                                // Chigh2 is not written back here.
                                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Clow2 = values11.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);

                                // CHighWarning2 is reassigned here, so this Kd·10 check decides
                                // its final text regardless of what the 10 cap set above.
                                if (values11.Max() < (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd * 10)
                                {
                                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CHighWarning2 = "highest concentration is lower than KD*10";
                                }
                                else
                                {
                                    (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).CHighWarning2 = "";
                                }
                            }

                            (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).ConcentrationTickCount = ((int) m2) - 3;
                        }

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }

                // At least two points are needed, because the line sampling below divides 10000 by
                // Count - 1, which would be zero for a single point.
                if (values11.Count > 1)
                {
                    //avoid the own calc values
                    if ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).IsAuto
                        || (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).IsManualCalc2)
                    {
                        // Each dot is the equilibrium percent bound, c/(Kd + c)·100, which is 50%
                        // at c = Kd and 90% at c = 9·Kd.
                        var ligandsPlotAsroc = new LigandsConcentrationPlot();

                        //Dots
                        for (int i = 0; i < values11.Count; i++)
                        {
                            var dot = new LigandsConcentrationItem();
                            dot.Concentration = values11[i];
                            dot.Ligands = values11[i] / ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd + values11[i]) * 100;

                            ligandsPlotAsroc.LigandsConcentrationList.Add(dot);
                        }

                        (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).LigandsConcentrationPlotList = ligandsPlotAsroc;

                        //Lines
                        var ligandsPlotAsrocLine = new LigandsConcentrationPlot();

                        // Integer division gives the number of steps per segment between
                        // neighbouring concentrations. Seven points give 10000/6 = 1666, so the
                        // line holds about 10,000 samples in total.
                        int dotsCount2 = (int)(10000 / (values11.Count - 1));

                        for (int n = 0; n < values11.Count - 1; n++)
                        {
                            var startValue = values11[n];
                            var endValue = values11[n + 1];
                            var step = (endValue - startValue) / dotsCount2;

                            // Both branches that reach here produce an ascending series, so step
                            // is positive, and a segment's end point may appear again as the next
                            // segment's start.
                            for (var y = startValue; y <= endValue; y += step)
                            {
                                var dot = new LigandsConcentrationItem();
                                dot.Concentration = y;
                                dot.Ligands = (y / ((MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).Kd + y)) * 100;

                                ligandsPlotAsrocLine.LigandsConcentrationList.Add(dot);
                            }
                        }

                        (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay).LigandsConcentrationPlotLine = ligandsPlotAsrocLine;

                        //Max and min limits
                        if (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigandsConcentrationPlotList.LigandsConcentrationList.Count > 0)
                        {
                            // The plot's concentration range gets 10% margins: 1.1 × the largest
                            // dot and 0.9 × the smallest.
                            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.MaxConc = 1.1 * MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigandsConcentrationPlotList.LigandsConcentrationList.Max(x => x.Concentration);
                            MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.MinConc = 0.9 * MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.LigandsConcentrationPlotList.LigandsConcentrationList.Min(x => x.Concentration);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the selected protein text to preset Kd, Kon and Koff values, and an unmatched text
        /// leaves all three unchanged. In each preset, Kd equals Koff/Kon to three significant
        /// digits, for example 4.0e-5/3.0e7 = 1.33e-12, so the Kd check in Execute passes.
        /// </summary>
        private void ControlSettings()
        {
            // The case labels must match the selection text exactly, including spaces, dashes and
            // symbols.
            switch (MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedProtein)
            {
                case "Kd = 50 fM | Biotin - Streptavidin | Small molecule – protein: among the strongest non-covalent interactions known":

                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kd = (double) 7.14e-14;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kon = (double) 7.0e7;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Koff = (double) 5.0e-6;
                    break;


                case "Kd = 1 pM | Adalimumab – hTNFa | FDA approved antibody with very high affinity for TNF alpha":

                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kd = (double) 1.33e-12;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kon = 3.0e7;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Koff = 4.0e-5;
                    break;


                case "Kd = 1 nM | mAb – PSA | Monoclonal antibody against prostate specific antigen":

                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kd = 1.25e-9;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kon = 4.0e4;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Koff = (double) 5.0e-5;
                    break;


                case
                    "Kd = 5 nM | Pol 1(KF) – DNA | DNA binding protein: DNA polymerase 1 binding to dsDNA":

                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kd = 5.08e-9;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kon = (double) 1.2e7;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Koff = 6.1e-2;
                    break;


                case
                    "Kd = 25 nM | Acetazolamide – CAII | Strong interaction of a small molecule with a protein (carbonic anhydrase)":

                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kd = 2.63e-8;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kon = (double) 3.0e6;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Koff = (double) 7.9e-2;
                    break;


                case
                    "Kd = 1 µM | Furosemide – CAII | Moderate interaction of a small molecule with a protein (carbonic anhydrase)":
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kd = (double) 9.68e-7;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kon = 6.3e4;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Koff = (double) 6.1e-2;
                    break;


                case
                    "Kd = 50 µM | Sulpiride – CAII | Weak interaction of a small molecule with a protein (carbonic anhydrase)":
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kd = (double) 4.75e-05;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kon = (double) 8.0e3;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Koff = (double) 0.38;
                    break;


                case
                    "Kd = 10 µM | Ca2+ – Calmodulin | Binding of calcium ion to a protein":
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kd = 8.33e-6;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kon = 6.0e7;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Koff = (double) 5.0e2;
                    break;


                case "Kd = 1 mM | O2 – Myoglobin | Interaction of oxygen with a protein":
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kd = (double) 6.5e-4;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Kon = 2.0e4;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.Koff = (double) 13;
                    break;
            }
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
