/*
 * Builds the script element for a passivation step and totals the step's time and sample use.
 * CreateScriptInstances makes fresh pump-temperature and passivation blocks, and
 * SetSampleConsumptionValues calls it, so those blocks exist before CreateScript reads them.
 * CreateScript emits the pump setup, then the passivation block carrying the TRM parameters, then
 * the inherited status element when WithStatus is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Assays;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Tools
{
    [Serializable]
    public class Passivation : StatusTool
    {
        public string UseControlAs;
        public string UseTargetAs;
        public TrmParameters TrmPassivationParameters;
        public VrmParameters VrmStatusParameters;
        public string Name;                                                //Assay file name
        public string Type;                                                //FileType of the assay

        /// <summary>
        /// Both block fields stay null until CreateScriptInstances runs, so CreateScript needs it,
        /// or SetSampleConsumptionValues, to have been called first.
        /// </summary>
        private PumpTempDefault pumpTempDefault;    //Persistent instance of PumpTempDefault
        private PassivationBlock passivation;        //Persistent instance of PassivationBlock


        //Function to set script lines
        public override XElement CreateScript()
        {
            XElement root = new XElement(ScriptMethods.GetNextSequentialNodeName(),                    //Prepare loop tags
                new XAttribute("name", Name),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true, Type));

            root.Add(pumpTempDefault.CreateScript());                                             //Prepare PumpTempModule setup
            // The TRM parameters are assigned here as well as in SetSampleConsumptionValues,
            // because that method replaces the block with a new instance. SetLigandsInTrm is
            // called only on this script path.
            passivation.TrmMeasParameters = TrmPassivationParameters;                                    //Prepare TRM
            GlobalParameters.SetLigandsInTrm(passivation.TrmMeasParameters);

            root.Add(passivation.CreateScript());

              if (WithStatus)
                {
                // base.CreateScript uses the status instance that StatusTool creates only in its
                // SetSampleConsumptionValues. With WithStatus set, that call must therefore come
                // first.
                root.Add(base.CreateScript());                                              //Add Status script
                }

            return root;
        }

        public override void CreateScriptInstances()
        {
            pumpTempDefault = new PumpTempDefault();    //Initialize pumpTempDefault instance
            // Every call replaces both blocks, which drops any samples and times they held. The
            // passivation volume is fixed at 200.
            passivation = new PassivationBlock
            {
                Volume = 200
            };
        }

     

        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();

            //Calculate pumpTempDefault consumption values
            pumpTempDefault.Samples.Clear();
            pumpTempDefault.SetSampleConsumptionValues();

            passivation.Samples.Clear();
            passivation.TrmMeasParameters = TrmPassivationParameters;
            passivation.SetSampleConsumptionValues();


            //Add Timeconsumptions of all scripts together
            TimeConsumption = pumpTempDefault.TimeConsumption + passivation.TimeConsumption;

            //Add Samples from all scripts together
            Samples.AddRange(pumpTempDefault.Samples);
            Samples.AddRange(passivation.Samples);

            // Status time is added with += after the assignment above, so it is kept. For example,
            // pump 10 plus passivation 50 gives 60, and status 20 then makes 80.
            if (WithStatus)
            {
                base.SetSampleConsumptionValues();
            }
        }
    }
}
