/*
 * Holds a sizing assay's settings (kit, temperatures, electrode selection, stop-flow excitation
 * power, sample names) and turns them into a configured Sizing script. The constructor seeds
 * defaults and creates the Sizing script object. SetSampleConsumptionValues then reads the
 * electrodes, chip, molecular weights and project settings, fills the script's sample lists and
 * TRM parameter sets, lets the script generate its samples, and merges those back into SampleList.
 * Bindable properties raise change notifications only when the value actually changes. Clone
 * produces a serialized deep copy that shares the same Project.
 */
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Assays;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Build.Common.PropertyClasses.Project.Size
{
    /// <summary>
    /// Must stay serializable because Clone round-trips the whole object through BinaryFormatter,
    /// so every field type reachable from here must be serializable too.
    /// </summary>
    [Serializable]
    public class SizeAssay:Assay
    {
        ObservableCollection<int> _sampleNumberCollection;

        int _selectedSampleNumber;
        System.Windows.GridUnitType _gridHeight;
       

        ObservableCollection<string> _temperatureCollection;
        string _selectedTemperature;
        ObservableCollection<string> _kitCollection;
        string _selectedKit;
        ObservableCollection<string> _temperatureFunctionalizationCollection;
        string _selectedTemperatureFunctionalization;
        bool _isSizing;
        ObservableCollection<SampleSize> _samplesInSize;

        /// <summary>
        /// Stop-flow excitation power is kept as entered text and is parsed to a double only when
        /// the script is built, with a comma accepted as the decimal separator.
        /// </summary>
        string _stopFlowExPoValue;
        /// <summary>
        /// The exact text "Mcps" switches the stop-flow parameter sets to automatic excitation
        /// power.
        /// </summary>
        string _stopFlowExPoUnit;
        /// <summary>
        /// Use this constructor when the script will be built. SetSampleConsumptionValues reads
        /// Project.SelectedDevice, and the parameterless constructor does not assign Project here.
        /// </summary>
        public SizeAssay(ProjectContainer project): this()
        {
            Project = project;
        }
        /// <summary>
        /// Seeds the starting defaults: functionalization at 25°C, sizing on, sample count 1, 25 as
        /// the only assay temperature, the Conjugate Hybridization kit, and electrode 3 as the only
        /// selected electrode.
        /// </summary>
        public SizeAssay() : base()
        {
            _temperatureFunctionalizationCollection = new ObservableCollection<string>() { "25°C", "37°C" };
            _selectedTemperatureFunctionalization = "25°C";
            _isSizing = true;
            _sampleNumberCollection = new ObservableCollection<int>() { 0, 1, 2, 3, 4 };
            _selectedSampleNumber = 1;
            _gridHeight = System.Windows.GridUnitType.Star;
            _temperatureCollection = new ObservableCollection<string>() { "25" };
            _selectedTemperature = "25";
            _kitCollection = new ObservableCollection<string>() { "Conjugate Hybridization", "Capture: His-tag" };
            _selectedKit = "Conjugate Hybridization";

            // The default ligand weight feeds the analyte+ligand sum that picks the association
            // frequency; e.g. with analyte 100 the sum is 120, below the 150 threshold.
            MolecularWeightLigand = 20;
            Electrode1 = new int[2];
            Electrode2 = new int[2];
            // Electrode3's first element is 3, so by default helpList marks the third electrode
            // and displayAllList marks only the third slot.
            Electrode3 = new int[] { 3, 0 };
            Electrode4 = new int[2];
            Electrode5 = new int[2];


            Electrode6 = new int[2];
            // Whatever the base constructor put in ElectrodeNr is discarded, leaving Electrode3 as
            // the only entry.
            ElectrodeNr.Clear();
            ElectrodeNr.Add(Electrode3);
            _samplesInSize = new ObservableCollection<SampleSize>();

            // The default power is 1.8 in Mcps, so automatic excitation power is on when the
            // script is built.
            _stopFlowExPoValue = "1.8";
            _stopFlowExPoUnit = "Mcps";
            // SetSampleConsumptionValues casts ScriptClass back to Sizing. Replacing it with
            // another type makes that cast yield null.
            _scriptClass = new ScriptClasses.Assays.Sizing();
        }
      

        /// <summary>
        /// Builds the Sizing script from the current state and rewrites SampleList. The order
        /// matters: first the script's inputs and TRM parameter sets are filled, then the script
        /// generates its samples. Those samples are then split into regeneration types (ids 4 and
        /// 8, cloned) and the rest, and both SampleList and script.Samples are rebuilt from them.
        /// Requires Project, MyProjectSettings with a selected chip and buffer, and Electrode1..6
        /// arrays with at least two elements.
        /// </summary>
        public void SetSampleConsumptionValues()
        {
            // The cast yields null if ScriptClass is not a Sizing instance, and every later script
            // access would then throw.
            Build.Common.PropertyClasses.Project.ScriptClasses.Assays.Sizing script = ScriptClass as ScriptClasses.Assays.Sizing;
            List<string> lastMeasuredSurface = new List<string>() { "0", "0", "0", "0", "0", "0" };
            List<bool> helpList = new List<bool>() { false, false, false, false, false, false };
            List<bool> displayAllList = new List<bool>() { false, false, false, false, false, false };
            int tempFrequency = 10;
            double tempMolecularWeight = 0;
            lastMeasuredSurface = new List<string>();
            if (Electrode1[0] != 0)
            {
                lastMeasuredSurface.Add(Electrode1[1].ToString());
            }
            else
            {
                if (Electrode1[1] != 0)
                {
                    lastMeasuredSurface.Add("100");
                }
                else
                {
                    lastMeasuredSurface.Add("0");
                }
            }

            if (Electrode2[0] != 0)
            {
                lastMeasuredSurface.Add(Electrode2[1].ToString());
            }
            else
            {
                if (Electrode2[1] != 0)
                {
                    lastMeasuredSurface.Add("100");
                }
                else
                {
                    lastMeasuredSurface.Add("0");
                }
            }

            if (Electrode3[0] != 0)
            {
                lastMeasuredSurface.Add(Electrode3[1].ToString());
            }
            else
            {
                if (Electrode3[1] != 0)
                {
                    lastMeasuredSurface.Add("100");
                }
                else
                {
                    lastMeasuredSurface.Add("0");
                }
            }

            if (Electrode4[0] != 0)
            {
                lastMeasuredSurface.Add(Electrode4[1].ToString());
            }
            else
            {
                if (Electrode4[1] != 0)
                {
                    lastMeasuredSurface.Add("100");
                }
                else
                {
                    lastMeasuredSurface.Add("0");
                }
            }

            if (Electrode5[0] != 0)
            {
                lastMeasuredSurface.Add(Electrode5[1].ToString());
            }
            else
            {
                if (Electrode5[1] != 0)
                {
                    lastMeasuredSurface.Add("100");
                }
                else
                {
                    lastMeasuredSurface.Add("0");
                }
            }

            if (Electrode6[0] != 0)
            {
                lastMeasuredSurface.Add(Electrode6[1].ToString());
            }
            else
            {
                if (Electrode6[1] != 0)
                {
                    lastMeasuredSurface.Add("100");
                }
                else
                {
                    lastMeasuredSurface.Add("0");
                }
            }



            // helpList marks only the electrode given by the highest nonzero first element among
            // the ElectrodeNr entries; e.g. entries {3,0} and {5,2} give max 5, so only the fifth
            // slot is true. If no entry has a nonzero first element, all six slots stay false.
            helpList = new List<bool>() { false, false, false, false, false, false };
            if (ElectrodeNr.Count > 0)
            {
                if (ElectrodeNr.Any(x => x[0] != 0))
                {
                    int max = ElectrodeNr.Where(x => x[0] != 0).Select(y => y[0]).Max();
                    helpList = new List<bool>() { max == 1, max == 2, max == 3, max == 4, max == 5, max == 6 };//sample electrodes
                }
            }

            // Slot k is true when electrode k has a nonzero first element or its second element
            // equals k; e.g. the default Electrode3 {3,0} sets only the third slot.
            displayAllList = new List<bool>() { Electrode1[0] != 0|| Electrode1[1] == 1, Electrode2[0] != 0|| Electrode2[1] == 2,Electrode3[0] != 0|| Electrode3[1] == 3,
                Electrode4[0] != 0|| Electrode4[1] == 4,Electrode5[0] != 0|| Electrode5[1] == 5,Electrode6[0] != 0||  Electrode6[1] == 6 };//display all in trm
            // The association frequency depends on chip family and the combined analyte+ligand
            // weight. The first chip group uses 20 below 150 and 10 otherwise, the second group
            // uses 10 and 5, and any other chip keeps 10.
            tempFrequency = 10;
            tempMolecularWeight = MolecularWeightAnalyte + MolecularWeightLigand;
            if(MyProjectSettings.SelectedChip.SelectedChipName == Common.Enums.ChipName.MPC481 || MyProjectSettings.SelectedChip.SelectedChipName == Common.Enums.ChipName.MPC482 ||
                MyProjectSettings.SelectedChip.SelectedChipName == Common.Enums.ChipName.MPC2482 || MyProjectSettings.SelectedChip.SelectedChipName == Common.Enums.ChipName.ENZ541)
            {
                if (tempMolecularWeight < 150)
                {
                    tempFrequency = 20;
                }
                else if (tempMolecularWeight >= 150)
                {
                    tempFrequency = 10;
                }
            }
            else if (MyProjectSettings.SelectedChip.SelectedChipName == Common.Enums.ChipName.MPC961 || MyProjectSettings.SelectedChip.SelectedChipName == Common.Enums.ChipName.MPC962 ||
                MyProjectSettings.SelectedChip.SelectedChipName == Common.Enums.ChipName.MPC2962 || MyProjectSettings.SelectedChip.SelectedChipName == Common.Enums.ChipName.ENZ801)
            {
                if (tempMolecularWeight < 150)
                {
                    tempFrequency = 10;
                }
                else if (tempMolecularWeight >= 150)
                {
                    tempFrequency = 5;
                }
            }


            // Type ids pick the sample roles: 8 for helper samples and 4 for ligand samples.
            script.HelperSamplesList = SampleList.Where(x => x.Type.Id == 8).ToList();
            script.LigandSamples = SampleList.Where(x => x.Type.Id == 4).ToList();
            // A LED mode containing "Ref" maps to "100"; anything else maps to "0".
            script.UseControlAs = MyProjectSettings.SelectGreenLedMode.Contains("Ref") ? "100" : "0";
            script.UseTargetAs = MyProjectSettings.SelectRedLedMode.Contains("Ref") ? "100" : "0";

            script.Name = Name;



            script.Type = Type.ToString();
            script.RunningBuffer = MyProjectSettings.SelectedBuffer;
            script.SelectedKit = SelectedKit;

            script.SelectedChip = MyProjectSettings.SelectedChip;

            // Measured samples are type id 3 under Conjugate Hybridization and type id 7 under any
            // other kit string. The comparison is exact, so a differently spelled kit name falls
            // into the type-7 case.
            script.SampleList = SampleList.Where(x => SelectedKit == "Conjugate Hybridization" ? x.Type.Id == 3 : x.Type.Id == 7).ToList();


            // Names are taken by position from SamplesInSize, so it must hold at least as many
            // rows as there are type-3 samples, or indexing throws.
            if (SelectedKit == "Conjugate Hybridization")
            {
                for (int i = 0; i < script.SampleList.Count; i++)
                {
                    script.SampleList[i].Name = SamplesInSize[i].Sample;
                }
            }

            // Convert.ToInt32 uses the current culture and throws on non-numeric text; the default
            // "25" gives 25.
            script.Temperature = Convert.ToInt32(SelectedTemperature);
            // Strips the degree suffix before parsing, so "37°C" becomes 37.0. Parsing is
            // invariant, so only a dot works as the decimal point.
            script.FuncTemperature = Convert.ToDouble(SelectedTemperatureFunctionalization.Replace("°C", ""), System.Globalization.CultureInfo.InvariantCulture);
            script.WithSizing = IsSizing;
            script.WithCalibrationForSizing = false;
            script.WithCalibrationForLigands = false;

            // Each parameter set comes from a GlobalParameters template through
            // GetTrmParameterCopy and is adjusted below; only the sizing status set passes
            // IsSizing as the second argument.
            script.TrmParametersForRegenerationNta = GetTrmParameterCopy(GlobalParameters.TrmParametersForRegenerationNta, false);


            script.TrmFunctionalizationParametersForAssociationNta = GetTrmParameterCopy(GlobalParameters.TrmFunctionalizationParametersForAssociationNta, false);
            script.TrmFunctionalizationParametersForSizing = GetTrmParameterCopy(GlobalParameters.TrmFunctionalizationParameters(false), false);
            script.TrmStatusParametersForSizing = GetTrmParameterCopy(GlobalParameters.TrmStatusParametersForSizing, IsSizing);
            script.TrmFunctionalizationParametersForLigands = GetTrmParameterCopy(GlobalParameters.TrmFunctionalizationParameters(false), false);


            script.TrmParametersForRegenerationNta.StoppingValue = 0;
            script.TrmParametersForRegenerationNta.ObserveElectrodeList = helpList;
            script.TrmFunctionalizationParametersForAssociationNta.ObserveElectrodeList = helpList;
            script.TrmFunctionalizationParametersForAssociationNta.Frequency = tempFrequency;
            script.TrmFunctionalizationParametersForSizing.ObserveElectrodeList = helpList;
            // Stop-flow excitation is automatic only for the exact unit "Mcps", and VR parameters
            // are used only for buffers of type "X40".
            script.TrmStatusParametersForSizing.AutoExcitationPower = StopFlowExPoUnit == "Mcps";
            script.TrmStatusParametersForSizing.ParametersFromVr = MyProjectSettings.SelectedBuffer.Type == "X40";
            script.TrmStatusParametersForSizing.ObserveElectrodeList = displayAllList;
            script.TrmFunctionalizationParametersForLigands.ObserveElectrodeList = helpList;
            // When sizing, the ligand status set is derived from the sizing status set. It must
            // therefore come after the lines that configure that set, and it inherits their flags
            // and observe list. Otherwise it starts from the stop-flow template and gets the same
            // three settings explicitly below.
            script.TrmStatusParametersForLigands = IsSizing ? GetTrmParameterCopy(script.TrmStatusParametersForSizing, false) : GetTrmParameterCopy(GlobalParameters.TrmStopFlowParameters(false), false);
            if (!IsSizing)
            {
                script.TrmStatusParametersForLigands.AutoExcitationPower = StopFlowExPoUnit == "Mcps";
                script.TrmStatusParametersForLigands.ParametersFromVr = MyProjectSettings.SelectedBuffer.Type == "X40";
                script.TrmStatusParametersForLigands.ObserveElectrodeList = displayAllList;
            }



            // Stop-flow sets get the user's excitation power for both LED arguments, with any
            // comma turned into a dot first so "1,8" parses as 1.8. All other sets get 1 and 1.
            // Project.SelectedDevice must be set by this point.
            script.TrmParametersForRegenerationNta.SetExcitationPowerValue(this.Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            script.TrmFunctionalizationParametersForAssociationNta.SetExcitationPowerValue(this.Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            script.TrmFunctionalizationParametersForSizing.SetExcitationPowerValue(this.Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            script.TrmStatusParametersForSizing.SetExcitationPowerValue(this.Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture));
            script.TrmFunctionalizationParametersForLigands.SetExcitationPowerValue(this.Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            script.TrmStatusParametersForLigands.SetExcitationPowerValue(this.Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture));



            // Clearing before CreateScriptInstances makes the script generate its samples from the
            // inputs set above, not on top of an earlier run.
            script.Samples.Clear();
            script.CreateScriptInstances();
            script.SetSampleConsumptionValues();

            List<AssaySample> regenerationSamples = new List<AssaySample>();
            // Regeneration-type samples are cloned before being tagged with this assay as their
            // source. The remaining samples are tagged in place.
            foreach (var item in script.Samples.Where(x => x.Type.Id == 4 || x.Type.Id == 8))
            {
                regenerationSamples.Add(item.Clone() as AssaySample);
                regenerationSamples.Last().SourceAssay = this;
            }

            List<AssaySample> restSamples = script.Samples.Where(x => x.Type.Id != 4 && x.Type.Id != 8).ToList();
            foreach (var item in restSamples)
            {
                item.SourceAssay = this;
            }

            // SampleList is rebuilt without types 4 and 8, then each regeneration clone is
            // inserted at index 0. The clones therefore end up at the front in reverse of the
            // script's order; e.g. script order A, B yields B, A, then the earlier entries.
            SampleList = new ObservableCollection<AssaySample>(SampleList.Where(x => x.Type.Id != 4 && x.Type.Id != 8).ToList());
            foreach (var item in regenerationSamples)
            {
                SampleList.Insert(0, item);
            }

            // For kits other than Conjugate Hybridization, the first type-3 sample the script
            // produced replaces the first existing type-3 entry. It goes to the very front, ahead
            // of the regeneration samples.
            if (SelectedKit != "Conjugate Hybridization")
            {
                if (restSamples.Any(x => x.Type.Id == 3))
                {
                    if (SampleList.Any(x => x.Type.Id == 3))
                    {
                        SampleList.Remove(SampleList.First(x => x.Type.Id == 3));
                    }
                    SampleList.Insert(0, restSamples.First(x => x.Type.Id == 3));
                }
            }
           
            // The script's own list keeps the regeneration clones first, in their original order,
            // then the rest. These clones are the same objects now held in SampleList.
            script.Samples.Clear();
            script.Samples.AddRange(regenerationSamples);
            script.Samples.AddRange(restSamples);
        }

        /// <summary>
        /// Any value set here must parse as a number once commas become dots, or building the
        /// script throws.
        /// </summary>
        public string StopFlowExPoValue
        {
            get { return this._stopFlowExPoValue; }
            set
            {
                if (value != this._stopFlowExPoValue)
                {
                    this._stopFlowExPoValue = value;
                    this.OnPropertyChanged("StopFlowExPoValue");
                }
            }
        }

        public string StopFlowExPoUnit
        {
            get { return this._stopFlowExPoUnit; }
            set
            {
                if (value != this._stopFlowExPoUnit)
                {
                    this._stopFlowExPoUnit = value;
                    this.OnPropertyChanged("StopFlowExPoUnit");
                }
            }
        }
        /// <summary>
        /// Collection setters compare references, so assigning a different collection with equal
        /// contents still notifies, while editing items in place never passes through the setter.
        /// </summary>
        public ObservableCollection<string> TemperatureCollectionFunctionalization
        {
            get
            {
                return _temperatureFunctionalizationCollection;
            }
            set
            {
                if (value != _temperatureFunctionalizationCollection)
                {
                    _temperatureFunctionalizationCollection = value;
                    OnPropertyChanged("TemperatureCollectionFunctionalization");
                }
            }
        }
        /// <summary>
        /// Must be a number, optionally followed by "°C", because the script build strips that
        /// suffix and parses the rest.
        /// </summary>
        public string SelectedTemperatureFunctionalization
        {
            get
            {
                return _selectedTemperatureFunctionalization;
            }
            set
            {
                if (value != _selectedTemperatureFunctionalization)
                {
                    _selectedTemperatureFunctionalization = value;
                    OnPropertyChanged("SelectedTemperatureFunctionalization");
                }
            }
        }

        /// <summary>
        /// When true, the ligand status parameters follow the sizing status set; when false, they
        /// come from the stop-flow template.
        /// </summary>
        public bool IsSizing
        {
            get
            {
                return _isSizing;
            }
            set
            {
                if (_isSizing != value)
                {
                    _isSizing = value;
                    OnPropertyChanged("IsSizing");
                }
            }
        }

        /// <summary>
        /// When the Conjugate Hybridization kit is selected, these rows supply the names of type-3
        /// samples by position.
        /// </summary>
        public ObservableCollection<SampleSize> SamplesInSize
        {
            get
            {
                return _samplesInSize;
            }
            set
            {
                if (_samplesInSize != value)
                {
                    _samplesInSize = value;
                    OnPropertyChanged("SamplesInSize");
                }
            }
        }

        public ObservableCollection<string> KitCollection
        {
            get
            {
                return _kitCollection;
            }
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
        /// The exact string "Conjugate Hybridization" switches sample selection and naming; any
        /// other value takes the type-7 path.
        /// </summary>
        public string SelectedKit
        {
            get
            {
                return _selectedKit;
            }
            set
            {
                if (value != _selectedKit)
                {
                    _selectedKit = value;
                    OnPropertyChanged("SelectedKit");
                }
            }
        }

        public ObservableCollection<string> TemperatureCollection
        {
            get
            {
                return _temperatureCollection;
            }
            set
            {
                if (value != _temperatureCollection)
                {
                    _temperatureCollection = value;
                    OnPropertyChanged("TemperatureCollection");
                }
            }
        }
        /// <summary>
        /// Parsed with Convert.ToInt32 when the script is built, so it must be an integer string.
        /// </summary>
        public string SelectedTemperature
        {
            get
            {
                return _selectedTemperature;
            }
            set
            {
                if (value != _selectedTemperature)
                {
                    _selectedTemperature = value;
                    OnPropertyChanged("SelectedTemperature");
                }
            }
        }




        public System.Windows.GridUnitType GridHeight
        {
            get
            {
                return _gridHeight;
            }
            set
            {
                if (value != _gridHeight)
                {
                    _gridHeight = value;
                    OnPropertyChanged("GridHeight");
                }
            }
        }

        public ObservableCollection<int> SampleNumberCollection
        {
            get
            {
                return _sampleNumberCollection;
            }
            set
            {
                if (value != _sampleNumberCollection)
                {
                    _sampleNumberCollection = value;
                    OnPropertyChanged("SampleNumberCollection");
                }
            }
        }

        public int SelectedSampleNumber
        {
            get
            {
                return _selectedSampleNumber;
            }
            set
            {
                if (value != _selectedSampleNumber)
                {
                    _selectedSampleNumber = value;
                    OnPropertyChanged("SelectedSampleNumber");
                }
            }
        }

        /// <summary>
        /// Makes a deep copy by serializing the whole object graph with BinaryFormatter into memory
        /// and reading it back. The copy's Project is then set to this instance's Project, so both
        /// refer to the same project. Returns null if the deserialized object is not a SizeAssay.
        /// </summary>
        public object Clone()
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            bf.Serialize(ms, this);
            // The stream must be rewound before reading, or Deserialize would start at the end of
            // the written data.
            ms.Position = 0;
            SizeAssay sa = bf.Deserialize(ms) as SizeAssay;
            if (sa != null)
            {
                sa.Project = this.Project;
            }
            return sa;
        }

    }
}
