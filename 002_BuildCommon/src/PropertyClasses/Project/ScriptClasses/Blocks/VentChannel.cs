/*
 * Emits a vent-channel loop that draws Pickup µl of air, waits 10 s and dispenses the same volume
 * to the auto channel, and estimates its run time from that volume.
 */
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    [System.Serializable]
    public class VentChannel : SwitchBuildScriptBlock
    {
        public string ClassName = "Vent Channel";

        public VentChannel()
        {
        }

        /// <summary>
        /// The volume for both the aspirate and the dispense step, and the only input to the time
        /// estimate.
        /// </summary>
        public int Pickup = 0;

        public override XElement CreateScript()
        {
            XElement ventChannel = new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", ClassName), ScriptMethods.GetAssayLoopParametersAsXElement(false, true, ""));

            // The 4000 passed here matches the 4000d divisor used in SetSampleConsumptionValues.
            ventChannel.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Aspirate " + Pickup + "&#181;l from Air"), ScriptMethods.GetFluidicParamsAsXElement((4000).ToString(), Pickup.ToString(), false, false, false, "Pickup only", "3", "1", false, "None", false, "Syringe")));
            ventChannel.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Wait 10s"), ScriptMethods.GetWaitParametersAsXElement(10, true)));
            ventChannel.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Dispense " + Pickup + "&#181;l to Auto Channel"), ScriptMethods.GetFluidicParamsAsXElement((4000).ToString(), Pickup.ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")));

            return ventChannel;
        }

        public override void CreateScriptInstances()
        { }

        public override void SetSampleConsumptionValues()
        {
            // A fixed 26 plus two equal terms of Pickup/4000 × 60; dividing by 4000d keeps the
            // division in floating point so small volumes are not truncated to zero. For example,
            // Pickup 2000 gives 26 + 30 + 30 = 86, and Pickup 0 gives 26.
            TimeConsumption = 26 + ((Pickup / 4000d) * 60) + ((Pickup / 4000d) * 60);
        }
    } 
}
