/*
 * Holds the settings of a temperature-ramp melting assay as bindable properties and turns them
 * into a configured Melting script. The constructor sets the defaults, and each property setter
 * raises OnPropertyChanged only when the stored value actually changes.
 * SetExPoParametersForMelting writes the excitation-power value and unit strings from the
 * measurement flags. SetSampleConsumptionValues later parses those strings, reads the electrode
 * sizing arrays, project settings and SampleList, fills the script's parameter sets, creates the
 * script instances, and rebuilds both SampleList and the script's Samples. Clone makes a deep copy
 * through binary serialization and then points the copy at the same Project.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Assays;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.Size;

namespace Build.Common.PropertyClasses.Project.Temperature
{
    /// <summary>
    /// Required by Clone, which copies the whole object graph with BinaryFormatter; every field
    /// type reachable from this class must also be serializable, or Serialize throws.
    /// </summary>
    [Serializable]
    public class TemperatureAssay : Assay
    {
        #region fields

        /// <summary>
        /// Inclusive bounds enforced by both the LowTemperature and HighTemperature setters;
        /// neither setter checks the two values against each other.
        /// </summary>
        private const double LOW_TEMPERATURE_LIMIT = 8.0d;
        private const double HIGH_TEMPERATURE_LIMIT = 75.0d;

        private ObservableCollection<int> _sampleNumberCollection;
        private int _selectedSampleNumber;

        private double _lowTemperature;
        private double _highTemperature;

        private ObservableCollection<int> _rampSpeedCollection;
        private int _selectedRampSpeed;

        /// <summary>
        /// Holds references to the same array objects as two of the per-electrode fields
        /// (electrodes 2 and 4 by default). Changing elements of those arrays shows up here, but
        /// assigning a new array through an ElectrodeNSizing setter leaves this list holding the
        /// old one.
        /// </summary>
        private List<int[]> _electrodeNrSizing;
        /// <summary>
        /// Each electrode array has exactly two elements, and SetSampleConsumptionValues indexes
        /// [0] and [1] without length checks; a shorter array throws IndexOutOfRangeException
        /// there.
        /// </summary>
        private int[] _electrode1Sizing;
        private int[] _electrode2Sizing;
        private int[] _electrode3Sizing;
        private int[] _electrode4Sizing;
        private int[] _electrode5Sizing;
        private int[] _electrode6Sizing;
        private GridUnitType _gridHeight;
        private bool _isSample1;
        private bool _isSample2;
        private bool _isSample3;
        private bool _isSample4;

        private ObservableCollection<string> _kitCollection;
        private string _selectedKit;

        private bool _isSizing;
        private bool _isSizingOld;

        private bool _isEnabledValues;

        private string _meltingBuffer;

        private ObservableCollection<string> _temperatureFunctionalizationCollection;
        private string _selectedTemperatureFunctionalization;

        private ObservableCollection<SampleSize> _samplesInTemperature;

        private bool _isPerformAsSizingActive;
        private bool _isDynamicMode;

        /// <summary>
        /// Stop-flow and melting excitation power are kept as text plus a unit string. The text is
        /// parsed to double in SetSampleConsumptionValues after commas are turned into dots, and
        /// the unit is compared case-sensitively with "Mcps".
        /// </summary>
        private string _stopFlowExPoValue;
        private string _stopFlowExPoUnit;
        private string _meltingExPoValue;
        private string _meltingExPoUnit;
        #endregion

        #region constructors / finalizers
        
        /// <summary>
        /// Runs the parameterless constructor first for all defaults, then attaches the project;
        /// SetSampleConsumptionValues later reads Project.SelectedDevice, so a null project fails
        /// there.
        /// </summary>
        public TemperatureAssay(ProjectContainer project)
            : this()
        {
            Project = project;
        }

        /// <summary>
        /// Defaults: one sample, a 25–70 °C ramp at speed 10, sizing off, first functionalization
        /// temperature and kit selected, and "1.8"/"Mcps" for both excitation settings. These match
        /// the static-mode branch of SetExPoParametersForMelting.
        /// </summary>
        public TemperatureAssay()
        {
            _temperatureFunctionalizationCollection = new ObservableCollection<string>
            {
                "25°C",
                "37°C"
            };
            // Stored as display text with a "°C" suffix; SetSampleConsumptionValues strips the
            // suffix and parses the rest, so any new entry must follow the same "number°C" form.
            _selectedTemperatureFunctionalization = _temperatureFunctionalizationCollection[0];

            _sampleNumberCollection = new ObservableCollection<int>
            {
                1,
                2,
                3,
                4
            };
            _selectedSampleNumber = 1;//default is 1 sample
            _lowTemperature = 25.0d;
            _highTemperature = 70.0d;
            _rampSpeedCollection = new ObservableCollection<int>
            {
                2,
                5,
                10,
            };
            _selectedRampSpeed = 10;

            // Default sizing arrays: only electrodes 2 and 4 carry a non-zero first element, and
            // their values equal their electrode numbers.
            _electrode1Sizing = new int[2] { 0, 0 };
            _electrode2Sizing = new int[2] { 2, 0 };
            _electrode3Sizing = new int[2] { 0, 0 };
            _electrode4Sizing = new int[2] { 4, 0 };
            _electrode5Sizing = new int[2] { 0, 0 };
            _electrode6Sizing = new int[2] { 0, 0 };
            // Built from the field references, not from copies, so this list and the two fields
            // share arrays from the start.
            _electrodeNrSizing = new List<int[]> { _electrode2Sizing, _electrode4Sizing };
            _isSizing = false;
            _isEnabledValues = true;
            _gridHeight = GridUnitType.Star;
            _isSample1 = true;
            _isSample2 = false;
            _isSample3 = false;
            _isSample4 = false;

            _kitCollection = new ObservableCollection<string> { "Conjugate Hybridization" };
            _selectedKit = _kitCollection[0];
            _isSizingOld = false;

            _meltingBuffer = "Melting Buffer";

            _samplesInTemperature = new ObservableCollection<SampleSize>();

            _isPerformAsSizingActive = true;
            _isDynamicMode = true;

            _stopFlowExPoValue = "1.8";
            _stopFlowExPoUnit = "Mcps";

            _meltingExPoValue = "1.8";
            _meltingExPoUnit = "Mcps";

            // SetSampleConsumptionValues casts ScriptClass to Melting, so the script object must
            // stay a Melting or that cast throws InvalidCastException.
            _scriptClass = new Melting();
        }

        #endregion

        #region methods----------------------------------------------------------

        /// <summary>
        /// Builds the full Melting script from the current settings. It picks electrode observation
        /// lists, copies sample groups by type id, sets the temperature ramp, and configures the
        /// sizing, ligand, functionalization and melt parameter sets. It then creates script
        /// instances and reorders the samples so ligand (type 4) entries come first. It mutates the
        /// shared Melting object and replaces SampleList, so repeated calls rebuild everything from
        /// scratch.
        /// </summary>
        public void SetSampleConsumptionValues()
        {
            var scriptClass = (Melting)ScriptClass;
            var sampleAmount = new List<string> { "0", "0", "0", "0", "0", "0" };
            if (Electrode1Sizing[0] != 0)
            {
                sampleAmount.Add(Electrode1Sizing[1].ToString());
            }
            else
            {
                sampleAmount.Add(Electrode1Sizing[1] != 0 ? "100" : "0");
            }

            if (Electrode2Sizing[0] != 0)
            {
                sampleAmount.Add(Electrode2Sizing[1].ToString());
            }
            else
            {
                sampleAmount.Add(Electrode2Sizing[1] != 0 ? "100" : "0");
            }

            if (Electrode3Sizing[0] != 0)
            {
                sampleAmount.Add(Electrode3Sizing[1].ToString());
            }
            else
            {
                sampleAmount.Add(Electrode3Sizing[1] != 0 ? "100" : "0");
            }

            if (Electrode4Sizing[0] != 0)
            {
                sampleAmount.Add(Electrode4Sizing[1].ToString());
            }
            else
            {
                sampleAmount.Add(Electrode4Sizing[1] != 0 ? "100" : "0");
            }

            if (Electrode5Sizing[0] != 0)
            {
                sampleAmount.Add(Electrode5Sizing[1].ToString());
            }
            else
            {
                sampleAmount.Add(Electrode5Sizing[1] != 0 ? "100" : "0");
            }

            if (Electrode6Sizing[0] != 0)
            {
                sampleAmount.Add(Electrode6Sizing[1].ToString());
            }
            else
            {
                sampleAmount.Add(Electrode6Sizing[1] != 0 ? "100" : "0");
            }

            // All false unless some ElectrodeNr entry has a non-zero first element; the
            // functionalization and melt parameter sets use this list.
            var observe = new List<bool> { false, false, false, false, false, false };

            if (ElectrodeNr.Count > 0)
            {
                if (ElectrodeNr.Any(x => x[0] != 0))
                {
                    // The highest non-zero first element picks the single observed electrode
                    // (one-hot). Example: entries {2,0} and {4,0} give 4, so observe is
                    // [F,F,F,T,F,F]; a value outside 1–6 leaves all six false.
                    var electrodeNr = ElectrodeNr.Where(x => x[0] != 0).Select(y => y[0]).Max();

                    observe = new List<bool>
                    {
                        electrodeNr == 1,
                        electrodeNr == 2,
                        electrodeNr == 3,
                        electrodeNr == 4,
                        electrodeNr == 5,
                        electrodeNr == 6,
                    };
                }
            }

            // Per-electrode flag: true when the first element is non-zero or the second element
            // equals the electrode's own number. With the default arrays, {0,0} for electrode 1
            // gives false and {2,0} for electrode 2 gives true, so the result is [F,T,F,T,F,F].
            var observeList = new List<bool>
            {
                Electrode1Sizing[0] != 0 || Electrode1Sizing[1] == 1,
                Electrode2Sizing[0] != 0 || Electrode2Sizing[1] == 2,
                Electrode3Sizing[0] != 0 || Electrode3Sizing[1] == 3,
                Electrode4Sizing[0] != 0 || Electrode4Sizing[1] == 4,
                Electrode5Sizing[0] != 0 || Electrode5Sizing[1] == 5,
                Electrode6Sizing[0] != 0 || Electrode6Sizing[1] == 6,
            };

            // Samples are grouped by Type.Id: 4 goes to LigandSamples, 8 gives the single melting
            // buffer (null if absent), and 3 becomes the script's SampleList.
            scriptClass.LigandSamples = SampleList.Where(x => x.Type.Id == 4).ToList();
            // The LED mode strings are matched with a case-sensitive substring test for "Ref",
            // giving "100" when found and "0" otherwise.
            scriptClass.UseControlAs = MyProjectSettings.SelectGreenLedMode.Contains("Ref") ? "100" : "0";
            scriptClass.UseTargetAs = MyProjectSettings.SelectRedLedMode.Contains("Ref") ? "100" : "0";
            scriptClass.Name = Name;
            scriptClass.Type = Type.ToString();
            scriptClass.RunningBuffer = MyProjectSettings.SelectedBuffer;
            scriptClass.SelectedChip = MyProjectSettings.SelectedChip;

            scriptClass.MeltingBuffer = SampleList.FirstOrDefault(x => x.Type.Id == 8);

            scriptClass.SampleList = SampleList.Where(x => x.Type.Id == 3).ToList();

            // Renames each type-3 sample by position from SamplesInTemperature, so that collection
            // needs at least as many entries as there are type-3 samples; otherwise the indexer
            // throws ArgumentOutOfRangeException.
            for (var i = 0; i < scriptClass.SampleList.Count; i++)
            {
                scriptClass.SampleList[i].Name = SamplesInTemperature[i].Sample;
            }

            // assay specific script settings
            scriptClass.TemperatureStart = LowTemperature;
            scriptClass.TemperatureEnd = HighTemperature;
            scriptClass.TemperatureRate = SelectedRampSpeed;
            // "37°C" becomes "37" and parses to 37.0 with the invariant culture, so the result
            // does not depend on the machine's decimal separator.
            scriptClass.FuncTemperature = Convert.ToDouble(SelectedTemperatureFunctionalization.Replace("°C", ""), CultureInfo.InvariantCulture);
            scriptClass.WithSizing = IsSizing;
            // True when any entry in ElectrodeNrSizing has either element non-zero; with the
            // default {2,0} and {4,0} it is true.
            scriptClass.WithStoppedFlow = ElectrodeNrSizing.Count(x => x[0] != 0 || x[1] != 0) > 0;
            scriptClass.WithCalibrationForSizing = false;
            scriptClass.WithCalibrationForLigands = false;
            // Each parameter set is produced by GetTrmParameterCopy, and the lines below then
            // adjust the returned objects. The true/false argument to
            // TrmFunctionalizationParameters selects the sizing or ligand variant.
            scriptClass.TrmFunctionalizationParametersForSizing = GetTrmParameterCopy(GlobalParameters.TrmFunctionalizationParameters(true), false);
            scriptClass.TrmStatusParametersForSizing = GetTrmParameterCopy(GlobalParameters.TrmStatusParametersForSizing, IsSizing);
            scriptClass.TrmFunctionalizationParametersForLigands = GetTrmParameterCopy(GlobalParameters.TrmFunctionalizationParameters(false), false);
            scriptClass.TrmMeltParameters = GetTrmParameterCopy(GlobalParameters.TrmMeltParameters, false);

            #region set parameter settings for the new electrode implementation
            scriptClass.TrmFunctionalizationParametersForSizing.ObserveElectrodeList = observe;

            // Automatic excitation power is used only when the unit is exactly "Mcps"; "LED" or
            // any other text turns it off.
            scriptClass.TrmStatusParametersForSizing.AutoExcitationPower = StopFlowExPoUnit == "Mcps";
            scriptClass.TrmStatusParametersForSizing.Repositioning = false;
            // Read-from-VR is enabled only for buffer type "X40", and then only in a non-static
            // mode or when sizing.
            scriptClass.TrmStatusParametersForSizing.ParametersFromVr = MyProjectSettings.SelectedBuffer.Type == "X40"
                && (SelectedMeasurement != MeasurementMode.StaticMode || IsSizing);
            scriptClass.TrmStatusParametersForSizing.ObserveElectrodeList = observeList;
            // Static mode without sizing uses -0.1 for both potentials; every other combination
            // uses -0.3 repulsive and 0.5 attractive.
            scriptClass.TrmStatusParametersForSizing.RepulsivePotential = SelectedMeasurement == MeasurementMode.StaticMode && !IsSizing ? -0.1 : -0.3;
            scriptClass.TrmStatusParametersForSizing.AttractivePotential = SelectedMeasurement == MeasurementMode.StaticMode && !IsSizing ? -0.1 : 0.5;
            scriptClass.TrmStatusParametersForSizing.Frequency = 10;
            scriptClass.TrmStatusParametersForSizing.Cycles = 10;

            // When sizing, the ligand status parameters are copied from the sizing set just
            // configured, so the adjustments above must run first. Otherwise they come from the
            // global stop-flow parameters, whose flag is true only for static, non-sizing,
            // non-dynamic runs.
            scriptClass.TrmStatusParametersForLigands = IsSizing 
                ? GetTrmParameterCopy(scriptClass.TrmStatusParametersForSizing, false)
                : GetTrmParameterCopy(GlobalParameters.TrmStopFlowParameters(
                    SelectedMeasurement == MeasurementMode.StaticMode && !IsSizing && !IsDynamicMode), false);
            // Runs only without sizing, so the "|| IsSizing" and "&& !IsSizing" parts below
            // evaluate to false and true here. The static test then depends on
            // IsPerformAsSizingActive: when it is true, SelectedMeasurement must be StaticMode;
            // otherwise IsDynamicMode must be false. Example: not active and not dynamic counts as
            // static, giving -0.1/-0.1 potentials and ParametersFromVr false.
            if (!IsSizing)
            {
                scriptClass.TrmStatusParametersForLigands.AutoExcitationPower = StopFlowExPoUnit == "Mcps";
                scriptClass.TrmStatusParametersForLigands.ParametersFromVr = MyProjectSettings.SelectedBuffer.Type == "X40" && 
                    (!(IsPerformAsSizingActive ? SelectedMeasurement == MeasurementMode.StaticMode : !IsDynamicMode) || IsSizing);
                scriptClass.TrmStatusParametersForLigands.ObserveElectrodeList = observeList;
                scriptClass.TrmStatusParametersForLigands.RepulsivePotential = (IsPerformAsSizingActive 
                    ? SelectedMeasurement == MeasurementMode.StaticMode : !IsDynamicMode) && !IsSizing ? -0.1 : -0.3;
                scriptClass.TrmStatusParametersForLigands.AttractivePotential = (IsPerformAsSizingActive 
                    ? SelectedMeasurement == MeasurementMode.StaticMode : !IsDynamicMode) && !IsSizing ? -0.1 : 0.5;
            }

            scriptClass.TrmFunctionalizationParametersForLigands.ObserveElectrodeList = observe;

            scriptClass.TrmMeltParameters.AutoExcitationPower = MeltingExPoUnit == "Mcps";
            scriptClass.TrmMeltParameters.ObserveElectrodeList = observe;
            // The melt parameters ignore IsSizing and switch potentials on the measurement mode
            // alone: static gives -0.1/-0.1, otherwise -0.3/0.5.
            scriptClass.TrmMeltParameters.RepulsivePotential = SelectedMeasurement == MeasurementMode.StaticMode ? -0.1 : -0.3;
            scriptClass.TrmMeltParameters.AttractivePotential = SelectedMeasurement == MeasurementMode.StaticMode ? -0.1 : 0.5;
            #endregion

            // Both functionalization sets get a fixed excitation value of 1 for both LEDs. The two
            // status sets use StopFlowExPoValue and the melt set uses MeltingExPoValue, where
            // "1,8" is normalised to "1.8" and parsed as 1.8. Non-numeric text throws
            // FormatException here.
            scriptClass.TrmFunctionalizationParametersForSizing.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(),
                MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode,
                Convert.ToDouble(1), Convert.ToDouble(1));
            scriptClass.TrmStatusParametersForSizing.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(),
                MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode,
                Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture), Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture));
            scriptClass.TrmFunctionalizationParametersForLigands.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(),
                MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode,
                Convert.ToDouble(1), Convert.ToDouble(1));
            scriptClass.TrmStatusParametersForLigands.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(),
                MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode,
                Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture), Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture));
            scriptClass.TrmMeltParameters.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(),
                MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode,
                Convert.ToDouble(MeltingExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture), Convert.ToDouble(MeltingExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture));

            // Samples is emptied before CreateScriptInstances, so entries from an earlier call are
            // not carried into the new instances.
            scriptClass.Samples.Clear();

            scriptClass.CreateScriptInstances();

            // Runs the script's own consumption calculation after the instances exist; the samples
            // it produces are read back and reordered just below.
            scriptClass.SetSampleConsumptionValues();

            var ligandSamples = new List<AssaySample>();

            // Ligand samples are cloned, and each clone gets this assay as SourceAssay; non-ligand
            // samples are tagged in place without cloning.
            foreach (var sample in scriptClass.Samples.Where(x => x.Type.Id == 4))
            {
                ligandSamples.Add(sample.Clone() as AssaySample);
                ligandSamples.Last().SourceAssay = this;
            }

            var gelSamples = scriptClass.Samples.Where(x => x.Type.Id != 4).ToList();
            foreach (var gelSample in gelSamples)
            {
                gelSample.SourceAssay = this;
            }
            // Drops the old type-4 entries from SampleList and replaces the collection object
            // itself, so bindings to the previous instance stop seeing updates.
            SampleList = new ObservableCollection<AssaySample>(SampleList.Where(x => x.Type.Id != 4).ToList());
            foreach (var ligandSample in ligandSamples)
            {
                // Inserting each clone at index 0 reverses their order: clones A then B produce
                // [B, A, ...rest].
                SampleList.Insert(0, ligandSample);
            }

            // The script's list is rebuilt with the ligand clones first, in their original order,
            // followed by the non-ligand samples.
            scriptClass.Samples.Clear();
            scriptClass.Samples.AddRange(ligandSamples);
            scriptClass.Samples.AddRange(gelSamples);
        }

        /// <summary>
        /// Picks the excitation-power text and units used later by SetSampleConsumptionValues, so
        /// it must run before that method for its values to take effect. Static mode sets
        /// everything to "1.8"/"Mcps" and returns early. Other modes start from "1"/"LED" for both,
        /// then switch stop-flow back to "1.8"/"Mcps" when sizing-as-perform is inactive and
        /// dynamic mode is on, or when sizing-as-perform is active and IsSizing is true.
        /// </summary>
        public void SetExPoParametersForMelting()
        {
            if(SelectedMeasurement == MeasurementMode.StaticMode)
            {
                MeltingExPoValue = "1.8";
                MeltingExPoUnit = "Mcps";
                StopFlowExPoValue = "1.8";
                StopFlowExPoUnit = "Mcps";
                return;
            }
            MeltingExPoValue = 1.ToString();
            MeltingExPoUnit = "LED";
            StopFlowExPoValue = 1.ToString();
            StopFlowExPoUnit = "LED";
            if (!IsPerformAsSizingActive && IsDynamicMode)
            {
                StopFlowExPoValue = "1.8";
                StopFlowExPoUnit = "Mcps";
            }
            if (IsPerformAsSizingActive && IsSizing)
            {
                StopFlowExPoValue = "1.8";
                StopFlowExPoUnit = "Mcps";
            }
        }

        /// <summary>
        /// Like the other setters in this class, it returns early on an equal value so
        /// OnPropertyChanged fires only on real changes.
        /// </summary>
        public string StopFlowExPoValue
        {
            get { return _stopFlowExPoValue; }
            set
            {
                if (value == _stopFlowExPoValue) return;
                _stopFlowExPoValue = value;
                OnPropertyChanged("StopFlowExPoValue");
            }
        }
        public string StopFlowExPoUnit
        {
            get { return _stopFlowExPoUnit; }
            set
            {
                if (value == _stopFlowExPoUnit) return;
                _stopFlowExPoUnit = value;
                OnPropertyChanged("StopFlowExPoUnit");
            }
        }
        public string MeltingExPoValue
        {
            get { return _meltingExPoValue; }
            set
            {
                if (value == _meltingExPoValue) return;
                _meltingExPoValue = value;
                OnPropertyChanged("MeltingExPoValue");
            }
        }
        public string MeltingExPoUnit
        {
            get { return _meltingExPoUnit; }
            set
            {
                if (value == _meltingExPoUnit) return;
                _meltingExPoUnit = value;
                OnPropertyChanged("MeltingExPoUnit");
            }
        }

        public bool IsPerformAsSizingActive
        {
            get { return _isPerformAsSizingActive; }
            set
            {
                if (value == _isPerformAsSizingActive) return;
                _isPerformAsSizingActive = value;
                OnPropertyChanged("IsPerformAsSizingActive");
            }
        }

        public bool IsDynamicMode
        {
            get { return _isDynamicMode; }
            set
            {
                if (value == _isDynamicMode) return;
                _isDynamicMode = value;
                OnPropertyChanged("IsDynamicMode");
            }
        }

        /// <summary>
        /// Collection setters compare with Equals, which for ObservableCollection means the same
        /// instance; a new collection with identical contents still raises a change.
        /// </summary>
        public ObservableCollection<string> TemperatureCollectionFunctionalization
        {
            get { return _temperatureFunctionalizationCollection; }
            set
            {
                if (Equals(value, _temperatureFunctionalizationCollection)) return;
                _temperatureFunctionalizationCollection = value;
                OnPropertyChanged("TemperatureCollectionFunctionalization");
            }
        }

        /// <summary>
        /// Any string can be set here, but SetSampleConsumptionValues parses it after removing
        /// "°C", so a value without a numeric prefix fails there with FormatException.
        /// </summary>
        public string SelectedTemperatureFunctionalization
        {
            get { return _selectedTemperatureFunctionalization; }
            set
            {
                if (value == _selectedTemperatureFunctionalization) return;
                _selectedTemperatureFunctionalization = value;
                OnPropertyChanged("SelectedTemperatureFunctionalization");
            }
        }

        public string MeltingBuffer
        {
            get { return _meltingBuffer; }
            set
            {
                if (value == _meltingBuffer) return;
                _meltingBuffer = value;
                OnPropertyChanged("MeltingBuffer");
            }
        }

        /// <summary>
        /// Read by index in SetSampleConsumptionValues to name the type-3 samples, so its order
        /// must match theirs.
        /// </summary>
        public ObservableCollection<SampleSize> SamplesInTemperature
        {
            get { return _samplesInTemperature; }
            set
            {
                if (_samplesInTemperature == value) return;
                _samplesInTemperature = value;
                OnPropertyChanged("SamplesInTemperature");
            }
        }

        public bool IsEnabledValues
        {
            get { return _isEnabledValues; }
            set
            {
                if (_isEnabledValues != value)
                {
                    _isEnabledValues = value;
                    OnPropertyChanged("IsEnabledValues");
                }
            }
        }

        /// <summary>
        /// Drives several branches in SetSampleConsumptionValues: WithSizing, whether ligand status
        /// parameters copy the sizing set, and the potential and VR choices. It also affects
        /// stop-flow units in SetExPoParametersForMelting.
        /// </summary>
        public bool IsSizing
        {
            get { return _isSizing; }
            set
            {
                if (_isSizing != value)
                {
                    _isSizing = value;
                    OnPropertyChanged("IsSizing");
                }
            }
        }

        public bool IsSizingOld
        {
            get { return _isSizingOld; }
            set
            {
                if (_isSizingOld != value)
                {
                    _isSizingOld = value;
                    OnPropertyChanged("IsSizingOld");
                }
            }
        }

        public ObservableCollection<string> KitCollection
        {
            get { return _kitCollection; }
            set
            {
                if (Equals(value, _kitCollection)) return;
                _kitCollection = value;
                OnPropertyChanged("KitCollection");
            }
        }

        public string SelectedKit
        {
            get { return _selectedKit; }
            set
            {
                if (value == _selectedKit) return;
                _selectedKit = value;
                OnPropertyChanged("SelectedKit");
            }
        }

        public bool IsSample1
        {
            get { return _isSample1; }
            set
            {
                if (value == _isSample1) return;
                _isSample1 = value;
                OnPropertyChanged("IsSample1");
            }
        }

        public bool IsSample2
        {
            get { return _isSample2; }
            set
            {
                if (value == _isSample2) return;
                _isSample2 = value;
                OnPropertyChanged("IsSample2");
            }
        }

        public bool IsSample3
        {
            get { return _isSample3; }
            set
            {
                if (value == _isSample3) return;
                _isSample3 = value;
                OnPropertyChanged("IsSample3");
            }
        }

        public bool IsSample4
        {
            get { return _isSample4; }
            set
            {
                if (value == _isSample4) return;
                _isSample4 = value;
                OnPropertyChanged("IsSample4");
            }
        }

        public GridUnitType GridHeight
        {
            get { return _gridHeight; }
            set
            {
                if (value == _gridHeight) return;
                _gridHeight = value;
                OnPropertyChanged("GridHeight");
            }
        }

        public List<int[]> ElectrodeNrSizing
        {
            get { return _electrodeNrSizing; }
            set
            {
                if (Equals(value, _electrodeNrSizing)) return;
                _electrodeNrSizing = value;
                OnPropertyChanged("ElectrodeNrSizing");
            }
        }

        /// <summary>
        /// Reference comparison only: changing an element inside the existing array raises no
        /// notification, and a new array with equal contents still raises one.
        /// </summary>
        public int[] Electrode1Sizing
        {
            get { return _electrode1Sizing; }
            set
            {
                if (_electrode1Sizing == value) return;
                _electrode1Sizing = value;
                OnPropertyChanged("Electrode1Sizing");
            }
        }

        public int[] Electrode2Sizing
        {
            get { return _electrode2Sizing; }
            set
            {
                if (_electrode2Sizing == value) return;
                _electrode2Sizing = value;
                OnPropertyChanged("Electrode2Sizing");
            }
        }

        public int[] Electrode3Sizing
        {
            get { return _electrode3Sizing; }
            set
            {
                if (_electrode3Sizing == value) return;
                _electrode3Sizing = value;
                OnPropertyChanged("Electrode3Sizing");
            }
        }

        public int[] Electrode4Sizing
        {
            get { return _electrode4Sizing; }
            set
            {
                if (_electrode4Sizing == value) return;
                _electrode4Sizing = value;
                OnPropertyChanged("Electrode4Sizing");
            }
        }

        public int[] Electrode5Sizing
        {
            get { return _electrode5Sizing; }
            set
            {
                if (_electrode5Sizing == value) return;
                _electrode5Sizing = value;
                OnPropertyChanged("Electrode5Sizing");
            }
        }

        public int[] Electrode6Sizing
        {
            get { return _electrode6Sizing; }
            set
            {
                if (_electrode6Sizing == value) return;
                _electrode6Sizing = value;
                OnPropertyChanged("Electrode6Sizing");
            }
        }

        public ObservableCollection<int> SampleNumberCollection
        {
            get { return _sampleNumberCollection; }
            set
            {
                if (Equals(value, _sampleNumberCollection)) return;
                _sampleNumberCollection = value;
                OnPropertyChanged("SampleNumberCollection");
            }
        }

        public int SelectedSampleNumber
        {
            get { return _selectedSampleNumber; }
            set
            {
                if (value == _selectedSampleNumber) return;
                _selectedSampleNumber = value;
                OnPropertyChanged("SelectedSampleNumber");
            }
        }

        /// <summary>
        /// An equal value returns before the range check. Any other value outside 8–75 throws
        /// ValidationException and leaves the field unchanged. Example: 7.5 throws, while 8.0 and
        /// 75.0 are accepted.
        /// </summary>
        public double LowTemperature
        {
            get { return _lowTemperature; }
            set
            {
                if (value == _lowTemperature) return;
                if (value < LOW_TEMPERATURE_LIMIT || value > HIGH_TEMPERATURE_LIMIT)
                {
                    throw new ValidationException("Value must be between 8°C and 75°C");
                }
                _lowTemperature = value;
                OnPropertyChanged("LowTemperature");
            }
        }

        /// <summary>
        /// Uses the same inclusive 8–75 range as LowTemperature, with the message built from the
        /// constants.
        /// </summary>
        public double HighTemperature
        {
            get { return _highTemperature; }
            set
            {
                if (value == _highTemperature) return;
                if (value < LOW_TEMPERATURE_LIMIT || value > HIGH_TEMPERATURE_LIMIT)
                {
                    throw new ValidationException($"Value must be between {LOW_TEMPERATURE_LIMIT}°C and {HIGH_TEMPERATURE_LIMIT}°C");
                }
                _highTemperature = value;
                OnPropertyChanged("HighTemperature");
            }
        }

        public ObservableCollection<int> RampSpeedCollection
        {
            get { return _rampSpeedCollection; }
            set
            {
                if (Equals(value, _rampSpeedCollection)) return;
                _rampSpeedCollection = value;
                OnPropertyChanged("RampSpeedCollection");
            }
        }

        /// <summary>
        /// Not checked against RampSpeedCollection, so any integer can be stored and is passed on
        /// as TemperatureRate.
        /// </summary>
        public int SelectedRampSpeed
        {
            get { return _selectedRampSpeed; }
            set
            {
                if (value == _selectedRampSpeed) return;
                _selectedRampSpeed = value;
                OnPropertyChanged("SelectedRampSpeed");
            }
        }

        #endregion----------------------------------------------------------------

        /// <summary>
        /// Serializes this object into memory and deserializes it, which yields a deep copy of
        /// every serialized field, collections and sizing arrays included. Project is then set to
        /// the same reference as the source, so the copy works against the same project. The result
        /// is null only if deserialization returns something other than a TemperatureAssay.
        /// </summary>
        public object Clone()
        {
            var bf = new BinaryFormatter();
            var ms = new System.IO.MemoryStream();

            bf.Serialize(ms, this);
            // The stream must be rewound to the start, or Deserialize would read from the end and
            // fail.
            ms.Position = 0;
            object obj = bf.Deserialize(ms);

            var clone = obj as TemperatureAssay;
            if (clone != null) clone.Project = Project;
            return clone;
        }
    }
}
