using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Assays;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks;
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Tools
{
    /// <summary>
    /// Rinse tool: pump and temperature setup then one rinse block configured from the public
    /// options; it has no status step.
    /// </summary>
    [Serializable]
    public class Rinse : SwitchBuildScriptBlock
    {
        public string UseControlAs;
        public string UseTargetAs;
        public bool WithNeedle;
        public bool WithChannel;
        public bool WithRunningBuffer;
        public BufferClass SelectedBuffer;
        public string Name;                                         //Assay file name
        public string Type;                                         //FileType of the assay
        public AssaySample CleaningSolution;

        private PumpTempDefault pumpTempDefault;                    //Persistent instance of PumpTempDefault
        private RinseBlock rinse;                        //Persistent instance of RinseBlock

        public Rinse()
        {
        }

       


                //Function to set script lines
        public override XElement CreateScript()
        {
            // Sequential loop node named after the assay file.
            XElement root = new XElement(ScriptMethods.GetNextSequentialNodeName(),                    //Prepare loop tags
                new XAttribute("name", Name),
                ScriptMethods.GetAssayLoopParametersAsXElement(false, true, Type));

            root.Add(pumpTempDefault.CreateScript());                                             //Prepare PumpTempModule setup

            // Options are copied onto the block at write time, so changes after the consumption
            // pass still reach the script.
            rinse.WithChannel = WithChannel;
            rinse.WithNeedle = WithNeedle;
            rinse.SelectedBuffer = SelectedBuffer;
            rinse.WithRunningBuffer = WithRunningBuffer;
            rinse.CleaningSolution = CleaningSolution;

            root.Add(rinse.CreateScript());                                   //Add Rinse script

            return root;
        }

        //Function to set default values
        public override void CreateScriptInstances()
        {
            pumpTempDefault = new PumpTempDefault();    //Initialize pumpTempDefault instance
            rinse = new RinseBlock();        //Initialize rinse instance
        }

        //Function to calculate timeconsumption and sample consumption
        public override void SetSampleConsumptionValues()
        {
            // Fresh instances mean a rinse block never keeps options from an earlier pass.
            CreateScriptInstances();

            //Calculate pumpTempDefault consumption values
            pumpTempDefault.Samples.Clear();
            pumpTempDefault.SetSampleConsumptionValues();

            //Calculate rinse consumption values
            rinse.Samples.Clear();

            // The same options as in CreateScript, so the computed time and samples match the
            // written script.
            rinse.WithChannel = WithChannel;
            rinse.WithNeedle = WithNeedle;
            rinse.SelectedBuffer = SelectedBuffer;
            rinse.WithRunningBuffer = WithRunningBuffer;
            rinse.CleaningSolution = CleaningSolution;

            rinse.SetSampleConsumptionValues();

            //Add Timeconsumptions of all scripts together
            TimeConsumption = pumpTempDefault.TimeConsumption + rinse.TimeConsumption;

            //Add Samples from all scripts together
            Samples.AddRange(pumpTempDefault.Samples);
            // Samples is appended to without a prior clear, so each call adds another set.
            Samples.AddRange(rinse.Samples);
        }
    }
}
