/*
 * Builds the script element for a standby step and totals the step's time and sample use. The
 * output order is the pump-temperature setup, then a functionalization when WithReset is set, then
 * passivation plus the inherited status element when WithStatus is set. A venting block always
 * comes last. SetSampleConsumptionValues walks the same blocks in the same order after
 * CreateScriptInstances rebuilds them. CreateScript relies on those rebuilt instances, so one of
 * those two methods must run before it.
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
    public class Standby : StatusTool
    {
        public string UseControlAs;
        public string UseTargetAs;
        public bool WithReset;
        public TrmParameters TrmFunctionalizationParameters;
        public TrmParameters TrmPassivationParameters;
                //Assay file name
        public string Name;
        public string Type;                                                //FileType of the assay
        public AssaySample Ligand;
        
        /// <summary>
        /// All four block fields stay null until CreateScriptInstances runs.
        /// </summary>
        private PumpTempDefault pumpTempDefault;    //Persistent instance of PumpTempDefault
        private Functionalization functionalization;        //Persistent instance of Functionalization
        private PassivationBlock passivation;        //Persistent instance of PassivationBlock
        private VentChannel venting;             //Persistent instance of Venting



        //Function to set script lines
        public override XElement CreateScript()
        {
            XElement root = new XElement(ScriptMethods.GetNextSequentialNodeName(),                    //Prepare loop tags
                new XAttribute("name", Name),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true, Type));

            root.Add(pumpTempDefault.CreateScript());                                             //Prepare PumpTempModule setup
            // Functionalization is left out entirely unless WithReset is set. Its sample rule
            // matches Reset: a set Ligand named DefaultcNL is used directly, anything else falls
            // back to a template copy of the default complementary DNA, and the chosen sample is
            // then named DefaultcNL.
            if (WithReset)
            {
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
                GlobalParameters.SetLigandsInTrm(functionalization.TrmMeasParameters);

                root.Add(functionalization.CreateScript());
            }

            // Unlike the Passivation tool, passivation here depends on WithStatus, so a standby
            // without status does no passivation.
            if (WithStatus)
            {
                passivation.TrmMeasParameters = TrmPassivationParameters;                               //Prepare TRM
                GlobalParameters.SetLigandsInTrm(passivation.TrmMeasParameters);

                root.Add(passivation.CreateScript());


                                         
                // Needs the status instance made by StatusTool.SetSampleConsumptionValues, which
                // this class calls inside its own WithStatus branch.
                root.Add(base.CreateScript());                                              //Add Status script
            }

            // Venting is emitted in every case, after all optional parts.
            root.Add(venting.CreateScript());

            return root;
        }

        public override void CreateScriptInstances()
        {
            pumpTempDefault = new PumpTempDefault();    //Initialize pumpTempDefault instance
            // LED calibration is off here, unlike in Reset.
            functionalization = new Functionalization               //Initialize functionalization instance
            {
                FuncTemperature = 25,
                WithLedCalibration = false,
                AnalysisName = "Functionalization",
                AnalysisType = "Overlay"
            };
            // The passivation volume of 200 matches the Passivation tool, and the venting pickup
            // of 3000 is fixed.
            passivation = new PassivationBlock
            {
                Volume = 200
            };
            venting = new VentChannel //Initialize venting instance
            {
                Pickup = 3000
            };
            
        }

        //Function to calculate timeconsumption and sample consumption
        public override void SetSampleConsumptionValues()
        {
            CreateScriptInstances();                    //Call function to set default values

            // Starts at zero because every later step adds to it.
            TimeConsumption = 0;                        //Reset values to 0

            //Calculate pumpTempDefault consumption values
            pumpTempDefault.Samples.Clear();
            pumpTempDefault.SetSampleConsumptionValues();
            TimeConsumption += pumpTempDefault.TimeConsumption;
            Samples.AddRange(pumpTempDefault.Samples);
            // Worked total: with WithReset false and WithStatus true, time is pump plus
            // passivation plus status plus venting, for example 10 + 50 + 20 + 5 = 85.
            if (WithReset)
            {
                functionalization.Samples.Clear();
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

                //Add Timeconsumptions of all scripts together and get sample consumption values
                TimeConsumption = TimeConsumption + functionalization.TimeConsumption;

                //Add Samples from all scripts together
                Samples.AddRange(functionalization.Samples);
            }

            if (WithStatus)
            {
                passivation.Samples.Clear();
                passivation.TrmMeasParameters = TrmPassivationParameters;
                passivation.SetSampleConsumptionValues();
                TimeConsumption += passivation.TimeConsumption;
                Samples.AddRange(passivation.Samples);

                // Adds status time and samples after passivation, in the same order as the script.
                base.SetSampleConsumptionValues();
            }

            //Calculate venting consumption values
            venting.Samples.Clear();
            // Venting is counted in every case, matching CreateScript.
            venting.SetSampleConsumptionValues();

            //Add Timeconsumptions of all scripts together
            TimeConsumption = TimeConsumption + venting.TimeConsumption;

            //Add Samples from all scripts together
            Samples.AddRange(venting.Samples);
        }
    }
}
