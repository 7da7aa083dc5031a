/*
 * Produces the script node for a channel-cleaning step and estimates its run time and sample use.
 * CreateScript emits a buffer pickup of Pickup, an optional 25 µl air pickup when WithAir is set,
 * and a dispense of DispenseVolume. SetSampleConsumptionValues reads the same Pickup, WithAir and
 * DispenseVolume values, so the script and the estimate describe the same volumes. There are no
 * child blocks, so CreateScriptInstances is empty.
 */
using System;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Bricks
{
    [Serializable]
    public class ChannelCleaning : SwitchBuildScriptBlock
    {
        public string ClassName = "Channel Cleaning";
        public int Pickup;
        /// <summary>
        /// Defaults to true in the constructor. It adds the 25 µl air pickup step and also adds 25
        /// to DispenseVolume.
        /// </summary>
        public bool WithAir;
        public int Dispense;

        public ChannelCleaning()
        {
            WithAir = true;
        }

        public override XElement CreateScript()
        {
            var element = new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", ClassName),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true));

            element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                "Aspirate " + Pickup + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement(8000d.ToString(), Pickup.ToString(), false, false, false,
                    "Pickup only", "11", "10", false, "None")));

            if (WithAir)
            {
                element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                    "Aspirate " + 25 + "&#181;l from Air"),
                    ScriptMethods.GetFluidicParamsAsXElement(4000d.ToString(), 25.ToString(), false, false, false,
                        "Pickup only", "3", "1", false, "None")));
            }

            element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                "Dispense " + DispenseVolume() + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(4000d.ToString(), DispenseVolume().ToString(), false,
                    false, false, "Dispense only", "10", "0", false, "None")));

            return element;
        }

        public override void CreateScriptInstances()
        {
        }
        public override void SetSampleConsumptionValues()
        {
            // Volumes are divided by 8000 and 4000, the same figures passed first for the pickup
            // and dispense steps, plus a fixed 13 and 10 more when WithAir is set. The int is
            // divided by a double, so nothing truncates: Pickup 400, Dispense 100 with WithAir
            // gives 13 + 3 + 1.875 + 10 = 27.875.
            TimeConsumption = 13 + Pickup / 8000d * 60 +
                              DispenseVolume() / 4000d * 60
                              + (WithAir ? 10 : 0);
            // One entry carrying Pickup as its volume is appended. Samples is not cleared here, so
            // earlier entries stay.
            var waste = AssaySample.CreateAssaySample("", -3);
            waste.InjectionVolume = Pickup;
            Samples.AddRange(new System.Collections.Generic.List<AssaySample>
            {
                waste
            });
        }

        /// <summary>
        /// The dispense also pushes out the air taken in: Dispense 100 with WithAir returns 125,
        /// and without it 100.
        /// </summary>
        public int DispenseVolume()
        {
            if (WithAir)
            {
                return Dispense + 25;
            }
            return Dispense;
        }
    }
}
