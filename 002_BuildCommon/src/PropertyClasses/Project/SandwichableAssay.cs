/*
 * Holds the shared settings of assays that can run in a sandwich layout: interaction mode,
 * kinetics with enforced limits, kit choices and association fluidics. The constructor loads
 * default kinetics through InitializeKineticsParameters, which also sets the limits and subscribes
 * the abstract ReactToPropertyChanged, so a derived class reacts to kinetics changes.
 * SetCaptureParameters reads SelectedKit and SelectedConcentrationLigand and fills in sample
 * names, kinetics, the ligand concentration list from GetCaptureKitConcentrations, and association
 * volume, flow and time. UpdateLegend picks legend samples by sample type id from the mode, the
 * kit and the extra-buffer flag. Clone copies the assay through binary serialization and then
 * rewires the kinetics.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Build.Common.PropertyClasses.Project.TriangularData;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;


namespace Build.Common.PropertyClasses.Project
{
  [Serializable] 
	public abstract class SandwichableAssay
    : Assay
	{
	  /// <summary>
	  /// Read by UpdateLegend, where only Primary and Secondary select legend samples; any other
	  /// value leaves the legend as it was.
	  /// </summary>
	  public InteractionMode InteractionMode;

    /// <summary>
    /// When true, SetCaptureParameters skips names, molecular weight, kinetics and the
    /// concentration list, and sets only the association volume, flow and time.
    /// </summary>
    public bool OnlyFluidicParameters;

    private bool _addExtraBufferAssociation;
    private string _hisTagConcentration;
    private ObservableCollection<string> _kitCollection;

    /// <summary>
    /// Created by InitializeKineticsParameters(true). If a derived class replaces it through the
    /// protected setter, InitializeKineticsParameters(false) reapplies the limits and the change
    /// handler to the new instance.
    /// </summary>
    public KineticsParameters AssayKineticsParameters { get; protected set; }

    /// <summary>
    /// The kits that can be chosen for the assay.
    /// </summary>
    public ObservableCollection<string> KitCollection
    {
      get { return _kitCollection; }
      set
      {
        if (value != _kitCollection)
        {
          _kitCollection = value;
          OnPropertyChanged("KitCollection");
        }
      }
    }

    /// <summary>
    /// Not created in this class. A derived class must assign it before AssociationFlow or
    /// SetCaptureParameters is used, or those members throw a NullReferenceException.
    /// </summary>
    public FluidicParameters AssociationFluidicParameters { get; protected set; }

    public SandwichableAssay()
    {
      _addExtraBufferAssociation = false;

      _hisTagConcentration = "200";
      _kitCollection = new ObservableCollection<string>();

      InitializeKineticsParameters(true);
    }

    /// <summary>
    /// With optimizeParameters true, this replaces AssayKineticsParameters with defaults. Since
    /// 10e-11 is 1e-10, the dissociation constant starts at 5e-10, and the on-rate starts at 6 *
    /// 10e+5 = 6e6. With false, the existing instance is kept, so it must not be null. In both
    /// cases it then sets the limits (10e-16 is 1e-15 and 10e8 is 1e9) and subscribes
    /// ReactToPropertyChanged.
    /// </summary>
    protected void InitializeKineticsParameters(bool optimizeParameters)
    {
      if (optimizeParameters)
      {
        AssayKineticsParameters = new KineticsParameters()
        {
          DissociationConstant = 5 * 10e-11,
          OnRate = 6 * 10e+5
        };
      }

      AssayKineticsParameters.SetLimitsDissociationConstant(10e-16, 0.01);
      AssayKineticsParameters.SetLimitsOnRate(100, 10e8);
      AssayKineticsParameters.SetLimitsOffRate(0.0000001, 1);
      // Set after the limits, so any later assignment outside them throws. The dissociation
      // constants and on-rates in SetCaptureParameters all lie inside these ranges.
      AssayKineticsParameters.ThrowExceptionUponLimitViolation = true;


      AssayKineticsParameters.PropertyChanged += ReactToPropertyChanged;
    }

    /// <summary>
    /// Rebuilds VialParametersForLegend as a new collection filtered from SampleList by sample type
    /// id, keeping SampleList order. Primary mode uses id 5 for the "Conjugate Hybridization" kit
    /// and id 7 for any other kit, while Secondary uses id 5. With AddExtraBufferAssociation on, id
    /// 6 is added to the same filter, so Primary with another kit keeps ids 7 and 6.
    /// </summary>
    public void UpdateLegend()
    {
      if (!AddExtraBufferAssociation)
      {
        if (InteractionMode == InteractionMode.Primary)
        {
          if (SelectedKit == "Conjugate Hybridization")
          {
            VialParametersForLegend = new ObservableCollection<Build.Common.PropertyClasses.Project.SampleClasses.AssaySample>(SampleList.Where(x => x.Type.Id == 5));
          }
          else
          {
            VialParametersForLegend = new ObservableCollection<Build.Common.PropertyClasses.Project.SampleClasses.AssaySample>(SampleList.Where(x => x.Type.Id == 7));
          }
        }
        else if (InteractionMode == InteractionMode.Secondary)
        {
          VialParametersForLegend = new ObservableCollection<Build.Common.PropertyClasses.Project.SampleClasses.AssaySample>(SampleList.Where(x => x.Type.Id == 5));
        }
      }
      else if (AddExtraBufferAssociation)
      {
        if (InteractionMode == InteractionMode.Primary)
        {
          if (SelectedKit == "Conjugate Hybridization")
          {
            VialParametersForLegend = new ObservableCollection<Build.Common.PropertyClasses.Project.SampleClasses.AssaySample>(SampleList.Where(x => x.Type.Id == 5 || x.Type.Id == 6));
          }
          else
          {
            VialParametersForLegend = new ObservableCollection<Build.Common.PropertyClasses.Project.SampleClasses.AssaySample>(SampleList.Where(x => x.Type.Id == 7 || x.Type.Id == 6));
          }
        }
        else if (InteractionMode == InteractionMode.Secondary)
        {
          VialParametersForLegend = new ObservableCollection<Build.Common.PropertyClasses.Project.SampleClasses.AssaySample>(SampleList.Where(x => x.Type.Id == 5 || x.Type.Id == 6));
        }
      }
    }

    /// <summary>
    /// Works out a total volume, then formats two values as invariant-culture text such as
    /// "3.9E-12". aos is vol / 1e6 * concentration. mass is that value times 1000 times the analyte
    /// molecular weight of selectedAssay, not of this assay.
    /// </summary>
    protected void CalculateAosMassForAnalytes(Assay selectedAssay, bool isSandwich, bool isPrimaryKinetic, double volume, bool isAutosampler48, int samplesCount, out string aos, out string mass, double concentration)
    {
      double vol = volume;

      // Only a sandwich, primary-kinetic run with samples scales by count. For example, 3 samples
      // of 100 without isAutosampler48 give 3*100 + 15 + 3*25 = 390. A count of zero falls through
      // to the single-volume branch, which adds 15 + 25.
      if (isSandwich && isPrimaryKinetic && (samplesCount != 0))
      {
        if (isAutosampler48)
        {
          // A volume of exactly 1265 still takes the smaller 15 offset; only larger volumes add
          // 1500.
          if (volume <= 1265)
          {
            vol = (samplesCount * volume) + 15 + (samplesCount * 25);
          }
          else if (volume > 1265)
          {
            vol = (samplesCount * volume) + 1500 + (samplesCount * 25);
          }
        }
        else
        {
          vol = (samplesCount * volume) + 15 + (samplesCount * 25);
        }
      }
      else
      {
        if (isAutosampler48)
        {
          if (volume <= 1265)
          {
            vol = (volume + 15) + 25;
          }
          else if (volume > 1265)
          {
            vol = (volume + 1500) + 25;
          }
        }
        else
        {
          vol = (volume + 15) + 25;
        }
      }

      // With vol 390 and concentration 1e-8, aos is 3.9e-4 * 1e-8, written as "3.9E-12".
      aos = ((vol / 1e+6) * concentration).ToString("0.0E+00", CultureInfo.InvariantCulture);
      mass = (((vol / 1e+6) * concentration) * 1000 * selectedAssay.MolecularWeightAnalyte).ToString("0.0E+00", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Acts on the assay passed in, not on this instance: it sets that assay's mode from
    /// isPrimaryKinetic and then rebuilds that assay's legend.
    /// </summary>
    public void UpdateLegend(SandwichableAssay assay, bool isPrimaryKinetic)
    {
      assay.InteractionMode = isPrimaryKinetic ? InteractionMode.Primary : InteractionMode.Secondary;
      assay.UpdateLegend();
    }

    public double AssociationFlow
    {
      get { return AssociationFluidicParameters.Flow; }
      set
      {
        // Unlike the other setters here, this raises a change notification on every write, even
        // when the value is unchanged.
        AssociationFluidicParameters.Flow = value;
        OnPropertyChanged("AssociationFlow");
      }
    }

    /// <summary>
    /// The ligand concentrations that the named capture kit (SelectedKit) offers; null for any
    /// other kit.
    /// </summary>
    public ObservableCollection<ConcentrationData> GetCaptureKitConcentrations()
    {
      string[] concentrations;
      // The Biotin-tag and Streptavidin-tag kits share one list. Each call returns a new
      // collection of three ConcentrationData items with " nM" appended to the text, so "12.5"
      // becomes "12.5 nM" and ConcentrationData parses it into a value in M.
      switch (SelectedKit)
      {
        case "Capture: His-tag": concentrations = new[] { "100", "200", "500" }; break;
        case "Capture: Biotin-tag":
        case "Capture: Streptavidin-tag": concentrations = new[] { "12.5", "50", "200" }; break;
        case "Capture: GFP": concentrations = new[] { "1.25", "2.5", "5" }; break;
        case "Capture: GST": concentrations = new[] { "250", "500", "1000" }; break;
        default: return null;
      }
      return new ObservableCollection<ConcentrationData>(concentrations.Select(x => new ConcentrationData { ConcentrationWithUnit = x + " nM" }));
    }

      // set fluidic parameters for capture assay
    public void SetCaptureParameters()
    {
      // Reset to "200" on every call, whatever kit is selected.
      HisTagConcentration = "200";

      // Each kit block has the same shape. Unless OnlyFluidicParameters is set, it first sets
      // names, ligand molecular weight, kinetics and the kit's concentration list. It then picks
      // association volume, flow and time by exact match of SelectedConcentrationLigand against
      // that kit's three values. In every row volume equals flow times time, for example 70 = 10 *
      // 7 and 40 = 20 * 2. A concentration outside the three, or a kit not named here, leaves the
      // fluidic values unchanged.
      if (SelectedKit == "Capture: His-tag")
      {
        if (!OnlyFluidicParameters)
        {
          AnalyteSampleName = "His-tagged protein";
          // The ligand name comes from replacing "-Conjugate" in the chip's default ligand; if
          // that text is absent, the default ligand is used unchanged.
          LigandSampleName = MyProjectSettings.SelectedChip.DefaultLigand.Replace("-Conjugate", "-NTA");
          MolecularWeightLigand = 1.0;

          // These assignments are checked against the limits set in InitializeKineticsParameters,
          // and with exceptions turned on, a value outside them throws.
          AssayKineticsParameters.DissociationConstant = 0.000000002; //2e-9M
          AssayKineticsParameters.OnRate = 500000;

          ConcentrationLigandCollection = GetCaptureKitConcentrations();
        }

        if (SelectedConcentrationLigand == 100)
        {
          AssociationFluidicParameters.Volume = 70;
          // Goes through AssociationFlow, so a change notification is raised; volume and time are
          // written straight to the fluidic parameters without one.
          AssociationFlow = 10;
          AssociationFluidicParameters.Time = 7;
        }
        else if (SelectedConcentrationLigand == 200)
        {
          AssociationFluidicParameters.Volume = 70;
          AssociationFlow = 20;
          AssociationFluidicParameters.Time = 3.5;
        }
        else if (SelectedConcentrationLigand == 500)
        {
          AssociationFluidicParameters.Volume = 40;
          AssociationFlow = 20;
          AssociationFluidicParameters.Time = 2;
        }
      }
      else if (SelectedKit == "Capture: Biotin-tag")
      {

        if (!OnlyFluidicParameters)
        {
          AnalyteSampleName = "Biotin-tagged protein";
          LigandSampleName = MyProjectSettings.SelectedChip.DefaultLigand.Replace("-Conjugate", "-Streptavidin");
          MolecularWeightLigand = 52.8;

          AssayKineticsParameters.DissociationConstant = 0.0000000000001; // 1e-13
          AssayKineticsParameters.OnRate = 10000000;

          ConcentrationLigandCollection = GetCaptureKitConcentrations();
        }

        if (SelectedConcentrationLigand == 12.5)
        {
          AssociationFluidicParameters.Volume = 50;
          AssociationFlow = 20;
          AssociationFluidicParameters.Time = 2.5;
        }
        else if (SelectedConcentrationLigand == 50)
        {
          AssociationFluidicParameters.Volume = 35;
          AssociationFlow = 20;
          AssociationFluidicParameters.Time = 1.75;
        }
        else if (SelectedConcentrationLigand == 200)
        {
          AssociationFluidicParameters.Volume = 20;
          AssociationFlow = 20;
          AssociationFluidicParameters.Time = 1;
        }
      }
      else if (SelectedKit == "Capture: Streptavidin-tag")
      { 
        // Uses the same fluidic table and kinetics as the Biotin-tag kit; only the names, the
        // ligand suffix and the molecular weight differ.
        if (!OnlyFluidicParameters)
        {
          AnalyteSampleName = "Streptavidin-tagged protein";
          LigandSampleName = MyProjectSettings.SelectedChip.DefaultLigand.Replace("-Conjugate", "-Biotin");
          MolecularWeightLigand = 0.244;

          AssayKineticsParameters.DissociationConstant = 0.0000000000001; // 1e-13
          AssayKineticsParameters.OnRate = 10000000;

          ConcentrationLigandCollection = GetCaptureKitConcentrations();
        }

        if (SelectedConcentrationLigand == 12.5)
        {
          AssociationFluidicParameters.Volume = 50;
          AssociationFlow = 20;
          AssociationFluidicParameters.Time = 2.5;
        }
        else if (SelectedConcentrationLigand == 50)
        {
          AssociationFluidicParameters.Volume = 35;
          AssociationFlow = 20;
          AssociationFluidicParameters.Time = 1.75;
        }
        else if (SelectedConcentrationLigand == 200)
        {
          AssociationFluidicParameters.Volume = 20;
          AssociationFlow = 20;
          AssociationFluidicParameters.Time = 1;
        }
      }
      else if (SelectedKit == "Capture: GFP")
      {

        if (!OnlyFluidicParameters)
        {
          AnalyteSampleName = "GFP-tagged protein";
          LigandSampleName = MyProjectSettings.SelectedChip.DefaultLigand.Replace("-Conjugate", "-antiGFP");
          MolecularWeightLigand = 14;

          AssayKineticsParameters.DissociationConstant = 0.0000000000011; //1.1e-12
          AssayKineticsParameters.OnRate = 27000000; //2.7e7

          ConcentrationLigandCollection = GetCaptureKitConcentrations();
        }

        if (SelectedConcentrationLigand == 1.25)
        {
          AssociationFluidicParameters.Volume = 15;
          AssociationFlow = 5;
          AssociationFluidicParameters.Time = 3;
        }
        else if (SelectedConcentrationLigand == 2.5)
        {
          AssociationFluidicParameters.Volume = 10;
          AssociationFlow = 5;
          AssociationFluidicParameters.Time = 2;
        }
        else if (SelectedConcentrationLigand == 5)
        {
          AssociationFluidicParameters.Volume = 5;
          AssociationFlow = 5;
          AssociationFluidicParameters.Time = 1;
        }
      }
      else if (SelectedKit == "Capture: GST")
      {

        if (!OnlyFluidicParameters)
        {
          AnalyteSampleName = "GST-tagged protein";
          LigandSampleName = MyProjectSettings.SelectedChip.DefaultLigand.Replace("-Conjugate", "-antiGST");
          MolecularWeightLigand = 14;

          AssayKineticsParameters.DissociationConstant = 0.0000000062; //6.2e-9
          AssayKineticsParameters.OnRate = 58000; //5.8e4

          ConcentrationLigandCollection = GetCaptureKitConcentrations();
        }

        if (SelectedConcentrationLigand == 250)
        {
          AssociationFluidicParameters.Volume = 40;
          AssociationFlow = 5;
          AssociationFluidicParameters.Time = 8;
        }
        else if (SelectedConcentrationLigand == 500)
        {
          AssociationFluidicParameters.Volume = 20;
          AssociationFlow = 5;
          AssociationFluidicParameters.Time = 4;
        }
        else if (SelectedConcentrationLigand == 1000)
        {
          AssociationFluidicParameters.Volume = 10;
          AssociationFlow = 5;
          AssociationFluidicParameters.Time = 2;
        }
      }
    }

    // Capture, His-tagged Protein
    public string HisTagConcentration
    {
      get { return _hisTagConcentration; }
      set
      {
        // Kept as text, not as a number. SetCaptureParameters resets it to "200", the same value
        // the constructor gives.
        if (value != _hisTagConcentration)
        {
          _hisTagConcentration = value;
          OnPropertyChanged("HisTagConcentration");
        }
      }
    }

    /// <summary>
    /// Read by UpdateLegend to add id 6 samples; changing it raises a notification but does not
    /// rebuild the legend.
    /// </summary>
    public bool AddExtraBufferAssociation
    {
      get { return _addExtraBufferAssociation; }
      set
      {
        if (_addExtraBufferAssociation != value)
        {
          _addExtraBufferAssociation = value;
          OnPropertyChanged("AddExtraBufferAssociation");
        }
      }
    }

    /// <summary>
    /// Makes a deep copy by a BinaryFormatter round trip, so every object reachable from this assay
    /// must be [Serializable]. The cast gives null if the result is not a SandwichableAssay.
    /// </summary>
    public object Clone()
    {
      using (var ms = new MemoryStream())
      {
        var formatter = new BinaryFormatter();
        formatter.Serialize(ms, this);
        ms.Position = 0;
        var clone = formatter.Deserialize(ms) as SandwichableAssay;

        if (clone != null)
        {
          // Keeps the cloned kinetic values and reapplies the limits and the change handler.
          clone.InitializeKineticsParameters(false);
        }

        return clone;
      }
    }

    /// <summary>
    /// Called for PropertyChanged events from AssayKineticsParameters once
    /// InitializeKineticsParameters has subscribed it; each derived class decides the reaction.
    /// </summary>
    protected abstract void ReactToPropertyChanged(object sender, PropertyChangedEventArgs e);
	}
  /// <summary>
  /// A serializable pair of an assay name and its volume, both kept as text.
  /// </summary>
  [Serializable] 
  public class VolumeConsumptionItem
  {
    public string AssayName { get; set; }
    public string Volume { get; set; }
  }
}
