/*
 * Chains an NTA regeneration, a capture run done by an embedded Association, and a needle cleaning
 * into one assay loop node for a single sample. SetSampleConsumptionValues rebuilds the three
 * child blocks, configures them, and sums their time and samples in script order. CreateScript
 * then reuses those same instances, so it must run after SetSampleConsumptionValues.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Bricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    [Serializable]
    public class AssociationHisTag : SwitchBuildScriptBlock
    {
        public string ClassName = "His-Tag Immobilization";

        public AssaySample Sample;

        public TrmParameters TrmParametersForRegenerationNta;
        public TrmParameters TrmMeasParameters;

        public double Volume;
        public int Flow;
        public double Temperature;

        public List<AssaySample> HelperSamplesList;

        private RegenerationNta regenerationNta;
        private Association association;
        private NeedleCleaning needleCleaning;

        public override XElement CreateScript()
        {
            var returnValue = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true)
            );

            if (Sample == null)
            {
                return returnValue;
            }

            // association.Volume is not set here; it keeps the value SetSampleConsumptionValues
            // gave this instance. Calling CreateScriptInstances on its own in between would
            // replace the instance and lose that value.
            association.SamplesList = new List<AssaySample>{ Sample };
            association.Flow = Flow;
            association.Temperature = Temperature;
            association.TrmMeasParameters = TrmMeasParameters;

            // Applied here, before the regeneration step is built, and ahead of the same call
            // inside Association.CreateScript.
            GlobalParameters.SetLigandsInTrm(association.TrmMeasParameters);

            regenerationNta.HelperSamplesList = HelperSamplesList;
            regenerationNta.TrmParametersForRegenerationNta = TrmParametersForRegenerationNta;

            // The children appear in the order regeneration, capture, needle cleaning; Samples in
            // SetSampleConsumptionValues follows the same order.
            returnValue.Add(regenerationNta.CreateScript());
            returnValue.Add(association.CreateScript());
            returnValue.Add(needleCleaning.CreateScript());

            return returnValue;
        }

        public override void CreateScriptInstances()
        {
            regenerationNta = new RegenerationNta
            {
                AnalysisName = "Regeneration-NTA",
                AnalysisType = "Overlay"
            };

            // Unlike a stand-alone Association, this one may change the ligand and reports itself
            // as a capture analysis.
            association = new Association
            {
                AnalysisName = "Capture",
                AnalysisType = "Kinetics",
                CanChangeLigand = true,
                IsIndependent = true
            };

            needleCleaning = new NeedleCleaning
            {
                Extended = false
            };
        }

        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();

            if (Sample == null)
            {
                return;
            }

            // Each child's Samples is cleared before it recomputes, so its list holds only this
            // pass's entries.
            regenerationNta.Samples.Clear();
            regenerationNta.HelperSamplesList = HelperSamplesList;
            regenerationNta.TrmParametersForRegenerationNta = TrmParametersForRegenerationNta;
            regenerationNta.SetSampleConsumptionValues();

            // The sample's injection volume follows this block's Volume, which is also passed to
            // the embedded Association below.
            Sample.InjectionVolume = Volume;

            association.Samples.Clear();
            association.SamplesList = new List<AssaySample> { Sample };
            association.Volume = Volume;
            association.Flow = Flow;
            association.Temperature = Temperature;
            association.TrmMeasParameters = TrmMeasParameters;
            association.SetSampleConsumptionValues();

            needleCleaning.Samples.Clear();
            needleCleaning.SetSampleConsumptionValues();

            // The time is the plain sum of the three children. This block's own Samples is
            // appended to, not cleared.
            TimeConsumption = regenerationNta.TimeConsumption + association.TimeConsumption + needleCleaning.TimeConsumption;
            Samples.AddRange(regenerationNta.Samples);
            Samples.AddRange(association.Samples);
            Samples.AddRange(needleCleaning.Samples);
        }
    }
}
