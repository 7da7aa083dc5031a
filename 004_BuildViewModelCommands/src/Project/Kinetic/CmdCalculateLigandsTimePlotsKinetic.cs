using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.Simulations;

namespace Build.ViewModel.Commands.Project.Kinetic
{
    public class CmdCalculateLigandsTimePlotsKinetic : System.Windows.Input.ICommand
    {
#pragma warning disable 67
        public event EventHandler CanExecuteChanged;
#pragma warning restore 67

        public bool CanExecute(object parameter)
        {
            return parameter is Assay assay && assay.Type == FileType.KineticFile;
        }

        public void Execute(object parameter)
        {
            //If the parameter is a kinetic assay
            if (!(parameter is KineticAssay kineticAssay))
                return;

            //Calculate the simulation
            CalculateSimulation(kineticAssay);

            //Fill Sample List
            FillSampleList(kineticAssay);

            //Calculate the max x and the ticks
            CalculateAxisLimits(kineticAssay.KineticSimulationList, kineticAssay);
        }

        private static void CalculateSimulation(KineticAssay kineticAssay)
        {
            // Only the primary screen width is used, so the time resolution depends on the monitor
            // the app runs on.
            var screenWidth = Screen.PrimaryScreen.Bounds.Width;

            //Get the concentration range for the simulation
            var concentrationsRange = kineticAssay.AssayConcentrationParameters.ConcentrationRange();

            //If add remaining buffer is checked add 0 at the beginning
            if (kineticAssay.AddExtraBufferAssociation)
            {
                // The added zero concentration comes first, so it gets palette colour 0 and
                // becomes the first simulation.
                concentrationsRange.Insert(0, 0);
            }

            //Clear the simulation
            kineticAssay.KineticSimulationList.Clear();

            //For each concentration create one simulation
            for (var i = 0; i < concentrationsRange.Count; i++)
            {
                // One simulation is built per concentration, and its index also picks the overlay
                // colour.
                KineticsSimulation kS;

                //If the selected kit is capture calculate the time of fluidics
                //depending on the part (Primary kinetic has only the association
                //while secondary has both).
                if (kineticAssay.IsPrimaryKinetic && kineticAssay.SelectedKit.ToLower().Contains("capture"))
                {
                    // The primary capture kit has no dissociation, so the resolution covers
                    // association time only. For example, 5 min on a 1920 px screen gives
                    // 2*300/1920 = 0.3125 s.
                    kS = new KineticsSimulation
                    {
                        KineticsParameters = kineticAssay.AssayKineticsParameters,
                        Concentration = concentrationsRange[i],
                        ColorDisplay = ColorsPaletteForOverlay.GetColor(i),
                        TimeBaselineAssociation = 25, //We have 25 sec for stabilization
                        TimeBaselineDissociation = 0,
                        TimeAssociation = kineticAssay.AssociationFluidicParameters.Time * 60, //Time in seconds.

                        TimeDissociation = 0,
                        //We dont have dissociation for capture.
                        TimeResolution = 2 * ((kineticAssay.AssociationFluidicParameters.Time * 60) / screenWidth)
                    };
                }
                else
                {
                    // Dissociation minutes are converted to seconds in the same way as association
                    // minutes.
                    kS = new KineticsSimulation
                    {
                        KineticsParameters = kineticAssay.AssayKineticsParameters,
                        Concentration = concentrationsRange[i],
                        ColorDisplay = ColorsPaletteForOverlay.GetColor(i),
                        TimeBaselineAssociation = 25, //We have 25 sec for stabilization
                        TimeBaselineDissociation = 0,
                        TimeAssociation = kineticAssay.AssociationFluidicParameters.Time * 60, //Time in seconds.
                        TimeDissociation = kineticAssay.DissociationFluidicParameters.Time * 60, //Time in seconds.
                        TimeResolution = 2 * ((kineticAssay.AssociationFluidicParameters.Time * 60 + kineticAssay.DissociationFluidicParameters.Time * 60) / screenWidth) // I calculate the screenWidth to have an average combination of time for each kinetic.
                    };
                }

                //Check if we have individual dissociations
                if (!kineticAssay.IsIndividualDissociations)
                {
                    // Without individual dissociations, only the last concentration and any zero
                    // concentration keep their dissociation phase; every other one is cut to
                    // association only.
                    if (i < concentrationsRange.Count - 1 && concentrationsRange[i] != 0)
                    {
                        kS.TimeDissociation = 0;
                    }
                }

                //Run the simulation
                kS.RunSimulation();
                // Simulations are added in concentration order, and CalculateAxisLimits reads the
                // last one for MaxX.
                kineticAssay.KineticSimulationList.Add(kS);
            }
        }

