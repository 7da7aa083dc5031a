using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Tools
{
    /// <summary>
    /// Base for tools with an optional status check that uses the selected running buffer.
    /// </summary>
    [Serializable]
    public class StatusTool : SwitchBuildScriptBlock
    {
        public BufferClass RunningBuffer;                      //Selected running buffer
        /// <summary>
        /// When false, no status script is written and no status time or samples are counted.
        /// </summary>
        public bool WithStatus;                                //Bool to go in whether Trm and Vrm should be done during the state change tool (wash, passivation and vent)


        /// <summary>
        /// Created only in SetSampleConsumptionValues, so CreateScript with WithStatus set needs
        /// that call first.
        /// </summary>
        private Status status;              //Persistent instance of Status




        //Function to set script lines
        public override XElement CreateScript()
        {
            // Returns null when WithStatus is false; adding null to an XElement adds nothing.
            List<XElement> root = new List<XElement>();

            if (WithStatus)
                {
                status.RunningBuffer = RunningBuffer;                       //Insert buffer into function class
                root.Add(status.CreateScript());                                             //Add Status script
                }
                return root.FirstOrDefault();
        }

        public override void CreateScriptInstances()
        {

        }

        /// <summary>
        /// Adds to the derived tool's time and samples rather than replacing them, so derived
        /// classes call it last.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            status = new Status                                             //Initialize status instance
            {
                WithCalibration = false,
                Temperature = 25,
                SampleName = "Status",
                AnalysisName = "Status",
                AnalysisType = "Other"
            };

            if (WithStatus)
            {
                //Calculate status consumption values
                status.Samples.Clear();
                status.RunningBuffer = RunningBuffer;
                status.SetSampleConsumptionValues();
                TimeConsumption += status.TimeConsumption;
                Samples.AddRange(status.Samples);                                           //Add Samples from all scripts together
            }
        }
    }
}
