/*
 * Simulates binding curves for a kinetic sizing assay: the percentage of ligand bound over time
 * during association at a series of ligand concentrations, followed by its decay during
 * dissociation. Execute finds the project's KineticSizingAssay with the same name as the Assay it
 * is given. It loads Kd, Kon and Koff from a preset when the selected protein text matches one.
 * When Kd agrees with Koff/Kon, it fills the assay's LigantsTimePlotList, either with the
 * automatic planner below or with HelperForCalculateLigandsTimePlots. The automatic path also
 * writes the derived concentration range, volumes and times back onto the assay as strings. Axis
 * limits are computed last, from whatever plot list the assay then holds.
 */
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Kinetics;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace Build.ViewModel.Commands.Project.KineticSizing
{
    /// <summary>
    /// Holds no state of its own: every input and result lives on the KineticSizingAssay taken from
    /// the current project selection.
    /// </summary>
    public class CmdCalculateLigandsTimePlotsSizing : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// Enabled only for an Assay whose Type is KineticSizingFile; a null or non-Assay parameter
        /// gives false.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            Assay assay = parameter as Assay;

            if (assay == null)
            {
                return false;
            }

            if (assay.Type != FileType.KineticSizingFile)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Repeats the CanExecute checks, so a direct call with a wrong parameter simply returns
        /// without changing anything.
        /// </summary>
        public void Execute(object parameter)
        {
            Assay assay = parameter as Assay;

            if (assay == null)
            {
                return;
            }

            if (assay.Type != FileType.KineticSizingFile)
            {
                return;
            }

            // Lookup is by Name, and the first match wins if names repeat. When nothing matches,
            // nothing is touched, not even the axis limits.
            KineticSizingAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == assay.Name);

            if (kineticAssay == null)
            {
                return;
            }

            // Cleared first so that a warning from an earlier run cannot outlive the new
            // calculation; the automatic path sets it again where needed.
            kineticAssay.WarningMessage = "";

            // Must run before the check below, because a matching preset overwrites all three
            // constants that the check compares.
            this.ControlSettings(kineticAssay);

            // The comparison uses an absolute tolerance of 1e-8. Each of the ten presets in
            // ControlSettings satisfies it, e.g. 3.0E-3 / 6.0E6 = 5.0E-10 for the 500 pM entry.
            // When the check fails, the existing plot list is kept unchanged.
            if (Math.Abs(kineticAssay.Kd - (kineticAssay.Koff / kineticAssay.Kon)) < 1e-8)
            {
                if (kineticAssay.IsAuto)
                {
                    CalculateLigandsTimePlotsAuto(kineticAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                }
                else
                {
                    HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(kineticAssay, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                }
            }

            // Runs whether or not the curves were recomputed above, so the limits always follow
            // the current plot list.
            HelperForCalculateLigandsTimePlots.CalculateAxisLimits(kineticAssay.LigantsTimePlotList, kineticAssay);
        }

        /// <summary>
        /// Plans the concentration series, association time and volumes, then builds one
        /// association and one dissociation curve per concentration. The series is first anchored
        /// on tau or Kd and may then be rebuilt. That rebuild happens when its top exceeds the
        /// cut-off or stock concentration, and the top is also kept below 10.
        /// </summary>
        private static void CalculateLigandsTimePlotsAuto(KineticSizingAssay kineticAssay, bool isAutosampler48)
        {
            double conc = 0;
            List<double> concentrationsList = new List<double>();
            // Example: Kon = 6.0E6 gives tau = 1 / 6.0E8 ≈ 1.67E-9. That is at least the preset Kd
            // of 5.0E-10, so tAss becomes 300 s and the series is built around tau instead of Kd.
            double tau = 1 / (100 * kineticAssay.Kon);
            double tAss = 0;
            // The primary screen's pixel width sets the sampling density: each curve's step is 2 ×
            // duration / width, giving roughly width / 2 points per curve.
            System.Windows.Forms.Screen mainWindowScreen = System.Windows.Forms.Screen.PrimaryScreen;
            int iWidth = mainWindowScreen.Bounds.Width;

            // tAss is in seconds: a fixed 300 when tau is at least Kd, otherwise 1/Koff.
            if (tau >= kineticAssay.Kd)
            {
                tAss = 300;
            }
            else
            {
                tAss = 1 / kineticAssay.Koff;
            }

            // A short association time, under 30 s, produces the titration hint. It can be cleared
            // or replaced later in this method.
            if (tAss < 30)
            {
                kineticAssay.WarningMessage = "Please do Titration instead of Kinetics";
            }
            else
            {
                kineticAssay.WarningMessage = "";
            }

            kineticAssay.LigantsTimePlotList.Clear();

            // Any value outside 1 to 5 is written back to the assay as 4, so the stored setting
            // changes as a side effect.
            if (kineticAssay.ConcentrationSpacing != 1 && kineticAssay.ConcentrationSpacing != 2 && kineticAssay.ConcentrationSpacing != 3 && kineticAssay.ConcentrationSpacing != 4 && kineticAssay.ConcentrationSpacing != 5)
            {
                kineticAssay.ConcentrationSpacing = 4;
            }

            // The spacing value is the number of concentrations. The factor is 3 for one to three
            // points, 2.5 for four and 2 for five. Series around tau reach below tau with negative
            // exponents, while series around Kd start at Kd and rise. E.g. spacing 4 on the Kd
            // branch gives Kd, 2.5·Kd, 6.25·Kd and 15.625·Kd.
            if (kineticAssay.ConcentrationSpacing == 1)
            {
                if (tau >= kineticAssay.Kd)
                {
                    conc = 3;
                    concentrationsList.Clear();
                    concentrationsList.Add(tau * Math.Pow(conc, -1));
                }
                else
                {
                    conc = 3;
                    concentrationsList.Clear();
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 0));
                }
            }
            else if (kineticAssay.ConcentrationSpacing == 2)
            {
                if (tau >= kineticAssay.Kd)
                {
                    conc = 3;
                    concentrationsList.Clear();
                    concentrationsList.Add(tau * Math.Pow(conc, -1));
                    concentrationsList.Add(tau * Math.Pow(conc, 0));
                }
                else
                {
                    conc = 3;
                    concentrationsList.Clear();
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 0));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 1));
                }
            }
            else if (kineticAssay.ConcentrationSpacing == 3)
            {
                if (tau >= kineticAssay.Kd)
                {
                    conc = 3;
                    concentrationsList.Clear();
                    concentrationsList.Add(tau * Math.Pow(conc, -1));
                    concentrationsList.Add(tau * Math.Pow(conc, 0));
                    concentrationsList.Add(tau * Math.Pow(conc, 1));
                }
                else
                {
                    conc = 3;
                    concentrationsList.Clear();
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 0));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 1));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 2));
                }
            }
            else if (kineticAssay.ConcentrationSpacing == 4)
            {
                if (tau >= kineticAssay.Kd)
                {
                    conc = 2.5;
                    concentrationsList.Clear();
                    concentrationsList.Add(tau * Math.Pow(conc, -2));
                    concentrationsList.Add(tau * Math.Pow(conc, -1));
                    concentrationsList.Add(tau * Math.Pow(conc, 0));
                    concentrationsList.Add(tau * Math.Pow(conc, 1));
                }
                else
                {
                    conc = 2.5;
                    concentrationsList.Clear();
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 0));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 1));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 2));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 3));
                }
            }
            else if (kineticAssay.ConcentrationSpacing == 5)
            {
                if (tau >= kineticAssay.Kd)
                {
                    conc = 2;
                    concentrationsList.Clear();
                    concentrationsList.Add(tau * Math.Pow(conc, -2));
                    concentrationsList.Add(tau * Math.Pow(conc, -1));
                    concentrationsList.Add(tau * Math.Pow(conc, 0));
                    concentrationsList.Add(tau * Math.Pow(conc, 1));
                    concentrationsList.Add(tau * Math.Pow(conc, 2));
                }
                else
                {
                    conc = 2;
                    concentrationsList.Clear();
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 0));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 1));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 2));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 3));
                    concentrationsList.Add(kineticAssay.Kd * Math.Pow(conc, 4));
                }
            }

            // Both ends are stored in invariant scientific format with two significant digits, and
            // that rounding carries into the value parsed back below.
            kineticAssay.Clow = concentrationsList.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);
            kineticAssay.Chigh = concentrationsList.Max().ToString("0.0E+00", CultureInfo.InvariantCulture);
            // ConcFactor is written and, below, parsed with the current culture, so the factor
            // round-trips within one culture.
            kineticAssay.ConcFactor = conc.ToString();
            kineticAssay.ConcNumber = concentrationsList.Count.ToString();

            double dClow;
            double dConcentationFactor;
            int iConcenationSteps;

            // dClow receives the high end parsed from Chigh, not the low end. All three parses
            // must succeed before any clamping or rebuilding happens.
            if (int.TryParse(kineticAssay.ConcNumber, out iConcenationSteps) && double.TryParse(kineticAssay.Chigh, NumberStyles.Float, CultureInfo.InvariantCulture, out dClow) && double.TryParse(kineticAssay.ConcFactor, out dConcentationFactor))
            {
                bool isWarning = false;

                // A top above the cut-off is replaced by the larger of 5·Kd and the cut-off, so it
                // can still sit above the cut-off when 5·Kd does.
                if (dClow > kineticAssay.CutOffConcentration)
                {
                    dClow = 5 * kineticAssay.Kd >= kineticAssay.CutOffConcentration ? 5 * kineticAssay.Kd : kineticAssay.CutOffConcentration;
                    isWarning = true;
                }

                // The stock concentration is a hard upper bound, applied after the cut-off rule,
                // so it wins when both apply.
                if (dClow > Convert.ToDouble(kineticAssay.StockConcentration))
                {
                    dClow = Convert.ToDouble(kineticAssay.StockConcentration);
                    isWarning = true;
                }

                // Only a clamped top recomputes time, volumes and the series; otherwise the first
                // series and the earlier tAss stand.
                if (isWarning)
                {
                    // Three times the observed time constant at the top concentration, rounded to
                    // 0.01 s. E.g. Kon 6.0E6, top 1.0E-8 and Koff 3.0E-3 give 3 / 0.063 ≈ 47.62 s.
                    tAss = Math.Round(3 / ((kineticAssay.Kon * dClow) + kineticAssay.Koff), 2);
                    // Association minutes times the selected pump rate, rounded to a whole number;
                    // the unrounded tAss is kept for the time string.
                    double volume = Math.Round((tAss / 60) * Convert.ToDouble(kineticAssay.SelectedPumpRate));
                    kineticAssay.ManualVolumeWithoutDeadVolume = volume.ToString();

                    // The volume is held between 1 and 4155, and the string is overwritten so that
                    // it matches the clamped value.
                    if (volume > 4155)
                    {
                        kineticAssay.ManualVolumeWithoutDeadVolume = "4155";
                        volume = 4155;
                    }
                    if (volume < 1)
                    {
                        kineticAssay.ManualVolumeWithoutDeadVolume = "1";
                        volume = 1;
                    }

                    // With the 48-position autosampler, volumes above 1265 take a dead volume of
                    // 1500 instead of 15; the extra 25 is added in every case.
                    if (isAutosampler48)
                    {
                        if (volume <= 1265)
                        {
                            kineticAssay.ManualVolume = (volume + 15 + 25).ToString();
                            kineticAssay.ManualDeadVolume = "15";
                        }
                        else if (volume > 1265)
                        {
                            kineticAssay.ManualVolume = (volume + 1500 + 25).ToString();
                            kineticAssay.ManualDeadVolume = "1500";
                        }
                    }
                    else
                    {
                        kineticAssay.ManualVolume = (volume + 15 + 25).ToString();
                        kineticAssay.ManualDeadVolume = "15";
                    }

                    kineticAssay.Chigh = dClow.ToString("0.0E+00", CultureInfo.InvariantCulture);
                    // Stored in minutes with up to two decimals; tAss itself stays in seconds for
                    // the warning check and the curve.
                    kineticAssay.TimeAssociation = (tAss / 60).ToString("0.##");
                    kineticAssay.WarningMessage = "";
                    if (tAss < 30)
                    {
                        kineticAssay.WarningMessage = "Please do Titration instead of Kinetics";
                    }
                    else
                    {
                        kineticAssay.WarningMessage = "";
                    }

                    kineticAssay.LigantsTimePlotList.Clear();
                    concentrationsList.Clear();

                    // Rebuilt downward from the clamped top, so the last entry equals dClow. E.g.
                    // 4 steps, factor 2.5 and top 1.0E-6 give 6.4E-8, 1.6E-7, 4.0E-7 and 1.0E-6.
                    for (int i = 1; i <= iConcenationSteps; i++)
                    {
                        concentrationsList.Add(dClow * Math.Pow(dConcentationFactor, -iConcenationSteps + i));
                    }

                    if (concentrationsList.Count > 0)
                    {
                        // Steps are dropped so that the top stays below 10. FindIndex gives the
                        // first entry at or above 10, which is the number of entries below it, and
                        // the series is rebuilt from the last of them. When that number is 1 or
                        // less, the list is left as it is and ConcNumber keeps its length.
                        if (concentrationsList.Max() > 10)
                        {
                            iConcenationSteps = concentrationsList.FindIndex(x => x >= 10);
                            if (iConcenationSteps > 1)
                            {
                                dClow = concentrationsList[iConcenationSteps - 1];
                                concentrationsList.Clear();
                                for (int i = 1; i <= iConcenationSteps; i++)
                                {
                                    concentrationsList.Add(dClow * Math.Pow(dConcentationFactor, -iConcenationSteps + i));
                                }
                            }

                            // The warning is set whenever the top exceeded 10, even when the list
                            // was left unchanged because at most one entry lay below 10.
                            kineticAssay.CHighWarning = "The concentration cannot be larger 10M.";
                            kineticAssay.WarningMessage = "";
                            kineticAssay.ConcNumber = concentrationsList.Count.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            kineticAssay.CHighWarning = "";
                        }

                        // Clow is refreshed from the rebuilt list; Chigh keeps the clamped top
                        // written above.
                        kineticAssay.Clow = concentrationsList.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);
                    }
                }
            }

            // A zero concentration at the front adds a buffer-only curve, and the colour indices
            // of all later entries shift by one.
            if (kineticAssay.AddExtraBufferAssociation)
            {
                concentrationsList.Insert(0, 0);
            }

            for (int iConcentrationCounter = 0; iConcentrationCounter < concentrationsList.Count; iConcentrationCounter++)
            {
                // c is the negative observed rate, −(Kon·C + Koff), used as the exponent in the
                // association curve.
                double c = -(kineticAssay.Kon * concentrationsList[iConcentrationCounter] + kineticAssay.Koff);
                LigandsTimePlot ligandsTimePlot = new LigandsTimePlot();

                ligandsTimePlot.Concentration = concentrationsList[iConcentrationCounter].ToString("0.0E+00", CultureInfo.InvariantCulture);
                // Colours come from the palette by list position, so the same index gives matching
                // association and dissociation colours.
                ligandsTimePlot.ColorForOverlay = ColorsPaletteForOverlay.GetColor(iConcentrationCounter).ToString();

                // Mode 0 greys the dissociation part, mode 1 colours both parts, and any other
                // value greys the association part.
                if (kineticAssay.AssociationDissociation == 0)
                {
                    ligandsTimePlot.ColorForOverlayAss = ColorsPaletteForOverlay.GetColor(iConcentrationCounter).ToString();
                    ligandsTimePlot.ColorForOverlayDis = System.Windows.Media.Color.FromRgb(160, 160, 160).ToString();
                }
                else if (kineticAssay.AssociationDissociation == 1)
                {
                    ligandsTimePlot.ColorForOverlayAss = ColorsPaletteForOverlay.GetColor(iConcentrationCounter).ToString();
                    ligandsTimePlot.ColorForOverlayDis = ColorsPaletteForOverlay.GetColor(iConcentrationCounter).ToString();
                }
                else
                {
                    ligandsTimePlot.ColorForOverlayAss = System.Windows.Media.Color.FromRgb(160, 160, 160).ToString();
                    ligandsTimePlot.ColorForOverlayDis = ColorsPaletteForOverlay.GetColor(iConcentrationCounter).ToString();
                }

                // The buffer row added for association keeps a coloured association and a grey
                // dissociation when no dissociation buffer is requested, whatever the mode.
                if (concentrationsList[iConcentrationCounter] == 0 && kineticAssay.AddExtraBufferAssociation && !kineticAssay.AddExtraBufferDissociation)
                {
                    ligandsTimePlot.ColorForOverlayAss = ColorsPaletteForOverlay.GetColor(iConcentrationCounter).ToString();
                    ligandsTimePlot.ColorForOverlayDis = System.Windows.Media.Color.FromRgb(160, 160, 160).ToString();
                }

                // tAss is shared by every loop pass, so once raised to the 30 s floor it stays
                // there for the rest of the concentrations.
                if (tAss < 30)
                {
                    tAss = 30;
                }

                double dTime = 0;
                // Example: a width of 1920 and tAss of 300 give a step of 0.3125 s and 960 points,
                // the last just below 300 s.
                double dTimeStep = 2 * (tAss / iWidth);
                double t = 0;

                while (t < tAss)
                {
                    LigantsTimeItem ligantsTimeItem = new LigantsTimeItem();

                    ligantsTimeItem.Time = dTime;
                    // The equilibrium fraction C/(C+Kd) in percent, scaled by 1 − e^(c·t). The
                    // first point is 0 at t = 0, and C = Kd approaches 50.
                    ligantsTimeItem.Ligands = concentrationsList[iConcentrationCounter] / (concentrationsList[iConcentrationCounter] + kineticAssay.Kd) * (1 - Math.Exp(c * dTime)) * 100;
                    ligandsTimePlot.LigantsTimeListAss.Add(ligantsTimeItem);

                    dTime = dTime + dTimeStep;
                    t = t + dTimeStep;
                }

                // The association list always holds at least one point, because t starts at 0 and
                // tAss is at least 30. Last() therefore gives the start time and level for
                // dissociation.
                double startValueCurve2 = ligandsTimePlot.LigantsTimeListAss.Last().Time;
                double condition_t2 = ligandsTimePlot.LigantsTimeListAss.Last().Ligands;
                double tDiss;
                double dissociationTimeStep;

                // First candidate for the dissociation time. E.g. Koff = 3.0E-3 gives 4 / (1 +
                // 4.5^−0.75) ≈ 3.02 times 333 s, about 1007 s, which is under the 21600 s bound
                // and is used.
                if ((4 / (1 + Math.Pow(1500 * kineticAssay.Koff, -0.75))) * (1 / kineticAssay.Koff) < 21600)
                {
                    tDiss = (4 / (1 + Math.Pow(1500 * kineticAssay.Koff, -0.75))) * (1 / kineticAssay.Koff);
                    dissociationTimeStep = 2 * (tDiss / iWidth);
                }
                else if (Math.Exp(-21600 * kineticAssay.Koff) < 0.9)
                {
                    // Chosen when more than 10% of the bound signal decays within 21600 s, since
                    // e^(−21600·Koff) then falls below 0.9.
                    tDiss = 21600;
                    dissociationTimeStep = 2 * (tDiss / iWidth);
                }
                else
                {
                    // 0.105/Koff is about the time at which e^(−Koff·t) reaches 0.9, that is a 10%
                    // drop.
                    double tDifferentialConverged = 0.105 / kineticAssay.Koff;

                    if (tDifferentialConverged < 36000)
                    {
                        tDiss = 0.105 / kineticAssay.Koff;
                        dissociationTimeStep = 2 * (tDiss / iWidth);
                    }
                    else
                    {
                        // Capped at 36000 s, which is 10 h. The 5% warning follows when even
                        // 0.051/Koff, about the time for a 5% drop, lies beyond that, and is only
                        // set if no other warning is present.
                        tDiss = 36000;
                        dissociationTimeStep = 2 * (tDiss / iWidth);

                        if (0.051 / kineticAssay.Koff > 36000 && kineticAssay.WarningMessage == "")
                        {
                            kineticAssay.WarningMessage = "Warning: signal change below 5% within 10h";
                        }
                    }
                }

                // Scaling the step by 30/tDiss gives 60 / width, the same density as setting tDiss
                // to 30 in the usual formula.
                if (tDiss < 30)
                {
                    dissociationTimeStep = dissociationTimeStep * (30 / tDiss);
                    tDiss = 30;
                }

                // The dissociation volume, minutes times flow, is held to at most 4750. E.g. a
                // flow of 10 caps tDiss at 475 min = 28500 s, and only this case writes
                // TimeDissociation.
                if(tDiss / 60 * Convert.ToDouble(kineticAssay.DissociationFlow) > 4750)
                {
                    tDiss = 4750 / Convert.ToDouble(kineticAssay.DissociationFlow) * 60;
                    kineticAssay.TimeDissociation = (tDiss/60).ToString();
                    dissociationTimeStep = 2 * (tDiss / iWidth);
                }

                dTime = 0;

                // Times are offset by the end of association, so this curve continues the first
                // one on a shared time axis.
                for (int j = 0; j < tDiss / dissociationTimeStep; j++)
                {
                    LigantsTimeItem ligantsTimeItem = new LigantsTimeItem();

                    ligantsTimeItem.Time = startValueCurve2 + dTime;
                    // Plain exponential decay from the final association level. The first point
                    // repeats that level at the same time as the last association point.
                    ligantsTimeItem.Ligands = (condition_t2 / 100) * (Math.Exp((-kineticAssay.Koff) * dTime)) * 100;
                    ligandsTimePlot.LigantsTimeListDis.Add(ligantsTimeItem);

                    dTime = dTime + dissociationTimeStep;
                }

                kineticAssay.LigantsTimePlotList.Add(ligandsTimePlot);
            }

            // With shared dissociation, only the last and highest concentration keeps its
            // dissociation curve. The zero buffer row also keeps its curve when both extra-buffer
            // options are on.
            if (!kineticAssay.IsIndividualDissociations && concentrationsList.Count > 1)
            {
                for (int iConcentrationCounter = 0; iConcentrationCounter < concentrationsList.Count - 1; iConcentrationCounter++)
                {
                    if (!(concentrationsList[iConcentrationCounter] == 0 && kineticAssay.AddExtraBufferAssociation && kineticAssay.AddExtraBufferDissociation))
                    {
                        kineticAssay.LigantsTimePlotList[iConcentrationCounter].LigantsTimeListDis = new ObservableCollection<LigantsTimeItem>();
                    }
                }
            }

            // The ObservableCollection constructor copies the plots into a new instance, so the
            // property ends up holding a different object than the one filled above.
            kineticAssay.LigantsTimePlotList = new ObservableCollection<LigandsTimePlot>(kineticAssay.LigantsTimePlotList);
        }

        /// <summary>
        /// Maps a preset protein label to fixed Kd, Kon and Koff values. Labels must match exactly,
        /// spacing included.
        /// </summary>
        private void ControlSettings(KineticSizingAssay selectedKineticSizingAssay)
        {
            switch (selectedKineticSizingAssay.SelectedProtein)
            {
                case "Kd =  50 fM | Biotin - Streptavidin | Small molecule – protein: among the strongest non-covalent interactions known":

                    selectedKineticSizingAssay.Kd = 7.14E-14;
                    selectedKineticSizingAssay.Kon = 7E7;
                    selectedKineticSizingAssay.Koff = 5.0E-6;
                    break;
                case "Kd =   1 pM | Adalimumab – hTNFa    | FDA approved antibody with very high affinity for TNF alpha":

                    selectedKineticSizingAssay.Kd = 1.33E-12;
                    selectedKineticSizingAssay.Kon = 3E7;
                    selectedKineticSizingAssay.Koff = 4.0E-5;
                    break;
                case "Kd = 500 pM | hCA1 - anti-hCA1      | Antibody against human carbonic anhydrase 1":

                    selectedKineticSizingAssay.Kd = 5.0E-10;
                    selectedKineticSizingAssay.Kon = 6.0E6;
                    selectedKineticSizingAssay.Koff = 3.0E-3; ;
                    break;
                case "Kd = 1 nM | mAb – PSA | Monoclonal antibody against prostate specific antigen":

                    selectedKineticSizingAssay.Kd = 1.25E-9;
                    selectedKineticSizingAssay.Kon = 4.0E4;
                    selectedKineticSizingAssay.Koff = 5.0E-5;
                    break;
                case "Kd =   5 nM | Pol 1(KF) – DNA       | DNA binding protein: DNA polymerase 1 binding to dsDNA":

                    selectedKineticSizingAssay.Kd = 5.08E-9;
                    selectedKineticSizingAssay.Kon = 1.2E7;
                    selectedKineticSizingAssay.Koff = 6.1e-2; ;
                    break;
                case "Kd =  25 nM | Acetazolamide – CAII  | Strong interaction of a small molecule with a protein (carbonic anhydrase)":

                    selectedKineticSizingAssay.Kd = 2.63E-8;
                    selectedKineticSizingAssay.Kon = 3.0E6;
                    selectedKineticSizingAssay.Koff = 7.9e-2;
                    break;
                case "Kd =   1 µM | Furosemide – CAII     | Moderate interaction of a small molecule with a protein (carbonic anhydrase)":

                    selectedKineticSizingAssay.Kd = 9.68E-7;
                    selectedKineticSizingAssay.Kon = 0.63E5;
                    selectedKineticSizingAssay.Koff = 6.1e-2;
                    break;
                case "Kd =  50 µM | Sulpiride – CAII      | Weak interaction of a small molecule with a protein (carbonic anhydrase)":

                    selectedKineticSizingAssay.Kd = 4.75E-5;
                    selectedKineticSizingAssay.Kon = 0.08E5;
                    selectedKineticSizingAssay.Koff =  3.8e-1;
                    break;
                case "Kd =  10 µM | Ca2+ – Calmodulin     | Binding of calcium ion to a protein":

                    selectedKineticSizingAssay.Kd = 8.33E-6;
                    selectedKineticSizingAssay.Kon = 6E7;
                    selectedKineticSizingAssay.Koff = 5E2;
                    break;
                case "Kd =   1 mM | O2 – Myoglobin        | Interaction of oxygen with a protein":

                    selectedKineticSizingAssay.Kd = 6.5E-4;
                    selectedKineticSizingAssay.Kon = 2E4;
                    selectedKineticSizingAssay.Koff = 13;
                    break;


                // An unmatched label, including a custom entry, leaves the assay's current
                // constants unchanged.
                default:
                    break;
            }
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
