using System.Collections.Generic;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Bricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    /// <summary>
    /// Block class for rinsing the needle and / or the channel
    /// </summary>
    [System.Serializable]
    public class RinseBlock : SwitchBuildScriptBlock
    {
        /// <summary>
        /// Rinse the needle
        /// </summary>
        public bool WithNeedle;

        /// <summary>
        /// Rinse the Channel
        /// </summary>
        public bool WithChannel;

        /// <summary>
        /// Rinse the Channel with Running Buffer.
        /// Do not only use a Cleaning Solution
        /// </summary>
        public bool WithRunningBuffer;


        /// <summary>
        /// selected Running or Reference buffer
        /// </summary>
        public BufferClass SelectedBuffer;

        /// <summary>
        /// Cleaning of the Channel or the Needle with a cleaning solution
        /// </summary>
        public AssaySample CleaningSolution;

        private SamplePickup samplePickup;
        private ChannelCleaning channelCleaning;
        private NeedleCleaning needleCleaning;
        public string ClassName = "Rinse";
        

        public RinseBlock()
        {

        }

        /// <summary>
        /// Write the Block as Xml Element
        /// </summary>
        /// <returns>Rinsing Block as Xml Element</returns>
        public override XElement CreateScript()
        {
            // write the block to the eps file
            var scriptElement = new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true, "")
                    );


            // rinsing with running buffer, which is aspirated from the pump: buffer
            // Loading volume + 200µl --> the loading volume may be needed to fill the loop completly
            if (WithRunningBuffer && WithChannel)
            {
                // Only with both running buffer and channel rinse is buffer drawn from the pump;
                // running buffer without channel rinse adds no fluid step here.
                scriptElement.Add(
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + (GlobalParameters.LoadVolumeAutosampler + 200) + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", (GlobalParameters.LoadVolumeAutosampler + 200).ToString(), false, false, false, "Pickup only", "11", "1", false, "None", false, "Syringe")));
            }
            // rinse with cleaning solution
            else if(!WithRunningBuffer)
            {
                // Sets the volume on the shared CleaningSolution object, so the same 200 µl also
                // shows in consumption estimates.
                CleaningSolution.InjectionVolume = 200.0;         // 200 µl needed for the needle and the channel
                samplePickup.SamplesList = new List<AssaySample>() { CleaningSolution };
                scriptElement.Add(samplePickup.CreateScript());
            }


            // rinse channel 
            if (WithChannel)
            {
                // Channel rinse runs after the pickup so it uses the fluid just drawn.
                scriptElement.Add(channelCleaning.CreateScript());
            }
            // if no channel rinsing with buffer / cleaning solution --> dispense back to waste
            else if(!WithRunningBuffer)
            {
                // Cleaning solution drawn without a channel rinse is sent to waste so the syringe
                // is emptied before the next step.
                scriptElement.Add(
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + (GlobalParameters.LoadVolumeAutosampler + 200) + "&#181;l to Waste"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", (GlobalParameters.LoadVolumeAutosampler + 200).ToString(), false, false, false, "Dispense only", "11", "1", false, "None", false, "Syringe")));
            }

            // own rinsing process 
            if (WithNeedle)
            {
                scriptElement.Add(needleCleaning.CreateScript());
            }

            return scriptElement;
        }

        /// <summary>
        /// Initiate necessary parameters 
        /// </summary>
        public override void CreateScriptInstances()
        {
            samplePickup = new SamplePickup() { WithCleaning = true, IsIndependent = true };
            // Dispense volume follows the global load volume, e.g. load 100 gives 400 µl; the cast
            // drops any fraction.
            channelCleaning = new ChannelCleaning() { Pickup = 100, Dispense = (int)GlobalParameters.LoadVolumeAutosampler + 300, WithAir = true };
            needleCleaning = new NeedleCleaning() { Extended = false };
            
        }

        /// <summary>
        /// Set the time and injection volume consumption of this block
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();
            // Reset first because the time is built up by additions over the branches below.
            TimeConsumption = 0.0;

            // not valve switching for rinsing with running buffer
            if (WithRunningBuffer&&WithChannel)
            {
                TimeConsumption += 16;
            }
            else if (!WithRunningBuffer && !WithChannel)
            {
                // Plain assignment is safe here because the two branches above exclude each other.
                TimeConsumption = 0 + 11;
            }
            // pickup rinsing solution
            if (WithRunningBuffer&&WithChannel)
            {
                var pickRunningBuffer = AssaySample.CreateAssaySample("", -3);
                
                
                // 170 µl is booked for the running buffer case, though the script aspirates load
                // volume + 200 µl.
                pickRunningBuffer.InjectionVolume = 170;
                Samples.AddRange(new List<AssaySample>() { pickRunningBuffer});
            }
            else if(!WithRunningBuffer)
            {
                // Same 200 µl as in CreateScript, so estimate and script agree.
                CleaningSolution.InjectionVolume = 200.0;     
                samplePickup.Samples.Clear();
                samplePickup.SamplesList = new List<AssaySample>() { CleaningSolution };
                samplePickup.SetSampleConsumptionValues();
                TimeConsumption += samplePickup.TimeConsumption;
                Samples.AddRange(samplePickup.Samples);
            }

            // rinse channel: 100µl up + down --> 100 extra + Loading Volume for line filling
            if (WithChannel)
            {
                channelCleaning.Samples.Clear();
                channelCleaning.SetSampleConsumptionValues();
                TimeConsumption += channelCleaning.TimeConsumption;
                Samples.AddRange(channelCleaning.Samples);
            }

            // Needle cleaning is independent of the other options and can run on its own.
            if (WithNeedle)
            {
                needleCleaning.Samples.Clear();
                needleCleaning.SetSampleConsumptionValues();
                TimeConsumption += needleCleaning.TimeConsumption;
                Samples.AddRange(needleCleaning.Samples);
            }

        }
    }
}
