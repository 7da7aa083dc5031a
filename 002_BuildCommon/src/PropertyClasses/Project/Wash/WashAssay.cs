/*
 * Configures a Rinse script from this assay's needle, channel and running-buffer switches and the
 * project's buffer. It then lets the script build its samples and tags each of them with this
 * assay as source. The solution name is picked from a fixed list of four and defaults to its first
 * entry. Clone copies through binary serialization and shares the original's ProjectContainer.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.ScriptClasses.Tools;


namespace Build.Common.PropertyClasses.Project.Wash
{
  [Serializable]
  public class WashAssay : Assay
  {
    private bool _withNeedle;
    private bool _withChannel;
    private bool _withRunningBuffer;
    private ObservableCollection<string> _solutionCollection;

    public WashAssay()
    {
      // Defaults: needle and channel rinse on, running buffer off.
      _withNeedle = true;
      _withChannel = true;
      _withRunningBuffer = false;

      _solutionCollection = new ObservableCollection<string>
      {
          "X40 (Buffer)",
          "Regeneration solution", 
          "7M Urea solution",
          "Cleaning Solution"
      };

      _scriptClass = new Rinse();
    }


    public void SetSampleConsumptionValues()
    {
      // ScriptClass must be the Rinse created in the constructor; any other type makes this cast
      // throw.
      var scriptClass = (Rinse) ScriptClass;

      scriptClass.UseControlAs = MyProjectSettings.SelectGreenLedMode.Contains("Ref") ? "100" : "0";
      scriptClass.UseTargetAs = MyProjectSettings.SelectRedLedMode.Contains("Ref") ? "100" : "0";
      scriptClass.Name = Name;
      scriptClass.Type = Type.ToString();
      scriptClass.SelectedBuffer = MyProjectSettings.SelectedBuffer;
      scriptClass.WithChannel = WithChannel;
      scriptClass.WithNeedle = WithNeedle;
      scriptClass.WithRunningBuffer = WithRunningBuffer;
      // The first sample of SampleList, or null when it is empty.
      scriptClass.CleaningSolution = (AssaySample)SampleList.FirstOrDefault();

      // Cleared before regeneration, so only samples from these two calls get tagged below.
      scriptClass.Samples.Clear();
      scriptClass.CreateScriptInstances();
      scriptClass.SetSampleConsumptionValues();

      // link the script samples to this assay
      foreach (var aSample in scriptClass.Samples)
      {
        // Unlike in VentAssay, the script samples are not added to SampleList; only their
        // SourceAssay is set.
        aSample.SourceAssay = this;
      }
    }

  public ObservableCollection<string> SolutionCollection
  {
    get { return _solutionCollection; }
    set
    {
      // Compares references, so assigning a new list with the same items still notifies.
      if(value != _solutionCollection)
      {
        _solutionCollection = value;
        OnPropertyChanged("SolutionCollection");
      }
    }
  }

    public bool WithRunningBuffer
    {
      get { return _withRunningBuffer; }
      set
      {
        if (value != _withRunningBuffer)
        {
          _withRunningBuffer = value;
          OnPropertyChanged("WithRunningBuffer");
        }
      }
    }

    public bool WithNeedle
    {
      get { return _withNeedle; }
      set
      {
        if (value != _withNeedle)
        {
          _withNeedle = value;
          OnPropertyChanged("WithNeedle");
        }
      }
    }

    public bool WithChannel
    {
      get { return _withChannel; }
      set
      {
        if (value != _withChannel)
        {
          _withChannel = value;
          OnPropertyChanged("WithChannel");
        }
      }
    }

    public object Clone()
    {
      using (var ms = new MemoryStream())
      {
        var formatter = new BinaryFormatter();
        formatter.Serialize(ms, this);
        ms.Position = 0;
        var clone = formatter.Deserialize(ms) as WashAssay;

        if (clone != null)
        {
          // The clone shares this assay's ProjectContainer rather than any project produced by
          // deserialization.
          clone.Project = Project;
        }

        return clone;
      }
    }

    /// <summary>
    /// Matches the first entry of SolutionCollection; the setter also accepts a value outside that
    /// list.
    /// </summary>
    private string _solutionName = "X40 (Buffer)";

    public string SolutionName
    {
      get { return _solutionName; }
      set
      {
        if (value != _solutionName)
        {
          _solutionName = value;
          OnPropertyChanged("SolutionName");
        }
      }
    }
  }
}
