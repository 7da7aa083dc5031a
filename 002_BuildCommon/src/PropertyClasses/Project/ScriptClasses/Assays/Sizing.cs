/*
 * Builds one assay script block from up to three phases. First comes an optional sizing
 * functionalization with its own stopped-flow step. Second, unless the kit is "Conjugate
 * Hybridization", comes a ligand functionalization followed by a stopped flow. Last, each
 * SampleList entry gets a binding step and a stopped flow. CreateScriptInstances creates the child
 * blocks, including one Functionalization and one AssociationHisTag per SampleList entry.
 * CreateScript fills the children from the public fields and appends their XML in order, while
 * SetSampleConsumptionValues walks the same branches to total their TimeConsumption and gather
 * their Samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Assays
{
    /// <summary>
    /// Both CreateScript and SetSampleConsumptionValues dereference the child blocks, so
    /// CreateScriptInstances has to run first. SampleList must also keep the count it had then,
    /// because the per-sample child lists are indexed by SampleList position.
    /// </summary>
    [Serializable]
    public class Sizing : SwitchBuildScriptBlock
    {
        #region FIELDS

        public string UseControlAs;
        /// <summary>
        /// Searched for a sample named after the selected chip's DefaultcNL and for one whose
        /// Type.Id equals 3; null is allowed and falls back to template copies.
        /// </summary>
        public List<AssaySample> LigandSamples;

        public string UseTargetAs;
        /// <summary>
        /// Must be non-null: each entry yields one binding step and one stopped-flow step, and its
        /// count sizes the per-sample child lists.
        /// </summary>
        public List<AssaySample> SampleList;

        /// <summary>
        /// Assigned onto child blocks before each child builds its script or consumption values;
        /// the functionalization sets also get a computed StoppingValue.
        /// </summary>
        public TrmParameters TrmFunctionalizationParametersForLigands;
        public TrmParameters TrmFunctionalizationParametersForSizing;
        public TrmParameters TrmStatusParametersForLigands;

        public VrmParameters VrmStatusParametersForLigands;

        public TrmParameters TrmStatusParametersForSizing;
        public VrmParameters VrmStatusParametersForSizing;

        public bool WithCalibrationForLigands;
        public bool WithCalibrationForSizing;

        /// <summary>
        /// Enables the sizing phase and also switches the stoppedFlow2 analysis labels between
        /// "Sizing"/"Size" and "Stopped Flow"/"Other".
        /// </summary>
        public bool WithSizing;

        public int Temperature;
        /// <summary>
        /// Passed to ScriptMethods.GetFuntionalizationTime in every stopping-value calculation.
        /// </summary>
        public Chip SelectedChip;

        public string Name;
        public string Type;

        /// <summary>
        /// The exact text "Conjugate Hybridization" skips the ligand phase and selects per-sample
        /// Functionalization steps instead of AssociationHisTag steps.
        /// </summary>
        public string SelectedKit;

        public TrmParameters TrmFunctionalizationParametersForAssociationNta;
        public TrmParameters TrmParametersForRegenerationNta;

        public BufferClass RunningBuffer;
        /// <summary>
        /// Applied to functionalization2, every functionalization3 entry and, as Temperature, every
        /// AssociationHisTag; the sizing functionalization stays fixed at 25.
        /// </summary>
        public double FuncTemperature;

        /// <summary>
        /// Handed unchanged to every AssociationHisTag child.
        /// </summary>
        public List<AssaySample> HelperSamplesList;

        private PumpTempDefault pumpTempDefault;

        private Functionalization functionalization;
        private Functionalization functionalization2;
        /// <summary>
        /// Index i matches SampleList[i]; used only under the "Conjugate Hybridization" kit.
        /// </summary>
        private List<Functionalization> functionalization3;

        private StoppedFlow stoppedFlow;
        private StoppedFlow stoppedFlow2;

        /// <summary>
        /// Index i matches SampleList[i]; used for every other kit.
        /// </summary>
        private List<AssociationHisTag> associationHisTag;

        #endregion

        #region METHODS

        /// <inheritdoc />
        public override XElement CreateScript()
        {

            // Build script
            var script = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", Name), ScriptMethods.GetAssayLoopParametersAsXElement(false, true, Type));

            // The pump/temperature default block is always the first child in the script.
            script.Add(pumpTempDefault.CreateScript());

            if (WithSizing)
            {
                // Size block for functionalization
                functionalization.TrmMeasParameters = TrmFunctionalizationParametersForSizing;
                // Prefers the first ligand sample named like the chip's DefaultcNL, otherwise a
                // copy of the DefaultComlementaryDna template; either way the name is then forced
                // to DefaultcNL.
                if (LigandSamples != null && LigandSamples.Any(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL))
                    functionalization.Sample = LigandSamples.First(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL);
                else
                    functionalization.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);

                functionalization.Sample.Name = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;

                // The template is fetched twice, once for its Sample list and once for
                // MainSampleIndex. Its main concentration is scaled by 1E+09 before the call, so
                // 5E-07 becomes 500. The template value is used even when a ligand sample was
                // chosen above.
                functionalization.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip,
                    GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna).Sample[GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna).MainSampleIndex].Concentration * 1E+09, SelectedKit);

                // Each child's TRM parameters get the ligands set just before that child builds
                // its script.
                GlobalParameters.SetLigandsInTrm(functionalization.TrmMeasParameters);

                script.Add(functionalization.CreateScript());

                // Stopped flow
                stoppedFlow.WithCalibration = WithCalibrationForSizing;
                // stoppedFlow keeps the "Sizing"/"Size" labels fixed at creation; only
                // calibration, TRM parameters and buffer come from the fields.
                stoppedFlow.TrmMeasParameters = TrmStatusParametersForSizing;
                stoppedFlow.RunningBuffer = RunningBuffer;
                GlobalParameters.SetLigandsInTrm(stoppedFlow.TrmMeasParameters);
                script.Add(stoppedFlow.CreateScript());
            }
            // functionalization2.Sample is not assigned in this method; the script uses whatever
            // sample SetSampleConsumptionValues last put there.
            if (SelectedKit != "Conjugate Hybridization")
            {
                functionalization2.FuncTemperature = FuncTemperature;
                functionalization2.TrmMeasParameters = TrmFunctionalizationParametersForLigands;
                // Same stopping-value rule as the sizing phase but from the NtaComlementaryDna
                // template, with an empty kit string.
                functionalization2.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip,
                    GlobalParameters.GetCopyFromAssaySampleTemplate(
                            GlobalParameters.NtaComlementaryDna)
                        .Sample[
                            GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna)
                                .MainSampleIndex].Concentration * 1E+09, "");
                GlobalParameters.SetLigandsInTrm(functionalization2.TrmMeasParameters);
                script.Add(functionalization2.CreateScript());

                // stoppedFlow2 is one shared instance, reconfigured and emitted again after every
                // binding step, so each CreateScript call reflects only the properties set just
                // before it.
                stoppedFlow2.AnalysisName = WithSizing ? "Sizing" : "Stopped Flow";
                stoppedFlow2.AnalysisType = WithSizing ? "Size" : "Other";
                stoppedFlow2.WithCalibration = WithCalibrationForLigands;
                stoppedFlow2.TrmMeasParameters = TrmStatusParametersForLigands;
                stoppedFlow2.RunningBuffer = RunningBuffer;
                GlobalParameters.SetLigandsInTrm(stoppedFlow2.TrmMeasParameters);
                script.Add(stoppedFlow2.CreateScript());
            }

            // Size block for kinetics 
            for (int i = 0; i < SampleList.Count; i++)
            {
                var item = SampleList[i];
                // Conjugate kit: each sample is functionalized directly, its stopping time
                // computed from its own main concentration scaled by 1E+09.
                if (SelectedKit == "Conjugate Hybridization")
                {
                    functionalization3[i].Sample = item;
                    functionalization3[i].FuncTemperature = FuncTemperature;
                    functionalization3[i].TrmMeasParameters = TrmFunctionalizationParametersForLigands;
                    functionalization3[i].TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip, item.Sample[item.MainSampleIndex].Concentration * 1E+09, "");
                    GlobalParameters.SetLigandsInTrm(functionalization3[i].TrmMeasParameters);
                    script.Add(functionalization3[i].CreateScript());
                }
                else
                {
                    // Other kits: an AssociationHisTag step per sample, with association and
                    // regeneration TRM parameters taken from the fields.
                    associationHisTag[i].HelperSamplesList = HelperSamplesList;
                    associationHisTag[i].Sample = item;
                    associationHisTag[i].Temperature = FuncTemperature;
                    associationHisTag[i].TrmMeasParameters = TrmFunctionalizationParametersForAssociationNta;
                    // A main concentration within 1E-10 of 1E-07 (100 nM) gives flow 10.
                    // Any other value gives 20.
                    associationHisTag[i].Flow = Math.Abs(item.Sample[item.MainSampleIndex].Concentration - 1E-07) < 1E-10 ? 10 : 20;
                    // The script takes the volume from the sample's InjectionVolume, unlike the
                    // consumption calculation, which derives it from concentration.
                    associationHisTag[i].Volume = item.InjectionVolume;
                    associationHisTag[i].TrmParametersForRegenerationNta = TrmParametersForRegenerationNta;

                    GlobalParameters.SetLigandsInTrm(associationHisTag[i].TrmMeasParameters);
                    script.Add(associationHisTag[i].CreateScript());
                }

                // Stopped flow
                stoppedFlow2.AnalysisName = WithSizing ? "Sizing" : "Stopped Flow";
                // Same labels and settings as the stopped flow after the ligand phase, emitted
                // once per sample.
                stoppedFlow2.AnalysisType = WithSizing ? "Size" : "Other";
                stoppedFlow2.WithCalibration = WithCalibrationForLigands;
                stoppedFlow2.TrmMeasParameters = TrmStatusParametersForLigands;
                stoppedFlow2.RunningBuffer = RunningBuffer;
                GlobalParameters.SetLigandsInTrm(stoppedFlow2.TrmMeasParameters);
                script.Add(stoppedFlow2.CreateScript());

            }

            // The result holds the children's XML in the order they were added above.
            return script;
        }

        /// <inheritdoc />
        public override void CreateScriptInstances()
        {
            // Creates fresh child blocks, discarding any previous ones; call again whenever
            // SampleList's count changes.
            pumpTempDefault = new PumpTempDefault();

            // stoppedFlow has fixed sizing labels, while stoppedFlow2's labels are set on each use
            // in CreateScript; both run at 25.
            stoppedFlow = new StoppedFlow { Temperature = 25, AnalysisName = "Sizing", AnalysisType = "Size" };
            stoppedFlow2 = new StoppedFlow { Temperature = 25 };

            associationHisTag = new List<AssociationHisTag>();
            // One AssociationHisTag per sample is created regardless of kit, so either branch can
            // index by i.
            for (int i = 0; i < SampleList.Count; i++)
            {
                associationHisTag.Add(new AssociationHisTag());
            }

            // The sizing functionalization is pinned to 25, whereas functionalization2 and the
            // per-sample ones get FuncTemperature later.
            functionalization = new Functionalization { FuncTemperature = 25, WithLedCalibration = true, AnalysisName = "Functionalization", AnalysisType = "Overlay" };
            functionalization2 = new Functionalization { WithLedCalibration = true, AnalysisName = "Functionalization", AnalysisType = "Overlay"};

            functionalization3 = new List<Functionalization>();
            for (int i = 0; i < SampleList.Count; i++)
            {
                functionalization3.Add(new Functionalization { WithLedCalibration = true, AnalysisName = "Functionalization", AnalysisType = "Overlay"});
            }
        }

        /// <inheritdoc />
        public override void SetSampleConsumptionValues()
        {
            // Restarts the total at zero, then adds each child's TimeConsumption in the same order
            // as CreateScript.
            TimeConsumption = 0;
            // Each child's Samples is cleared before it recomputes, so repeated calls do not pile
            // up entries inside the child.
            pumpTempDefault.Samples.Clear();
            pumpTempDefault.SetSampleConsumptionValues();
            TimeConsumption += pumpTempDefault.TimeConsumption;
            // Every child's Samples is appended to this block's Samples after its recalculation.
            Samples.AddRange(pumpTempDefault.Samples);

            if (WithSizing)
            {
                functionalization.Samples.Clear();
                // Sample selection matches CreateScript, so both methods use the same sample for
                // the sizing functionalization.
                if (LigandSamples != null && LigandSamples.Any(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL))
                    functionalization.Sample = LigandSamples.First(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL);
                else
                    functionalization.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);

                functionalization.Sample.Name = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;

                functionalization.TrmMeasParameters = TrmFunctionalizationParametersForSizing;
                functionalization.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip,
                    GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna).Sample[GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna).MainSampleIndex].Concentration * 1E+09, SelectedKit);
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

            if (SelectedKit != "Conjugate Hybridization")
            {

                functionalization2.Samples.Clear();
                // Unlike the sizing phase, the ligand sample here is matched by Type.Id equal to 3
                // rather than by name.
                if (LigandSamples != null && LigandSamples.Any(x => x.Type.Id == 3))
                    functionalization2.Sample = LigandSamples.First(x => x.Type.Id == 3);
                else
                    functionalization2.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna);

                // Renames the chosen sample from the chip's DefaultLigand, so "Abc-Conjugate"
                // becomes "Abc-NTA"; a name without "-Conjugate" is kept unchanged.
                functionalization2.Sample.Name = GlobalParameters.MyProjectSettings.SelectedChip.DefaultLigand.Replace("-Conjugate", "-NTA");

                functionalization2.FuncTemperature = FuncTemperature;
                functionalization2.TrmMeasParameters = TrmFunctionalizationParametersForLigands;
                functionalization2.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip,
                    GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna).Sample[GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna).MainSampleIndex].Concentration * 1E+09, "");
                functionalization2.SetSampleConsumptionValues();
                TimeConsumption += functionalization2.TimeConsumption;
                Samples.AddRange(functionalization2.Samples);

                stoppedFlow2.Samples.Clear();
                // This stopped-flow step adds its time and samples once for the ligand phase,
                // before the per-sample loop.
                stoppedFlow2.SetSampleConsumptionValues();
                TimeConsumption += stoppedFlow2.TimeConsumption;
                Samples.AddRange(stoppedFlow2.Samples);
            }

            // Mirrors the CreateScript loop, adding one binding step and one stopped flow per
            // SampleList entry.
            for (int i = 0; i < SampleList.Count; i++)
            {
                var item = SampleList[i];

                if (SelectedKit == "Conjugate Hybridization")
                {
                    functionalization3[i].Samples.Clear();
                    functionalization3[i].Sample = item;
                    functionalization3[i].FuncTemperature = FuncTemperature;
                    functionalization3[i].TrmMeasParameters = TrmFunctionalizationParametersForLigands;
                    functionalization3[i].TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip, item.Sample[item.MainSampleIndex].Concentration * 1E+09, "");
                    functionalization3[i].SetSampleConsumptionValues();
                    TimeConsumption += functionalization3[i].TimeConsumption;
                    Samples.AddRange(functionalization3[i].Samples);
                }
                else
                {
                    associationHisTag[i].HelperSamplesList = HelperSamplesList;
                    associationHisTag[i].Samples.Clear();
                    associationHisTag[i].Sample = item;
                    associationHisTag[i].Temperature = FuncTemperature;
                    associationHisTag[i].TrmMeasParameters = TrmFunctionalizationParametersForAssociationNta;
                    // Same flow rule as the script: within 1E-10 of 1E-07 gives 10, anything else gives 20.
                    associationHisTag[i].Flow = Math.Abs(item.Sample[item.MainSampleIndex].Concentration - 1E-07) < 1E-10 ? 10 : 20;
                    // The volume depends on the first sample's concentration, not the main one. A
                    // value within 1E-10 of 5.000000000000001E-07 gives 40, and anything else
                    // gives 70.
                    associationHisTag[i].Volume = Math.Abs(item.Sample.First().Concentration - 5.000000000000001E-07) < 1E-10 ? 40 : 70;
                    associationHisTag[i].TrmParametersForRegenerationNta = TrmParametersForRegenerationNta;
                    associationHisTag[i].SetSampleConsumptionValues();
                    TimeConsumption += associationHisTag[i].TimeConsumption;
                    Samples.AddRange(associationHisTag[i].Samples);
                }

                // Reconfigured and recomputed per sample, so its time and samples are added once
                // for every SampleList entry.
                stoppedFlow2.Samples.Clear();
                stoppedFlow2.WithCalibration = WithCalibrationForLigands;
                stoppedFlow2.TrmMeasParameters = TrmStatusParametersForLigands;
                stoppedFlow2.RunningBuffer = RunningBuffer;
                stoppedFlow2.SetSampleConsumptionValues();
                TimeConsumption += stoppedFlow2.TimeConsumption;
                Samples.AddRange(stoppedFlow2.Samples);

            }

        }

        #endregion
    }
}
