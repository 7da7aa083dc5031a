/*
 * Serializable public-field counterpart of TrmParameters for VRM steps. Unlike it, ExcitationPower
 * here is a plain field with no clamping, there are no potential, frequency or cycle settings, and
 * Task defaults to "VRM". GlobalParameters.VrmParametersTemplate is one shared preset of this
 * type.
 */
using System;
using System.Collections.Generic;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Parameters
{
    [Serializable]
    public class VrmParameters
    {
        public bool AutoIntegrationTime;

        public string StoppingMode;

        public int StoppingValue;
        public bool BackgroundMeasurement;

        public bool Repositioning;

        public bool ParametersFromVr;

        public bool AutoExcitationPower;

        public string BindingType;

        public List<int> TimeTags = new List<int>();

        public List<bool> ObserveElectrodeList = new List<bool>();

        public List<double> ExcitationPower = new List<double>();

        public bool ItemFolded;

        public string Task = "VRM";

        public List<string> Color1LigandList = new List<string>();

        public List<string> Color2LigandList = new List<string>();

        public List<string> Color1ReferenceList = new List<string>();
        public List<string> Color2ReferenceList = new List<string>();
    }
}
