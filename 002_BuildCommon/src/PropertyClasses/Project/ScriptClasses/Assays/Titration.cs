/*
 * Builds the XML script for a titration assay and estimates its run time and sample use.
 * CreateScriptInstances must run before the other two overrides, because both of them dereference
 * the private sub-block fields it creates. CreateScript and SetSampleConsumptionValues configure
 * those sub-blocks identically from the public settings. First comes an optional sizing pair when
 * WithSizing is true, then a ligand functionalization and stopped flow run once per FuncSampleList
 * entry, and last an injection titration and stopped flow run once per SampleList entry.
 * CreateScript nests their XML under one element, while SetSampleConsumptionValues sums their
 * times and collects their samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Assays
{
    [Serializable]
    public class Titration : SwitchBuildScriptBlock
    {
        public string UseControlAs;
        public string UseTargetAs;
        /// <summary>
        /// May be null; both methods search it by Name and Type.Id, with Id 4 used for the sizing
        /// sample and Id 3 for the ligand, and fall back to a template copy when nothing matches.
        /// </summary>
        public List<AssaySample> LigandSamples;
        /// <summary>
        /// CreateScript calls First() on this list, so it must be non-empty there; its Count also
        /// multiplies the injection titration and final stopped-flow times.
        /// </summary>
        public List<AssaySample> SampleList;
        /// <summary>
        /// Must be non-empty for CreateScript's First() call; its Count multiplies the ligand
        /// functionalization and first stopped-flow times and is passed with Mode to FuncElc.
        /// </summary>
        public List<AssaySample> FuncSampleList;

        /// <summary>
        /// Its StoppingValue is replaced in both methods with a time computed from SelectedChip and
        /// SelectedConcentrationLigand, so any value set beforehand is not kept.
        /// </summary>
        public TrmParameters TrmFunctionalizationParametersForLigand;

        public TrmParameters TrmFunctionalizationParametersForSizing;
        /// <summary>
        /// Used by both stoppedFlow1 and stoppedFlow2, so the two analyte steps always share these
        /// measurement settings and WithCalibrationForAnalyte.
        /// </summary>
        public TrmParameters TrmStatusParametersForAnalyte;
        public VrmParameters VrmStatusParametersForAnalyte;

        public TrmParameters TrmStatusParametersForSizing;
        public VrmParameters VrmStatusParametersForSizing;

        public bool WithCalibrationForAnalyte;
        public bool WithCalibrationForSizing;
        public bool WithSizing;
        public string Mode;
        public int Temperature;
        public List<double> WaitTimesList;
        public Chip SelectedChip;
        public double SelectedConcentrationLigand;
        public string Name;
        public string Type;
        public BufferClass RunningBuffer;
        public double FuncTemperature;
        public string LigandName;


        /// <summary>
        /// Sub-blocks are created by CreateScriptInstances and then reconfigured by every
        /// CreateScript and SetSampleConsumptionValues call.
        /// </summary>
        private MiniBricks.PumpTempDefault pumpTempDefault;
        private Functionalization functionalization;
        private StoppedFlow stoppedFlow;
        private Functionalization functionalization2;
        private StoppedFlow stoppedFlow1;
        private InjectionTitration injectionTitration;
        private StoppedFlow stoppedFlow2;

        public Titration()
        {
        }

        public override XElement CreateScript() { 

            // The node name comes from a sequential counter, so each GetNextSequentialNodeName
            // call in this method consumes the next name in order.
            var mainElement = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", Name),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true, Type));

            mainElement.Add(pumpTempDefault.CreateScript());
            if (WithSizing == true) {
                // Picks the first ligand sample named after the chip's DefaultcNL with Type.Id 4;
                // otherwise a copy of the default complementary DNA template is used.
                if (LigandSamples != null && (LigandSamples.Any(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4))) {
                    functionalization.Sample = LigandSamples.First(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4);
                }
                else {
                    functionalization.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
                }

                // The name is set after selection, so the template-copy branch also ends up named
                // after the chip's DefaultcNL.
                functionalization.Sample.Name = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;
                functionalization.TrmMeasParameters = TrmFunctionalizationParametersForSizing;
                GlobalParameters.SetLigandsInTrm(functionalization.TrmMeasParameters);
                mainElement.Add(functionalization.CreateScript());
                stoppedFlow.WithCalibration = WithCalibrationForSizing;
                stoppedFlow.TrmMeasParameters = TrmStatusParametersForSizing;
                stoppedFlow.RunningBuffer = RunningBuffer;
                GlobalParameters.SetLigandsInTrm(stoppedFlow.TrmMeasParameters);
                mainElement.Add(stoppedFlow.CreateScript());
            }

            // Same selection pattern as the sizing step, but matched on LigandName with Type.Id 3
            // and falling back to the NTA complementary DNA template.
            if (LigandSamples != null && LigandSamples.Any(x => x.Name == LigandName && x.Type.Id == 3))
            {
                functionalization2.Sample = LigandSamples.First(x => x.Name == LigandName && x.Type.Id == 3);
            }
            else
            {
                functionalization2.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna);
            }

            functionalization2.Sample.Name = LigandName;
            functionalization2.FuncTemperature = FuncTemperature;
            functionalization2.TrmMeasParameters = TrmFunctionalizationParametersForLigand;
            functionalization2.SampleElCalibrationList = GlobalParameters.FuncElc(FuncSampleList, Mode);
            // Example: a different chip or ligand concentration gives a different
            // functionalization stopping time; the third argument is passed as an empty string.
            functionalization2.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip, SelectedConcentrationLigand, "");
            GlobalParameters.SetLigandsInTrm(functionalization2.TrmMeasParameters);

            // With sizing on, this step is labelled "Sizing"/"Size"; with sizing off, it is
            // labelled "Stopped Flow"/"Other".
            stoppedFlow1.AnalysisName = WithSizing == true ? "Sizing" : "Stopped Flow";
            stoppedFlow1.AnalysisType = WithSizing == true ? "Size" : "Other" ;
            stoppedFlow1.WithCalibration = WithCalibrationForAnalyte;
            stoppedFlow1.Temperature = Temperature;
            stoppedFlow1.TrmMeasParameters = TrmStatusParametersForAnalyte;
            stoppedFlow1.RunningBuffer = RunningBuffer;
            GlobalParameters.SetLigandsInTrm(stoppedFlow1.TrmMeasParameters);

            stoppedFlow2.WithCalibration = WithCalibrationForAnalyte;
            stoppedFlow2.Temperature = Temperature;
            stoppedFlow2.TrmMeasParameters = TrmStatusParametersForAnalyte;
            stoppedFlow2.RunningBuffer = RunningBuffer;
            GlobalParameters.SetLigandsInTrm(stoppedFlow2.TrmMeasParameters);

            // WaitTimesList and SampleList are assigned by reference here; the block's per-sample
            // behaviour depends on them.
            injectionTitration.WaitTimesList = WaitTimesList;
            injectionTitration.Temperature = Temperature;
            injectionTitration.SamplesList = SampleList;

            // The outer autosampler element covers SampleList. Inside it, an unnamed element with
            // FuncSampleList autosampler parameters wraps functionalization2 and stoppedFlow1, and
            // injectionTitration and stoppedFlow2 follow as siblings of that unnamed element. The
            // two GetAutoSampleParamsAsXElement calls differ only in the list and the final flag.
            mainElement.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Autosampler " + ScriptMethods.GetAutoSamplerNameMultiSamples(SampleList)),
                ScriptMethods.GetAutoSampleParamsAsXElement(SampleList.First().Container.Autosampler.IsWithWellplate, SampleList, true, false),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name", ""),
                    ScriptMethods.GetAutoSampleParamsAsXElement(FuncSampleList.First().Container.Autosampler.IsWithWellplate, FuncSampleList, true, true),
                    functionalization2.CreateScript(),
                    stoppedFlow1.CreateScript()),
                injectionTitration.CreateScript(),
                stoppedFlow2.CreateScript()));
            return mainElement;
        }

        /// <summary>
        /// Calling this again replaces every sub-block with a new instance, so any state left in
        /// the old ones is discarded.
        /// </summary>
        public override void CreateScriptInstances()
        {
            pumpTempDefault = new MiniBricks.PumpTempDefault();
            // The sizing pair is fixed at 25 degrees here, while the ligand and analyte steps take
            // their temperatures from the public fields during scripting.
            functionalization = new Functionalization()
            {
                FuncTemperature = 25,
                WithLedCalibration = true,
                AnalysisName = "Functionalization",
                AnalysisType = "Overlay"
            };
            stoppedFlow = new StoppedFlow()
            {
                Temperature = 25,
                AnalysisName = "Sizing",
                AnalysisType = "Size"
            };

            functionalization2 = new Functionalization()
            {
                WithLedCalibration = true,
                AnalysisName = "Functionalization",
                AnalysisType = "Overlay"
            };
            // This step gets no defaults here because its names, type and temperature are assigned
            // on every run of the other two methods.
            stoppedFlow1 = new StoppedFlow();

            injectionTitration = new InjectionTitration();

            stoppedFlow2 = new StoppedFlow()
            {
                AnalysisName = "Titration",
                AnalysisType = "Titration"
            };
        }

        /// <summary>
        /// The configuration below must match CreateScript step for step, or the estimated time and
        /// samples will describe a different script.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            // Reset before summing, so repeated calls do not add to a previous total.
            TimeConsumption = 0;

            // Each sub-block's Samples list is cleared before its SetSampleConsumptionValues call,
            // so its samples are not duplicated across calls.
            pumpTempDefault.Samples.Clear();
            pumpTempDefault.SetSampleConsumptionValues();
            TimeConsumption += pumpTempDefault.TimeConsumption;
            Samples.AddRange(pumpTempDefault.Samples);

            if (WithSizing == true)
            {
                functionalization.Samples.Clear();

                // Same sample selection as in CreateScript, which keeps the estimate consistent
                // with the generated script.
                if ((LigandSamples != null) && (LigandSamples.Any(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4)))
                {
                    functionalization.Sample = LigandSamples.First(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4);
                }
                else
                {
                    functionalization.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
                }

                functionalization.Sample.Name = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;
                functionalization.TrmMeasParameters = TrmFunctionalizationParametersForSizing;

                // The sizing steps run once, so their times are added without a multiplier.
                functionalization.SetSampleConsumptionValues();
                TimeConsumption += functionalization.TimeConsumption;
                Samples.AddRange(functionalization.Samples);

                stoppedFlow.Samples.Clear();
                stoppedFlow.WithCalibration = WithCalibrationForSizing;
                stoppedFlow.TrmMeasParameters = TrmStatusParametersForSizing;
                stoppedFlow.RunningBuffer = RunningBuffer;

                stoppedFlow.SetSampleConsumptionValues();
                TimeConsumption += stoppedFlow.TimeConsumption;
                Samples.AddRange(stoppedFlow.Samples);
            }

            functionalization2.Samples.Clear();

            if (LigandSamples != null && LigandSamples.Any(x => x.Name == LigandName && x.Type.Id == 3))
            {
                functionalization2.Sample = LigandSamples.First(x => x.Name == LigandName && x.Type.Id == 3);
            }
            else
            {
                functionalization2.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna);
            }
            
            functionalization2.Sample.Name = LigandName;
            functionalization2.FuncTemperature = FuncTemperature;
            functionalization2.TrmMeasParameters = TrmFunctionalizationParametersForLigand;
            functionalization2.SampleElCalibrationList = GlobalParameters.FuncElc(FuncSampleList, Mode);
            functionalization2.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip, SelectedConcentrationLigand, "");

            functionalization2.SetSampleConsumptionValues();
            // The ligand steps repeat per FuncSampleList entry; with 3 entries and a
            // functionalization time of 600, this adds 1800.
            TimeConsumption += FuncSampleList.Count * functionalization2.TimeConsumption;
            // RepeatedPickup records how many times each sample is drawn, matching the multiplier
            // applied to the time.
            for (var i = 0; i < functionalization2.Samples.Count; i++) functionalization2.Samples[i].RepeatedPickup = FuncSampleList.Count;
            Samples.AddRange(functionalization2.Samples);

            stoppedFlow1.Samples.Clear();

            stoppedFlow1.AnalysisName = WithSizing == true ? "Sizing" : "Stopped Flow";
            stoppedFlow1.AnalysisType = WithSizing == true ? "Size" : "Other";
            stoppedFlow1.WithCalibration = WithCalibrationForAnalyte;
            stoppedFlow1.Temperature = Temperature;
            stoppedFlow1.TrmMeasParameters = TrmStatusParametersForAnalyte;
            stoppedFlow1.RunningBuffer = RunningBuffer;
            stoppedFlow1.SetSampleConsumptionValues();
            // Same scaling as functionalization2, because stoppedFlow1 sits inside the same
            // FuncSampleList loop in the script.
            TimeConsumption += FuncSampleList.Count * stoppedFlow1.TimeConsumption;
            for (var i = 0; i < stoppedFlow1.Samples.Count; i++) stoppedFlow1.Samples[i].RepeatedPickup = FuncSampleList.Count;
            Samples.AddRange(stoppedFlow1.Samples);

            injectionTitration.Samples.Clear();
            injectionTitration.WaitTimesList = WaitTimesList;
            injectionTitration.Temperature = Temperature;
            injectionTitration.SamplesList = SampleList;
            injectionTitration.SetSampleConsumptionValues();
            // Example: with 5 entries in SampleList and an injection titration time of 120, this
            // adds 600.
            TimeConsumption += SampleList.Count * injectionTitration.TimeConsumption;
            for (var i = 0; i < injectionTitration.Samples.Count; i++) injectionTitration.Samples[i].RepeatedPickup = SampleList.Count;
            Samples.AddRange(injectionTitration.Samples);
            
            stoppedFlow2.Samples.Clear();

            stoppedFlow2.WithCalibration = WithCalibrationForAnalyte;
            stoppedFlow2.Temperature = Temperature;
            stoppedFlow2.TrmMeasParameters = TrmStatusParametersForAnalyte;
            stoppedFlow2.RunningBuffer = RunningBuffer;
            stoppedFlow2.SetSampleConsumptionValues();
            // stoppedFlow2 follows the injection titration in the SampleList loop, so its time and
            // RepeatedPickup also scale by SampleList.Count.
            TimeConsumption += SampleList.Count * stoppedFlow2.TimeConsumption;
            for (var i = 0; i < stoppedFlow2.Samples.Count; i++) stoppedFlow2.Samples[i].RepeatedPickup = SampleList.Count;
            Samples.AddRange(stoppedFlow2.Samples);
        }
    }
}
