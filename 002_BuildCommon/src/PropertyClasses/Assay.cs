/*
 * Holds the editable state of one assay, or of one folder item of the assay trees, as bindable
 * properties. Each setter stores the value and raises PropertyChanged with the property's name.
 * All setters except the electrode ones skip the event when the value is unchanged. The
 * constructor gives every string a neutral start value and every collection an empty one, so
 * bindings never meet null there. Derived classes reach shared state only through the static
 * members: the global project settings, parameter copies and a total-time calculation registered
 * from outside. The project reference and the event are not serialized, so a BinaryFormatter copy
 * comes back with no Project and no listeners.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses
{
    /// <summary>
    /// The base of every assay of a project and the item of the assay trees. Marked serializable
    /// because assays are deep-copied with a BinaryFormatter round trip; the project it belongs to
    /// is not part of that copy.
    /// </summary>
    [Serializable]
    public class Assay : INotifyPropertyChanged
    {
        /// <summary>
        /// Multiplying a weight in daltons by this gives kilodaltons; for example, 150000 × 0.001 =
        /// 150.
        /// </summary>
        public const double ONE_DALTON_IN_KILODALTON = 0.001;

        private string _name;
        private FileType _type;
        private string _path;
        private ObservableCollection<Assay> _subItems;
        /// <summary>
        /// Left out of serialization, so a deep copy has a null Project until the caller assigns
        /// the project again.
        /// </summary>
        [NonSerialized]
        private ProjectContainer _project;
        /// <summary>
        /// Protected so that derived assays can set the script directly; doing so bypasses the
        /// ScriptClass setter, and no PropertyChanged is raised.
        /// </summary>
        protected SwitchBuildScriptBlock _scriptClass;
        private string _runTime;
        private bool _isDeleteable;
        private bool _canBeRemoved;
        private bool _isDefaultAssay;
        private string _key;
        private int _channelNr;
        private bool _isChannel1;
        private bool _isChannel2;
        private bool _isChannel3;
        private bool _isChannel4;
        private ObservableCollection<AssaySample> _sampleList;
        private ObservableCollection<VialParametersItem> _vialParameters;
        private VialParametersItem _selectedVialParameters;
        private string _selectedMainTab;
        private string _timeTotal;
        private string _aosTotal;
        private string _massTotal;
        private int[] _electrode1;
        private int[] _electrode2;
        private int[] _electrode3;
        private int[] _electrode4;
        private int[] _electrode5;
        private int[] _electrode6;
        /// <summary>
        /// Starts empty, and nothing in this class builds it from Electrode1 to Electrode6, so code
        /// that changes those must rebuild this list itself.
        /// </summary>
        private List<int[]> _electrodeNr;
        private ObservableCollection<bool> _tabsIsClickedCollection;
        private ObservableCollection<string> _tabsCollection;
        private ObservableCollection<int> _pumpRateCollection;
        private bool _autosamplerOrderRegular;
        private string _selectedKit;
        private MeasurementMode _selectedMeasurement;
        private string _selectedTab;
        private double _selectedConcentrationLigand;
        private double _molecularWeightLigand;
        private double _molecularWeightAnalyte;
        private string _ligandSampleName;
        private string _analyteSampleName;
        private ObservableCollection<ConcentrationData> _concentrationLigandCollection;
        private ObservableCollection<AssaySample> _vialParametersForLegend;
        private int _samplesCount;
        private bool _showLegend;
        private string _deadVolume;
        private string _molecularWeight;
        private string _volumeTotal;
        private string _volumeTotalWithoutDeadVolume;
        private string _timeTotalAssociation;
        private string _timeTotalDissociation;
        private string _selectedPumpRate;

        public Assay()
        {
            // Every string and collection gets a non-null start value here. The fields declared
            // after the event (_isSaveable, _selectedFps, _isFps) are not set and stay false, null
            // and false.
            _name = "";
            _path = "";
            _subItems = new ObservableCollection<Assay>();
            _runTime = "0:00";
            // Assays can be deleted and removed unless their creator says otherwise.
            _isDeleteable = true;
            _canBeRemoved = true;
            // Each constructed assay gets a fresh key. A BinaryFormatter round trip does not run
            // this constructor, so a deep copy keeps the same key unless the caller assigns a new
            // one.
            _key = Guid.NewGuid().ToString();
            _sampleList = new ObservableCollection<AssaySample>();
            _vialParameters = new ObservableCollection<VialParametersItem>();
            _selectedMainTab = MainTabs.Properties;
            _timeTotal = "0";
            _aosTotal = "0";
            _massTotal = "0";
            // Each array starts as {0, 0}, which is the unused value, so a new assay has no
            // electrodes in use.
            _electrode1 = new int[2];
            _electrode2 = new int[2];
            _electrode3 = new int[2];
            _electrode4 = new int[2];
            _electrode5 = new int[2];
            _electrode6 = new int[2];
            _electrodeNr = new List<int[]>();
            // Four flags, all false, are created regardless of TabsCollection, which starts empty;
            // the two collections are not kept the same length here.
            _tabsIsClickedCollection = new ObservableCollection<bool> { false, false, false, false };
            _tabsCollection = new ObservableCollection<string>();
            // The ObservableCollection constructor copies the rates once, so later changes to the
            // pump's list do not reach this assay.
            _pumpRateCollection = new ObservableCollection<int>(FluidicPump.SyringePump.GetAvailableFlowRates());
            // Ascending order is the default for a new assay.
            _autosamplerOrderRegular = true;
            _selectedKit = "";
            _selectedTab = "";
            _ligandSampleName = "";
            _analyteSampleName = "";
            _concentrationLigandCollection = new ObservableCollection<ConcentrationData>();
            _vialParametersForLegend = new ObservableCollection<AssaySample>();
            _deadVolume = "0";
            _molecularWeight = "0";
            _volumeTotal = "0";
            _volumeTotalWithoutDeadVolume = "0";
            _timeTotalAssociation = "0";
            _timeTotalDissociation = "0";
            _selectedPumpRate = "0";
        }

        /// <summary>
        /// Also what ToString returns for the trees. Strings compare by text here, so assigning
        /// equal text raises no event.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public FileType Type
        {
            get { return _type; }
            set
            {
                if (value != _type)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// The file or folder of a tree item; empty for an assay that was never saved.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                if (value != _path)
                {
                    _path = value;
                    OnPropertyChanged("Path");
                }
            }
        }

        /// <summary>
        /// The children of a folder item of the assay trees.
        /// </summary>
        public ObservableCollection<Assay> SubItems
        {
            get { return _subItems; }
            set
            {
                if (value != _subItems)
                {
                    _subItems = value;
                    OnPropertyChanged("SubItems");
                }
            }
        }

        /// <summary>
        /// Not serialized (see _project), so a copied assay must be reattached to its project.
        /// </summary>
        public ProjectContainer Project
        {
            get { return _project; }
            set
            {
                if (value != _project)
                {
                    _project = value;
                    OnPropertyChanged("Project");
                }
            }
        }

        /// <summary>
        /// The script block that the instrument runs for this assay.
        /// </summary>
        public SwitchBuildScriptBlock ScriptClass
        {
            get { return _scriptClass; }
            set
            {
                if (value != _scriptClass)
                {
                    _scriptClass = value;
                    OnPropertyChanged("ScriptClass");
                }
            }
        }

        /// <summary>
        /// The run time as "h:mm".
        /// </summary>
        public string RunTime
        {
            // Starts as "0:00"; the setter does not check the format.
            get { return _runTime; }
            set
            {
                if (value != _runTime)
                {
                    _runTime = value;
                    OnPropertyChanged("RunTime");
                }
            }
        }

        /// <summary>
        /// Independent of CanBeRemoved; both start true, and setting one never changes the other.
        /// </summary>
        public bool IsDeleteable
        {
            get { return _isDeleteable; }
            set
            {
                if (value != _isDeleteable)
                {
                    _isDeleteable = value;
                    OnPropertyChanged("IsDeleteable");
                }
            }
        }

        /// <summary>
        /// Whether the tree item may be removed from its tree.
        /// </summary>
        public bool CanBeRemoved
        {
            get { return _canBeRemoved; }
            set
            {
                if (value != _canBeRemoved)
                {
                    _canBeRemoved = value;
                    OnPropertyChanged("CanBeRemoved");
                }
            }
        }

        public bool IsDefaultAssay
        {
            get { return _isDefaultAssay; }
            set
            {
                if (value != _isDefaultAssay)
                {
                    _isDefaultAssay = value;
                    OnPropertyChanged("IsDefaultAssay");
                }
            }
        }

        /// <summary>
        /// Identifies the assay within its project; a new assay gets a new key.
        /// </summary>
        public string Key
        {
            // Any string can replace the generated GUID here, and nothing in this class checks
            // that it stays unique within the project.
            get { return _key; }
            set
            {
                if (value != _key)
                {
                    _key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// ChannelNr and the four IsChannel flags are set separately, and no setter updates the
        /// others. Any mix of flags can be true alongside any number. A new assay has 0 and all
        /// four flags false.
        /// </summary>
        public int ChannelNr
        {
            get { return _channelNr; }
            set
            {
                if (value != _channelNr)
                {
                    _channelNr = value;
                    OnPropertyChanged("ChannelNr");
                }
            }
        }

        public bool IsChannel1
        {
            get { return _isChannel1; }
            set
            {
                if (value != _isChannel1)
                {
                    _isChannel1 = value;
                    OnPropertyChanged("IsChannel1");
                }
            }
        }

        public bool IsChannel2
        {
            get { return _isChannel2; }
            set
            {
                if (value != _isChannel2)
                {
                    _isChannel2 = value;
                    OnPropertyChanged("IsChannel2");
                }
            }
        }

        public bool IsChannel3
        {
            get { return _isChannel3; }
            set
            {
                if (value != _isChannel3)
                {
                    _isChannel3 = value;
                    OnPropertyChanged("IsChannel3");
                }
            }
        }

        public bool IsChannel4
        {
            get { return _isChannel4; }
            set
            {
                if (value != _isChannel4)
                {
                    _isChannel4 = value;
                    OnPropertyChanged("IsChannel4");
                }
            }
        }

        /// <summary>
        /// The samples of the assay.
        /// </summary>
        public ObservableCollection<AssaySample> SampleList
        {
            get { return _sampleList; }
            set
            {
                if (value != _sampleList)
                {
                    _sampleList = value;
                    OnPropertyChanged("SampleList");
                }
            }
        }

        /// <summary>
        /// The vials that the assay uses in the autosampler.
        /// </summary>
        public ObservableCollection<VialParametersItem> VialParameters
        {
            get { return _vialParameters; }
            set
            {
                if (value != _vialParameters)
                {
                    _vialParameters = value;
                    OnPropertyChanged("VialParameters");
                }
            }
        }

        public VialParametersItem SelectedVialParameters
        {
            get { return _selectedVialParameters; }
            set
            {
                if (value != _selectedVialParameters)
                {
                    _selectedVialParameters = value;
                    OnPropertyChanged("SelectedVialParameters");
                }
            }
        }

        /// <summary>
        /// The tab shown for the assay, one of MainTabs.
        /// </summary>
        public string SelectedMainTab
        {
            get { return _selectedMainTab; }
            set
            {
                if (value != _selectedMainTab)
                {
                    _selectedMainTab = value;
                    OnPropertyChanged("SelectedMainTab");
                }
            }
        }

        /// <summary>
        /// The totals are held as text starting at "0". The setter compares text, so "0" and "0.0"
        /// count as different and raise the event.
        /// </summary>
        public string TimeTotal
        {
            get { return _timeTotal; }
            set
            {
                if (value != _timeTotal)
                {
                    _timeTotal = value;
                    OnPropertyChanged("TimeTotal");
                }
            }
        }

        public string AosTotal
        {
            get { return _aosTotal; }
            set
            {
                if (value != _aosTotal)
                {
                    _aosTotal = value;
                    OnPropertyChanged("AosTotal");
                }
            }
        }

        public string MassTotal
        {
            get { return _massTotal; }
            set
            {
                if (value != _massTotal)
                {
                    _massTotal = value;
                    OnPropertyChanged("MassTotal");
                }
            }
        }

        /// <summary>
        /// Each electrode is a pair {electrode number, 0}; an unused electrode is {0, 0}.
        /// </summary>
        public int[] Electrode1
        {
            get { return _electrode1; }
            // Unlike the other setters this one raises PropertyChanged on every assignment, even
            // of the same array. Writing into the array's elements raises nothing, so a changed
            // pair must be assigned again to be seen.
            set { _electrode1 = value; OnPropertyChanged("Electrode1"); }
        }

        public int[] Electrode2
        {
            get { return _electrode2; }
            set { _electrode2 = value; OnPropertyChanged("Electrode2"); }
        }

        public int[] Electrode3
        {
            get { return _electrode3; }
            set { _electrode3 = value; OnPropertyChanged("Electrode3"); }
        }

        public int[] Electrode4
        {
            get { return _electrode4; }
            set { _electrode4 = value; OnPropertyChanged("Electrode4"); }
        }

        public int[] Electrode5
        {
            get { return _electrode5; }
            set { _electrode5 = value; OnPropertyChanged("Electrode5"); }
        }

        public int[] Electrode6
        {
            get { return _electrode6; }
            set { _electrode6 = value; OnPropertyChanged("Electrode6"); }
        }

        /// <summary>
        /// The electrodes in use, in the order Electrode1 to Electrode6.
        /// </summary>
        public List<int[]> ElectrodeNr
        {
            // Raises on every assignment, like the electrode setters. Adding to the existing list
            // raises nothing.
            get { return _electrodeNr; }
            set { _electrodeNr = value; OnPropertyChanged("ElectrodeNr"); }
        }

        public string SelectedKit
        {
            get { return _selectedKit; }
            set
            {
                if (value != _selectedKit)
                {
                    _selectedKit = value;
                    OnPropertyChanged("SelectedKit");
                }
            }
        }

        public MeasurementMode SelectedMeasurement
        {
            get { return _selectedMeasurement; }
            set
            {
                if (value != _selectedMeasurement)
                {
                    _selectedMeasurement = value;
                    OnPropertyChanged("SelectedMeasurement");
                }
            }
        }

        public string SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                if (value != _selectedTab)
                {
                    _selectedTab = value;
                    OnPropertyChanged("SelectedTab");
                }
            }
        }

        /// <summary>
        /// Doubles compare by value: assigning -0.0 over 0.0 raises no event, while NaN never
        /// equals itself and raises on every assignment.
        /// </summary>
        public double SelectedConcentrationLigand
        {
            get { return _selectedConcentrationLigand; }
            set
            {
                if (value != _selectedConcentrationLigand)
                {
                    _selectedConcentrationLigand = value;
                    OnPropertyChanged("SelectedConcentrationLigand");
                }
            }
        }

        public double MolecularWeightLigand
        {
            get { return _molecularWeightLigand; }
            set
            {
                if (value != _molecularWeightLigand)
                {
                    _molecularWeightLigand = value;
                    OnPropertyChanged("MolecularWeightLigand");
                }
            }
        }

        public double MolecularWeightAnalyte
        {
            get { return _molecularWeightAnalyte; }
            set
            {
                if (value != _molecularWeightAnalyte)
                {
                    _molecularWeightAnalyte = value;
                    OnPropertyChanged("MolecularWeightAnalyte");
                }
            }
        }

        /// <summary>
        /// Both sample names start as empty strings, not null.
        /// </summary>
        public string LigandSampleName
        {
            get { return _ligandSampleName; }
            set
            {
                if (value != _ligandSampleName)
                {
                    _ligandSampleName = value;
                    OnPropertyChanged("LigandSampleName");
                }
            }
        }

        public string AnalyteSampleName
        {
            get { return _analyteSampleName; }
            set
            {
                if (value != _analyteSampleName)
                {
                    _analyteSampleName = value;
                    OnPropertyChanged("AnalyteSampleName");
                }
            }
        }

        public ObservableCollection<ConcentrationData> ConcentrationLigandCollection
        {
            get { return _concentrationLigandCollection; }
            set
            {
                if (value != _concentrationLigandCollection)
                {
                    _concentrationLigandCollection = value;
                    OnPropertyChanged("ConcentrationLigandCollection");
                }
            }
        }

        public ObservableCollection<AssaySample> VialParametersForLegend
        {
            get { return _vialParametersForLegend; }
            set
            {
                if (value != _vialParametersForLegend)
                {
                    _vialParametersForLegend = value;
                    OnPropertyChanged("VialParametersForLegend");
                }
            }
        }

        /// <summary>
        /// A separate number: it is not derived from SampleList.Count, and nothing here keeps the
        /// two equal.
        /// </summary>
        public int SamplesCount
        {
            get { return _samplesCount; }
            set
            {
                if (value != _samplesCount)
                {
                    _samplesCount = value;
                    OnPropertyChanged("SamplesCount");
                }
            }
        }

        public bool ShowLegend
        {
            get { return _showLegend; }
            set
            {
                if (value != _showLegend)
                {
                    _showLegend = value;
                    OnPropertyChanged("ShowLegend");
                }
            }
        }

        /// <summary>
        /// DeadVolume, VolumeTotal and VolumeTotalWithoutDeadVolume are three separate strings.
        /// None is computed from the others in this class, so whoever changes one must update the
        /// rest.
        /// </summary>
        public string DeadVolume
        {
            get { return _deadVolume; }
            set
            {
                if (value != _deadVolume)
                {
                    _deadVolume = value;
                    OnPropertyChanged("DeadVolume");
                }
            }
        }

        public string MolecularWeight
        {
            get { return _molecularWeight; }
            set
            {
                if (value != _molecularWeight)
                {
                    _molecularWeight = value;
                    OnPropertyChanged("MolecularWeight");
                }
            }
        }

        public string VolumeTotal
        {
            get { return _volumeTotal; }
            set
            {
                if (value != _volumeTotal)
                {
                    _volumeTotal = value;
                    OnPropertyChanged("VolumeTotal");
                }
            }
        }

        public string VolumeTotalWithoutDeadVolume
        {
            get { return _volumeTotalWithoutDeadVolume; }
            set
            {
                if (value != _volumeTotalWithoutDeadVolume)
                {
                    _volumeTotalWithoutDeadVolume = value;
                    OnPropertyChanged("VolumeTotalWithoutDeadVolume");
                }
            }
        }

        public string TimeTotalAssociation
        {
            get { return _timeTotalAssociation; }
            set
            {
                if (value != _timeTotalAssociation)
                {
                    _timeTotalAssociation = value;
                    OnPropertyChanged("TimeTotalAssociation");
                }
            }
        }

        public string TimeTotalDissociation
        {
            get { return _timeTotalDissociation; }
            set
            {
                if (value != _timeTotalDissociation)
                {
                    _timeTotalDissociation = value;
                    OnPropertyChanged("TimeTotalDissociation");
                }
            }
        }

        /// <summary>
        /// Starts as "0" and is held as text, while PumpRateCollection holds ints; nothing here
        /// checks that the text matches one of them.
        /// </summary>
        public string SelectedPumpRate
        {
            get { return _selectedPumpRate; }
            set
            {
                if (value != _selectedPumpRate)
                {
                    _selectedPumpRate = value;
                    OnPropertyChanged("SelectedPumpRate");
                }
            }
        }

        /// <summary>
        /// Which of the assay page's steps the user has opened, in step order.
        /// </summary>
        public ObservableCollection<bool> TabsIsClickedCollection
        {
            // Replacing the collection raises PropertyChanged. Toggling an entry raises only the
            // collection's CollectionChanged.
            get { return _tabsIsClickedCollection; }
            set
            {
                if (value != _tabsIsClickedCollection)
                {
                    _tabsIsClickedCollection = value;
                    OnPropertyChanged("TabsIsClickedCollection");
                }
            }
        }

        /// <summary>
        /// The names of the assay page's steps.
        /// </summary>
        public ObservableCollection<string> TabsCollection
        {
            get { return _tabsCollection; }
            set
            {
                if (value != _tabsCollection)
                {
                    _tabsCollection = value;
                    OnPropertyChanged("TabsCollection");
                }
            }
        }

        /// <summary>
        /// The pump rates (µl/min) that can be chosen; the syringe pump's at first.
        /// </summary>
        public ObservableCollection<int> PumpRateCollection
        {
            get { return _pumpRateCollection; }
            set
            {
                if (value != _pumpRateCollection)
                {
                    _pumpRateCollection = value;
                    OnPropertyChanged("PumpRateCollection");
                }
            }
        }

        /// <summary>
        /// True when the autosampler takes the samples in ascending order.
        /// </summary>
        public bool AutosamplerOrderRegular
        {
            get { return _autosamplerOrderRegular; }
            set
            {
                if (value != _autosamplerOrderRegular)
                {
                    _autosamplerOrderRegular = value;
                    OnPropertyChanged("AutosamplerOrderRegular");
                }
            }
        }

        /// <summary>
        /// The instrument's temperature range (°C), within which the chip is held.
        /// </summary>
        public double ChipTemperatureMinimum
        {
            // Fixed values with no backing field, so they are not serialized and never raise
            // PropertyChanged.
            get { return 8.0; }
        }

        public double ChipTemperatureMaximum
        {
            get { return 75.0; }
        }

        /// <summary>
        /// What the selected measurement mode does, for the pages' info buttons.
        /// </summary>
        public string MeasurementTypeInfoMessage()
        {
            // Any mode other than DynamicMode gets the static-mode text.
            return SelectedMeasurement == MeasurementMode.DynamicMode
                ? "Dynamic Mode: the nanolevers are moved by an alternating potential, and their motion shows how fast they switch."
                : "Static Mode: the nanolevers are held still (proximity sensing), and the signal of the dye near the surface is measured.";
        }

        /// <summary>
        /// The settings of the project that the scripts are built with.
        /// </summary>
        protected static ProjectSettings MyProjectSettings
        {
            // Read from the global on every call, so all assays share one settings object and see
            // its changes at once.
            get { return GlobalParameters.MyProjectSettings; }
        }

        /// <summary>
        /// A deep copy of the parameters, so that the assay's changes leave the global ones as
        /// they are.
        /// </summary>
        protected static TrmParameters GetTrmParameterCopy(TrmParameters parameters, bool isReference)
        {
            // Only forwards to GlobalParameters; isReference is passed on unchanged.
            return GlobalParameters.GetTrmParameterCopy(parameters, isReference);
        }

        /// <summary>
        /// Works out a project's total time from the scripts of its assays. The XML worker, which
        /// writes the scripts, hands its calculation in here; until it has, the time stays as it
        /// is.
        /// </summary>
        public static Func<List<Assay>, ProjectContainer, string> NewTotalTimeCalculation;

        protected static string GetNewTotalTime(List<Assay> assays, ProjectContainer project)
        {
            // Without a registered calculation this reads project.NewTotalTime, so project must
            // not be null then. With one, both arguments are passed through as given.
            return NewTotalTimeCalculation != null ? NewTotalTimeCalculation(assays, project) : project.NewTotalTime;
        }

        public override string ToString()
        {
            // Returns Name, so a tree or list bound to assays shows it; it is empty for a new
            // assay.
            return Name;
        }

        /// <summary>
        /// Excluded from serialization so that a deep copy does not carry the original's
        /// subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass the name explicitly; without an argument, CallerMemberName fills in the
        /// calling property's name. The null-conditional call raises nothing when there are no
        /// listeners. It is virtual, so a derived assay can react to every change.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Declared after the event and not set in the constructor, so a new assay starts with
        /// IsSaveable false, SelectedFPS null and IsFps false.
        /// </summary>
        private bool _isSaveable;
        private string _selectedFps;
        private bool _isFps;

        public bool IsSaveable
        {
            get { return _isSaveable; }
            set
            {
                if (value != _isSaveable)
                {
                    _isSaveable = value;
                    OnPropertyChanged("IsSaveable");
                }
            }
        }

        /// <summary>
        /// Starts null rather than empty, unlike the other string properties.
        /// </summary>
        public string SelectedFPS
        {
            get { return _selectedFps; }
            set
            {
                if (value != _selectedFps)
                {
                    _selectedFps = value;
                    OnPropertyChanged("SelectedFPS");
                }
            }
        }

        public bool IsFps
        {
            get { return _isFps; }
            set
            {
                if (value != _isFps)
                {
                    _isFps = value;
                    OnPropertyChanged("IsFps");
                }
            }
        }
    }
}
