using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Bricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    /// <summary>
    /// Status check block: runs a stopped-flow measurement with the running buffer, framed by
    /// buffer rinses of the channel.
    /// </summary>
    [System.Serializable]
    public class Status : SwitchBuildScriptBlock
    {
        
        /// <summary>
        /// Name of this block used for the dat file, against names like "Levure 5.76 wt % SDS" 
        /// </summary>
        public string AnalysisName;

        /// <summary>
        /// Type of the analysis like "Equilibrium" or "Other"
        /// </summary>
        public string AnalysisType;

        /// <summary>
        /// Calibration between every Flow Cycle
        /// </summary>
        public bool WithCalibration;

        /// <summary>
        /// Measurement Temperature
        /// </summary>
        public double Temperature;

        /// <summary>
        /// Set the measurement parameters object
        /// </summary>
        private TrmParameters _trmMeasParameters;

        /// <summary>
        /// Name of assay sample, variable between cycles
        /// </summary>
        public string SampleName;

        /// <summary>
        /// Running Buffer to be used as assay sample buffer
        /// </summary>
        public BufferClass RunningBuffer;

        /// <summary>
        /// The stopped flow equilibrium, instance of the common equilibrium block
        /// </summary>
        private StoppedFlow stoppedFlow;

        /// <summary>
        /// Written as the name attribute of the block's top-level script element.
        /// </summary>
        public string ClassName = "Status";

        public Status()
        {

        }

        // default values like LED and power settings
        protected ProjectSettings MyProjectSettings
        {
            // Read fresh on every access; may be null, so callers check before use.
            get { return ProjectContainer.GetProjectSettings(); }
        }

        /// <summary>
        /// Write this block to an Xml Element
        /// </summary>
        public override XElement CreateScript()
        {


            // Measurement Parameter object with project default values
            _trmMeasParameters = GlobalParameters.GetTrmParameterCopy(GlobalParameters.TrmStatusParameters, false);
            // Without project settings the copied status parameters keep their default excitation
            // power.
            if (MyProjectSettings != null)
            {
                _trmMeasParameters.SetExcitationPowerValue(MyProjectSettings.IsDRX2,
                    MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            }


            var scriptElement = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true, ""));

            // Pickup Running Buffer from reference vial and from the near flow

            // Pickup Air
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate 25&#181;l from Air"),
                ScriptMethods.GetFluidicParamsAsXElement("4000", "25", false, false, false, "Pickup only", "3", "1", false, "None", false, "Syringe")));

            // pickup 500 µl Buffer from autosampler vial at position 9
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate 500&#181;l from Aux"),
                ScriptMethods.GetFluidicParamsAsXElement("4000", "500", false, false, false, "Pickup only", "9", "1", false, "None", false, "Syringe")));

            // Pickup Air
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate 25&#181;l from Air"),
                ScriptMethods.GetFluidicParamsAsXElement("4000", "25", false, false, false, "Pickup only", "3", "1", false, "None", false, "Syringe")));

            // dispense to auto channel
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense 500&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement("4000", "500", false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")));



            // write possible blank tests with the running buffer as assay sample
            stoppedFlow.Temperature = Temperature;
            // stoppedFlow must be assigned by CreateScriptInstances before this method runs.
            stoppedFlow.RunningBuffer = RunningBuffer;
            stoppedFlow.TrmMeasParameters = _trmMeasParameters;
            // Add all Ligands quantitative
            GlobalParameters.SetLigandsInTrm(stoppedFlow.TrmMeasParameters);
            // Ligands are set on the shared parameters object before the stopped flow writes them.
            scriptElement.Add(stoppedFlow.CreateScript());

            // The final pump buffer pickup refills the syringe for the closing channel flush.
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate 500&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", "500", false, false, false, "Pickup only", "11", "1", false, "None", false, "Syringe")));

            // 550 µl dispensed, the 500 µl pickup plus air picked up earlier in the block.
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense 550&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement("4000", "550", false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")));
            return scriptElement;
        }

        /// <summary>
        /// Initiate Objects
        /// </summary>
        public override void CreateScriptInstances()
        {
            // Calibration is always on for the status measurement, whatever WithCalibration holds.
            stoppedFlow = new StoppedFlow()
            {
                WithCalibration = true,
                AnalysisName = "Status",
                AnalysisType = "Other"
            };
        }

        /// <summary>
        /// Set injection volume and time consumption 
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            // Parameters are built the same way as in CreateScript so estimate and script use the
            // same settings.
            CreateScriptInstances();
            // Measurement Parameter object with project default values
            _trmMeasParameters = GlobalParameters.GetTrmParameterCopy(GlobalParameters.TrmStatusParameters, false);
            if (MyProjectSettings != null)
            {
                _trmMeasParameters.SetExcitationPowerValue(MyProjectSettings.IsDRX2,
                    MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            }

            stoppedFlow.Samples.Clear();
            stoppedFlow.Temperature = Temperature;
            stoppedFlow.RunningBuffer = RunningBuffer;
            stoppedFlow.TrmMeasParameters = _trmMeasParameters;
            stoppedFlow.SetSampleConsumptionValues();

            // Aux buffer pickup and channel dispense are each booked at 500 µl to match the script
            // steps.
            var pickBuffer = AssaySample.CreateAssaySample("", -2);
            pickBuffer.Solution = GlobalParameters.AuxiliaryBuffer;

            pickBuffer.InjectionVolume = 500;
            
            var dispenseChannel = AssaySample.CreateAssaySample("", -3);
            
            dispenseChannel.InjectionVolume = 500;
            Samples.AddRange(new List<AssaySample>() { pickBuffer, dispenseChannel });

            // 73 s of fixed fluid handling is added to the stopped-flow time.
            TimeConsumption = 73 + stoppedFlow.TimeConsumption;
            Samples.AddRange(stoppedFlow.Samples);

        }
    }
}
