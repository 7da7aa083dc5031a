using System.Collections.Generic;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Bricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    /// <summary>
    /// Block for a melting measurement along a temperature ramp
    /// </summary>
    [System.Serializable]
    public class MeltingBlock : AnalysisBlock
    {
        
        /// <summary>
        /// Start Temperature of the Ramp
        /// </summary>
        public double TemperatureStart;

        /// <summary>
        /// End Temperature of the Ramp
        /// </summary>
        public double TemperatureEnd;
        /// <summary>
        /// Temperature Ramp Rate
        /// </summary>
        public int TemperatureRate;

        /// <summary>
        /// Measurement Parameters for Melting timepoints, counts per minute
        /// </summary>
        public TrmParameters TrmMeasParameters;

        
        /// <summary>
        /// Melting Buffer as pickup sample
        /// </summary>
        public AssaySample MeltingBuffer;
        
        
        
        private SamplePickup meltingBufferPickup;
        private ChannelCleaning channelCleaning;
        public string ClassName = "Melting";

        /// <summary>
        /// Field initializer, evaluated once at construction from the global volumes current then;
        /// it can be negative, e.g. inject 100 and load 100 gives 100 - 125 = -25.
        /// </summary>
        double CorrectionVolume = GlobalParameters.InjectVolumeChannel - (GlobalParameters.LoadVolumeAutosampler + 25);
        

        /// <summary>
        /// Constructor, Define default values
        /// </summary>
        public MeltingBlock()
        {
            AnalysisName = "Melting";
            AnalysisType = "Temperature";
        }

        /// <summary>
        /// Write the block as Xml Element
        /// </summary>
        /// <returns>Block as Xml Element</returns>
        public override XElement CreateScript()
        {
            // Node names come from a sequential counter, so the order of the Add calls fixes the
            // order and naming of steps in the script.
            var scriptElement = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAnalysisParametersAsXElement(AnalysisName, AnalysisType));

            //Pickup the melting buffer and cleaning
            meltingBufferPickup.SamplesList = new List<AssaySample>() { MeltingBuffer };
            // meltingBufferPickup is only set by CreateScriptInstances, which must run before this
            // method.
            scriptElement.Add(meltingBufferPickup.CreateScript());

            // dispense the melting buffer to channel
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + (GlobalParameters.InjectVolumeChannel + 25.0) + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement("4000", (GlobalParameters.InjectVolumeChannel + 25.0).ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")
                ));

            // Set start temperature
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Set Temperature to " + TemperatureStart + "&#176;C"),
                ScriptMethods.GetTempRampParamsAsXElement(TemperatureStart.ToString(), "100", true, "1")
                ));

            // Aspirating the correction volume before the melting step leaves buffer in the
            // syringe for the 100 µl dispense inside the measurement.
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + CorrectionVolume + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", CorrectionVolume.ToString(), false, false, false, "Pickup only", "11", "1", false, "None", false, "Syringe")));

            // Ligands are written into the measurement parameters before they are serialized just
            // below, so the order of these two steps matters.
            GlobalParameters.SetLigandsInTrm(TrmMeasParameters);

            // Melting
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Melting"),
                // Measurement parameters
                ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmMeasParameters),
                // dispense 100 µl buffer in channel
                new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Dispense 100&#181;l to Auto Channel"),
                    ScriptMethods.GetFluidicParamsAsXElement("3", "100", false, false, false, "Dispense only", "10", "0", true, "None", false, "Syringe")),
                // Set end temperature at the ramp rate
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name", "Set Temperature to " + TemperatureEnd + "&#176;C at " + TemperatureRate + "&#176;C/min"),
                    ScriptMethods.GetTempRampParamsAsXElement(TemperatureEnd.ToString(), TemperatureRate.ToString(), true, "1")),
                // Stop
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name", "Stop Measurement"),
                    ScriptMethods.GetStopMeasurementParametersAsXElement(true)
                    )));

            // dispense all in channel to waste
            scriptElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense all to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement("4000", "0", false, false, false, "Dispense all", "11", "0", false, "None", false, "Syringe")));

            // wash channel
            scriptElement.Add(channelCleaning.CreateScript());
            return scriptElement;
        }

        /// <summary>
        /// Initiate Objects
        /// </summary>
        public override void CreateScriptInstances()
        {
            // The same pickup and cleaning objects serve both script writing and consumption
            // estimates.
            meltingBufferPickup = new SamplePickup { WithCleaning = true, IsIndependent = true };
            channelCleaning = new ChannelCleaning
            {
                Pickup = 200,
                Dispense = 200,
                WithAir = false
            };

        }

        /// <summary>
        /// Check for the total injection volume and time consumption
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            // Recreating the instances here resets their state, so the estimate never carries over
            // samples from an earlier call.
            CreateScriptInstances();
            // Fixed 150 µl, overwriting any volume set on the shared MeltingBuffer object: the
            // dead volume that a 48 rack's Add or delete gives it is the vial's, not the pickup's,
            // and an opened project's buffer has none.
            MeltingBuffer.InjectionVolume = 150;
            MeltingBuffer.DeadVolume = 0;
            meltingBufferPickup.Samples.Clear();
            meltingBufferPickup.SamplesList = new List<AssaySample>() { MeltingBuffer };
            meltingBufferPickup.SetSampleConsumptionValues();
            channelCleaning.Samples.Clear();
            channelCleaning.SetSampleConsumptionValues();

            // Ramp time in seconds plus 38 s fixed, plus time to return from TemperatureEnd to 25
            // °C at 20 °C/min, e.g. 25 to 95 at 5 °C/min: 840 + 38 + 210 = 1088 s before pickup
            // and cleaning. TemperatureRate of zero divides by zero.
            TimeConsumption = ((this.TemperatureEnd - TemperatureStart) / this.TemperatureRate) * 60 + 38 + System.Math.Abs(((this.TemperatureEnd - 25) / 20) * 60) + meltingBufferPickup.TimeConsumption + channelCleaning.TimeConsumption;
            var outSample = AssaySample.CreateAssaySample("", -3);

            // 30 µl drawn from the pump buffer, tracked as a sample with position -3.
            outSample.InjectionVolume = 30.0;
            Samples.AddRange(new List<AssaySample>() { outSample });
            Samples.AddRange(meltingBufferPickup.Samples);
            Samples.AddRange(channelCleaning.Samples);


        }


    }
}
