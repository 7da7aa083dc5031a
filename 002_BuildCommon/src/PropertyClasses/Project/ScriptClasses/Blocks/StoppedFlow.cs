/*
 * Builds the XML script element for a stopped-flow analysis: a temperature-set step, an optional
 * VRM calibration step, then the TRM measurement step. The constructor gives the block its own
 * copy of the global VRM template. Before emitting XML or estimating time, CreateScript and
 * SetSampleConsumptionValues both fill the TRM ligands and then rebuild the VRM ligand, reference,
 * electrode and power settings from TRM. Calibration is added when WithCalibration is set or when
 * WithCalibrationFunc says the buffer needs it.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using Build.Common;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    [System.Serializable]
    public class StoppedFlow : AnalysisBlock
    {
        /// <summary>
        /// Used as the "name" attribute of the outer element that CreateScript returns.
        /// </summary>
        public string ClassName = "Stopped Flow";

        /// <summary>
        /// The VRM template is copied rather than referenced, so later edits to this block's VRM
        /// lists and powers never reach GlobalParameters.VrmParametersTemplate, which the power
        /// loops still read as the source of non-zero powers.
        /// </summary>
        public StoppedFlow()
        {
            WithCalibration = false;
            AnalysisName = "Stopped Flow";
            AnalysisType = "Other";
            VrmMeasParameters = GetVrmParameterCopy(GlobalParameters.VrmParametersTemplate);
        }

        public bool WithCalibration;

        public double Temperature;

        public TrmParameters TrmMeasParameters;

        /// <summary>
        /// Not set from outside: it is created in the constructor and its lists are overwritten
        /// from TrmMeasParameters on every CreateScript or SetSampleConsumptionValues call.
        /// </summary>
        VrmParameters VrmMeasParameters;

        public BufferClass RunningBuffer;

        public override XElement CreateScript()
        {
            //insert correct ligands in trm parameters
            GlobalParameters.SetLigandsInTrm(TrmMeasParameters);

            // New lists are built so VRM and TRM hold separate instances; changing one block's
            // list later does not alter the other.
            VrmMeasParameters.Color1LigandList = new List<string>(TrmMeasParameters.Color1LigandList);
            VrmMeasParameters.Color2LigandList = new List<string>(TrmMeasParameters.Color2LigandList);
            VrmMeasParameters.ObserveElectrodeList = new List<bool>(TrmMeasParameters.ObserveElectrodeList);

            VrmMeasParameters.Color1ReferenceList = new List<string>(TrmMeasParameters.Color1ReferenceList);
            VrmMeasParameters.Color2ReferenceList = new List<string>(TrmMeasParameters.Color2ReferenceList);

            // Indexes the VRM power list by the TRM count, so VRM ExcitationPower must hold at
            // least as many entries as TRM's. A channel switched off in TRM is also switched off
            // for calibration; non-zero powers take the VRM template value.
            for (int i = 0; i < TrmMeasParameters.ExcitationPower.Count; i++)
            {
                if (TrmMeasParameters.ExcitationPower[i] == 0) VrmMeasParameters.ExcitationPower[i] = 0;
                else VrmMeasParameters.ExcitationPower[i] = GlobalParameters.VrmParametersTemplate.ExcitationPower[i];
            }

            // The parent is created before its children, and each child takes the next name from
            // GetNextSequentialNodeName, so the names follow the order of these calls.
            XElement stoppedFlow = new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", ClassName), ScriptMethods.GetAnalysisParametersAsXElement(AnalysisName, AnalysisType));
            stoppedFlow.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Set Temperature to " + Temperature + "&#176;C"), ScriptMethods.GetTempRampParamsAsXElement(Temperature.ToString(), "100", true, "1")));
            // The calibration child appears only in this branch, so the script holds either three
            // or two steps under the analysis parameters.
            if (WithCalibration || WithCalibrationFunc(TrmMeasParameters))
                stoppedFlow.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Calibration"), ScriptMethods.GetVrmMeasurementsParamsAsXElement(VrmMeasParameters)));
            stoppedFlow.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", AnalysisName), ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmMeasParameters)));

            return stoppedFlow;
        }

        /// <summary>
        /// True only when RunningBuffer is named "X40" and the TRM measurement is not static; it
        /// reads RunningBuffer, so that field must be set whenever WithCalibration is false.
        /// </summary>
        bool WithCalibrationFunc(TrmParameters trmParameters)
        {
            return (RunningBuffer.Name == "X40" && !trmParameters.IsStatic) ? true : false;
        }
        public override void CreateScriptInstances()
        {
        }

        public override void SetSampleConsumptionValues()
        {
            // Without TRM parameters nothing is synced and TimeConsumption keeps its previous
            // value.
            if (TrmMeasParameters != null)
            {
                //insert correct ligands in trm parameters
                GlobalParameters.SetLigandsInTrm(TrmMeasParameters);

                VrmMeasParameters.Color1LigandList = new List<string>(TrmMeasParameters.Color1LigandList);
                VrmMeasParameters.Color2LigandList = new List<string>(TrmMeasParameters.Color2LigandList);
                VrmMeasParameters.ObserveElectrodeList = new List<bool>(TrmMeasParameters.ObserveElectrodeList);

                VrmMeasParameters.Color1ReferenceList = new List<string>(TrmMeasParameters.Color1ReferenceList);
                VrmMeasParameters.Color2ReferenceList = new List<string>(TrmMeasParameters.Color2ReferenceList);

                for (int i = 0; i < TrmMeasParameters.ExcitationPower.Count; i++)
                {
                    if (TrmMeasParameters.ExcitationPower[i] == 0) VrmMeasParameters.ExcitationPower[i] = 0;
                    else VrmMeasParameters.ExcitationPower[i] = GlobalParameters.VrmParametersTemplate.ExcitationPower[i];
                }

                // Each observed electrode costs 30, plus 60 per electrode with calibration or a
                // flat 8 without; for example, if NumberOfElectrodes returns 3, that gives 90 + 8
                // = 98 without calibration and 90 + 180 = 270 with it.
                TimeConsumption = 30 * ScriptMethods.NumberOfElectrodes(TrmMeasParameters.ObserveElectrodeList) + ((WithCalibration || WithCalibrationFunc(TrmMeasParameters)) ? 60 * ScriptMethods.NumberOfElectrodes(TrmMeasParameters.ObserveElectrodeList) : 8);
            }
        }

        /// <summary>
        /// Scalar settings are assigned and every list is rebuilt, so the copy's lists can be
        /// edited without touching the source.
        /// </summary>
        VrmParameters GetVrmParameterCopy(VrmParameters vrmParameters)
        {
            return new VrmParameters()
            {
                AutoIntegrationTime = vrmParameters.AutoIntegrationTime,
                BindingType = vrmParameters.BindingType,
                TimeTags = new List<int>(vrmParameters.TimeTags),

                AutoExcitationPower = vrmParameters.AutoExcitationPower,
                Repositioning = vrmParameters.Repositioning,
                StoppingMode = vrmParameters.StoppingMode,
                StoppingValue = vrmParameters.StoppingValue,
                ParametersFromVr = vrmParameters.ParametersFromVr,
                BackgroundMeasurement = vrmParameters.BackgroundMeasurement,
                ObserveElectrodeList = new List<bool>(vrmParameters.ObserveElectrodeList),

                Task = vrmParameters.Task,
                ItemFolded = vrmParameters.ItemFolded,

                Color1LigandList = new List<string>(vrmParameters.Color1LigandList),
                Color2LigandList = new List<string>(vrmParameters.Color2LigandList),

                Color1ReferenceList = new List<string>(vrmParameters.Color1ReferenceList),
                Color2ReferenceList = new List<string>(vrmParameters.Color2ReferenceList),
                ExcitationPower = new List<double>(vrmParameters.ExcitationPower)
            };
        }
    } 
}
