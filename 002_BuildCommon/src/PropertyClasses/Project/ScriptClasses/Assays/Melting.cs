/*
 * Builds the XML script of a melting assay and totals its time and sample consumption. Both walk
 * the same sequence of sub-blocks: pump and temperature defaults, an optional sizing
 * functionalization and stopped flow, one functionalization per SampleList entry, an optional
 * stopped flow, the melting block, and the stopped flow again. CreateScriptInstances must create
 * the sub-blocks first. Each step then copies this block's public fields into its sub-block
 * through a Set method, right before that sub-block is scripted or measured, so the sub-block sees
 * the current values for that step.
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
    /// Assay block of a thermal melting: pump/temperature setup, optional sizing functionalization
    /// with stopped flow, one functionalization per ligand of SampleList, then the melting ramp,
    /// with an optional stopped flow before and after the melting.
    /// </summary>
    [Serializable]
    public class Melting : SwitchBuildScriptBlock
    {
        #region FIELDS

        public string UseControlAs;
        public string UseTargetAs;

        public List<AssaySample> LigandSamples;
        public List<AssaySample> SampleList;
        public AssaySample MeltingBuffer;

        public TrmParameters TrmFunctionalizationParametersForSizing;
        public TrmParameters TrmStatusParametersForSizing;
        public TrmParameters TrmFunctionalizationParametersForLigands;
        public TrmParameters TrmStatusParametersForLigands;
        public TrmParameters TrmMeltParameters;

        public bool WithSizing;
        public bool WithStoppedFlow;
        public bool WithCalibrationForSizing;
        public bool WithCalibrationForLigands;

        public double TemperatureStart;
        public double TemperatureEnd;
        public int TemperatureRate;
        public double FuncTemperature;

        public Chip SelectedChip;
        public BufferClass RunningBuffer;

        public string Name;
        public string Type;

        private PumpTempDefault pumpTempDefault;
        private Functionalization functionalization;
        private List<Functionalization> ligandFunctionalizations;
        private StoppedFlow stoppedFlow;
        private StoppedFlow stoppedFlow2;
        private MeltingBlock meltingBlock;

        #endregion

        #region METHODS

        /// <inheritdoc />
        public override XElement CreateScript()
        {
            // The assay element gets the next sequential node name, the assay's Name as an
            // attribute and the loop parameters. Children are added in the order the steps run.
            var script = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", Name), ScriptMethods.GetAssayLoopParametersAsXElement(false, true, Type));

            script.Add(pumpTempDefault.CreateScript());

            // Sizing first functionalizes with the chip's default cNL and then measures in a
            // stopped flow. SetLigandsInTrm is applied to each sub-block's measurement parameters
            // right before that sub-block writes its script.
            if (WithSizing)
            {
                SetSizingFunctionalization();
                GlobalParameters.SetLigandsInTrm(functionalization.TrmMeasParameters);
                script.Add(functionalization.CreateScript());

                SetSizingStoppedFlow();
                GlobalParameters.SetLigandsInTrm(stoppedFlow.TrmMeasParameters);
                script.Add(stoppedFlow.CreateScript());
            }

            // ligandFunctionalizations is indexed by SampleList position, so the two lists must
            // have the same length.
            for (int i = 0; i < SampleList.Count; i++)
            {
                SetLigandFunctionalization(i);
                GlobalParameters.SetLigandsInTrm(ligandFunctionalizations[i].TrmMeasParameters);
                script.Add(ligandFunctionalizations[i].CreateScript());
            }

            // The stopped flow before and after the melting shows whether the nanolevers melted.
            if (WithStoppedFlow)
            {
                SetLigandStoppedFlow();
                GlobalParameters.SetLigandsInTrm(stoppedFlow2.TrmMeasParameters);
                script.Add(stoppedFlow2.CreateScript());
            }

            SetMeltingBlock();
            script.Add(meltingBlock.CreateScript());

            // The same stoppedFlow2 instance is configured and scripted again, which gives a
            // second element after the melting block.
            if (WithStoppedFlow)
            {
                SetLigandStoppedFlow();
                GlobalParameters.SetLigandsInTrm(stoppedFlow2.TrmMeasParameters);
                script.Add(stoppedFlow2.CreateScript());
            }

            return script;
        }

        /// <inheritdoc />
        public override void CreateScriptInstances()
        {
            // Must run before CreateScript and SetSampleConsumptionValues, and again when the
            // number of ligands changes.
            pumpTempDefault = new PumpTempDefault();
            // The sizing functionalization is fixed at 25 degrees. Each ligand functionalization
            // gets FuncTemperature later, in SetLigandFunctionalization.
            functionalization = new Functionalization { FuncTemperature = 25, WithLedCalibration = true, AnalysisName = "Functionalization", AnalysisType = "Overlay" };
            ligandFunctionalizations = SampleList.Select(x => new Functionalization { WithLedCalibration = true, AnalysisName = "Functionalization", AnalysisType = "Overlay" }).ToList();
            stoppedFlow = new StoppedFlow { Temperature = 25, AnalysisName = "Sizing", AnalysisType = "Size" };
            stoppedFlow2 = new StoppedFlow { Temperature = 25, AnalysisName = "Stopped Flow", AnalysisType = "Other" };
            meltingBlock = new MeltingBlock();
            // The melting block creates its own sub-blocks before its consumption or script is
            // requested.
            meltingBlock.CreateScriptInstances();
        }

        /// <inheritdoc />
        public override void SetSampleConsumptionValues()
        {
            // Follows the step order of CreateScript so time and samples match the script.
            TimeConsumption = 0;
            // Each sub-block's sample list is cleared before recomputing, so calling this again
            // does not add that block's samples twice.
            pumpTempDefault.Samples.Clear();
            pumpTempDefault.SetSampleConsumptionValues();
            AddConsumption(pumpTempDefault);

            if (WithSizing)
            {
                functionalization.Samples.Clear();
                // The Set call comes before SetSampleConsumptionValues so that consumption is
                // computed from this assay's current samples and parameters.
                SetSizingFunctionalization();
                functionalization.SetSampleConsumptionValues();
                AddConsumption(functionalization);

                stoppedFlow.Samples.Clear();
                SetSizingStoppedFlow();
                stoppedFlow.SetSampleConsumptionValues();
                AddConsumption(stoppedFlow);
            }

            for (int i = 0; i < SampleList.Count; i++)
            {
                ligandFunctionalizations[i].Samples.Clear();
                SetLigandFunctionalization(i);
                ligandFunctionalizations[i].SetSampleConsumptionValues();
                AddConsumption(ligandFunctionalizations[i]);
            }

            // Counted twice: once before and once after the melting.
            for (int i = 0; WithStoppedFlow && i < 2; i++)
            {
                stoppedFlow2.Samples.Clear();
                SetLigandStoppedFlow();
                stoppedFlow2.SetSampleConsumptionValues();
                AddConsumption(stoppedFlow2);
            }

            meltingBlock.Samples.Clear();
            SetMeltingBlock();
            meltingBlock.SetSampleConsumptionValues();
            AddConsumption(meltingBlock);
        }

        /// <summary>
        /// Adds a sub-block's time to TimeConsumption and appends its samples, so this block's
        /// totals are sums over the steps in script order.
        /// </summary>
        private void AddConsumption(SwitchBuildScriptBlock block)
        {
            TimeConsumption += block.TimeConsumption;
            Samples.AddRange(block.Samples);
        }

        private void SetSizingFunctionalization()
        {
            // The user's ligand named as the chip's default cNL, else the default complementary
            // DNA.
            var defaultcNL = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;
            // When several ligands share the name, First takes the earliest one. If LigandSamples
            // is null or has no sample of that name, the result of GetCopyFromAssaySampleTemplate
            // for the default complementary DNA is used. Either way, the sample's Name is then set
            // to defaultcNL.
            functionalization.Sample = LigandSamples != null && LigandSamples.Any(x => x.Name == defaultcNL)
                ? LigandSamples.First(x => x.Name == defaultcNL)
                : GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
            functionalization.Sample.Name = defaultcNL;
            functionalization.TrmMeasParameters = TrmFunctionalizationParametersForSizing;
            // The main ingredient's concentration in M is scaled by 1E+09 to nM before
            // GetFuntionalizationTime turns it into the stopping value; for example, 5E-08 M
            // becomes 50. An out-of-range MainSampleIndex throws here.
            functionalization.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip,
                functionalization.Sample.Sample[functionalization.Sample.MainSampleIndex].Concentration * 1E+09, "");
        }

        private void SetSizingStoppedFlow()
        {
            stoppedFlow.WithCalibration = WithCalibrationForSizing;
            stoppedFlow.TrmMeasParameters = TrmStatusParametersForSizing;
            stoppedFlow.RunningBuffer = RunningBuffer;
        }

        private void SetLigandFunctionalization(int index)
        {
            var item = SampleList[index];
            ligandFunctionalizations[index].Sample = item;
            ligandFunctionalizations[index].FuncTemperature = FuncTemperature;
            ligandFunctionalizations[index].TrmMeasParameters = TrmFunctionalizationParametersForLigands;
            // Uses the same scaling as sizing, here applied to the ligand's own main ingredient;
            // for example, 2E-07 M gives 200.
            ligandFunctionalizations[index].TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip,
                item.Sample[item.MainSampleIndex].Concentration * 1E+09, "");
        }

        private void SetLigandStoppedFlow()
        {
            // Both stopped flows around the melting use the ligand calibration and status
            // parameters, not the sizing ones.
            stoppedFlow2.WithCalibration = WithCalibrationForLigands;
            stoppedFlow2.TrmMeasParameters = TrmStatusParametersForLigands;
            stoppedFlow2.RunningBuffer = RunningBuffer;
        }

        private void SetMeltingBlock()
        {
            // Copies the melting buffer, the temperature range and rate, and the melting TRM
            // parameters before each use, as the other Set methods do.
            meltingBlock.MeltingBuffer = MeltingBuffer;
            meltingBlock.TemperatureStart = TemperatureStart;
            meltingBlock.TemperatureEnd = TemperatureEnd;
            meltingBlock.TemperatureRate = TemperatureRate;
            meltingBlock.TrmMeasParameters = TrmMeltParameters;
        }

        #endregion
    }
}
