/*
 * Abstract base for script blocks: each block turns itself into an XElement, fills its own
 * TimeConsumption estimate and carries a list of samples.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    [System.Serializable]
    public abstract class SwitchBuildScriptBlock : System.ICloneable
    {
        public double TimeConsumption;

        public List<AssaySample> Samples = new List<AssaySample>();

        public abstract XElement CreateScript();
        public abstract void CreateScriptInstances();

        public abstract void SetSampleConsumptionValues();

        public object Clone()
        {
            // MemberwiseClone copies fields shallowly, so Samples is replaced with a new list of
            // cloned samples while other reference fields stay shared with the original.
            SwitchBuildScriptBlock b = this.MemberwiseClone() as SwitchBuildScriptBlock;
            if (b != null)
            {
                b.Samples = new List<AssaySample>();
                foreach (AssaySample s in this.Samples)
                {
                    b.Samples.Add(s.Clone() as AssaySample);
                }
            }
            return b;
        }
    } 
}
