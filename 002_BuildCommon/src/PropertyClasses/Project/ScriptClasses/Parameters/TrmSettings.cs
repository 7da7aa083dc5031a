/*
 * Holds six TRM setting values as public fields. Clone returns a shallow MemberwiseClone, which
 * gives an independent copy because the fields are only immutable strings and bools.
 */
using System;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Parameters
{
    public class TrmSettings : ICloneable
    {
        public string Vr;
        public string Va;
        public string LedGreen;
        public string LedRed;
        public bool ParametersVr;
        public bool AutoExcPo;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
