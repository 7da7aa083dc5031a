/*
 * Builds the XML script for an injection titration. Every sample in SamplesList is loaded through
 * one pickup brick, then run through the autosampler with its own wait time.
 * SetSampleConsumptionValues works out the sample use and the time. It calls CreateScriptInstances
 * to make the pickup brick that CreateScript later reuses, so it must run first. Both methods hand
 * the same SamplesList object to that brick.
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
    public class InjectionTitration : SwitchBuildScriptBlock
    {
        /// <summary>
        /// Written as the name attribute of the root element.
        /// </summary>
        public string ClassName = "Injection";
        /// <summary>
        /// Shared by reference with the pickup brick. SetSampleConsumptionValues overwrites each
        /// sample's InjectionVolume and DeadVolume.
        /// </summary>
        public List<AssaySample> SamplesList;
        public int Temperature;
        /// <summary>
        /// Matched to SamplesList by index. The per-sample autosampler steps are emitted only when
        /// both lists have the same count.
        /// </summary>
        public List<double> WaitTimesList;
        private SamplePickup samplePickup;

        /// <summary>
        /// Evaluated once at construction. Example: InjectVolumeChannel 300 and
        /// LoadVolumeAutosampler 200 give 75 µl, which is aspirated from buffer and also recorded
        /// as the aux sample's volume.
        /// </summary>
        private double CorrectionVolume =
            GlobalParameters.InjectVolumeChannel - (GlobalParameters.LoadVolumeAutosampler + 25);

        /// <summary>
        ///     Initializes a new instance of the <see cref="InjectionTitration" /> class.
        /// </summary>
        public InjectionTitration()
        {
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
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true, ""));
            // The temperature ramp comes before pickup, so it is set before any sample is loaded.
            scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Set Temperature to " + Temperature + "&#176;C"),
                ScriptMethods.GetTempRampParamsAsXElement(Temperature.ToString(), "100", true, "1")));
            samplePickup.SamplesList = SamplesList;
            scriptDocument.Add(samplePickup.CreateScript());

            scriptDocument.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name",
                    "Dispense " + GlobalParameters.InjectVolumeChannel + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(4000.ToString(),
                    GlobalParameters.InjectVolumeChannel.ToString(), false, false, false, "Dispense only", "10",
                        "0", false, "None")));
            // After InjectVolumeChannel is dispensed to the channel, CorrectionVolume is drawn
            // from the buffer and 10 µl is dispensed. CorrectionVolume also supplies this step's
            // label text.
            scriptDocument.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + CorrectionVolume + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement(8000.ToString(), CorrectionVolume.ToString(),
                    false, false, false, "Pickup only", "11", "1", false, "None")));
            scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense 10" + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement("10", "10", false, false, false, "Dispense only", "10",
                    "0", false, "None")));
            // If the counts differ, no autosampler step is written, the script ends after the 10
            // µl dispense, and no error is raised.
            if (WaitTimesList.Count == SamplesList.Count)
            {
                for (var i = 0; i < SamplesList.Count; i++)
                {
                    // Each sample gets its own autosampler element, built from its container
                    // position and wellplate flag, with a wait child of WaitTimesList[i] seconds.
                    scriptDocument.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name", "Autosampler " + SamplesList[i].Name),
                        //S-DFA-M130, New Autosampler Control:save if with Wellplate
                        ScriptMethods.GetAutoSampleParamsAsXElement(SamplesList[i].Container.Autosampler.IsWithWellplate, SamplesList[i].Container.Position, false,
                            true),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(),
                            new XAttribute("name", "Wait " + WaitTimesList[i] + "s"),
                            ScriptMethods.GetWaitParametersAsXElement(WaitTimesList[i]))));
                }
            }

            return scriptDocument;
        }

        /// <summary>
        ///     Creates the ScriptInstances for calling the SetSampleConsumptionValues method.
        /// </summary>
        public override void CreateScriptInstances()
        {
            samplePickup = new SamplePickup
            {
                WithCleaning = true,
                IsIndependent = false
            };
        }

        /// <summary>
        ///     Sets the script classes sample consumption values.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();
            // A null SamplesList throws here.
            foreach (var sample in SamplesList)
            {
                // These fixed values overwrite anything set on the shared samples before.
                sample.InjectionVolume = 20;
                sample.DeadVolume = 25;
            }
            samplePickup.Samples.Clear();
            samplePickup.SamplesList = SamplesList;
            samplePickup.SetSampleConsumptionValues();
            // The aux volume equals CorrectionVolume, matching the buffer aspiration in
            // CreateScript.
            var aux = AssaySample.CreateAssaySample("", -3);
            aux.InjectionVolume = CorrectionVolume;
            Samples.AddRange(new List<AssaySample>
            {
                aux
            });
            // Average() throws on an empty WaitTimesList. Example: waits of 30, 60 and 90 give the
            // pickup time + 95 + 60.
            TimeConsumption = samplePickup.TimeConsumption + 95 + WaitTimesList.Average();
            Samples.AddRange(samplePickup.Samples);
        }
    }
}
