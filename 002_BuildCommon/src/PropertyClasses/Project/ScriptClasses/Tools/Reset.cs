/*
 * Builds the script element for a reset step, which functionalizes the chip with its default
 * ligand, and totals the step's time and sample use. SetSampleConsumptionValues rebuilds the
 * pump-temperature and functionalization blocks through CreateScriptInstances and sums their times
 * and samples. When WithStatus is set, it then adds the inherited status totals. CreateScript
 * reuses those blocks, so one of those calls must come first, and it chooses the functionalization
 * sample by the same rule as the calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Assays;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Tools
{
    [Serializable]
    public class Reset : StatusTool
    {
        public string UseControlAs;
        public string UseTargetAs;
        public TrmParameters TrmFunctionalizationParameters;
        public bool WithCalibration;
        public string Name;                                                //Assay file name
        public string Type;                                                //FileType of the assay
        public AssaySample Ligand;
        
        /// <summary>
        /// Null until CreateScriptInstances runs. CreateScript needs it, or
        /// SetSampleConsumptionValues, to have run first.
        /// </summary>
        private PumpTempDefault pumpTempDefault;    //Persistent instance of PumpTempDefault
        private Functionalization functionalization;        //Persistent instance of Functionalization

        
        //Function to set script lines
        public override XElement CreateScript()
        {
            XElement root = new XElement(ScriptMethods.GetNextSequentialNodeName(),                    //Prepare loop tags
                new XAttribute("name", Name),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true, Type));

            root.Add(pumpTempDefault.CreateScript());                                             //Prepare PumpTempModule setup
            // The given Ligand is used only when it is set and already carries the chip's
            // DefaultcNL name. Otherwise a template copy of the default complementary DNA is
            // taken. For example, a null Ligand, or one with any other name, yields the template
            // copy.
            if (Ligand != null && Ligand.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL)
            {
                functionalization.Sample = Ligand;
            }
            else
            {
                functionalization.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
            }
            // Both branches end with the sample named DefaultcNL. In the Ligand branch the Ligand
            // object itself is the sample and already has that name. In the template branch the
            // copy is renamed here.
            functionalization.Sample.Name = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;
            functionalization.TrmMeasParameters = TrmFunctionalizationParameters;                               //Prepare TRM
            GlobalParameters.SetLigandsInTrm(functionalization.TrmMeasParameters);

            root.Add(functionalization.CreateScript());

            if (WithStatus)
            {
                // Needs the status instance that StatusTool builds only in
                // SetSampleConsumptionValues. That call must therefore precede this one when
                // WithStatus is set.
                root.Add(base.CreateScript());                                              //Add Status script
            }
            
            return root;
        }

        public override void CreateScriptInstances()
        {
            pumpTempDefault = new PumpTempDefault();     //Initialize pumpTempDefault instance
            // LED calibration is on here, whereas Standby builds the same block with it off. The
            // temperature of 25 and the analysis labels are fixed.
            functionalization = new Functionalization               //Initialize functionalization instance
            {
                FuncTemperature = 25,
                WithLedCalibration = true,
                AnalysisName = "Functionalization",
                AnalysisType = "Overlay"
            };
        }

        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();                                        //Call function to set default values

            // Assigning zero matters because every later step adds with +=. Without it, repeated
            // calls would build on earlier totals.
            TimeConsumption = 0;                                            //Reset values to 0

            //Calculate pumpTempDefault consumption values
            pumpTempDefault.Samples.Clear();
            pumpTempDefault.SetSampleConsumptionValues();

            //Add Timeconsumptions of all scripts together and get sample consumption values
            TimeConsumption += pumpTempDefault.TimeConsumption;

            //Add Samples from all scripts together
            Samples.AddRange(pumpTempDefault.Samples);

            //Calculate Functionalization consumption values
            functionalization.Samples.Clear();
            // Uses the same sample rule as CreateScript, so the calculated consumption belongs to
            // the sample the script will name.
            if (Ligand != null && Ligand.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL)
            {
                functionalization.Sample = Ligand;
            }
            else
            {
                functionalization.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
            }
            functionalization.Sample.Name = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;
            functionalization.TrmMeasParameters = TrmFunctionalizationParameters;
            functionalization.SetSampleConsumptionValues();

            TimeConsumption += functionalization.TimeConsumption;

            //Add Samples from all scripts together
            Samples.AddRange(functionalization.Samples);

    

            // The base class appends status time and samples last. That call also creates the
            // status instance that base.CreateScript later needs.
            if (WithStatus)
            {
                base.SetSampleConsumptionValues();
            }
        }
    }
}