        /// <summary>
        /// Builds one sample per simulation in the same order and copies its overlay colour. A zero
        /// concentration only yields a sample for the conjugate kit or for a secondary kinetic.
        /// </summary>
        private static void FillSampleList(KineticAssay kineticAssay)
        {
            kineticAssay.SampleList.Clear();
            for (var i = 0; i < kineticAssay.KineticSimulationList.Count; i++)
            {
                //If the concentration is 0
                if (kineticAssay.KineticSimulationList[i].Concentration == 0)
                {
                    // The kit name is compared exactly here, while the capture checks are
                    // case-insensitive substring matches.
                    if (kineticAssay.SelectedKit == "Conjugate Hybridization" ||
                      !kineticAssay.IsPrimaryKinetic)//If the concentration is 0, the sample type is Remaining buffer
                    {
                        var sample = AssaySample.CreateAssaySample(kineticAssay.AnalyteSampleName,
                          0, kineticAssay.MolecularWeightAnalyte, (int)AssayType.Buffer,
                          kineticAssay);

                        sample.ColorForOverlay = kineticAssay.KineticSimulationList[i].ColorDisplay.ToString();
                        kineticAssay.SampleList.Add(sample);
                    }
                }
                else//Else they are all analytes
                {
                    if (kineticAssay.IsPrimaryKinetic)//If it is Primary Kinetic
                    {
                        // A capture analyte in a primary kinetic is one injection that covers
                        // association and regeneration.
                        if (kineticAssay.SelectedKit.ToLower().Contains("capture"))
                        {
                            var sample = AssaySample.CreateAssaySample(kineticAssay.AnalyteSampleName,
                              kineticAssay.KineticSimulationList[i].Concentration, kineticAssay.MolecularWeightAnalyte, (int)AssayType.Capture,
                              kineticAssay);
                            sample.ColorForOverlay = kineticAssay.KineticSimulationList[i].ColorDisplay.ToString();
                            kineticAssay.SampleList.Add(sample);
                        }
                        else
                        {
                            var sample = AssaySample.CreateAssaySample(kineticAssay.AnalyteSampleName,
                              kineticAssay.KineticSimulationList[i].Concentration, kineticAssay.MolecularWeightAnalyte, (int)AssayType.Analyte,
                              kineticAssay);//They are AssociationInjection
                            sample.ColorForOverlay = kineticAssay.KineticSimulationList[i].ColorDisplay.ToString();
                            kineticAssay.SampleList.Add(sample);
                        }
                    }
                    else //Secondary Kinetic
                    {
                        var sample = AssaySample.CreateAssaySample(kineticAssay.AnalyteSampleName,
                          kineticAssay.KineticSimulationList[i].Concentration, kineticAssay.MolecularWeightAnalyte, (int)AssayType.Analyte,
                          kineticAssay);//They are AssociationInjection
                        sample.ColorForOverlay = kineticAssay.KineticSimulationList[i].ColorDisplay.ToString();
                        kineticAssay.SampleList.Add(sample);
                    }
                }
            }
        }

        /// <summary>
        /// Calculate the max value for x (with the step) of the plot and the ticks
        /// </summary>
        /// <param name="ligandsTimePlotList">Kinetic simulation</param>
        /// <param name="kineticAssay">Kinetic assay</param>
        public static void CalculateAxisLimits(ObservableCollection<KineticsSimulation> ligandsTimePlotList, KineticAssay kineticAssay)
        {
            //Get the maximum X-Value
            if (ligandsTimePlotList.Any())
            {
                // Only the last simulation is used for MaxX, so it must have the longest time
                // span. If it has no points, Max throws.
                kineticAssay.MaxX = ligandsTimePlotList.Last().SimulationPoints.Max(x => x.XValue);

                //Calculate the number of ticks and the div value
                var valueX = kineticAssay.MaxX;
                var tickCount = 0;
                var stepValue = 10;

                // An exact value of 1 falls through to the minute branch.
                if (valueX < 600 && valueX > 1) //If we have less than 10 minutes we use the s scale
                {
                    //Divide to get the number of ticks
                    tickCount = (int)valueX / stepValue;

                    //Calculate and increment if the value is over 20
                    while (tickCount > 20)
                    {
                        // The step grows by 10 until there are at most 20 ticks. For 355 s, step
                        // 20 gives 17 + 1 = 18 ticks.
                        stepValue += 10;
                        tickCount = (int)valueX / stepValue;
                        if (valueX % stepValue != 0)
                            tickCount++;
                    }

                    //If we have less than 5 ticks, recalculate using another div
                    if (tickCount <= 5 && valueX > 5)
                    {
                        // Few ticks switch to 5-second steps with a fixed tick count, which may
                        // not reach MaxX.
                        stepValue = 5;
                        tickCount = 5;
                    }
                    else if (tickCount <= 5 && valueX < 5)
                    {
                        stepValue = 1;
                        tickCount = 5;
                    }

                    //Set the values for the diagram
                    kineticAssay.MaxX = valueX;
                    kineticAssay.TickCount = tickCount;
                    kineticAssay.TimeString = "Time (s)";
                    kineticAssay.StepX = stepValue;
                }
                else if (valueX < 1)
                {
                    // Below one second a fixed count of 5 ticks is used, with a step chosen by
                    // magnitude.
                    kineticAssay.MaxX = valueX;
                    if (valueX < 0.05)
                    {
                        if (valueX < 0.01)
                        {
                            kineticAssay.StepX = 0.001;
                        }
                        else
                        {
                            kineticAssay.StepX = 0.01;
                        }
                    }
                    else
                    {
                        kineticAssay.StepX = 0.05;
                    }
                    kineticAssay.TickCount = 5;
                    kineticAssay.TimeString = "Time (s)";
                }
                else //Otherwise we use the min scale
                {
                    //Transform sec to min
                    valueX = valueX / 60;

                    //Divide to get the number of ticks
                    tickCount = (int)valueX / stepValue;

                    //Calculate and increment if the value is over 20
                    while (tickCount > 20)
                    {
                        stepValue += 10;
                        tickCount = (int)valueX / stepValue;
                        if (valueX % stepValue != 0)
                            tickCount++;
                    }

                    //If we have less than 5 ticks, recalculate using another div
                    if (tickCount <= 5)
                    {
                        stepValue = 5;
                        tickCount = (int)valueX / stepValue;
                        if (valueX % stepValue != 0)
                            tickCount++;
                    }

                    //Set the values for the diagram
                    kineticAssay.MaxX = valueX;
                    kineticAssay.TickCount = tickCount;
                    kineticAssay.TimeString = "Time (min)";
                    kineticAssay.StepX = stepValue;
                }
            }
        }
    }
}
