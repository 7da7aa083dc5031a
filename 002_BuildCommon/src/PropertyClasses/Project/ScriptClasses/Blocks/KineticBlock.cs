/*
 * Builds the XML script for a kinetics run. Samples are loaded through a pickup brick, buffer is
 * drawn by syringe unless a peristaltic pump is used, and a measured dispense sequence delivers
 * the association and dissociation volumes at KineticsFlow. Flows above 440 use one combined
 * dispense; lower flows use separate dispenses. SetSampleConsumptionValues follows the same
 * choices to set each sample's injection volume, the buffer entry and the time estimate. It calls
 * CreateScriptInstances to create the pickup brick that CreateScript reuses, so it must run before
 * CreateScript.
 */
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Bricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    [Serializable]
    public class KineticBlock : AnalysisBlock
    {
        public string ClassName = "Kinetics";
        public List<AssaySample> SampleList;
        public int AssociationVolume;
        public int DissociationVolume;
        public int KineticsFlow;
        public int Temperature;
        public TrmParameters TrmParametersForKinetics;
        /// <summary>
        /// When true, every dispense is tagged "Peristaltic" instead of "Syringe". The buffer
        /// aspiration and its time are skipped, and a waste dispense is added at the end.
        /// </summary>
        public bool WithPeristalticPump;

        /// <summary>
        /// Null until CreateScriptInstances runs.
        /// </summary>
        private SamplePickup kineticPickup;

        /// <summary>
        /// Evaluated once at construction. Example: InjectVolumeChannel 300 and
        /// LoadVolumeAutosampler 200 give 300 - 200 + 25 = 125, so a DissociationVolume of 400
        /// aspirates 525 µl.
        /// </summary>
        private double CorrectionVolume =
            GlobalParameters.InjectVolumeChannel - GlobalParameters.LoadVolumeAutosampler + 25;

        /// <summary>
        ///     Initializes a new instance of the <see cref="KineticBlock" /> class.
        /// </summary>
        public KineticBlock()
        {
            AnalysisName = "Kinetics";
            AnalysisType = "Kinetics";
        }

        /// <summary>
        ///     Creates the script.
        /// </summary>
        /// <returns>
        ///     The script.
        /// </returns>
        public override XElement CreateScript()
        {
            var scriptDocument = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAnalysisParametersAsXElement(AnalysisName, AnalysisType));
            // Only the syringe case draws buffer before pickup.
            if (!WithPeristalticPump)
            {
                scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name",
                        "Aspirate " + (DissociationVolume + CorrectionVolume) + "&#181;l from" +
                        "   Buffer"),
                    ScriptMethods.GetFluidicParamsAsXElement(8000.ToString(),
                        (DissociationVolume + CorrectionVolume).ToString(), false, false, false, "Pickup only", "11",
                        "1", false, "None")));
            }
            // These pickup settings repeat those in SetSampleConsumptionValues, so the script and
            // the consumption tally use the same configuration.
            kineticPickup.WithCleaning = true;
            kineticPickup.SamplesList = SampleList;
            kineticPickup.IsIndependent = false;
            kineticPickup.AirBubbleVolume = 15;
            scriptDocument.Add(kineticPickup.CreateScript());
            scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Set Temperature to " + Temperature + "&#176;C"),
                ScriptMethods.GetTempRampParamsAsXElement(Temperature.ToString(), "100", true, "1")));
            // Runs before the measurement element reads the same parameters object.
            GlobalParameters.SetLigandsInTrm(TrmParametersForKinetics);
            // A flow of exactly 440 takes the else branch. Example for a faster flow: association
            // 100, dissociation 200 and InjectVolumeChannel 300 give 625 µl in one dispense at
            // KineticsFlow, followed by a stop-measurement step.
            if (KineticsFlow > 440)
            {
                scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name", AnalysisName),
                    ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmParametersForKinetics),
                    new XElement(
                        ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name",
                            "Dispense " + (AssociationVolume + DissociationVolume +
                                           GlobalParameters.InjectVolumeChannel + 25) + "&#181;l to Auto Channel"),
                        ScriptMethods.GetFluidicParamsAsXElement(KineticsFlow.ToString(),
                            (AssociationVolume + DissociationVolume + GlobalParameters.InjectVolumeChannel +
                             25)
                            .ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false,
                            WithPeristalticPump ? "Peristaltic" : "Syringe")),
                    new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name", "Stop Measurement"), ScriptMethods.GetStopMeasurementParametersAsXElement(true)
                        )));
                
            }
            
            else
            {
                // Four dispenses run inside the measurement. InjectVolumeChannel and 50 µl go at a
                // fixed 500, association and dissociation go at KineticsFlow, and a
                // stop-measurement step follows.
                scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name", AnalysisName),
                    ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmParametersForKinetics),
                    new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name",
                            "Dispense " + GlobalParameters.InjectVolumeChannel + "&#181;l to Auto Channel"),
                        ScriptMethods.GetFluidicParamsAsXElement("500", GlobalParameters.InjectVolumeChannel .ToString(), false, false, false, "Dispense only", "10",
                            "0", false, "None", false,
                            WithPeristalticPump ? "Peristaltic" : "Syringe")),
                    new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name",
                            "Dispense " + AssociationVolume + "&#181;l to Auto Channel"),
                        ScriptMethods.GetFluidicParamsAsXElement(KineticsFlow.ToString(),
                            AssociationVolume.ToString(), false, false, false, "Dispense only", "10",
                            "0", false, "None", false,
                            WithPeristalticPump ? "Peristaltic" : "Syringe")),
                        
                    new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name", "Dispense " + 50 + "&#181;l to Auto Channel"),
                        ScriptMethods.GetFluidicParamsAsXElement("500", 50.ToString(), false, false, false, "Dispense only", "10", "0", false,
                        "None", false, WithPeristalticPump ? "Peristaltic" : "Syringe")),          
                    new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name",
                            "Dispense " + DissociationVolume + "&#181;l to Auto Channel"),
                        ScriptMethods.GetFluidicParamsAsXElement(KineticsFlow.ToString(),
                            DissociationVolume.ToString(), false, false, false, "Dispense only", "10", "0", false,
                            "None", false, WithPeristalticPump ? "Peristaltic" : "Syringe")),
                    new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name", "Stop Measurement"), ScriptMethods.GetStopMeasurementParametersAsXElement(true))));
            }
                
            // With the peristaltic pump, AssociationVolume + LoadVolumeAutosampler is dispensed to
            // waste after the measurement.
            if (WithPeristalticPump)
            {
                scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name",
                        "Dispense " + (AssociationVolume + GlobalParameters.LoadVolumeAutosampler) +
                        "&#181;l to Pump: Waste"),
                    ScriptMethods.GetFluidicParamsAsXElement(8000.ToString(),
                        (AssociationVolume + GlobalParameters.LoadVolumeAutosampler).ToString(), false, false,
                        false, "Dispense only", "11", "11", false, "None")));
            }
            return scriptDocument;
        }

        /// <summary>
        ///     Creates the ScriptInstances for calling the SetSampleConsumptionValues method.
        /// </summary>
        public override void CreateScriptInstances()
        {
            // Creates a bare pickup brick; its settings are applied later by the callers.
            kineticPickup = new SamplePickup();
        }

        /// <summary>
        ///     Sets the script classes sample consumption values.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();
            // Each sample's InjectionVolume depends on the flow, through GetAssociationVolume.
            foreach (var sample in SampleList)
            {
                sample.InjectionVolume = GetAssociationVolume();
            }
            kineticPickup.Samples.Clear();
            kineticPickup.WithCleaning = true;
            kineticPickup.SamplesList = SampleList;
            kineticPickup.IsIndependent = false;
            kineticPickup.AirBubbleVolume = 15;
            kineticPickup.SetSampleConsumptionValues();
            Samples.AddRange(kineticPickup.Samples);
            // The aux volume is DissociationVolume + CorrectionVolume, the same amount as the
            // syringe aspiration in CreateScript.
            var aux = AssaySample.CreateAssaySample("", -3);
            aux.InjectionVolume = DissociationVolume + CorrectionVolume;
            Samples.AddRange(new List<AssaySample> { aux });
            TimeConsumption = kineticPickup.TimeConsumption;
            if (!WithPeristalticPump)
            {
                // Example: a DissociationVolume of 400 adds 400/8000 + 10.5 = 10.55.
                TimeConsumption += DissociationVolume/8000.0 + 10.5;
            }
            if (KineticsFlow > 440)
            {
                // Fast flow adds 8 plus the single combined dispense volume divided by
                // KineticsFlow, times 60.
                TimeConsumption += 8 +
                                   (AssociationVolume + DissociationVolume + GlobalParameters.InjectVolumeChannel +
                                    25) / KineticsFlow * 60 ;
            }
            else
            {
                // Example: association 100, dissociation 200 and flow 60 give 45 + 5 × 60 = 345. A
                // KineticsFlow of 0 takes this branch, and the double division yields positive
                // infinity when the volume sum is positive.
                TimeConsumption += 45 + ((AssociationVolume + DissociationVolume) / (double)KineticsFlow) * 60;
            }
        }
        /// <summary>
        /// Example: an AssociationVolume of 100 gives 100 at flow 500 and 125 at flow 440 or below.
        /// </summary>
        private double GetAssociationVolume()
        {
            if (KineticsFlow>440) //fast flow kinetics needs lower fill up buffer
            {
                return AssociationVolume;
            }
            else
            {
                return AssociationVolume + 25; //normal kinetics
            }
        }
        }
}
