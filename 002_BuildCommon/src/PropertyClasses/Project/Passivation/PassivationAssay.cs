/*
 * Configures a passivation assay and copies its settings into a Passivation script object, which
 * then generates its samples. Both flags start true and raise a change notification only when the
 * value actually changes. SetSampleConsumptionValues reads the selected device and the LED modes,
 * so Project and the project settings must be set before it runs. It then rebuilds the script's
 * samples and tags each one with this assay. Clone makes a deep copy through binary serialization
 * and points the copy back at the same project.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.ScriptClasses.Tools;

namespace Build.Common.PropertyClasses.Project.Passivation
{
    /// <summary>
    /// Clone depends on this attribute, because it copies the object graph with BinaryFormatter.
    /// </summary>
    [Serializable]
    public class PassivationAssay : Assay
    {
        private bool _isPassivationXXL;
        private bool _withStatus;

        public PassivationAssay(ProjectContainer project)
            : this()
        {
            Project = project;
        }

        public PassivationAssay()
        {
            _isPassivationXXL = true;
            _scriptClass = new ScriptClasses.Tools.Passivation();
            _withStatus = true;
        }

        /// <summary>
        ///     Property for "with status"-checkbox.
        /// </summary>
        public bool WithStatus
        {
            get => _withStatus;
            set
            {
                if (value != _withStatus)
                {
                    _withStatus = value;
                    OnPropertyChanged("WithStatus");
                }
            }
        }


        /// <summary>
        ///     Property for XXL-checkbox.
        /// </summary>
        public bool IsPassivationXXL
        {
            get => _isPassivationXXL;
            set
            {
                if (value != _isPassivationXXL)
                {
                    _isPassivationXXL = value;
                    OnPropertyChanged("IsPassivationXXL");
                }
            }
        }

        /// <summary>
        ///     Sets the sample consumption values of the passivation script.
        /// </summary>
        public void SetSampleConsumptionValues()
        {
            var passivationParams = (ScriptClasses.Tools.Passivation)ScriptClass;

            // An LED mode whose name contains "Ref" maps to "100" and any other mode maps to "0".
            // The green mode feeds UseControlAs and the red mode feeds UseTargetAs.
            passivationParams.UseControlAs = MyProjectSettings.SelectGreenLedMode.Contains("Ref") ? "100" : "0";

            passivationParams.UseTargetAs = MyProjectSettings.SelectRedLedMode.Contains("Ref") ? "100" : "0";

            passivationParams.Name = Name;
            passivationParams.Type = Type.ToString();
            passivationParams.RunningBuffer = MyProjectSettings.SelectedBuffer;
            passivationParams.TrmPassivationParameters = GetTrmParameterCopy(GlobalParameters.TrmPassivationParameters, false);
            passivationParams.WithStatus = WithStatus;
            // Excitation power is applied after the parameters are assigned, to the parameter
            // object the script now holds. It uses the device's dual-color capability and both LED
            // modes.
            passivationParams.TrmPassivationParameters.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(),
                MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);

            // Samples are cleared before they are created again, so repeated calls do not pile up
            // old instances.
            passivationParams.Samples.Clear();
            passivationParams.CreateScriptInstances();
            passivationParams.SetSampleConsumptionValues();

            // Every generated sample is linked back to this assay as its source.
            foreach (var sample in passivationParams.Samples)
            {
                sample.SourceAssay = this;
            }
        }

        /// <summary>
        ///     Clone the instance of passivation assay.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            var binFormatter = new BinaryFormatter();
            using (var mStream = new MemoryStream())
            {
                binFormatter.Serialize(mStream, this);
                mStream.Position = 0;
                var result = binFormatter.Deserialize(mStream) as PassivationAssay;
                if (result != null)
                {
                    // The deserialized copy is given the same ProjectContainer instance as the
                    // original.
                    result.Project = Project;
                }

                return result;
            }
        }
    }
}
