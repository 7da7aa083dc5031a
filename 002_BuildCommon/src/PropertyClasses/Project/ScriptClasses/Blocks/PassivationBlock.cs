/*
 * Builds the channel passivation part of a script and works out its time and sample consumption.
 * CreateScriptInstances must run before CreateScript because it creates the sample and pickup that
 * CreateScript uses; SetSampleConsumptionValues calls it itself. CreateScript writes the
 * passivation solution pickup, then a dispense of the channel inject volume, then one measurement
 * element holding a Volume dispense, a correction dispense to waste and a stop. Ligands from the
 * global lists are written into TrmMeasParameters before those parameters are serialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Bricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    /// <summary>
    /// Block for a passivation of the channel with the passivation solution
    /// </summary>
    [System.Serializable]
    public class PassivationBlock : AnalysisBlock
    {
        
        /// <summary>
        /// Measurement Parameters for the passivation
        /// </summary>
        public TrmParameters TrmMeasParameters;

        
        /// <summary>
        /// Volume of passivation solution dispensed to the channel
        /// </summary>

        public int Volume;
        
        
        
        private AssaySample passivationSample;
        private SamplePickup passivationPickup;
        public string ClassName = "Passivation";
        /// <summary>
        /// Evaluated once, when the block is constructed, from the global volumes at that moment;
        /// Math.Abs keeps it non-negative. For example, inject 150 and load 60 give |150 - 110| =
        /// 40.
        /// </summary>
        double CorrectionVolume = Math.Abs(GlobalParameters.InjectVolumeChannel - (GlobalParameters.LoadVolumeAutosampler + 50));

        /// <summary>
        /// Constructor, Define default values
        /// </summary>
        public PassivationBlock()
        {
            AnalysisName = "Passivation";
            AnalysisType = "Overlay";
        }

        /// <summary>
        /// Write the block as Xml Element
        /// </summary>
        /// <returns>Block as Xml Element</returns>
        public override XElement CreateScript()
        {
            var scriptElement = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAnalysisParametersAsXElement(AnalysisName, AnalysisType));

            //Pickup the passivation buffer and cleaning
            passivationPickup.SamplesList.Clear();
            // Clearing first keeps exactly one sample in the pickup list, even when CreateScript
            // is called more than once.
            passivationPickup.SamplesList.Add(passivationSample);
            scriptElement.Add(passivationPickup.CreateScript());


            // dispense the passivation solution to channel
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + GlobalParameters.InjectVolumeChannel.ToString() + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement("4000", GlobalParameters.InjectVolumeChannel.ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")
                ));




            // Must run before GetTrmMeasurementsParamsAsXElement reads TrmMeasParameters, so the
            // ligands set here appear in the measurement element.
            GlobalParameters.SetLigandsInTrm(TrmMeasParameters);

            // Passivation
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Passivation"),
                // Measurement parameters
                ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmMeasParameters),
                
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + Volume + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement("20", Volume.ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")),

                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense "+ CorrectionVolume + "&#181;l to Waste"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", CorrectionVolume.ToString(), false, false, false, "Dispense only", "11", "1", false, "None", false, "Syringe")),


                // Stop
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name", "Stop Measurement"),
                    ScriptMethods.GetStopMeasurementParametersAsXElement(true)
                    )));

            


            return scriptElement;
        }

        /// <summary>
        /// Initiate Objects
        /// </summary>
        public override void CreateScriptInstances()
        {
            // Each call replaces the sample and the pickup, so an InjectionVolume set afterwards
            // lasts only until the next call.
            passivationSample = AssaySample.CreateAssaySample("", 2);
            passivationSample.Solution = DefinedParameters.PassivationSolution;
            // SamplesList starts empty here, so CreateScript and SetSampleConsumptionValues can
            // call Clear and Add on it without a null check.
            passivationPickup = new SamplePickup { WithCleaning = true, IsIndependent = true, SamplesList = new List<AssaySample>() };

        }

        /// <summary>
        /// Check for the total injection volume and time consumption
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            
            // Recreates the helper objects, so the pickup's consumption is computed from a fresh
            // state.
            CreateScriptInstances();
            
            passivationPickup.Samples.Clear();
            // Requests 50 more than is dispensed in the measurement; a Volume of 100 asks for 150.
            passivationSample.InjectionVolume = Volume + 50;
            passivationPickup.SamplesList.Clear();
            passivationPickup.SamplesList.Add(passivationSample);
            passivationPickup.SetSampleConsumptionValues();
            
            // A fixed 622 for the measurement steps, plus whatever the pickup computed for its own
            // pickup and cleaning.
            TimeConsumption = 622 + passivationPickup.TimeConsumption;
            
            // Appends to this block's Samples without clearing them, so the caller decides whether
            // earlier entries stay.
            Samples.AddRange(passivationPickup.Samples);


        }


    }
}
