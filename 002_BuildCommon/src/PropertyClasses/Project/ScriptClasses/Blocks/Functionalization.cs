/*
 * Builds the XML script element for a functionalization run and works out the samples and time it
 * uses. SetSampleConsumptionValues calls CreateScriptInstances, which creates four helpers: sample
 * pickup, needle cleaning, regeneration and channel cleaning. CreateScript reuses those same
 * instances, so one of those two methods has to run before it, or CreateScript dereferences null
 * fields. Both methods set IsIndependent from whether Sample is set and pass it to the pickup
 * brick. The script steps follow a fixed order: air and Aux aspiration with a channel dispense, a
 * temperature ramp, regeneration, sample pickup, a measured hybridization with needle cleaning,
 * channel cleaning, and an optional excitation-light adjustment.
 */
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Bricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    [Serializable]
    public class Functionalization : LigandChangerBlock
    {
        /// <summary>
        /// Written as the name attribute of the root element that CreateScript returns.
        /// </summary>
        public string ClassName = "Functionalization";
        /// <summary>
        /// When non-null, this single sample replaces the pickup brick's sample list, is given an
        /// InjectionVolume of 25 and makes IsIndependent true.
        /// </summary>
        public AssaySample Sample;
        public double FuncTemperature;
        public TrmParameters TrmMeasParameters;
        /// <summary>
        /// When true, CreateScript appends an excitation-light adjustment step, wrapped in an
        /// autosampler step if SampleElCalibrationList has entries.
        /// </summary>
        public bool WithLedCalibration;
        /// <summary>
        /// The constructor sets this to true, but CreateScript and SetSampleConsumptionValues both
        /// overwrite it with Sample != null, so the pickup brick never sees the constructor value.
        /// </summary>
        public bool IsIndependent;
        /// <summary>
        /// Read only when WithLedCalibration is true; the first entry's autosampler decides the
        /// wellplate flag for the whole list.
        /// </summary>
        public List<AssaySample> SampleElCalibrationList = new List<AssaySample>();

        /// <summary>
        /// These helpers stay null until CreateScriptInstances runs, and each call to it replaces
        /// them with fresh instances.
        /// </summary>
        private SamplePickup samplePickup;
        private NeedleCleaning needleCleaning;
        private Bricks.Regeneration regeneration;
        private ChannelCleaning channelCleaning;

        /// <summary>
        /// A field initializer is evaluated once, when the object is constructed, so later changes
        /// to GlobalParameters are not seen here. Example: InjectVolumeChannel 300 and
        /// LoadVolumeAutosampler 200 give 300 - (200 + 25) = 75.
        /// </summary>
        private double CorrectionVolume =
            GlobalParameters.InjectVolumeChannel - (GlobalParameters.LoadVolumeAutosampler + 25);

        /// <summary>
        ///     Initializes a new instance of the <see cref="Functionalization" /> class.
        /// </summary>
        public Functionalization()
        {
            WithLedCalibration = false;
            AnalysisName = "Functionalization";
            AnalysisType = "Overlay";
            CanChangeLigand = true;
            IsIndependent = true;
        }

        /// <summary>
        ///     Creates the xml element.
        /// </summary>
        /// <returns>
        ///     The created xml element
        /// </returns>
        public override XElement CreateScript()
        {
            // Recomputed here so that a Sample assigned after SetSampleConsumptionValues still
            // reaches the pickup brick's independence flag.
            IsIndependent = Sample != null;

            // Node names are drawn in argument evaluation order, so the root takes its name before
            // any child step added below.
            var scriptDocument = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAnalysisParametersAsXElement(AnalysisName, AnalysisType));
            // Four fluidic steps come before the temperature ramp: 25 µl of air, 950 µl from Aux,
            // 25 µl of air, then 300 µl dispensed to the auto channel. The 950 µl matches the aux
            // entry that SetSampleConsumptionValues adds to Samples.
            scriptDocument.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + 25 + "&#181;l from Air"),
                ScriptMethods.GetFluidicParamsAsXElement(4000.ToString(), 25.ToString(), false, false, false,
                    "Pickup only", "3", "1", false, "None")));
            scriptDocument.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + 950 + "&#181;l from Aux"),
                ScriptMethods.GetFluidicParamsAsXElement(
                    4000.ToString(), 950.ToString(), false, false, false, "Pickup only", "9", "1", false, "None")));
            scriptDocument.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + 25 + "&#181;l from Air"),
                ScriptMethods.GetFluidicParamsAsXElement(4000.ToString(), 25.ToString(), false, false, false,
                    "Pickup only", "3", "1", false, "None")));
            scriptDocument.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense 300" + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(4000.ToString(), "300", false, false, false,
                    "Dispense only", "10", "0", false, "None")));
            scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Set Temperature to " + FuncTemperature + "&#176;C"),
                ScriptMethods.GetTempRampParamsAsXElement(FuncTemperature.ToString(), "100", true, "1")));
            // Regeneration is placed before sample pickup and uses the instance made by
            // CreateScriptInstances.
            scriptDocument.Add(regeneration.CreateScript());
            // Without a Sample, the pickup brick keeps whatever SamplesList it already had.
            if (Sample != null)
            {
                samplePickup.SamplesList = new List<AssaySample>
                {
                    Sample
                };
            }
            samplePickup.IsIndependent = IsIndependent;
            scriptDocument.Add(samplePickup.CreateScript());
            // Runs before GetTrmMeasurementsParamsAsXElement below reads the same parameters
            // object.
            GlobalParameters.SetLigandsInTrm(TrmMeasParameters);
            // The hybridization element holds, as children in this order, the measurement
            // parameters, a 10 s wait, a 240 µl dispense and the needle-cleaning script.
            scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Hybridization"),
                ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmMeasParameters),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name", "Wait 10s"),
                    ScriptMethods.GetWaitParametersAsXElement(10, true)),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name", "Dispense 240" + "&#181;l to Auto Channel"),
                    ScriptMethods.GetFluidicParamsAsXElement(4000.ToString(), "240", false, false, false,
                        "Dispense only", "10", "0", false, "None")), needleCleaning.CreateScript()));
            scriptDocument.Add(channelCleaning.CreateScript());
            if (WithLedCalibration)
            {
                // With calibration samples, the light adjustment is nested inside an autosampler
                // step that covers the whole list. The Any() check guards First(), which would
                // throw on an empty list.
                if (SampleElCalibrationList.Any())
                {
                    scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name", "Autosampler " + ScriptMethods.GetAutoSamplerNameMultiSamples(SampleElCalibrationList)),
                        //S-DFA-M130, New Autosampler Control:save if with Wellplate
                        ScriptMethods.GetAutoSampleParamsAsXElement(SampleElCalibrationList.First().Container.Autosampler.IsWithWellplate, SampleElCalibrationList, true, true),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(),
                            new XAttribute("name", "Excitation Light Adjustment"),
                            ScriptMethods.GetAutoLedLoopParametersAsXElement(true, true,
                                new List<bool> { true, true, true, true, true, true },
                                "0"))));
                }
                else
                {
                    // Without calibration samples, the same adjustment step is added directly to
                    // the root.
                    scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name", "Excitation Light Adjustment"),
                        ScriptMethods.GetAutoLedLoopParametersAsXElement(true, true,
                            new List<bool> { true, true, true, true, true, true }, "0")));
                }
            }
            // Runs after the script is built, passing Sample and a running-buffer sample named
            // "cNL-" plus the selected chip's CControl.
            ResetLigand(Sample, new AssaySample
            {
                Solution = GlobalParameters.RunningBuffer,
                Name = "cNL-" + GlobalParameters.MyProjectSettings.SelectedChip.CControl
            });

            return scriptDocument;
        }

        /// <summary>
        ///     Creates the script instances for calling the SetSampleConsumptionValues.
        /// </summary>
        public override void CreateScriptInstances()
        {
            // Each call builds new helpers and drops any state left from an earlier call.
            samplePickup = new SamplePickup
            {
                WithCleaning = true
            };
            needleCleaning = new NeedleCleaning
            {
                Extended = true
            };
            // Pickup is 300 plus CorrectionVolume truncated to an int. A CorrectionVolume of 75
            // gives 375, and 74.6 would become 74.
            channelCleaning = new ChannelCleaning
            {
                Pickup = 300 + (int)CorrectionVolume,
                Dispense = 1000,
                WithAir = true
            };
            regeneration = new Bricks.Regeneration();
        }

        /// <summary>
        ///     Sets the sample consumption values.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            // The bricks are recreated first, so the Clear calls below act on new instances.
            CreateScriptInstances();
            IsIndependent = Sample != null;
            if (Sample != null)
            {
                // The single sample's injection volume is fixed at 25, overwriting any earlier
                // value.
                Sample.InjectionVolume = 25;
                samplePickup.SamplesList = new List<AssaySample>
                {
                    Sample
                };
            }
            samplePickup.Samples.Clear();
            samplePickup.IsIndependent = IsIndependent;
            samplePickup.SetSampleConsumptionValues();

            needleCleaning.Samples.Clear();
            needleCleaning.SetSampleConsumptionValues();

            regeneration.Samples.Clear();
            regeneration.SetSampleConsumptionValues();

            channelCleaning.Samples.Clear();
            channelCleaning.SetSampleConsumptionValues();

            // The aux entry accounts for the 950 µl drawn from Aux in CreateScript. It is added to
            // Samples ahead of the bricks' samples.
            var aux = AssaySample.CreateAssaySample("", -2);
            aux.Solution = GlobalParameters.AuxiliaryBuffer;
            aux.InjectionVolume = 950;
            Samples.AddRange(new List<AssaySample>
            {
                aux
            });
            TimeConsumption = 0;
            // Replaces the zero assigned above. Example: StoppingValue 600 with brick times 40,
            // 30, 20 and 10 gives 600 - 72 + 100 = 628.
            TimeConsumption = TrmMeasParameters.StoppingValue - 72 +
                              samplePickup.TimeConsumption + needleCleaning.TimeConsumption +
                              regeneration.TimeConsumption + channelCleaning.TimeConsumption;
            // Brick samples are appended in this order: pickup, needle cleaning, regeneration,
            // channel cleaning.
            Samples.AddRange(samplePickup.Samples);
            Samples.AddRange(needleCleaning.Samples);
            Samples.AddRange(regeneration.Samples);
            Samples.AddRange(channelCleaning.Samples);
        }
    }
}
