/*
 * Configures a Standby script from this assay and the project settings, lets the script build its
 * samples, then links those samples back to the assay. Samples of type id 4 are cloned, tagged
 * with this assay and placed at the front of SampleList in place of its old id 4 entries. The
 * script's other samples are tagged but not added to SampleList. IsRegeneration is another name
 * for IsResetSurface, and Clone copies through binary serialization while sharing the original's
 * ProjectContainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.PropertyClasses.Project.ScriptClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.ScriptClasses.Tools;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.PropertyClasses.Project.Vent
{
  [Serializable]
  public class VentAssay : Assay
  {
    private bool _isPassivateSurface;
    private bool _isResetSurface;

    /// <summary>
    /// Runs the parameterless constructor first, so the flags and the script are set before
    /// Project.
    /// </summary>
    public VentAssay(ProjectContainer project)
      : this()
    {
      Project = project;
    }

    public VentAssay()
    {
      _isPassivateSurface = true;
      _isResetSurface = true;

      _scriptClass = new Standby();
    }

    public void SetSampleConsumptionValues()
    {
      // ScriptClass must hold a Standby, as the constructor creates; any other type makes this
      // cast throw.
      var scriptClass = (Standby) ScriptClass;
      // A LED mode whose text contains "Ref" (case-sensitive) gives "100"; anything else gives
      // "0".
      scriptClass.UseControlAs = MyProjectSettings.SelectGreenLedMode.Contains("Ref") ? "100" : "0";
      scriptClass.UseTargetAs = MyProjectSettings.SelectRedLedMode.Contains("Ref") ? "100" : "0";

      scriptClass.Name = Name;
      scriptClass.Type = Type.ToString();
      // The first sample of type id 4, or null when SampleList has none.
      scriptClass.Ligand = SampleList.FirstOrDefault(x => ((AssaySample)x).Type.Id == 4);
      scriptClass.WithReset = IsResetSurface;
      scriptClass.WithStatus = IsPassivateSurface;

      scriptClass.TrmFunctionalizationParameters = GetTrmParameterCopy(GlobalParameters.TrmFunctionalizationParameters(true), false);
      scriptClass.TrmPassivationParameters = GetTrmParameterCopy(GlobalParameters.TrmPassivationParameters, false);
      scriptClass.TrmFunctionalizationParameters.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1.0, 1.0);
      scriptClass.TrmPassivationParameters.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1.0, 1.0);

      // Cleared before the script regenerates, so the list afterwards holds only what these two
      // calls add.
      scriptClass.Samples.Clear();
      scriptClass.CreateScriptInstances();
      scriptClass.SetSampleConsumptionValues();

      // link the script samples to this assay
      var scriptSampleList = new List<AssaySample>();
      var scriptSamples1 = scriptClass.Samples.Where(x => x.Type.Id == 4);
      foreach (var sample in scriptSamples1)
      {
        scriptSampleList.Add(sample.Clone() as AssaySample);
        scriptSampleList.Last().SourceAssay = this;
      }
      var scriptSamples2 = scriptClass.Samples.Where(x => (x.Type.Id != 4)).ToList();
      foreach (var aSample in scriptSamples2)
      {
        aSample.SourceAssay = this;
      }

      SampleList = new System.Collections.ObjectModel.ObservableCollection<AssaySample>(
        SampleList.Where(x => (x.Type.Id != 4)).ToList());
      // Each clone is inserted at index 0, so their order flips: script clones A then B leave
      // SampleList starting with B, A.
      foreach(var aSample in scriptSampleList)
      {
        SampleList.Insert(0, aSample);
      }


      // Rebuilt from the clones followed by the other samples, so the script and SampleList share
      // the same id 4 instances.
      scriptClass.Samples.Clear();
      scriptClass.Samples.AddRange(scriptSampleList);
      scriptClass.Samples.AddRange(scriptSamples2);
    }

    public bool IsPassivateSurface
    {
      get { return _isPassivateSurface; }

      set
      {
        if (_isPassivateSurface != value)
        {
          _isPassivateSurface = value;
          OnPropertyChanged("IsPassivateSurface");
        }
      }
    }

    public bool IsResetSurface
    {
      get { return _isResetSurface; }

      set
      {
        if (_isResetSurface != value)
        {
          _isResetSurface = value;
          OnPropertyChanged("IsResetSurface");
        }
      }
    }

    /// <summary>
    /// Whatever deserialization gives for Project, the clone is pointed at this assay's
    /// ProjectContainer, so both assays share one project.
    /// </summary>
    public object Clone()
    {
      using (var ms = new MemoryStream())
      {
        var formatter = new BinaryFormatter();
        formatter.Serialize(ms, this);
        ms.Position = 0;
        var clone = formatter.Deserialize(ms) as VentAssay;

        if (clone != null)
        {
          clone.Project = Project;
        }

        return clone;
      }
    }

    /// <summary>
    /// Notifications for changes made through this property go out under IsResetSurface only.
    /// </summary>
    public bool IsRegeneration
    {
      get { return IsResetSurface; }
      set { IsResetSurface = value; }
    }
  }
}
