/*
 * Builds an ascending geometric series of ligand concentrations from the assay's text fields and
 * checks it against Kd, writing warning strings back onto the assay. It then builds a point plot
 * and a dense curve of percent bound, C/(Kd+C)*100, and rebuilds the assay's sample list in the
 * given buffer. The TitrationAssay is both the input and the only output, changed in place field
 * by field. Any exception is caught and printed, so the assay can be left partly updated.
 */
namespace Build.Common
{
    using Build.Common.PropertyClasses.Project.SampleClasses;
    using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
    using Build.Common.PropertyClasses.Project.Titration;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class HelperForCalculateLigandsConcentrationPlots
    {
        /// <summary>
        /// The samples are made up in the project's running buffer.
        /// </summary>
        public static void CalculateLigandsConcentrationPlots(TitrationAssay titrationAssay)
        {
            CalculateLigandsConcentrationPlots(titrationAssay, GlobalParameters.RunningBuffer);
        }

        public static void CalculateLigandsConcentrationPlots(TitrationAssay titrationAssay, Solution runningBuffer)
        {
            try
            {
                List<double> concentrationList = new List<double>();

                double numberOfPoints, highestConcentratoin, factor;
                // All three fields must parse and Chigh must be non-zero, otherwise nothing,
                // including the sample list, is touched. Chigh is read in invariant format first,
                // as the auto series writes it, then in the current culture.
                if ((double.TryParse(titrationAssay.ConcNumber, out numberOfPoints) && (double.TryParse(titrationAssay.Chigh, NumberStyles.Float, CultureInfo.InvariantCulture, out highestConcentratoin) || double.TryParse(titrationAssay.Chigh, out highestConcentratoin)) && double.TryParse(titrationAssay.ConcFactor, out factor)) && highestConcentratoin != 0)
                {
                    // A factor of 1 or less yields no points. Validation and plotting are then
                    // skipped, but ConcentrationTickCount is still set and SampleList still
                    // cleared.
                    if (factor > 1)
                    {
                        // Chigh is capped at the stock concentration, and the stock text replaces
                        // the assay's Chigh text.
                        if (highestConcentratoin > Convert.ToDouble(titrationAssay.StockConcentration))
                        {
                            highestConcentratoin = Convert.ToDouble(titrationAssay.StockConcentration);
                            titrationAssay.Chigh = titrationAssay.StockConcentration;
                        }
                        // Exponents run from 1-n up to 0, so the series ascends and ends at Chigh.
                        // Chigh 1e-6, factor 2 and 4 points give 1.25e-7, 2.5e-7, 5e-7 and 1e-6. A
                        // fractional count such as 3.5 gives 3 points with exponents -2.5, -1.5
                        // and -0.5, so the top point stays below Chigh.
                        for (int count = 1; count <= numberOfPoints; count++)
                        {
                            concentrationList.Add(highestConcentratoin * Math.Pow(factor, (-numberOfPoints + count)));
                        }
                    }


                    if (concentrationList.Count > 0)
                    {
                        //Validate
                        if ((concentrationList[0] > (titrationAssay.Kd / 10)))
                        {
                            titrationAssay.CLowWarning = "lowest concentration is higher than KD/10";
                        }
                        else
                        {
                            titrationAssay.CLowWarning = "";
                        }

                        // The window is open at both ends. With Kd 1e-6 it is (1e-7, 1e-5). The
                        // warning is set only when 1 to 3 points fall inside it, and it is cleared
                        // when none do.
                        if (concentrationList.Any(x => x > (titrationAssay.Kd / 10) && x < (titrationAssay.Kd * 10)))
                        {
                            if (concentrationList.Count(x => x > (titrationAssay.Kd / 10) && x < (titrationAssay.Kd * 10)) < 4)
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


                        // FindIndex below always finds a match, because the maximum exceeds 10.
                        if (concentrationList.Max() > 10)
                        {
                            // Keeps the points below the first at or above 10, so 6 points with
                            // the fifth at 10 gives 4.
                            numberOfPoints = concentrationList.FindIndex(x => x >= 10);



                            // With 1 or fewer points left the original series stays, and
                            // ConcNumber keeps its length.
                            if (numberOfPoints > 1)
                            {
                                // In a geometric series the rebuilt points equal the first kept
                                // ones, up to rounding. For 0.625, 1.25, 2.5, 5, 10, 20, the index
                                // is 4, the new top is 5, and the series becomes 0.625 to 5.
                                highestConcentratoin = concentrationList[(int)numberOfPoints - 1];
                                concentrationList.Clear();

                                for (int count = 1; count <= numberOfPoints; count++)
                                {

                                    // Rebuilt from the last kept point, so the series ends below 10.
                                    concentrationList.Add(highestConcentratoin * Math.Pow(factor, (-numberOfPoints + count)));
                                }
                            }
                            titrationAssay.CHighWarning = "The concentration cannot be larger 10M.";
                            titrationAssay.WarningMessage3 = "";
                            // When the cut left 1 or fewer points, the list is unchanged, so
                            // ConcNumber gets the original length back.
                            titrationAssay.ConcNumber = concentrationList.Count.ToString();
                        }
                        else
                        {
                            titrationAssay.CHighWarning = "";
                        }
                        // The lowest point is stored in invariant scientific form, so 2.5e-7
                        // becomes "2.5E-07".
                        titrationAssay.Clow = concentrationList.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);
                        if (concentrationList.Max() < (titrationAssay.Kd * 10))
                        {
                            titrationAssay.CHighWarning = "highest concentration is lower than KD*10";
                        }
                        else
                        {
                            titrationAssay.CHighWarning = "";
                        }
                        //End of validation
                    }
                    // numberOfPoints here is either the parsed count or the cut index. With 8
                    // points the tick count is 5. Fewer than 3 points, or a cut index of 0 or 1,
                    // makes it 0 or negative.
                    titrationAssay.ConcentrationTickCount = (int)numberOfPoints - 3;
                    // At least two points are needed to plot a series and to span a curve range.
                    if (concentrationList.Count > 1)
                    {
                        LigandsConcentrationPlot ligandsConcentrationPlot = new LigandsConcentrationPlot();
                        for (int i = 0; i < concentrationList.Count; i++)
                        {
                            var ligandsConcentrationItem = new LigandsConcentrationItem();
                            ligandsConcentrationItem.Concentration = concentrationList[i];
                            // Percent bound reaches 50 where the concentration equals Kd.
                            ligandsConcentrationItem.Ligands = (concentrationList[i] / (titrationAssay.Kd + concentrationList[i])) * 100;
                            ligandsConcentrationPlot.LigandsConcentrationList.Add(ligandsConcentrationItem);
                        }
                        titrationAssay.LigandsConcentrationPlotList = ligandsConcentrationPlot;

                        LigandsConcentrationPlot ligandsConcentrationPlotLine = new LigandsConcentrationPlot();

                        // First and Last are the minimum and maximum, because the list ascends.
                        var minPlotConcentration = concentrationList.First();
                        var maxPlotConcentration = concentrationList.Last();

                        // The number of curve steps grows with the point count: 50000 below 10
                        // points, then 100000, 300000, 500000, and 1000000 from 20 points up.
                        double factorP = 50000;
                        if (concentrationList.Count >= 10 && concentrationList.Count < 15)
                        {
                            factorP = 100000;
                        }
                        else if (concentrationList.Count >= 15 && concentrationList.Count < 17)
                        {
                            factorP = 300000;
                        }
                        else if (concentrationList.Count >= 17 && concentrationList.Count < 20)
                        {
                            factorP = 500000;
                        }
                        else if (concentrationList.Count >= 20)
                        {
                            factorP = 1000000;
                        }
                        // The curve has about factorP+1 points. Min 1e-7 and max 1e-5 with 50000
                        // steps give a step of 1.98e-10. Rounding in the running sum can end the
                        // loop just before the maximum.
                        double stepSize = (maxPlotConcentration - minPlotConcentration) / factorP;

                        for (double interPlotConcentration = minPlotConcentration; interPlotConcentration <= maxPlotConcentration; interPlotConcentration = interPlotConcentration + stepSize)
                        {
                            var ligandsConcentrationItem = new LigandsConcentrationItem();
                            ligandsConcentrationItem.Concentration = interPlotConcentration;
                            ligandsConcentrationItem.Ligands = (interPlotConcentration / (titrationAssay.Kd + interPlotConcentration)) * 100;
                            ligandsConcentrationPlotLine.LigandsConcentrationList.Add(ligandsConcentrationItem);

                        }
                        titrationAssay.LigandsConcentrationPlotLine = ligandsConcentrationPlotLine;

                        if (titrationAssay.LigandsConcentrationPlotList.LigandsConcentrationList.Count > 0)
                        {
                            // MaxX takes the highest measured concentration, the last point in the
                            // ascending list.
                            titrationAssay.MaxX = titrationAssay.LigandsConcentrationPlotList.LigandsConcentrationList.Last().Concentration;
                        }
                    }

                    //Build the list of samples with the concentrations in the titration assay
                    titrationAssay.SampleList.Clear();

                    // The optional extra sample has zero concentration, is added before the
                    // series, and uses SampleTypeList[6] where series samples use [5].
                    if (titrationAssay.AddExtraBuffer)
                    {
                        titrationAssay.SampleList.Add(new AssaySample { Name = titrationAssay.AnalyteSampleName, Sample = new List<Ingredient>() { new Ingredient { Concentration = 0, MolecularWeight = Convert.ToDouble(titrationAssay.MolecularWeight) } }, Solution = runningBuffer, SourceAssay = titrationAssay, Type = DefinedParameters.SampleTypeList[6] });
                    }
                    // Reads the current series, so samples always match the concentrations
                    // computed above.
                    for (int i = 0; i < concentrationList.Count; i++)
                    {
                        // Each sample holds one ingredient. MolecularWeight is converted again for
                        // every sample, so bad text throws on the first one and leaves the list
                        // empty or holding only the extra buffer sample.
                        titrationAssay.SampleList.Add(new AssaySample { Name = titrationAssay.AnalyteSampleName, Sample = new List<Ingredient>() { new Ingredient { Concentration = concentrationList[i], MolecularWeight = Convert.ToDouble(titrationAssay.MolecularWeight) } }, Solution = runningBuffer, SourceAssay = titrationAssay, Type = DefinedParameters.SampleTypeList[5] });

                    }
                }
            }
            catch (Exception ex)
            {
                // The caller gets no signal of failure, only console output.
                Console.WriteLine(ex);
            }
        }
    }
}
