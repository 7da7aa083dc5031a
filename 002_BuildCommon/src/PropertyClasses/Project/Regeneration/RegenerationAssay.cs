/*
 * Configures a regeneration assay by filling a Reset script object from the assay and project
 * settings, then rebuilds the script's samples. SetSampleConsumptionValues needs Project and the
 * project settings to be available. After it runs, the type-4 samples in SampleList and in the
 * script's Samples are the same cloned objects, placed first in each list. WithStatus starts true
 * and notifies only on an actual change. Clone deep-copies through binary serialization and
 * reattaches the original project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.ScriptClasses.Tools;

namespace Build.Common.PropertyClasses.Project.Regeneration
{
    [Serializable]
    public class RegenerationAssay : Assay
    {
        private bool _withStatus;

        public RegenerationAssay(ProjectContainer project)
            : this()
        {
            Project = project;
        }


        public RegenerationAssay()
        {
            _withStatus = true;
            _scriptClass = new Reset();
        }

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


        public void SetSampleConsumptionValues()
        {
            var resetParams = (Reset)ScriptClass;
            // Ligand is the first SampleList entry with type id 4, or null when there is none.
            resetParams.Ligand = SampleList.FirstOrDefault(x => x.Type.Id == 4);
            resetParams.UseControlAs = MyProjectSettings.SelectGreenLedMode.Contains("Ref") ? "100" : "0";
            resetParams.UseTargetAs = MyProjectSettings.SelectRedLedMode.Contains("Ref") ? "100" : "0";
            resetParams.Name = Name;
            resetParams.Type = Type.ToString();
            resetParams.RunningBuffer = MyProjectSettings.SelectedBuffer;
            resetParams.TrmFunctionalizationParameters = GetTrmParameterCopy(GlobalParameters.TrmFunctionalizationParameters(false), false);
            resetParams.WithCalibration = false;
            resetParams.WithStatus = WithStatus;
            resetParams.TrmFunctionalizationParameters.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(),
                MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            resetParams.Samples.Clear();
            resetParams.CreateScriptInstances();
            resetParams.SetSampleConsumptionValues();

            // Type-4 samples from the regenerated script are cloned and each clone is tagged with
            // this assay. The other samples are tagged in place further down.
            var ligands = new List<AssaySample>();
            foreach (var ligand in resetParams.Samples.Where(x => x.Type.Id == 4))
            {
                ligands.Add(ligand.Clone() as AssaySample);

                ligands.Last().SourceAssay = this;
            }

            var otherSamples = resetParams.Samples.Where(x => x.Type.Id != 4).ToList();
            foreach (var sample in otherSamples)
            {
                sample.SourceAssay = this;
            }

            // SampleList is replaced by a new collection that keeps only its non-type-4 entries.
            // Anything still holding the old collection instance will not see the changes that
            // follow.
            SampleList = new System.Collections.ObjectModel.ObservableCollection<AssaySample>(SampleList.Where(x => x.Type.Id != 4).ToList());

            // Inserting each clone at index 0 reverses their order. With clones A then B,
            // SampleList starts B, A, while the script's Samples below keep A, B.
            foreach (var lig in ligands)
            {
                SampleList.Insert(0, lig);
            }

            // The script's Samples are rebuilt with the clone objects first, so SampleList and the
            // script refer to the same ligand instances.
            resetParams.Samples.Clear();
            resetParams.Samples.AddRange(ligands);
            resetParams.Samples.AddRange(otherSamples);
        }


        public object Clone()
        {
            var binFormatter = new BinaryFormatter();
            using (var mStream = new MemoryStream())
            {
                binFormatter.Serialize(mStream, this);
                mStream.Position = 0;
                var result = binFormatter.Deserialize(mStream) as RegenerationAssay;
                if (result != null)
                {
                    // The copy shares the original's ProjectContainer instance.
                    result.Project = Project;
                }

                return result;
            }
        }
    }
}
