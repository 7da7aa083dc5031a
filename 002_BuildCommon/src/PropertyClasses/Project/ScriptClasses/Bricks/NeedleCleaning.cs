/*
 * Builds a needle-cleaning script. It embeds a PrepareNeedleForPickup child with cleaning forced
 * on, then aspirates air from the autosampler and dispenses LoadVolumeAutosampler to waste. The
 * child is only created in CreateScriptInstances, which SetSampleConsumptionValues calls, so one
 * of them must run before CreateScript. Extended is copied into the child's ExtendedCleaning on
 * both paths, and the child's time and samples are folded into this block's own.
 */
using System;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Bricks
{
    [Serializable]
    public class NeedleCleaning : SwitchBuildScriptBlock
    {
        public string ClassName = "Needle Cleaning";
        public bool Extended;

        private PrepareNeedleForPickup prepareNeedleForPickup;

        public NeedleCleaning()
        {
            Extended = true;
        }

        public override XElement CreateScript()
        {
            var element = new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", ClassName),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true));

            // Flags are pushed into the child right before its script is built, because its
            // CreateScript branches on them.
            prepareNeedleForPickup.ExtendedCleaning = Extended;
            prepareNeedleForPickup.WithCleaning = true;

            element.Add(prepareNeedleForPickup.CreateScript());

            element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                "Aspirate 200&#181;l Air from Autosampler"),
                ScriptMethods.GetFluidicParamsAsXElement(2000d.ToString(), "199.992", false, false, false,
                    "Pickup only", "10", "1", false, "None")));

            element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                "Dispense " + GlobalParameters.LoadVolumeAutosampler + "&#181;l to Waste"),
                ScriptMethods.GetFluidicParamsAsXElement(8000d.ToString(),
                    GlobalParameters.LoadVolumeAutosampler.ToString(), false, false, false, "Dispense only", "11", "1", false, "None")));

            return element;
        }

        public override void CreateScriptInstances()
        {
            prepareNeedleForPickup = new PrepareNeedleForPickup();
        }

        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();
            // The child is new, but clearing ensures that only the entries it computes below are
            // copied into Samples.
            prepareNeedleForPickup.Samples.Clear();

            // Both flags must be set before the child computes, because its time and sample list
            // depend on them.
            prepareNeedleForPickup.WithCleaning = true;
            prepareNeedleForPickup.ExtendedCleaning = Extended;
            prepareNeedleForPickup.SetSampleConsumptionValues();

            // The child's time is 80 with cleaning on, so the total is 94 when Extended is set and
            // 108 otherwise.
            TimeConsumption = (Extended ? 14 : 28) + prepareNeedleForPickup.TimeConsumption;

            Samples.AddRange(prepareNeedleForPickup.Samples);
        }
    }
}
