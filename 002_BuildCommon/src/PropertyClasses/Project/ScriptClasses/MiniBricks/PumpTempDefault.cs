/*
 * Builds an "Initialize" script node that first dispenses everything to waste and then sets the
 * temperature to 25 °C. It has no child blocks, and its time estimate is a fixed 30.
 */
using System;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks
{
    [Serializable]
    public class PumpTempDefault : SwitchBuildScriptBlock
    {
        public string ClassName = "Initialize";

        public override XElement CreateScript()
        {
            var element = new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", ClassName), ScriptMethods.GetAssayLoopParametersAsXElement(false, true));

            element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Dispense all to Waste"),
                ScriptMethods.GetFluidicParamsAsXElement(8000d.ToString(), "0", false, false, false, "Dispense all", "11", "1", false, "None")));

            element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Set Temperature to 25.0&#176;C"),
                ScriptMethods.GetTempRampParamsAsXElement("25", "100", true, "1")));

            return element;
        }

        public override void CreateScriptInstances()
        {
        }
        /// <summary>
        /// Only the time is set here. Samples is left untouched, so this block records no sample
        /// use.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            TimeConsumption = 30;
        }
    }
}
