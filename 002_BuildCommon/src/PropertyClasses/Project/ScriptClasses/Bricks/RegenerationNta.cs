/*
 * Builds the script for a tris-NTA regeneration as nested XML elements. The steps are a buffer
 * aspiration, then a TRM measurement element that holds two sample pickups, each followed by a
 * dispense to the channel, a buffer rinse and a stop. CreateScriptInstances must run first because
 * it builds the six sample fields and the two SamplePickup bricks that CreateScript uses.
 * SetSampleConsumptionValues calls it itself. It repeats the same helper-sample substitution, so
 * the samples it counts match the ones the script picks up. It also reports a time and a sample
 * list that includes the pump buffer.
 */
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Bricks
{
    [Serializable]
    public class RegenerationNta : LigandChangerBlock
    {
        public string ClassName = "Regeneration tris-NTA";
        public TrmParameters TrmParametersForRegenerationNta;
        public List<AssaySample> HelperSamplesList;
        /// <summary>
        /// Evaluated once, when the object is built, from the GlobalParameters values at that
        /// moment. With InjectVolumeChannel 100 and LoadVolumeAutosampler 50 it is 100 - (50 + 25)
        /// = 25.
        /// </summary>
        private double CorrectionVolume = GlobalParameters.InjectVolumeChannel - (GlobalParameters.LoadVolumeAutosampler + 25);

        private AssaySample passivation;
        private AssaySample air1;
        private AssaySample air2;
        private AssaySample loading;
        private AssaySample edta1;
        private AssaySample edta2;

        private SamplePickup edtaPickup;
        private SamplePickup samplesPickup;

        public RegenerationNta()
        {
            AnalysisName = "Regeneration-NTA";
            AnalysisType = "Overlay";
            CanChangeLigand = true;
        }

        /// <summary>
        /// Dereferences every sample and pickup field, so it throws unless CreateScriptInstances or
        /// SetSampleConsumptionValues has run before.
        /// </summary>
        public override XElement CreateScript()
        {
            // The default volumes are reset on every call, because the substitution below copies
            // them onto the helper samples that replace the defaults.
            passivation.InjectionVolume = 15;
            air1.InjectionVolume = 15;
            air2.InjectionVolume = 5;
            loading.InjectionVolume = 50;
            edta1.InjectionVolume = 50;
            edta2.InjectionVolume = 0;

            // Substitution happens only when the helper list has both a type-8 "EDTA" and a type-8
            // "Loading" sample. Otherwise the pickups keep the samples built in
            // CreateScriptInstances.
            if (HelperSamplesList != null)
            {
                if (HelperSamplesList.Any(x => x.Type.Id == 8 && x.Name == "EDTA"))
                {
                    if (HelperSamplesList.Any(x => x.Type.Id == 8 && x.Name == "Loading"))
                    {
                        // The first matching EDTA becomes the single sample of the EDTA pickup at
                        // 50. The indices 2 and 4 follow the Add order: passivation, air, Loading,
                        // air, last EDTA. They receive the loading volume (50) and the edta2
                        // volume (0).
                        edtaPickup.SamplesList.Clear();
                        edtaPickup.SamplesList.Add(HelperSamplesList.First(x => x.Type.Id == 8 && x.Name == "EDTA"));
                        edtaPickup.SamplesList[0].InjectionVolume = edta1.InjectionVolume;

                        samplesPickup.SamplesList.Clear();
                        samplesPickup.SamplesList.Add(passivation);
                        samplesPickup.SamplesList.Add(air1);
                        samplesPickup.SamplesList.Add(HelperSamplesList.First(x => x.Type.Id == 8 && x.Name == "Loading"));
                        samplesPickup.SamplesList[2].InjectionVolume = loading.InjectionVolume;
                        samplesPickup.SamplesList.Add(air2);
                        samplesPickup.SamplesList.Add(HelperSamplesList.Last(x => x.Type.Id == 8 && x.Name == "EDTA"));
                        samplesPickup.SamplesList[4].InjectionVolume = edta2.InjectionVolume;
                    }
                }
            }

            // The root carries the analysis parameters. The first child aspirates twice the
            // correction volume of buffer, for example 2 * 25 = 50.
            XElement scriptElement = new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAnalysisParametersAsXElement(AnalysisName, AnalysisType));

            // Pipette 2*Korrekturvolumen

            scriptElement.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + (2 * CorrectionVolume) + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement(8000.ToString(), (2 * CorrectionVolume).ToString(),
                false, false, false, "Pickup only", "11", "1", false, "None", false, "Syringe")));

            // Called before the measurement element below serializes
            // TrmParametersForRegenerationNta.
            GlobalParameters.SetLigandsInTrm(TrmParametersForRegenerationNta);

            // The pickups, dispenses and rinse are nested inside this measurement element, so they
            // run between its start and the Stop Measurement child.
            XElement regenerationElement = new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "NTA Regeneration"),
                ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmParametersForRegenerationNta));

            regenerationElement.Add(edtaPickup.CreateScript());

            // Each dispense pushes InjectVolumeChannel + 25 to the channel. The same dispense
            // follows the second pickup.
            regenerationElement.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + (GlobalParameters.InjectVolumeChannel + 25) + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(4000.ToString(), (GlobalParameters.InjectVolumeChannel + 25).ToString(),
                false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")));

            regenerationElement.Add(samplesPickup.CreateScript());

            regenerationElement.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + (GlobalParameters.InjectVolumeChannel + 25) + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(4000.ToString(), (GlobalParameters.InjectVolumeChannel + 25).ToString(),
                false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")));

            // Together with the initial 2 * CorrectionVolume aspiration, this 200 is the buffer
            // total that SetSampleConsumptionValues records on the pump sample.
            regenerationElement.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate 200&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement(8000.ToString(), 200.ToString(),
                false, false, false, "Pickup only", "11", "1", false, "None", false, "Syringe")));

            regenerationElement.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + 400 + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(4000.ToString(), 400.ToString(),
                false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")));

            regenerationElement.Add(new XElement(
                ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Stop Measurement"),
                ScriptMethods.GetStopMeasurementParametersAsXElement(true)));

            scriptElement.Add(regenerationElement);

            // Runs after the whole regeneration element is built and passes the " (Ni-loaded)"
            // suffix with a null second argument.
            ModifyLastLigand(" (Ni-loaded)", null);

            return scriptElement;
        }

        /// <summary>
        /// The EDTA pickup runs without cleaning and the samples pickup with cleaning. The order of
        /// the samples-pickup list fixes the indices 2 and 4 that the substitution overwrites.
        /// </summary>
        public override void CreateScriptInstances()
        {
            passivation = AssaySample.CreateAssaySample("", 2);
            passivation.InjectionVolume = 15;
            passivation.Solution = DefinedParameters.PassivationSolution;

            air1 = AssaySample.CreateAssaySample("", -1);
            air1.InjectionVolume = 15;
            air1.Solution = DefinedParameters.Air;

            air2 = AssaySample.CreateAssaySample("", -1);
            air2.InjectionVolume = 5;
            air2.Solution = DefinedParameters.Air;

            loading = AssaySample.CreateAssaySample("Loading", 8);
            loading.InjectionVolume = 50;
            loading.Solution = DefinedParameters.LoadingSolution;

            edta1 = AssaySample.CreateAssaySample("EDTA", 8);
            edta1.InjectionVolume = 50;
            edta1.Solution = DefinedParameters.EdtaSolution;

            edta2 = AssaySample.CreateAssaySample("EDTA", 8);
            edta2.InjectionVolume = 0;
            edta2.Solution = DefinedParameters.EdtaSolution;

            edtaPickup = new SamplePickup
            {
                WithCleaning = false,
                SamplesList = new List<AssaySample> { edta1 },
                IsIndependent = true
            };

            samplesPickup = new SamplePickup
            {
                WithCleaning = true,
                SamplesList = new List<AssaySample> { passivation, air1, loading, air2, edta2 },
                IsIndependent = true
            };
        }

        /// <summary>
        /// Rebuilds all instances first, so it needs no earlier setup. It then repeats
        /// CreateScript's volume reset and substitution, so the consumption reflects the same
        /// samples the script uses.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();

            passivation.InjectionVolume = 15;
            air1.InjectionVolume = 15;
            air2.InjectionVolume = 5;
            loading.InjectionVolume = 50;
            edta1.InjectionVolume = 50;
            edta2.InjectionVolume = 0;

            if (HelperSamplesList != null)
            {
                if (HelperSamplesList.Any(x => x.Type.Id == 8 && x.Name == "EDTA"))
                {
                    if (HelperSamplesList.Any(x => x.Type.Id == 8 && x.Name == "Loading"))
                    {
                        edtaPickup.SamplesList.Clear();
                        edtaPickup.SamplesList.Add(HelperSamplesList.First(x => x.Type.Id == 8 && x.Name == "EDTA"));
                        edtaPickup.SamplesList[0].InjectionVolume = edta1.InjectionVolume;

                        samplesPickup.SamplesList.Clear();
                        samplesPickup.SamplesList.Add(passivation);
                        samplesPickup.SamplesList.Add(air1);
                        samplesPickup.SamplesList.Add(HelperSamplesList.First(x => x.Type.Id == 8 && x.Name == "Loading"));
                        samplesPickup.SamplesList[2].InjectionVolume = loading.InjectionVolume;
                        samplesPickup.SamplesList.Add(air2);
                        samplesPickup.SamplesList.Add(HelperSamplesList.Last(x => x.Type.Id == 8 && x.Name == "EDTA"));
                        samplesPickup.SamplesList[4].InjectionVolume = edta2.InjectionVolume;
                    }
                }
            }

            // Each pickup's Samples list is emptied before it recomputes its own consumption and
            // time.
            edtaPickup.Samples.Clear();
            edtaPickup.SetSampleConsumptionValues();

            samplesPickup.Samples.Clear();
            samplesPickup.SetSampleConsumptionValues();

            // The time is the fixed 63 plus the times the two pickups computed for themselves.
            TimeConsumption = 63 + edtaPickup.TimeConsumption + samplesPickup.TimeConsumption;
            AssaySample pump = AssaySample.CreateAssaySample("", -3);
            // This covers both buffer aspirations in the script. With CorrectionVolume 25 it is 2
            // * 25 + 200 = 250.
            pump.InjectionVolume = 2 * CorrectionVolume + 200;
            // The resulting order is the pump sample, then the EDTA pickup's samples, then the
            // samples pickup's samples.
            Samples.AddRange(new List<AssaySample> { pump });
            Samples.AddRange(edtaPickup.Samples);
            Samples.AddRange(samplesPickup.Samples);
        }
    }
}
