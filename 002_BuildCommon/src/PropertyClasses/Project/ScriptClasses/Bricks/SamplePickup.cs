/*
 * Produces the autosampler pickup step of a script and computes what that step consumes.
 * CreateScript emits needle preparation, then one aspiration per listed sample, then a final air
 * aspiration of LoadVolumeAutosampler. When IsIndependent is false, only the first sample is
 * aspirated and SetSampleConsumptionValues marks every sample as a loop iteration item.
 * CreateScript needs prepareNeedleForPickup, which only CreateScriptInstances creates;
 * SetSampleConsumptionValues calls that itself. Time is the preparation time, plus fixed per-well
 * and per-air costs, plus a volume-based term.
 */
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Bricks
{
    [Serializable]
    public class SamplePickup : SwitchBuildScriptBlock
    {
        public string ClassName = "Sample Pickup";
        public bool WithCleaning;
        public bool IsIndependent = true;
        public List<AssaySample> SamplesList;

        /// <summary>
        /// Read from GlobalParameters when the object is built, and handed to the needle
        /// preparation in both CreateScript and SetSampleConsumptionValues.
        /// </summary>
        public double AirBubbleVolume = GlobalParameters.AirBubbleVolume;
        private PrepareNeedleForPickup prepareNeedleForPickup;

        public override XElement CreateScript()
        {
            XElement scriptElement = new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true, ""));

            // A null or empty list yields only the bare loop element, with no needle preparation
            // and no aspirations.
            if (SamplesList == null || !SamplesList.Any())
            {
                return scriptElement;
            }

            // Both settings are copied just before serializing, so changes made to this brick
            // after setup still reach the needle preparation.
            prepareNeedleForPickup.WithCleaning = WithCleaning;
            prepareNeedleForPickup.AirBubbleVolume = AirBubbleVolume;
            scriptElement.Add(prepareNeedleForPickup.CreateScript());

            if (IsIndependent && SamplesList.Any())
            {
                for (int i = 0; i < SamplesList.Count; i++)
                {
                    // Here air is recognised by the solution name "Air". It gets a plain
                    // aspiration, while every other sample is wrapped in an autosampler move to
                    // its container position.
                    if (SamplesList[i].Solution.Name == "Air")
                    {
                        scriptElement.Add(new XElement(
                            ScriptMethods.GetNextSequentialNodeName(),
                            new XAttribute("name", "Aspirate " + SamplesList[i].Volume + "&#181;l Air from Autosampler"),
                            ScriptMethods.GetFluidicParamsAsXElement(2000.ToString(), SamplesList[i].Volume.ToString(),
                                false, false, false, "Pickup only", "10", "1", false, "None", false, "Syringe")));
                    }
                    else
                    {
                        scriptElement.Add(new XElement(
                            ScriptMethods.GetNextSequentialNodeName(),
                            new XAttribute("name", "Autosampler " + SamplesList[i].Name),
                            ScriptMethods.GetAutoSampleParamsAsXElement(SamplesList[i].Container.Autosampler.IsWithWellplate, SamplesList[i].Container.Position, false, true, false),
                            new XElement(
                                ScriptMethods.GetNextSequentialNodeName(),
                                new XAttribute("name", "Aspirate " + SamplesList[i].Volume + "&#181;l Sample from Autosampler"),
                                ScriptMethods.GetFluidicParamsAsXElement(2000.ToString(), SamplesList[i].Volume.ToString(),
                                    false, false, false, "Pickup only", "10", "10", false, "Sample", false, "Syringe"))));
                    }
                }
            }
            else
            {
                // In the non-independent path only the first sample's volume is aspirated.
                scriptElement.Add(new XElement(
                    ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name", "Aspirate " + SamplesList.FirstOrDefault().Volume + "&#181;l Sample from Autosampler"),
                    ScriptMethods.GetFluidicParamsAsXElement(2000.ToString(), SamplesList.FirstOrDefault().Volume.ToString(),
                        false, false, false, "Pickup only", "10", "10", false, "Sample", false, "Syringe")));
            }

            // Every non-empty pickup ends with aspirating LoadVolumeAutosampler of air.
            scriptElement.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + GlobalParameters.LoadVolumeAutosampler + "&#181;l Air from Autosampler"),
                ScriptMethods.GetFluidicParamsAsXElement(2000.ToString(), GlobalParameters.LoadVolumeAutosampler.ToString(),
                    false, false, false, "Pickup only", "10", "1", false, "None", false, "Syringe")));

            return scriptElement;
        }

        public override void CreateScriptInstances()
        {
            prepareNeedleForPickup = new PrepareNeedleForPickup();
        }

        /// <summary>
        /// Creates a fresh needle preparation first. It then returns early on a null list, an empty
        /// list or any null entry, which leaves TimeConsumption and Samples untouched.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();

            if (SamplesList == null || SamplesList.Any(x => x == null) || !SamplesList.Any())
            {
                return;
            }

            if (!IsIndependent && SamplesList.Any())
            {
                foreach (AssaySample s in SamplesList)
                {
                    s.IsAutosamplerLoopIterationItem = true;
                }
            }

            prepareNeedleForPickup.Samples.Clear();
            prepareNeedleForPickup.WithCleaning = WithCleaning;
            prepareNeedleForPickup.AirBubbleVolume = AirBubbleVolume;
            prepareNeedleForPickup.SetSampleConsumptionValues();

            double _sampleConsumptionTime = 0;

            if (SamplesList.Any() && IsIndependent)
            {
                for (int i = 0; i < SamplesList.Count; i++)
                {
                    // Each independent sample adds Volume / 2000 * 60, so a 50 volume adds 1.5.
                    _sampleConsumptionTime += (SamplesList[i].Volume) / 2000 * 60;
                }
            }
            else
            {
                _sampleConsumptionTime += ((SamplesList.FirstOrDefault().Volume) / 2000) * 60;
            }

            // Here air is recognised by comparison with DefinedParameters.Air. Independent mode
            // counts non-air samples as wells; otherwise the well count is 1.
            int _wellCount = SamplesList != null && SamplesList.Any() && SamplesList.All(x => x != null && IsIndependent)
                ? SamplesList.Count(x => x.Solution != DefinedParameters.Air)
                : 1;
            int _airCount = SamplesList != null && SamplesList.Any() && SamplesList.All(x => x != null) && IsIndependent
                ? SamplesList.Count(x => x.Solution == DefinedParameters.Air)
                : 0;

            TimeConsumption = 0;
            // For passivation, air, loading, air and EDTA in independent mode there are 3 wells
            // and 2 air pickups. That gives 3 * 26 + 2 * 5 = 88, plus 15, plus the preparation and
            // volume terms.
            TimeConsumption = prepareNeedleForPickup.TimeConsumption
                + 15
                + (_wellCount * 26 + _airCount * 5)
                + _sampleConsumptionTime;

            if (SamplesList != null && SamplesList.All(x => x != null) && SamplesList.Any())
            {
                Samples.AddRange(SamplesList);
            }

            // The listed samples come first, followed by whatever the needle preparation consumed.
            Samples.AddRange(prepareNeedleForPickup.Samples);
        }
    }
}
