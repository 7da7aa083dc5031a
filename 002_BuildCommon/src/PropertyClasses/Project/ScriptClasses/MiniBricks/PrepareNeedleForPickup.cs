/*
 * Generates the pump and autosampler steps that ready the needle before a sample pickup, with an
 * optional cleaning sequence, and estimates their time and sample use. Both paths start with a
 * buffer pickup of PrepVolumeAutosampler. Without cleaning, that buffer is dispensed to the
 * autosampler and an air bubble is drawn. With cleaning, air and Aux fluid are aspirated (more
 * when ExtendedCleaning is set), everything is dispensed at the autosampler waste position, an air
 * bubble is drawn, and the needle dips at the water position. The waste and water samples come
 * from CreateScriptInstances, which SetSampleConsumptionValues calls, so the cleaning path of
 * CreateScript needs one of them to run first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks
{
    [Serializable]
    public class PrepareNeedleForPickup : SwitchBuildScriptBlock
    {
        public bool WithCleaning;
        public bool ExtendedCleaning;

        public string ClassName = "Prepare Pickup";
        /// <summary>
        /// Initialized from GlobalParameters.AirBubbleVolume when the object is constructed. Later
        /// changes to the global value do not reach an existing instance unless this field is
        /// reassigned.
        /// </summary>
        public double AirBubbleVolume = GlobalParameters.AirBubbleVolume;

        /// <summary>
        /// Both samples are created by CreateScriptInstances. Their Container supplies the
        /// autosampler positions used in the cleaning path of CreateScript.
        /// </summary>
        private AssaySample _waterSample;
        private AssaySample _wasteSample;

        public override XElement CreateScript()
        {
            var element = new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", ClassName),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true));
            element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                "Aspirate " + GlobalParameters.PrepVolumeAutosampler + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement(8000d.ToString(),
                    GlobalParameters.PrepVolumeAutosampler.ToString(), false, false, false, "Pickup only", "11", "10", false, "None")));

            if (WithCleaning)
            {
                // Extended cleaning adds 40 air and 100 Aux before the shared 25 air and 40 Aux
                // steps, which is why RestVolume returns 205 instead of 65.
                if (ExtendedCleaning)
                {
                    element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                        "Aspirate 40&#181;l from Air"),
                        ScriptMethods.GetFluidicParamsAsXElement(4000d.ToString(), "40", false, false, false, "Pickup only", "3",
                            "1", false, "None")));
                    element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                        "Aspirate 100&#181;l from Aux"),
                        ScriptMethods.GetFluidicParamsAsXElement(4000d.ToString(), "100", false, false, false, "Pickup only", "9",
                            "1", false, "None")));
                }

                element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                    "Aspirate " + 25 + "&#181;l from Air"),
                    ScriptMethods.GetFluidicParamsAsXElement(4000d.ToString(), 25.ToString(), false, false, false, "Pickup only",
                        "3", "1", false, "None")));

                element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                    "Aspirate 40&#181;l from Aux"),
                    ScriptMethods.GetFluidicParamsAsXElement(4000d.ToString(), "40", false, false, false, "Pickup only",
                        "9", "1", false, "None")));


                // Everything taken up so far is dispensed at the waste position,
                // PrepVolumeAutosampler plus RestVolume; for example, prep 100 with extended
                // cleaning dispenses 305. The air bubble is then drawn within the same node.
                element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Autosampler Waste"),
                    ScriptMethods.GetAutoSampleParamsAsXElement(_wasteSample.Container.Autosampler.IsWithWellplate,
                        _wasteSample.Container.Position, false, true, false),
                    new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                        "Dispense " + (GlobalParameters.PrepVolumeAutosampler + RestVolume()) + "&#181;l to Autosampler"),
                        ScriptMethods.GetFluidicParamsAsXElement(4000d.ToString(),
                            (GlobalParameters.PrepVolumeAutosampler + RestVolume()).ToString(), false, false, false, "Dispense only", "11", "10", false, "Sample")),
                    new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                        "Aspirate " + AirBubbleVolume + "&#181;l Air from Autosampler"),
                        ScriptMethods.GetFluidicParamsAsXElement(2000d.ToString(), AirBubbleVolume.ToString(), false, false,
                            false, "Pickup only", "10", "1", false, "None")))
                    );


                // The dip step at the water position passes "0" as its volume argument.
                element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Autosampler Water"),
                    ScriptMethods.GetAutoSampleParamsAsXElement(_waterSample.Container.Autosampler.IsWithWellplate, _waterSample.Container.Position, false, true, false),
                    new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                        "Autosamplerdip"),
                        ScriptMethods.GetFluidicParamsAsXElement("500", "0", false, false,
                            false, "Pickup only", "10", "10", false, "Sample")))
                    );
            }

            else
            {
                // Without cleaning, only the prep buffer is dispensed to the autosampler, and the
                // air bubble is drawn after it.
                element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                    "Dispense " + GlobalParameters.PrepVolumeAutosampler + "&#181;l to Autosampler"),
                    ScriptMethods.GetFluidicParamsAsXElement(4000d.ToString(),
                        GlobalParameters.PrepVolumeAutosampler.ToString(), false, false, false, "Dispense only", "11", "10", false, "None")));

                element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                    "Aspirate " + AirBubbleVolume + "&#181;l Air from Autosampler"),
                    ScriptMethods.GetFluidicParamsAsXElement(2000d.ToString(), AirBubbleVolume.ToString(), false,
                        false, false, "Pickup only", "10", "1", false, "None"))
                );
            }


            return element;
        }

        public override void CreateScriptInstances()
        {
            _waterSample = AssaySample.CreateAssaySample("", 0);
            _waterSample.Solution = DefinedParameters.WaterSolution;
            _wasteSample = AssaySample.CreateAssaySample("", -4);
            _wasteSample.Solution = DefinedParameters.WasteAutosampler;
        }

        /// <summary>
        /// Recreates the samples and appends to Samples without clearing it. NeedleCleaning
        /// therefore clears this list before calling.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();

            if (WithCleaning)
            {
                TimeConsumption = 80;
                // The magnitudes 140 and 40 equal the Aux volumes aspirated in CreateScript: 100 +
                // 40 with extended cleaning, and 40 otherwise.
                _wasteSample.InjectionVolume = ExtendedCleaning ? -140 : -40;
                var wasteSample = AssaySample.CreateAssaySample("", -3);
                // A second waste entry records the prep buffer plus 40; for example, prep 100
                // gives 140.
                wasteSample.InjectionVolume = GlobalParameters.PrepVolumeAutosampler + 40;
                Samples.AddRange(new List<AssaySample>
                {
                    wasteSample,
                    _wasteSample
                });
                // No InjectionVolume is set on the water sample here.
                Samples.Add(_waterSample);

                if (ExtendedCleaning)
                {
                    // Only extended cleaning records the 100 of auxiliary buffer, matching the
                    // extra 100 Aux aspirate in CreateScript.
                    var auxSample = AssaySample.CreateAssaySample("", -2);
                    auxSample.Solution = GlobalParameters.AuxiliaryBuffer;
                    auxSample.InjectionVolume = 100;
                    Samples.AddRange(new List<AssaySample>
                    {
                        auxSample
                    });
                }
            }
            else
            {
                // Without cleaning, the time is a fixed 22 and the only entry is the prep buffer
                // volume.
                TimeConsumption = 22;
                var wasteSample = AssaySample.CreateAssaySample("", -3);
                wasteSample.InjectionVolume = GlobalParameters.PrepVolumeAutosampler;
                Samples.AddRange(new List<AssaySample>
                {
                    wasteSample
                });
            }
        }
        /// <summary>
        /// Returns the sum of what CreateScript aspirates after the prep buffer: 25 + 40 = 65, or
        /// with extended cleaning 40 + 100 + 25 + 40 = 205.
        /// </summary>
        private int RestVolume()
        {
            if (!ExtendedCleaning)
            {
                return 65;
            }
            return 205;
        }
    }
}
