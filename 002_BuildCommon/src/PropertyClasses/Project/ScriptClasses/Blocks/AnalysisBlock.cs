/*
 * Abstract base for switch script blocks that carry an analysis name, an analysis type and a
 * TrmParameters measurement.
 */
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using System;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    [Serializable]
    public abstract class AnalysisBlock : SwitchBuildScriptBlock
    {
        public string AnalysisName;
        public string AnalysisType;
        public TrmParameters TrmMeasurement;
    }
}
