/*
 * Builds a regeneration script for a block that can change ligand. A SamplePickup child picks up
 * passivation, air, regeneration and air samples, then buffer tops the volume up before 550 is
 * dispensed to the auto channel. CreateScriptInstances creates the four samples and the child, and
 * CreateScript reads them, so it must run first. Both CreateScript and SetSampleConsumptionValues
 * reset the volumes to 180, 20, 25 and 10 and rebuild the child's list in the same order, so the
 * script and the estimate see the same pickup. CreateScript also passes two new samples to
 * ResetLigand.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Bricks
{
    [Serializable]
    public class Regeneration : LigandChangerBlock
    {
        public string ClassName = "Regeneration";

        private AssaySample passivation;
        private AssaySample air1;
        private AssaySample air2;
        private AssaySample regeneration;

        private SamplePickup samplePickup;

        public Regeneration()
        {
            CanChangeLigand = true;
        }

        public override XElement CreateScript()
        {
            // Volumes and list order are set again on each call, so repeated calls build the same
            // pickup sequence.
            passivation.InjectionVolume = 180;
            regeneration.InjectionVolume = 25;

            air1.InjectionVolume = 20;
            air2.InjectionVolume = 10;

            samplePickup.SamplesList.Clear();
            samplePickup.SamplesList.Add(passivation);
            samplePickup.SamplesList.Add(air1);
            samplePickup.SamplesList.Add(regeneration);
            samplePickup.SamplesList.Add(air2);

            var element = new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", ClassName),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true));

            element.Add(samplePickup.CreateScript());

            // The 210 + 25 equals the four pickup volumes (180 + 20 + 10, and 25), so buffer makes
            // up the rest of the 550 dispensed next. For example, LoadVolumeAutosampler 100 gives
            // 550 - 335 = 215. The result stays positive only while LoadVolumeAutosampler is below
            // 315.
            element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                "Aspirate " + (550 - (GlobalParameters.LoadVolumeAutosampler + 210 + 25)) + "&#181;l from Pump: Buffer"),
                    ScriptMethods.GetFluidicParamsAsXElement(8000d.ToString(), (550 - (GlobalParameters.LoadVolumeAutosampler + 210 + 25)).ToString(),
                        false, false, false, "Pickup only", "11", "1", false, "None")));

            element.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name",
                "Dispense " + 550 + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(4000d.ToString(), 550.ToString(), false,
                    false, false, "Dispense only", "10", "0", false, "None")));

            // Called while the script is being built, with two new samples named "NL-" followed by
            // the selected chip's Target and Control.
            ResetLigand(new AssaySample
            {
                Name = "NL-" + GlobalParameters.MyProjectSettings.SelectedChip.Target
            }, new AssaySample
            {
                Name = "NL-" + GlobalParameters.MyProjectSettings.SelectedChip.Control
            });

            return element;
        }

        public override void CreateScriptInstances()
        {
            passivation = AssaySample.CreateAssaySample("", 2);
            passivation.InjectionVolume = 180;
            passivation.Solution = DefinedParameters.PassivationSolution;

            air1 = AssaySample.CreateAssaySample("", -1);
            air1.InjectionVolume = 20;
            air1.Solution = DefinedParameters.Air;

            air2 = AssaySample.CreateAssaySample("", -1);
            air2.InjectionVolume = 10;
            air2.Solution = DefinedParameters.Air;

            regeneration = AssaySample.CreateAssaySample("", 1);
            regeneration.InjectionVolume = 25;
            regeneration.Solution = DefinedParameters.RegenerationSolution;

            // WithCleaning and IsIndependent are set only here. Later calls change just the sample
            // volumes and the list contents.
            samplePickup = new SamplePickup
            {
                WithCleaning = true,
                SamplesList = new List<AssaySample>
                {
                    passivation, air1, regeneration, air2
                },
                IsIndependent = true
            };
        }

        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();

            passivation.InjectionVolume = 180;
            regeneration.InjectionVolume = 25;

            air1.InjectionVolume = 20;
            air2.InjectionVolume = 10;

            samplePickup.SamplesList.Clear();
            samplePickup.SamplesList.Add(passivation);
            samplePickup.SamplesList.Add(air1);
            samplePickup.SamplesList.Add(regeneration);
            samplePickup.SamplesList.Add(air2);
            // The child's Samples is emptied before it computes, so only this run's entries are
            // copied below. This block's own Samples is not cleared.
            samplePickup.Samples.Clear();
            samplePickup.SetSampleConsumptionValues();

            TimeConsumption = 0;

            // A fixed 31 is added to the pickup child's estimate.
            TimeConsumption = 31 + samplePickup.TimeConsumption;

            Samples.AddRange(samplePickup.Samples);
        }
    }
}
