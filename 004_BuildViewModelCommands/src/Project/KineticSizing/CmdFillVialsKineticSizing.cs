/*
 * Builds the vial plan for a kinetic sizing assay: it picks a series of analyte concentrations,
 * then sets each vial's volume, times, amount and mass, plus the kit vials and the assay totals.
 * Execute finds the KineticSizingAssay with the same name as the selected assay. In auto mode it
 * hands that assay to FillVialsAuto, which rewrites the VialParameters of the selected assay and
 * several fields of the kinetic assay. In manual mode it passes the stored manual volumes to a
 * helper instead. Auto mode writes those manual volumes at its end, so a later manual fill starts
 * from them. Every number is kept as a string, and each step reads back what the step before it
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Color = System.Windows.Media.Color;

namespace Build.ViewModel.Commands.Project.KineticSizing
{
    /// <summary>
    /// WPF command that CanExecute enables and Execute runs, both for the same argument: the assay
    /// picked in the project.
    /// </summary>
    public class CmdFillVialsKineticSizing : ICommand
    {
        #region Implementation of ICommand

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Enabled only when the parameter is an Assay whose Type is KineticSizingFile. Execute
        /// checks the same two conditions again, so a direct call with any other argument does
        /// nothing.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            var selectedAssay = parameter as Assay;
            if (selectedAssay == null)
                return false;
            if (selectedAssay.Type != FileType.KineticSizingFile)
                return false;
            return true;
        }


        public void Execute(object parameter)
        {
            var selectedAssay = parameter as Assay;
            if (selectedAssay == null)
                return;
            if (selectedAssay.Type != FileType.KineticSizingFile)
                return;

            // The assay holding the kinetic settings is matched by Name, and the first match wins.
            // If no kinetic assay has that name, nothing is filled.
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == selectedAssay.Name);
            //Kinetic sizing
            if (kineticSizingAssay == null)
                return;

            // Looks at the assay that follows in AssayCollection. When it is a regenerating
            // "Sandwich Format", each vial here has to supply every Unknown and Buffer vial of that
            // next assay, so samplesCount scales the volumes further down.
            var indexofNextAssay = MainViewModel.VMProject.ProjectSelection.AssayCollection.IndexOf(selectedAssay) + 1;
            var isNextKineticAndSandwich = false;
            var samplesCount = 0;
            if (indexofNextAssay < MainViewModel.VMProject.ProjectSelection.AssayCollection.Count)
            {
                var kineticNext = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.AssayCollection[indexofNextAssay].Name);
                if (kineticNext != null && kineticNext.IsRegenerate && kineticNext.SelectedKit == "Sandwich Format")
                {
                    isNextKineticAndSandwich = true;
                    // Only vials typed Analyte or Buffer in the following assay are counted. The
                    // count multiplies the analyte and ligand volumes in FillVialsAuto.
                    samplesCount = kineticNext.VialParameters.Count(x => x.SelectedType == VialType.Analyte || x.SelectedType == VialType.Buffer);
                }
            }

            // Starts empty; FillVialsAuto fills it with the concentration series, and the same
            // list later drives the vial count.
            var c = new List<double>();
            // Reference concentration built from Kon alone. For example, Kon = 1e5 gives 1 / (100
            // * 1e5) = 1e-7. FillVialsAuto compares it with Kd to choose where the series starts.
            var c67 = 1 / (100 * kineticSizingAssay.Kon);
            
            if (kineticSizingAssay.IsAuto)
                FillVialsAuto(kineticSizingAssay, selectedAssay, c67, c, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, isNextKineticAndSandwich, samplesCount);
            else
            {
                // Manual mode reuses ManualVolume, ManualVolumeWithoutDeadVolume and
                // ManualDeadVolume. FillVialsAuto copies these from the assay totals when it
                // finishes.
                HelperForFillVialsKineticSizing.FillVialsManual(kineticSizingAssay.ManualVolume, selectedAssay, kineticSizingAssay, kineticSizingAssay.ManualVolumeWithoutDeadVolume, kineticSizingAssay.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
            }
        }

        

        /// <summary>
        /// Runs in stages, and each stage depends on the one before: concentration series, optional
        /// capping, analyte vials, per-vial times and volumes, totals, kit vials, then the legend
        /// and pump rate. It clears and rebuilds selectedAssay.VialParameters each time it runs.
        /// </summary>
        private static void FillVialsAuto(KineticSizingAssay kineticSizingAssay, Assay selectedAssay, double c67, List<double> c, bool isAutosampler48, bool isNextKineticAndSandwich, int samplesCount)
        {
            #region Calculate ligand concentration spacing

            // Spacing values outside 1 to 5 are reset to 4 on the assay itself, so the stored
            // setting changes as well. The spacing sets both the number of concentrations and the
            // step factor.
            double concFactor = 3;
            string newPumpRate = null;
            if (kineticSizingAssay.ConcentrationSpacing != 1 && kineticSizingAssay.ConcentrationSpacing != 2 && kineticSizingAssay.ConcentrationSpacing != 3 && kineticSizingAssay.ConcentrationSpacing != 4 && kineticSizingAssay.ConcentrationSpacing != 5)
                kineticSizingAssay.ConcentrationSpacing = 4;
            // One concentration. If c67 is at least Kd, the value is c67 / 3; otherwise it is Kd
            // itself.
            if (kineticSizingAssay.ConcentrationSpacing == 1)
            {
                if (c67 >= kineticSizingAssay.Kd)
                {
                    concFactor = 3;
                    c.Clear();
                    c.Add(c67 * Math.Pow(concFactor, -1));
                }
                else
                {
                    concFactor = 3;
                    c.Clear();
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 0));
                }
            }

            // Two concentrations with factor 3. They end at c67 when c67 is at least Kd, or start
            // at Kd and rise, for example Kd and 3·Kd.
            if (kineticSizingAssay.ConcentrationSpacing == 2)
            {
                if (c67 >= kineticSizingAssay.Kd)
                {
                    concFactor = 3;
                    c.Clear();
                    c.Add(c67 * Math.Pow(concFactor, -1));
                    c.Add(c67 * Math.Pow(concFactor, 0));
                }
                else
                {
                    concFactor = 3;
                    c.Clear();
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 0));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 1));
                }
            }

            // Three concentrations with factor 3: c67/3, c67 and 3·c67, or Kd, 3·Kd and 9·Kd.
            if (kineticSizingAssay.ConcentrationSpacing == 3)
            {
                if (c67 >= kineticSizingAssay.Kd)
                {
                    concFactor = 3;
                    c.Clear();
                    c.Add(c67 * Math.Pow(concFactor, -1));
                    c.Add(c67 * Math.Pow(concFactor, 0));
                    c.Add(c67 * Math.Pow(concFactor, 1));
                }
                else
                {
                    concFactor = 3;
                    c.Clear();
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 0));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 1));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 2));
                }
            }
            // Four concentrations with factor 2.5. For example, c67 = 1e-7 with Kd below it gives
            // 1.6e-8, 4e-8, 1e-7 and 2.5e-7. With Kd above c67, the series is Kd·2.5^0 up to
            // Kd·2.5^3.
            if (kineticSizingAssay.ConcentrationSpacing == 4)
            {
                if (c67 >= kineticSizingAssay.Kd)
                {
                    concFactor = 2.5;
                    c.Clear();
                    c.Add(c67 * Math.Pow(concFactor, -2));
                    c.Add(c67 * Math.Pow(concFactor, -1));
                    c.Add(c67 * Math.Pow(concFactor, 0));
                    c.Add(c67 * Math.Pow(concFactor, 1));
                }
                else
                {
                    concFactor = 2.5;
                    c.Clear();
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 0));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 1));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 2));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 3));
                }
            }
            // Five concentrations with factor 2: c67·2^-2 to c67·2^2 around c67, or Kd·2^0 to
            // Kd·2^4 starting at Kd.
            if (kineticSizingAssay.ConcentrationSpacing == 5)
            {
                if (c67 >= kineticSizingAssay.Kd)
                {
                    concFactor = 2;
                    c.Clear();
                    c.Add(c67 * Math.Pow(concFactor, -2));
                    c.Add(c67 * Math.Pow(concFactor, -1));
                    c.Add(c67 * Math.Pow(concFactor, 0));
                    c.Add(c67 * Math.Pow(concFactor, 1));
                    c.Add(c67 * Math.Pow(concFactor, 2));
                }
                else
                {
                    concFactor = 2;
                    c.Clear();
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 0));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 1));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 2));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 3));
                    c.Add(kineticSizingAssay.Kd * Math.Pow(concFactor, 4));
                }
            }

            #endregion

            // Written with two significant digits, so Chigh read back below is the rounded value
            // rather than the exact maximum of c.
            kineticSizingAssay.Clow = c.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);
            kineticSizingAssay.Chigh = c.Max().ToString("0.0E+00", CultureInfo.InvariantCulture);
            // Written with the current culture and parsed back with the current culture a few
            // lines below, so both sides agree.
            kineticSizingAssay.ConcFactor = concFactor.ToString();
            kineticSizingAssay.ConcNumber = c.Count.ToString();

            //Pre-calculation based on settings of total ligand consumption - start
            int conNumberInt;
            double chighDouble;
            double concFactorDouble;
            // If any of the three strings fails to parse, the cap below is skipped and the series
            // stays as computed. Chigh is read in invariant culture, as it was written above.
            if (int.TryParse(kineticSizingAssay.ConcNumber, out conNumberInt) && double.TryParse(kineticSizingAssay.Chigh, NumberStyles.Float, CultureInfo.InvariantCulture, out chighDouble) && double.TryParse(kineticSizingAssay.ConcFactor, out concFactorDouble))
            {
                // Becomes true when a limit lowers the top concentration. If Chigh exceeds
                // CutOffConcentration, the top becomes the larger of 5·Kd and the cut-off. For
                // example, Kd = 1e-8 and a cut-off of 1e-6 give 1e-6. The result is then lowered
                // again to StockConcentration if it is still above it.
                var isManual = false;
                //if max conc is greater then cut off conc
                if (chighDouble > kineticSizingAssay.CutOffConcentration)
                {
                    //Check if 5*Kd > cut off conc
                    if (5 * kineticSizingAssay.Kd >= kineticSizingAssay.CutOffConcentration)
                        chighDouble = (5 * kineticSizingAssay.Kd);
                    else
                        chighDouble = kineticSizingAssay.CutOffConcentration;
                    isManual = true;
                }
                //if max conc is greater then ligant original conc 
                if (chighDouble > Convert.ToDouble(kineticSizingAssay.StockConcentration))
                {
                    // The stock check runs after the cut-off check, so the stock concentration has
                    // the last word on the top value.
                    chighDouble = Convert.ToDouble(kineticSizingAssay.StockConcentration);
                    isManual = true;
                }

                //Manual caclulation - start
                if (isManual)
                {
                    // The capped series keeps the same count and factor and ends exactly at the
                    // new top: value i is Chigh·f^(i−n). For example, n = 4, f = 2.5 and Chigh =
                    // 1e-7 give 6.4e-9, 1.6e-8, 4e-8 and 1e-7.
                    kineticSizingAssay.Chigh = chighDouble.ToString("0.0E+00", CultureInfo.InvariantCulture);
                    c.Clear();
                    for (var i = 1; i <= conNumberInt; i++)
                        c.Add(chighDouble * Math.Pow(concFactorDouble, (-conNumberInt + i)));
                    if (c.Count > 0)
                    {
                        if (c.Max() > 10)
                        {
                            // When a value reaches 10, the count becomes the number of values
                            // below it. The series is rebuilt from the last of them only if that
                            // count stays above 1; otherwise the uncapped list is kept. ConcNumber
                            // takes the length of the list, as in the plot. Clow is refreshed in
                            // both cases, but Chigh is not touched here.
                            conNumberInt = c.FindIndex(x => x >= 10);
                            // Trace: n = 5, f = 2 and top 40 give 2.5, 5, 10, 20, 40. FindIndex
                            // returns 2, the top becomes c[1] = 5, and the series is rebuilt as
                            // 2.5 and 5. With top 80 and n = 4 the list is 10, 20, 40, 80; the
                            // index is 0, so the list stays unchanged.
                            if (conNumberInt > 1)
                            {
                                chighDouble = c[conNumberInt - 1];
                                c.Clear();
                                for (var i = 1; i <= conNumberInt; i++)
                                    c.Add(chighDouble * Math.Pow(concFactorDouble, (-conNumberInt + i)));
                            }
                            kineticSizingAssay.ConcNumber = c.Count.ToString();
                        }
                        kineticSizingAssay.Clow = c.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);

                    }
                }

                //Manual caclulation - end
            }
            //Pre-calculation based on settings of total ligand consumption - end

            var vialList = selectedAssay.VialParameters;
            // Every earlier vial of the selected assay is dropped. Analyte vials are rebuilt
            // first, and kit vials are inserted later.
            vialList.Clear();
            //Adding extra vial based on the type of the assay
            if (kineticSizingAssay.AddExtraBufferAssociation)
                c.Insert(0, 0);

            // LigantsTimePlotList[i] is indexed for every entry of c, including an inserted zero.
            // The plot list therefore needs at least as many entries as c, or the ColorForOverlay
            // lookup fails.
            for (var i = 0; i < c.Count; i++)
            {
                if (kineticSizingAssay.AddExtraBufferAssociation && i == 0)
                {
                    // The extra association buffer takes position 0. It has zero concentration,
                    // and IsUsed is false.
                    var vialParametesIemToAdd = new VialParametersItem(kineticSizingAssay)
                    {
                        Concentration = "0",
                        ConcentrationAnalyte = "0",
                        SelectedType = VialType.Buffer,
                        Sample = kineticSizingAssay.AnalyteSampleName,
                        Aos = "0.0E+00",
                        Mass = "0.0E+00",
                        Time = "0",
                        DeleteActive = false,
                        IsUsed = false,
                        ColorForOverlay = kineticSizingAssay.LigantsTimePlotList[i].ColorForOverlay
                    };
                    vialList.Add(vialParametesIemToAdd);
                }
                else
                {
                    // Both concentration fields hold the series value with three significant
                    // digits. Times and amounts start at zero and are computed in the loop below.
                    var vialParametesIemToAdd = new VialParametersItem(kineticSizingAssay)
                    {
                        Concentration = c[i].ToString("0.00E+00", CultureInfo.InvariantCulture),
                        ConcentrationAnalyte = c[i].ToString("0.00E+00", CultureInfo.InvariantCulture),
                        SelectedType = VialType.Analyte,
                        Sample = kineticSizingAssay.AnalyteSampleName,
                        Aos = "0.0E+00",
                        Mass = "0.0E+00",
                        TimeAssociation = "0",
                        TimeDissociation = "0",
                        Time = "0",
                        DeleteActive = false,
                        ColorForOverlay = kineticSizingAssay.LigantsTimePlotList[i].ColorForOverlay

                    };
                    vialList.Add(vialParametesIemToAdd);
                }
            }


            // Totals restart at zero because the loop below adds to them vial by vial.
            selectedAssay.VolumeTotal = "0";
            selectedAssay.TimeTotalAssociation = "0";
            selectedAssay.TimeTotalDissociation = "0";
            selectedAssay.TimeTotal = "0";
            selectedAssay.AosTotal = "0";
            selectedAssay.MassTotal = "0";

            // With an empty plot list, no times, volumes or totals are computed, and vials keep
            // their zero values.
            if (kineticSizingAssay.LigantsTimePlotList.Count > 0)
            {
                for (var i = 0; i < vialList.Count; i++)
                {
                    //New changes on 27.11.2017, first clear list and after add,  continue infinity loop
                    if (vialList.Count > kineticSizingAssay.LigantsTimePlotList.Count)
                    {
                        // While there are more vials than plot entries, entries are removed and
                        // the loop restarts from index 0. Times are only computed once the counts
                        // fit.
                        vialList.RemoveAt(0);
                        vialList.RemoveAt(1);
                        vialList.RemoveAt(2);
                        i = -1;
                    }
                    else
                    {
                        // Each plot's largest association and dissociation Time is divided by 60.
                        // Association is rounded to two decimals. Dissociation is the difference
                        // of the two values, each rounded to a whole number. Volume is
                        // TimeAssociation times SelectedPumpRate; for example, 90 / 60 = 1.5 at
                        // rate 50 gives 75.
                        if (kineticSizingAssay.TimeString.Contains("min"))
                        {
                            vialList[i].TimeAssociation = Math.Round((kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60), 2).ToString("0.#####", CultureInfo.InvariantCulture);
                            if (kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListDis.Any())
                                vialList[i].TimeDissociation = ((Math.Round(kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListDis.Max(x => x.Time) / 60) - Math.Round(kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60)).ToString("0", CultureInfo.InvariantCulture));
                            else
                                vialList[i].TimeDissociation = "0";
                            vialList[i].Time = (Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vialList[i].TimeDissociation, CultureInfo.InvariantCulture)).ToString("0", CultureInfo.InvariantCulture);
                            vialList[i].Volume = (Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture) * Convert.ToDouble(selectedAssay.SelectedPumpRate)).ToString("0", CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            //If time is greater then 1 minute
                            if ((kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60) > 1)
                            {
                                // Same whole-number formatting as the "min" case, used when the
                                // association time divided by 60 is above 1.
                                vialList[i].TimeAssociation = Math.Round((kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60), 2).ToString("0.#####", CultureInfo.InvariantCulture);
                                if (kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListDis.Any())
                                    vialList[i].TimeDissociation = ((Math.Round(kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListDis.Max(x => x.Time) / 60) - Math.Round(kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60)).ToString("0", CultureInfo.InvariantCulture));
                                else
                                    vialList[i].TimeDissociation = "0";
                                vialList[i].Time = (Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vialList[i].TimeDissociation, CultureInfo.InvariantCulture)).ToString("0", CultureInfo.InvariantCulture);
                                vialList[i].Volume = (Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture) * Convert.ToDouble(selectedAssay.SelectedPumpRate)).ToString("0", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                // Short associations keep five decimals. ControlDecimalNumber then
                                // rounds dissociation and volume to the first nonzero decimal
                                // digit, so small values do not collapse to zero.
                                vialList[i].TimeAssociation = Math.Round((kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60), 5).ToString("0.#####", CultureInfo.InvariantCulture);
                                if (kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListDis.Any())
                                {
                                    vialList[i].TimeDissociation = ((Math.Round((kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListDis.Max(x => x.Time) / 60), 5) - Math.Round((kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60), 5)).ToString("0.#####", CultureInfo.InvariantCulture));
                                    vialList[i].TimeDissociation = Math.Round(Convert.ToDouble(vialList[i].TimeDissociation, CultureInfo.InvariantCulture), ControlDecimalNumber(vialList[i].TimeDissociation)).ToString("0.#####", CultureInfo.InvariantCulture);
                                }
                                else
                                    vialList[i].TimeDissociation = "0";
                                vialList[i].Time = (Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vialList[i].TimeDissociation, CultureInfo.InvariantCulture)).ToString("0.#####", CultureInfo.InvariantCulture);
                                vialList[i].Volume = (Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture) * Convert.ToDouble(selectedAssay.SelectedPumpRate)).ToString("0.#####", CultureInfo.InvariantCulture);
                                vialList[i].Volume = Math.Round(Convert.ToDouble(vialList[i].Volume, CultureInfo.InvariantCulture), ControlDecimalNumber(vialList[i].Volume)).ToString("0", CultureInfo.InvariantCulture);
                            }
                        }

                        // If the volume exceeds 4155, pump rates are tried from 4000 downward, and
                        // the first rate that keeps TimeAssociation × rate ≤ 4155 is chosen. For
                        // example, TimeAssociation 2 fails at 4000 (8000) and stops at 2000
                        // (4000). The last rate chosen is applied to the assay at the end.
                        if (Convert.ToDouble(vialList[i].Volume) > 4155)
                        {
                            var vialPumpRateList = new ObservableCollection<string>() { "4000", "2000", "1000", "500", "200", "100", "50", "30", "20", "10", "5", "3", "1" };
                            var vialPumpRateCount = 0;
                            newPumpRate = vialPumpRateList[vialPumpRateCount];
                            vialList[i].Volume = (Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture) * Convert.ToDouble(newPumpRate)).ToString();
                            while (Convert.ToDouble(vialList[i].Volume) > 4155)
                            {
                                vialPumpRateCount = vialPumpRateCount + 1;
                                if (vialPumpRateCount <= 12)
                                {
                                    newPumpRate = vialPumpRateList[vialPumpRateCount];
                                    vialList[i].Volume = (Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture) * Convert.ToDouble(newPumpRate)).ToString();
                                }
                                // If even rate 1 leaves the volume above 4155, association time
                                // and volume are both fixed at 4155 and the search stops.
                                if (vialPumpRateCount > 12)
                                {
                                    vialList[i].TimeAssociation = "4155";
                                    newPumpRate = "1";
                                    vialList[i].Volume = "4155";
                                    break;
                                }
                            }
                        }
                        // Volume before dead volume and extra volume are added. It is used later
                        // for VolumeTotalWithoutDeadVolume.
                        vialList[i].VolumeWithoutDeadVolume = vialList[i].Volume;

                        // One vial serves every sample of the next assay: samplesCount × volume +
                        // dead volume + samplesCount × 25. For example, volume 100 with 3 samples
                        // gives 300 + 15 + 75 = 390. On the 48-position autosampler, volumes above
                        // 1265 take 1500 dead volume instead of 15.
                        if (isNextKineticAndSandwich)
                        {
                            if (isAutosampler48)
                            {
                                if (Convert.ToDouble(vialList[i].Volume) <= 1265)
                                {
                                    vialList[i].Volume = (samplesCount * Convert.ToDouble(vialList[i].Volume) + 15 + samplesCount * 25).ToString();
                                    vialList[i].DeadVolume = "15";
                                }
                                else if (Convert.ToDouble(vialList[i].Volume) > 1265)
                                {
                                    vialList[i].Volume = (samplesCount * Convert.ToDouble(vialList[i].Volume) + 1500 + samplesCount * 25).ToString();
                                    vialList[i].DeadVolume = "1500";
                                }
                            }
                            else
                            {
                                vialList[i].Volume = (samplesCount * Convert.ToDouble(vialList[i].Volume) + 15 + samplesCount * 25).ToString();
                                vialList[i].DeadVolume = "15";
                            }
                        }
                        else
                        {
                            // One run: volume + dead volume + 25. For example, 100 becomes 140
                            // with DeadVolume 15, or 1300 becomes 2825 with DeadVolume 1500 on the
                            // 48-position autosampler.
                            if (isAutosampler48)
                            {
                                if (Convert.ToDouble(vialList[i].Volume) <= 1265)
                                {
                                    vialList[i].Volume = (Convert.ToDouble(vialList[i].Volume) + 15 + 25).ToString();
                                    vialList[i].DeadVolume = "15";
                                }
                                else if (Convert.ToDouble(vialList[i].Volume) > 1265)
                                {
                                    vialList[i].Volume = (Convert.ToDouble(vialList[i].Volume) + 1500 + 25).ToString();
                                    vialList[i].DeadVolume = "1500";
                                }
                            }
                            else
                            {
                                vialList[i].Volume = (Convert.ToDouble(vialList[i].Volume) + 15 + 25).ToString();
                                vialList[i].DeadVolume = "15";
                            }
                        }
                        // Amount is Volume / 1e6 × Concentration. For example, 140 and 1e-7 give
                        // 1.4e-11.
                        vialList[i].Aos = (Convert.ToDouble(vialList[i].Volume) / 1000000 * Convert.ToDouble(vialList[i].Concentration, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                        //mol -> ng/ml =/1e-9 =>*1000000000;  - mass
                        vialList[i].Mass = (Convert.ToDouble(vialList[i].Volume) / 1000000 * Convert.ToDouble(vialList[i].Concentration, CultureInfo.InvariantCulture) * 1000 * Convert.ToDouble(selectedAssay.MolecularWeight)).ToString("0.0E+00", CultureInfo.InvariantCulture);




                        // Uses the same test as the time formatting above: whole-number totals for
                        // the minute or longer cases, five-decimal totals otherwise.
                        if ((kineticSizingAssay.TimeString.Contains("min")) || (!kineticSizingAssay.TimeString.Contains("min") && kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListAss.Max(x => x.Time) / 60 > 1))
                        {
                            selectedAssay.TimeTotalAssociation = (Convert.ToDouble(selectedAssay.TimeTotalAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture)).ToString("0", CultureInfo.InvariantCulture);

                            // This cast needs the selected Assay to be a KineticSizingAssay at
                            // runtime. Without ElectrodeNrDiss entries, the dissociation total is
                            // reset to "0" rather than summed.
                            if (((KineticSizingAssay)selectedAssay).ElectrodeNrDiss.Any())
                                selectedAssay.TimeTotalDissociation = (Convert.ToDouble(selectedAssay.TimeTotalDissociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vialList[i].TimeDissociation, CultureInfo.InvariantCulture)).ToString("0", CultureInfo.InvariantCulture);
                            else
                                selectedAssay.TimeTotalDissociation = "0";
                        }
                        else
                        {
                            selectedAssay.TimeTotalAssociation = (Convert.ToDouble(selectedAssay.TimeTotalAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vialList[i].TimeAssociation, CultureInfo.InvariantCulture)).ToString("0.#####", CultureInfo.InvariantCulture);
                            selectedAssay.TimeTotalAssociation = Math.Round(Convert.ToDouble(selectedAssay.TimeTotalAssociation, CultureInfo.InvariantCulture), ControlDecimalNumber(selectedAssay.TimeTotalAssociation)).ToString("0.#####", CultureInfo.InvariantCulture);

                            if (((KineticSizingAssay)selectedAssay).ElectrodeNrDiss.Any())
                            {
                                selectedAssay.TimeTotalDissociation = (Convert.ToDouble(selectedAssay.TimeTotalDissociation, CultureInfo.InvariantCulture) + Convert.ToDouble(vialList[i].TimeDissociation, CultureInfo.InvariantCulture)).ToString("0.#####", CultureInfo.InvariantCulture);
                                selectedAssay.TimeTotalDissociation = Math.Round(Convert.ToDouble(selectedAssay.TimeTotalDissociation, CultureInfo.InvariantCulture), ControlDecimalNumber(selectedAssay.TimeTotalDissociation)).ToString("0.#####", CultureInfo.InvariantCulture);
                            }
                            else
                                selectedAssay.TimeTotalDissociation = "0";

                        }

                        // Amount and mass totals add up every vial, including the
                        // zero-concentration buffer, which adds nothing.
                        selectedAssay.AosTotal = (Convert.ToDouble(selectedAssay.AosTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(vialList[i].Aos, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                        selectedAssay.MassTotal = (Convert.ToDouble(selectedAssay.MassTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(vialList[i].Mass, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                    }
                }


                //Set volume depends of the ligant time assosiation
                if (vialList.Count > 0)
                {

                    // Whole-number assay totals are used if any plot has an association time over
                    // 1 after dividing by 60, not only the current one.
                    if ((kineticSizingAssay.TimeString.Contains("min")) || (!kineticSizingAssay.TimeString.Contains("min") && kineticSizingAssay.LigantsTimePlotList.Any(y => y.LigantsTimeListAss.Max(x => x.Time) / 60 > 1)))
                    {
                        selectedAssay.TimeTotal = (Convert.ToDouble(selectedAssay.TimeTotalAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(selectedAssay.TimeTotalDissociation, CultureInfo.InvariantCulture)).ToString("0", CultureInfo.InvariantCulture);
                        // The assay's volume, volume without dead volume and dead volume all come
                        // from the first vial with the highest concentration, not from a sum over
                        // vials.
                        var maxConc = vialList.Max(x => Convert.ToDouble(x.Concentration));

                        selectedAssay.VolumeTotal = Convert.ToDouble(vialList.Where(y => Convert.ToDouble(y.Concentration) == maxConc).Select(x => x.Volume).First()).ToString("0", CultureInfo.InvariantCulture);
                        selectedAssay.VolumeTotalWithoutDeadVolume = Convert.ToDouble(vialList.Where(y => Convert.ToDouble(y.Concentration) == maxConc).Select(x => x.VolumeWithoutDeadVolume).First()).ToString("0", CultureInfo.InvariantCulture);
                        selectedAssay.DeadVolume = Convert.ToDouble(vialList.Where(y => Convert.ToDouble(y.Concentration) == maxConc).Select(x => x.DeadVolume).First()).ToString("0", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Same selection of the highest-concentration vial, but values keep five
                        // decimals and are trimmed by ControlDecimalNumber.
                        selectedAssay.TimeTotal = (Convert.ToDouble(selectedAssay.TimeTotalAssociation, CultureInfo.InvariantCulture) + Convert.ToDouble(selectedAssay.TimeTotalDissociation, CultureInfo.InvariantCulture)).ToString("0.#####", CultureInfo.InvariantCulture);
                        var maxConc = vialList.Max(x => Convert.ToDouble(x.Concentration));

                        selectedAssay.VolumeTotal = Convert.ToDouble(vialList.Where(y => Convert.ToDouble(y.Concentration) == maxConc).Select(x => x.Volume).First()).ToString("0.#####", CultureInfo.InvariantCulture);
                        selectedAssay.VolumeTotal = Math.Round(Convert.ToDouble(selectedAssay.VolumeTotal), ControlDecimalNumber(selectedAssay.VolumeTotal)).ToString("0.#####", CultureInfo.InvariantCulture);

                        selectedAssay.VolumeTotalWithoutDeadVolume = Convert.ToDouble(vialList.Where(y => Convert.ToDouble(y.Concentration) == maxConc).Select(x => x.VolumeWithoutDeadVolume).First()).ToString("0.#####", CultureInfo.InvariantCulture);
                        selectedAssay.VolumeTotalWithoutDeadVolume = Math.Round(Convert.ToDouble(selectedAssay.VolumeTotalWithoutDeadVolume), ControlDecimalNumber(selectedAssay.VolumeTotalWithoutDeadVolume)).ToString("0.#####", CultureInfo.InvariantCulture);

                        selectedAssay.DeadVolume = Convert.ToDouble(vialList.Where(y => Convert.ToDouble(y.Concentration) == maxConc).Select(x => x.DeadVolume).First()).ToString("0.#####", CultureInfo.InvariantCulture);
                        selectedAssay.DeadVolume = Math.Round(Convert.ToDouble(selectedAssay.DeadVolume), ControlDecimalNumber(selectedAssay.DeadVolume)).ToString("0.#####", CultureInfo.InvariantCulture);
                    }
                    // Run time is computed only after the totals and vial times above have been
                    // set.
                    HelperForRunTime.GetRunTimeKinetics(kineticSizingAssay, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                }

                
                // On the 48-position autosampler, a volume of 1300 or less uses a small vial, and
                // 300 or less also a small inset. For example, 140 gives a small vial with a small
                // inset, and 1500 gives a large vial with no inset.
                if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                {
                    for (var i = 0; i < vialList.Count; i++)
                    {
                        //filter for small, large and without inset
                        if (Convert.ToDouble(vialList[i].Volume) != 0)
                        {
                            vialList[i].Vial = Convert.ToDouble(vialList[i].Volume) <= 1300 ? "small" : "large";
                            vialList[i].Inset = Convert.ToDouble(vialList[i].Volume) <= 300 ? "small" : "no";
                        }
                        else
                        {
                            // A zero-volume vial takes its size from the last vial in the list
                            // instead of its own volume.
                            vialList[i].Vial = Convert.ToDouble(vialList.Last().Volume) <= 1300 ? "small" : "large";
                            vialList[i].Inset = Convert.ToDouble(vialList.Last().Volume) <= 300 ? "small" : "no";
                        }
                    }
                }
            }

            // Defaults for the kit vials, used when the series is empty and nothing below replaces
            // them.
            string volumeLigant = "40";
            string volumeBuffer = "1500";
            string deadVolume = "15";

            if (isNextKineticAndSandwich)
            {
                // With regeneration, buffer is 50 per sample of the next assay. Ligand is 25 per
                // sample (95 for "Capture: His-tag") plus a dead volume. The dead-volume step
                // still follows c.Count: 15 up to 11 entries, 30 up to 18, and 250 above.
                if (c.Count > 0 && kineticSizingAssay.IsRegenerate)
                {
                    volumeBuffer = (samplesCount * 50).ToString();
                    if (c.Count > 0 && c.Count <= 11)
                    {
                        volumeLigant = ((kineticSizingAssay.SelectedKit != "Capture: His-tag" ? 25 : 95) * (samplesCount) + 15).ToString();
                        deadVolume = "15";
                    }
                    else if (c.Count > 11 && c.Count <= 18)
                    {
                        volumeLigant = ((kineticSizingAssay.SelectedKit != "Capture: His-tag" ? 25 : 95) * (samplesCount) + 30).ToString();
                        deadVolume = "30";
                    }
                    else
                    {
                        volumeLigant = ((kineticSizingAssay.SelectedKit != "Capture: His-tag" ? 25 : 95) * (samplesCount) + 250).ToString();
                        deadVolume = "250";
                    }
                }
                else
                {
                    // Without regeneration, one fixed ligand volume is used: 40, or 110 for
                    // "Capture: His-tag", with buffer 50 and dead volume 15.
                    volumeBuffer = "50";
                    volumeLigant = (kineticSizingAssay.SelectedKit != "Capture: His-tag" ? 40 : 110).ToString();
                    deadVolume = "15";

                }
            }
            else
            {

                // Same rule as the sandwich case, but scaled by c.Count, which includes any
                // inserted zero. For example, 5 entries without His-tag give ligand 25·5 + 15 =
                // 140 and buffer 250.
                if (c.Count > 0 && kineticSizingAssay.IsRegenerate)
                {
                    volumeBuffer = (c.Count * 50).ToString();
                    if (c.Count > 0 && c.Count <= 11)
                    {
                        volumeLigant = ((kineticSizingAssay.SelectedKit != "Capture: His-tag" ? 25 : 95) * (c.Count) + 15).ToString();
                        deadVolume = "15";
                    }
                    else if (c.Count > 11 && c.Count <= 18)
                    {
                        volumeLigant = ((kineticSizingAssay.SelectedKit != "Capture: His-tag" ? 25 : 95) * (c.Count) + 30).ToString();
                        deadVolume = "30";
                    }
                    else
                    {
                        volumeLigant = ((kineticSizingAssay.SelectedKit != "Capture: His-tag" ? 25 : 95) * (c.Count) + 250).ToString();
                        deadVolume = "250";
                    }
                }
                else
                {
                    volumeBuffer = "50";
                    volumeLigant = (kineticSizingAssay.SelectedKit != "Capture: His-tag" ? 40 : 110).ToString();
                    deadVolume = "15";
                }
            }
            
            // The kit's vials go before the analyte vials: the cNL vial of a sizing, the Ni-NTA
            // vial of Capture: His-tag, then ligand, then EDTA, then Loading.
            HelperForFillVialsKineticSizing.InsertKitVials(vialList, kineticSizingAssay, selectedAssay.LigandSampleName, MainViewModel.VMProject.ProjectSelection.SelectedChip, volumeLigant, (Convert.ToDouble(volumeLigant) - Convert.ToDouble(deadVolume)).ToString(), deadVolume, volumeBuffer);

            // Runs only when vials beyond the kit vials exist (more than 2 for sizing, more than 1
            // otherwise) and a dead volume was set. Assay-level times then come from the last
            // Analyte vial.
            if (vialList.Count > (kineticSizingAssay.IsSizing ? 2 : 1) && ((Assay)kineticSizingAssay).DeadVolume != "0")
            {
                double timeAssociationDouble;
                if (double.TryParse(vialList.Where(x => x.SelectedType == VialType.Analyte).Last().TimeAssociation, NumberStyles.Float, CultureInfo.InvariantCulture, out timeAssociationDouble))
                {
                    kineticSizingAssay.TimeAssociation = Math.Round(timeAssociationDouble, 2).ToString("0.##", CultureInfo.InvariantCulture);
                }
                kineticSizingAssay.TimeDissociation = vialList.Where(x => x.SelectedType == VialType.Analyte).Last().TimeDissociation;
                // Dissociation volume is the last analyte vial's dissociation time multiplied by
                // DissociationFlow.
                kineticSizingAssay.DissociationVolume = (Convert.ToDouble(kineticSizingAssay.TimeDissociation, CultureInfo.InvariantCulture) * Convert.ToDouble(kineticSizingAssay.DissociationFlow)).ToString();

                // Copying the totals into the manual fields lets Execute's manual mode start from
                // the values this auto fill produced.
                kineticSizingAssay.ManualVolume = ((Assay)kineticSizingAssay).VolumeTotal;
                kineticSizingAssay.ManualVolumeWithoutDeadVolume = ((Assay)kineticSizingAssay).VolumeTotalWithoutDeadVolume;
                kineticSizingAssay.ManualDeadVolume = ((Assay)kineticSizingAssay).DeadVolume;
                
            }
            // The legend is rebuilt from the new vials and then shared with the selected assay for
            // display.
            kineticSizingAssay.UpdateLegend();
            selectedAssay.VialParametersForLegend = kineticSizingAssay.VialParametersForLegend;
            selectedAssay.ShowLegend = true;



            // Only set when some vial passed 4155 and triggered the pump-rate search. Otherwise
            // the assay keeps its pump rate.
            if (newPumpRate != null)
                ((Assay)kineticSizingAssay).SelectedPumpRate = newPumpRate;
        }

        /// <summary>
        /// Maps a vial type to a fixed display colour. Types without a case, and Ligand's
        /// neighbours not listed, fall back to white.
        /// </summary>
        public Color TypeToColor(VialType vialType)
        {
            Color color = Color.FromRgb(255, 255, 255);
            switch (vialType)
            {
                case VialType.Buffer:
                    color = Color.FromRgb(243, 117, 03);
                    break;
                case VialType.Analyte:
                    color = Color.FromRgb(215, 55, 60);
                    break;
                case VialType.Ligand:
                    color = Color.FromRgb(0, 159, 227);
                    break;
                case VialType.Waste:
                    color = Color.FromRgb(112, 173, 71);
                    break;
                case VialType.Enzyme:
                    color = Color.FromRgb(0, 0, 0);
                    break;
                case VialType.Library:
                    color = Color.FromRgb(0, 83, 138);
                    break;
                case VialType.Dummy:
                    color = Color.FromRgb(255, 255, 0);
                    break;
                case VialType.ProteinH:
                    color = Color.FromRgb(128, 62, 117);
                    break;

            }
            return color;
        }


        //Below are methods required to fix the issue of setting a value for zero flow 
        private static int ControlDecimalNumber(string numberString)
        {
            // Counts the characters after the '.' up to and including the first nonzero digit. For
            // example, "0.00340" gives 3, so 0.0034 rounds to 0.003. A string with no '.' gives 0.
            var decimalNum = 0;
            var isCountMode = false;
            for (var i = 0; i < numberString.Length; i++)
            {
                if (isCountMode)
                    decimalNum++;
                if (isCountMode && numberString[i] != '0')
                    break;
                if (numberString[i] == '.')
                    isCountMode = true;
            }
            return decimalNum;
        }
        #endregion
    }
}
