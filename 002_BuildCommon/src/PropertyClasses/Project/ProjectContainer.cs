/*
 * Holds one project's state for the pages and for script building, and raises PropertyChanged
 * whenever a setter stores a value different from the one it holds. GetProjectContainer builds a
 * ready project: it fills the chip and buffer lists, selects the first of each, keys an empty
 * VialData under every autosampler position of both trays, and only then records the project in
 * the static _currentProject. GetProjectSettings later reads that static project, so the project
 * built last, or the one passed through SetAsCurrentProject, decides the chip, buffer, LED modes
 * and device of every script. Assays added to AssayCollection are given this project as theirs by
 * a CollectionChanged handler, which the AssayCollection setter moves over to any replacing
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Build.Common.Device;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Regeneration;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;

namespace Build.Common.PropertyClasses.Project
{
    /// <summary>
    /// A project: its settings (chip, buffer, device, autosampler), its assays by type, what is
    /// selected and copied, and the state of its pages. The project last made or opened is the one
    /// whose settings the scripts are built with (GetProjectSettings).
    /// </summary>
    public class ProjectContainer : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances and replaced, never cleared, by GetProjectContainer and
        /// SetAsCurrentProject. While it is still null, GetProjectSettings reads a fresh
        /// constructor-made project instead.
        /// </summary>
        private static ProjectContainer _currentProject;

        /// <summary>
        /// The hybridization time that the scripts use when a chip names none for a concentration.
        /// </summary>
        private const int DEFAULT_HYBRIDIZATION_TIME = 360;

        /// <summary>
        /// Starts as an empty string; only the ProjectName setter changes it.
        /// </summary>
        private string _projectName;
        private DateTime _creationDate;
        private bool _isProjectSaved;
        private bool _isProjectOpen;
        private bool _isAutosampler48;
        private bool _isDRX2;
        private WellType _selected96Plate;
        /// <summary>
        /// The only collection whose changes this class watches. The other assay collections below
        /// are stored and replaced without any handler, so their items are never given this
        /// project.
        /// </summary>
        private ObservableCollection<Assay> _assayCollection;
        private ObservableCollection<KineticAssay> _kineticAssayCollection;
        private ObservableCollection<KineticSizingAssay> _kineticSizingAssayCollection;
        private ObservableCollection<SizeAssay> _sizeAssayCollection;
        private ObservableCollection<TitrationAssay> _titrationAssayCollection;
        private ObservableCollection<TemperatureAssay> _temperatureAssayCollection;
        private ObservableCollection<VentAssay> _ventAssayCollection;
        private ObservableCollection<PassivationAssay> _passivationAssayCollection;
        private ObservableCollection<ChannelAssay> _channelAssayCollection;
        private ObservableCollection<WashAssay> _washAssayCollection;
        /// <summary>
        /// One selection field for each assay type, each with its own change notice. This class
        /// never clears them and never checks them against the matching collection.
        /// </summary>
        private Assay _selectedAssay;
        private KineticAssay _selectedKineticAssay;
        private KineticSizingAssay _selectedKineticSizingAssay;
        private SizeAssay _selectedSizeAssay;
        private TitrationAssay _selectedTitrationAssay;
        private TemperatureAssay _selectedTemperatureAssay;
        private VentAssay _selectedVentAssay;
        private PassivationAssay _selectedPassivationAssay;
        private ChannelAssay _selectedChannelAssay;
        private WashAssay _selectedWashAssay;
        private RegenerationAssay _selectedRegenerationAssay;
        /// <summary>
        /// Copied assays, one field per type. KineticAssay and RegenerationAssay have a selection
        /// field but no copied one.
        /// </summary>
        private Assay _copiedAssay;
        private KineticSizingAssay _copiedKineticSizingAssay;
        private SizeAssay _copiedSizeAssay;
        private TitrationAssay _copiedTitrationAssay;
        private TemperatureAssay _copiedTemperatureAssay;
        private VentAssay _copiedVentAssay;
        private PassivationAssay _copiedPassivationAssay;
        private ChannelAssay _copiedChannelAssay;
        private WashAssay _copiedWashAssay;
        private ObservableCollection<BufferClass> _bufferCollection;
        private BufferClass _selectedBuffer;
        /// <summary>
        /// The Old fields start null in the constructor. GetProjectContainer sets them equal to the
        /// current selections; otherwise they change only through their setters.
        /// </summary>
        private BufferClass _selectedBufferOld;
        private ObservableCollection<Chip> _chipCollection;
        private Chip _selectedChip;
        private Chip _selectedChipOld;
        /// <summary>
        /// The thiol choice and the two LED modes are plain text, not enums. The constructor starts
        /// them at "No", "Green" and "Red", and nothing in this class checks the values.
        /// </summary>
        private string _selectedThiol;
        private string _selectGreenLedMode;
        private string _selectRedLedMode;
        /// <summary>
        /// Both dictionaries are keyed by autosampler position text. GetProjectContainer fills
        /// _vialsData from GetPositions(false) and _vialsData96 from GetPositions(true).
        /// </summary>
        private Dictionary<string, VialData> _vialsData;
        private Dictionary<string, VialData> _vialsData96;
        private string _selectedAutosamplerView;
        private Autosampler _autosamplerInProject;
        private List<AssaySample> _allSamples;
        /// <summary>
        /// The three time values are kept as text, and each starts as "0". This class never parses,
        /// sums or compares them.
        /// </summary>
        private string _totalTime;
        private string _newTotalTime;
        private string _totalTimeSwitchControl;
        private string _statusText;
        private bool _isInfo;
        private bool _isWarning;
        private string _sizingToolTip1;
        private string _sizingToolTip2;
        private bool _isAddAssayMode;
        private bool _isNameEditable;
        private bool _isCustomNameEditable;
        private bool _newAssayCreated;
        private bool _isCompleted;
        private bool _shouldSaveScript;
        /// <summary>
        /// Sample-count flags that are only stored and announced here; nothing in this class
        /// computes them from AllSamples or the vial dictionaries.
        /// </summary>
        private bool _isEnough96Well;
        private bool _isTooManySamples;
        private bool _isRedoUndoActive;
        private bool _dontShowMessage;
        /// <summary>
        /// Popup and message visibility flags, all false at first. GetProjectContainer hands the
        /// finished project to HelperForPopup.ShowPopup, which may act on them.
        /// </summary>
        private bool _isConcLimitPopupVisible;
        private bool _isDeleteAssayPopupVisible;
        private bool _isDissRatePopupVisible;
        private bool _isExpertPopupVisible;
        private bool _isFuncTempVisible;
        private bool _isHighConcVisible;
        private bool _isPassivationPopupVisible;
        private bool _isReferenceMeltingPopupVisible;
        private bool _isAssociationBlankMessageVisible;
        private bool _isAnalyteConcentrationLimitationMessageVisible;
        private bool _isAnalyteConcentrationLimitationBlankMessageVisible;

        /// <summary>
        /// Gives the collections, the strings, the chip, the buffer and the autosampler a non-null
        /// start, so bindings can read them at once. The chip, buffer and vial lists stay empty,
        /// and the assay selections and copies stay null; GetProjectContainer is the path that
        /// fills the lists.
        /// </summary>
        public ProjectContainer()
        {
            _projectName = "";
            // Local clock time at construction. The CreationDate setter can replace it later.
            _creationDate = DateTime.Now;
            _selected96Plate = WellType.PcrPlate;
            _assayCollection = new ObservableCollection<Assay>();
            // Attached here because the AssayCollection setter only moves the handler when a
            // different collection is assigned; without this line, assays added to the first
            // collection would never get their Project.
            _assayCollection.CollectionChanged += OnAssayCollectionChanged;
            _kineticAssayCollection = new ObservableCollection<KineticAssay>();
            _kineticSizingAssayCollection = new ObservableCollection<KineticSizingAssay>();
            _sizeAssayCollection = new ObservableCollection<SizeAssay>();
            _titrationAssayCollection = new ObservableCollection<TitrationAssay>();
            _temperatureAssayCollection = new ObservableCollection<TemperatureAssay>();
            _ventAssayCollection = new ObservableCollection<VentAssay>();
            _passivationAssayCollection = new ObservableCollection<PassivationAssay>();
            _channelAssayCollection = new ObservableCollection<ChannelAssay>();
            _washAssayCollection = new ObservableCollection<WashAssay>();
            _bufferCollection = new ObservableCollection<BufferClass>();
            // A blank buffer and chip rather than null. GetProjectSettings can then still pass
            // objects when it falls back to a constructor-made project.
            _selectedBuffer = new BufferClass();
            _chipCollection = new ObservableCollection<Chip>();
            _selectedChip = new Chip();
            _selectedThiol = "No";
            _selectGreenLedMode = "Green";
            _selectRedLedMode = "Red";
            _vialsData = new Dictionary<string, VialData>();
            _vialsData96 = new Dictionary<string, VialData>();
            // The autosampler view starts as the text "list".
            _selectedAutosamplerView = "list";
            _autosamplerInProject = new Autosampler();
            _allSamples = new List<AssaySample>();
            _totalTime = "0";
            _newTotalTime = "0";
            _totalTimeSwitchControl = "0";
            _statusText = "";
            _sizingToolTip1 = "";
            _sizingToolTip2 = "";
            // A new project lets the user edit its name, but not its custom name.
            _isNameEditable = true;
            _isCustomNameEditable = false;
        }

        /// <summary>
        /// A new project with the chips and buffers to choose from, the first of each selected,
        /// and the vial places of both trays. It becomes the project whose settings the scripts
        /// use.
        /// </summary>
        public static ProjectContainer GetProjectContainer()
        {
            // Construction alone leaves every list empty; the steps below must all run before the
            // project is made current.
            var project = new ProjectContainer();
            // The chips of the instrument; the other ChipName values only name chips that the
            // pages tell apart.
            foreach (var chipName in new[] { ChipName.MPC48, ChipName.MPC96, ChipName.MPC481, ChipName.MPC482, ChipName.MPC2482,
                         ChipName.MPC961, ChipName.MPC962, ChipName.MPC2962, ChipName.ENZ541, ChipName.ENZ801 })
            {
                // GetChip builds a new Chip on every call, so no two projects share Chip objects.
                project.ChipCollection.Add(GetChip(chipName));
            }

            // The running buffers to choose from; the two custom ones take the names the user gives.
            foreach (var bufferType in new[] { BufferType.X40, BufferType.X140, BufferType.Custom, BufferType.ThiolBased })
            {
                // ThiolBased is shown under the same name as Custom, while Type keeps the enum
                // text that tells them apart. The list becomes the names X40, X140, Custom,
                // Custom, with the types X40, X140, Custom, ThiolBased.
                project.BufferCollection.Add(new BufferClass { Name = bufferType == BufferType.ThiolBased ? "Custom" : bufferType.ToString(), Type = bufferType.ToString() });
            }
            // First() picks MPC48 and X40, the first entries of the arrays above. The lists were
            // just filled, so First() cannot meet an empty sequence here.
            project.SelectedChip = project.ChipCollection.First();
            // The Old copies start as the very same objects as the selections.
            project.SelectedChipOld = project.SelectedChip;
            project.SelectedBuffer = project.BufferCollection.First();
            project.SelectedBufferOld = project.SelectedBuffer;

            // Dictionary.Add throws if a position repeats, so each GetPositions call must return
            // unique position names. Every position starts with an empty VialData.
            foreach (var position in Autosampler.GetPositions(false))
            {
                project.VialsData.Add(position, new VialData());
            }

            foreach (var position in Autosampler.GetPositions(true))
            {
                project.VialsData96.Add(position, new VialData());
            }

            // The popups the user chose not to see again stay hidden in every project.
            HelperForPopup.ShowPopup(project);

            // Set last, so a project becomes current only once its lists, selections, vial places
            // and popups are ready.
            _currentProject = project;
            return project;
        }

        /// <summary>
        /// A chip with the ligand concentrations (nM) offered for it, as the concentration
        /// collections snap to them: 100, 200 and 500 on the 48-spot chips and ENZ801, 50, 100
        /// and 200 on the 96-spot chips, 200 and 500 on ENZ541. Each concentration gets the
        /// default hybridization time. Every chip carries the cNL-B-48 nanolevers, the control and
        /// target nanolevers A and B and a target ligand on each of its six spots; the 48-spot
        /// chips are the chips a sizing runs on.
        /// </summary>
        private static Chip GetChip(ChipName chipName)
        {
            // Every chip starts with the same control, target and default nanolever names. Only
            // Sizing and the concentration list depend on the chip name below.
            var chip = new Chip { SelectedChipName = chipName, Control = "A-48", Target = "B-48", DefaultcNL = "cNL-B-48", DefaultLigand = "cNL-B-48-Conjugate" };
            // Six entries, one per spot, all LigandType.Target.
            chip.LigandTypeList = new ObservableCollection<LigandType>(Enumerable.Repeat(LigandType.Target, 6));
            switch (chipName)
            {
                // The four 48-spot names share one case. They alone get Sizing set; the other
                // cases leave Sizing as the Chip class starts it.
                case ChipName.MPC48:
                case ChipName.MPC481:
                case ChipName.MPC482:
                case ChipName.MPC2482:
                    chip.Sizing = true;
                    chip.ConcentrationList = new List<string> { "100", "200", "500" };
                    break;
                // The four 96-spot names get the lowest range, starting at 50.
                case ChipName.MPC96:
                case ChipName.MPC961:
                case ChipName.MPC962:
                case ChipName.MPC2962:
                    chip.ConcentrationList = new List<string> { "50", "100", "200" };
                    break;
                case ChipName.ENZ541:
                    chip.ConcentrationList = new List<string> { "200", "500" };
                    break;
                // Among the chips GetProjectContainer builds, only ENZ801 reaches this case; any
                // other ChipName passed in lands here too.
                default:
                    chip.ConcentrationList = new List<string> { "100", "200", "500" };
                    break;
            }

            // One hybridization time per concentration, at the same index. MPC96 gives "50",
            // "100", "200" and 360, 360, 360; ENZ541 gives two entries, both 360.
            chip.HybridizationList = chip.ConcentrationList.Select(x => DEFAULT_HYBRIDIZATION_TIME).ToList();
            return chip;
        }

        /// <summary>
        /// The settings of the current project, read when a script is built.
        /// </summary>
        public static ProjectSettings GetProjectSettings()
        {
            // The fallback project is built for this one call and is not stored in
            // _currentProject. Its settings therefore carry a blank chip and buffer, and a device
            // derived from IsDRX2 being false.
            var project = _currentProject ?? new ProjectContainer();
            // A new ProjectSettings on every call. SelectedAux is always the fixed text "Auxiliary
            // Buffer", and IsOnlySyringePump is asked of the device that IsDRX2 gives at this
            // moment.
            return new ProjectSettings
            {
                SelectedAux = "Auxiliary Buffer",
                SelectedBuffer = project.SelectedBuffer,
                SelectedChip = project.SelectedChip,
                SelectRedLedMode = project.SelectRedLedMode,
                SelectGreenLedMode = project.SelectGreenLedMode,
                SelectedDevice = project.SelectedDevice,
                IsDRX2 = project.IsDRX2,
                IsOnlySyringePump = project.SelectedDevice.IsSupportedOnlySyringePump()
            };
        }

        /// <summary>
        /// Makes this project the one whose settings the scripts are built with.
        /// </summary>
        public void SetAsCurrentProject()
        {
            // Replaces whichever project was current before. A project that was not made through
            // GetProjectContainer must pass through here before its settings reach the scripts.
            _currentProject = this;
        }

        /// <summary>
        /// The instrument follows IsDRX2.
        /// </summary>
        public SwitchSenseDevice SelectedDevice
        {
            // Built anew on every read from IsDRX2, always with false as the second argument. The
            // IsDRX2 setter raises only "IsDRX2", so no change notice ever names SelectedDevice.
            get { return SwitchSenseDevice.GetSwitchSenseDevice(IsDRX2, false); }
        }

        /// <summary>
        /// How the pages name a measurement electrode.
        /// </summary>
        public string ElectrodeNotation
        {
            // Always the same fixed text; it does not depend on the chip or the device.
            get { return "electrode"; }
        }

        /// <summary>
        /// The running buffers named in the pages' notes.
        /// </summary>
        public string BufferOrList
        {
            // Distinct drops repeated names before the join. With the buffers from
            // GetProjectContainer this gives "X40 or X140 or Custom"; an empty list gives an empty
            // string.
            get { return string.Join(" or ", BufferCollection.Select(x => x.Name).Distinct()); }
        }

        /// <summary>
        /// The support address that the pages' notes refer the user to.
        /// </summary>
        public string EmailSupport
        {
            // Read from the configuration on every get and never cached here, so each binding
            // refresh reads the configuration again.
            get { return HelperForConfigFile.GetParamFromConfig("EmailSupport"); }
        }

        /// <summary>
        /// Every setter below follows the same rule: a value equal to the stored one is ignored and
        /// raises nothing. Strings compare by value, so setting the same name again stays silent.
        /// </summary>
        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                if (value != _projectName)
                {
                    _projectName = value;
                    OnPropertyChanged("ProjectName");
                }
            }
        }

        /// <summary>
        /// DateTime compares by value, so assigning the same instant again raises no notice.
        /// </summary>
        public DateTime CreationDate
        {
            get { return _creationDate; }
            set
            {
                if (value != _creationDate)
                {
                    _creationDate = value;
                    OnPropertyChanged("CreationDate");
                }
            }
        }

        /// <summary>
        /// Only stored and announced. Changes to the other properties here do not reset it.
        /// </summary>
        public bool IsProjectSaved
        {
            get { return _isProjectSaved; }
            set
            {
                if (value != _isProjectSaved)
                {
                    _isProjectSaved = value;
                    OnPropertyChanged("IsProjectSaved");
                }
            }
        }

        public bool IsProjectOpen
        {
            get { return _isProjectOpen; }
            set
            {
                if (value != _isProjectOpen)
                {
                    _isProjectOpen = value;
                    OnPropertyChanged("IsProjectOpen");
                }
            }
        }

        /// <summary>
        /// Independent of the vial dictionaries: GetProjectContainer fills both of them whatever
        /// this flag holds.
        /// </summary>
        public bool IsAutosampler48
        {
            get { return _isAutosampler48; }
            set
            {
                if (value != _isAutosampler48)
                {
                    _isAutosampler48 = value;
                    OnPropertyChanged("IsAutosampler48");
                }
            }
        }

        /// <summary>
        /// Besides its own notice, this flag changes what SelectedDevice and GetProjectSettings
        /// return, since both derive the device from it on every read.
        /// </summary>
        public bool IsDRX2
        {
            get { return _isDRX2; }
            set
            {
                if (value != _isDRX2)
                {
                    _isDRX2 = value;
                    OnPropertyChanged("IsDRX2");
                }
            }
        }

        /// <summary>
        /// The constructor starts it at WellType.PcrPlate.
        /// </summary>
        public WellType Selected96Plate
        {
            get { return _selected96Plate; }
            set
            {
                if (value != _selected96Plate)
                {
                    _selected96Plate = value;
                    OnPropertyChanged("Selected96Plate");
                }
            }
        }

        /// <summary>
        /// The handler moves with the collection. It is detached from the old collection first, so
        /// assays added there later no longer get this project, and then attached to the new one.
        /// The loop claims the assays already in the new collection, because they raise no add
        /// event. The value must not be null, since its CollectionChanged is subscribed at once.
        /// </summary>
        public ObservableCollection<Assay> AssayCollection
        {
            get { return _assayCollection; }
            set
            {
                if (value != _assayCollection)
                {
                    _assayCollection.CollectionChanged -= OnAssayCollectionChanged;
                    _assayCollection = value;
                    _assayCollection.CollectionChanged += OnAssayCollectionChanged;
                    foreach (var assay in _assayCollection)
                    {
                        assay.Project = this;
                    }

                    OnPropertyChanged("AssayCollection");
                }
            }
        }

        /// <summary>
        /// An assay added to the project belongs to it: the assays build their scripts and plots
        /// with their project's device and settings.
        /// </summary>
        private void OnAssayCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Remove and Reset events carry no new items, so the handler returns early. It never
            // clears Project on an assay that leaves the collection.
            if (e.NewItems == null)
            {
                return;
            }

            // Add and Replace events list the incoming assays here, so an assay set by index is
            // claimed as well. The cast holds because the collection is typed to Assay.
            foreach (Assay assay in e.NewItems)
            {
                assay.Project = this;
            }
        }

        /// <summary>
        /// Unlike AssayCollection, this setter and the ones for the other typed collections attach
        /// no handler and set no Project on the items.
        /// </summary>
        public ObservableCollection<KineticAssay> KineticAssayCollection
        {
            get { return _kineticAssayCollection; }
            set
            {
                if (value != _kineticAssayCollection)
                {
                    _kineticAssayCollection = value;
                    OnPropertyChanged("KineticAssayCollection");
                }
            }
        }

        /// <summary>
        /// Stored and announced like the other typed collections; the setter accepts any instance,
        /// null included.
        /// </summary>
        public ObservableCollection<KineticSizingAssay> KineticSizingAssayCollection
        {
            get { return _kineticSizingAssayCollection; }
            set
            {
                if (value != _kineticSizingAssayCollection)
                {
                    _kineticSizingAssayCollection = value;
                    OnPropertyChanged("KineticSizingAssayCollection");
                }
            }
        }

        public ObservableCollection<SizeAssay> SizeAssayCollection
        {
            get { return _sizeAssayCollection; }
            set
            {
                if (value != _sizeAssayCollection)
                {
                    _sizeAssayCollection = value;
                    OnPropertyChanged("SizeAssayCollection");
                }
            }
        }

        public ObservableCollection<TitrationAssay> TitrationAssayCollection
        {
            get { return _titrationAssayCollection; }
            set
            {
                if (value != _titrationAssayCollection)
                {
                    _titrationAssayCollection = value;
                    OnPropertyChanged("TitrationAssayCollection");
                }
            }
        }

        public ObservableCollection<TemperatureAssay> TemperatureAssayCollection
        {
            get { return _temperatureAssayCollection; }
            set
            {
                if (value != _temperatureAssayCollection)
                {
                    _temperatureAssayCollection = value;
                    OnPropertyChanged("TemperatureAssayCollection");
                }
            }
        }

        public ObservableCollection<VentAssay> VentAssayCollection
        {
            get { return _ventAssayCollection; }
            set
            {
                if (value != _ventAssayCollection)
                {
                    _ventAssayCollection = value;
                    OnPropertyChanged("VentAssayCollection");
                }
            }
        }

        public ObservableCollection<PassivationAssay> PassivationAssayCollection
        {
            get { return _passivationAssayCollection; }
            set
            {
                if (value != _passivationAssayCollection)
                {
                    _passivationAssayCollection = value;
                    OnPropertyChanged("PassivationAssayCollection");
                }
            }
        }

        public ObservableCollection<ChannelAssay> ChannelAssayCollection
        {
            get { return _channelAssayCollection; }
            set
            {
                if (value != _channelAssayCollection)
                {
                    _channelAssayCollection = value;
                    OnPropertyChanged("ChannelAssayCollection");
                }
            }
        }

        public ObservableCollection<WashAssay> WashAssayCollection
        {
            get { return _washAssayCollection; }
            set
            {
                if (value != _washAssayCollection)
                {
                    _washAssayCollection = value;
                    OnPropertyChanged("WashAssayCollection");
                }
            }
        }

        /// <summary>
        /// The setter stores the reference it is given and does not check that the assay is in
        /// AssayCollection.
        /// </summary>
        public Assay SelectedAssay
        {
            get { return _selectedAssay; }
            set
            {
                if (value != _selectedAssay)
                {
                    _selectedAssay = value;
                    OnPropertyChanged("SelectedAssay");
                }
            }
        }

        /// <summary>
        /// A kinetic assay can be selected but not copied; there is no copied kinetic field.
        /// </summary>
        public KineticAssay SelectedKineticAssay
        {
            get { return _selectedKineticAssay; }
            set
            {
                if (value != _selectedKineticAssay)
                {
                    _selectedKineticAssay = value;
                    OnPropertyChanged("SelectedKineticAssay");
                }
            }
        }

        /// <summary>
        /// Kept apart from SelectedAssay; selecting here does not change the other selections.
        /// </summary>
        public KineticSizingAssay SelectedKineticSizingAssay
        {
            get { return _selectedKineticSizingAssay; }
            set
            {
                if (value != _selectedKineticSizingAssay)
                {
                    _selectedKineticSizingAssay = value;
                    OnPropertyChanged("SelectedKineticSizingAssay");
                }
            }
        }

        /// <summary>
        /// Like every selection here, it stays set until a caller assigns another value or null.
        /// </summary>
        public SizeAssay SelectedSizeAssay
        {
            get { return _selectedSizeAssay; }
            set
            {
                if (value != _selectedSizeAssay)
                {
                    _selectedSizeAssay = value;
                    OnPropertyChanged("SelectedSizeAssay");
                }
            }
        }

        public TitrationAssay SelectedTitrationAssay
        {
            get { return _selectedTitrationAssay; }
            set
            {
                if (value != _selectedTitrationAssay)
                {
                    _selectedTitrationAssay = value;
                    OnPropertyChanged("SelectedTitrationAssay");
                }
            }
        }

        public TemperatureAssay SelectedTemperatureAssay
        {
            get { return _selectedTemperatureAssay; }
            set
            {
                if (value != _selectedTemperatureAssay)
                {
                    _selectedTemperatureAssay = value;
                    OnPropertyChanged("SelectedTemperatureAssay");
                }
            }
        }

        public VentAssay SelectedVentAssay
        {
            get { return _selectedVentAssay; }
            set
            {
                if (value != _selectedVentAssay)
                {
                    _selectedVentAssay = value;
                    OnPropertyChanged("SelectedVentAssay");
                }
            }
        }

        public PassivationAssay SelectedPassivationAssay
        {
            get { return _selectedPassivationAssay; }
            set
            {
                if (value != _selectedPassivationAssay)
                {
                    _selectedPassivationAssay = value;
                    OnPropertyChanged("SelectedPassivationAssay");
                }
            }
        }

        public ChannelAssay SelectedChannelAssay
        {
            get { return _selectedChannelAssay; }
            set
            {
                if (value != _selectedChannelAssay)
                {
                    _selectedChannelAssay = value;
                    OnPropertyChanged("SelectedChannelAssay");
                }
            }
        }

        public WashAssay SelectedWashAssay
        {
            get { return _selectedWashAssay; }
            set
            {
                if (value != _selectedWashAssay)
                {
                    _selectedWashAssay = value;
                    OnPropertyChanged("SelectedWashAssay");
                }
            }
        }

        /// <summary>
        /// Regeneration has only a selection in this class: there is no regeneration collection and
        /// no copied field.
        /// </summary>
        public RegenerationAssay SelectedRegenerationAssay
        {
            get { return _selectedRegenerationAssay; }
            set
            {
                if (value != _selectedRegenerationAssay)
                {
                    _selectedRegenerationAssay = value;
                    OnPropertyChanged("SelectedRegenerationAssay");
                }
            }
        }

        /// <summary>
        /// The setter stores the reference it is given and makes no copy of the assay itself.
        /// </summary>
        public Assay CopiedAssay
        {
            get { return _copiedAssay; }
            set
            {
                if (value != _copiedAssay)
                {
                    _copiedAssay = value;
                    OnPropertyChanged("CopiedAssay");
                }
            }
        }

        /// <summary>
        /// Each copied field is independent, so one copy of every assay type can be held at the
        /// same time.
        /// </summary>
        public KineticSizingAssay CopiedKineticSizingAssay
        {
            get { return _copiedKineticSizingAssay; }
            set
            {
                if (value != _copiedKineticSizingAssay)
                {
                    _copiedKineticSizingAssay = value;
                    OnPropertyChanged("CopiedKineticSizingAssay");
                }
            }
        }

        public SizeAssay CopiedSizeAssay
        {
            get { return _copiedSizeAssay; }
            set
            {
                if (value != _copiedSizeAssay)
                {
                    _copiedSizeAssay = value;
                    OnPropertyChanged("CopiedSizeAssay");
                }
            }
        }

        public TitrationAssay CopiedTitrationAssay
        {
            get { return _copiedTitrationAssay; }
            set
            {
                if (value != _copiedTitrationAssay)
                {
                    _copiedTitrationAssay = value;
                    OnPropertyChanged("CopiedTitrationAssay");
                }
            }
        }

        public TemperatureAssay CopiedTemperatureAssay
        {
            get { return _copiedTemperatureAssay; }
            set
            {
                if (value != _copiedTemperatureAssay)
                {
                    _copiedTemperatureAssay = value;
                    OnPropertyChanged("CopiedTemperatureAssay");
                }
            }
        }

        public VentAssay CopiedVentAssay
        {
            get { return _copiedVentAssay; }
            set
            {
                if (value != _copiedVentAssay)
                {
                    _copiedVentAssay = value;
                    OnPropertyChanged("CopiedVentAssay");
                }
            }
        }

        public PassivationAssay CopiedPassivationAssay
        {
            get { return _copiedPassivationAssay; }
            set
            {
                if (value != _copiedPassivationAssay)
                {
                    _copiedPassivationAssay = value;
                    OnPropertyChanged("CopiedPassivationAssay");
                }
            }
        }

        public ChannelAssay CopiedChannelAssay
        {
            get { return _copiedChannelAssay; }
            set
            {
                if (value != _copiedChannelAssay)
                {
                    _copiedChannelAssay = value;
                    OnPropertyChanged("CopiedChannelAssay");
                }
            }
        }

        public WashAssay CopiedWashAssay
        {
            get { return _copiedWashAssay; }
            set
            {
                if (value != _copiedWashAssay)
                {
                    _copiedWashAssay = value;
                    OnPropertyChanged("CopiedWashAssay");
                }
            }
        }

        /// <summary>
        /// Replacing the list leaves SelectedBuffer and SelectedBufferOld as they are; the setter
        /// does not check that the selection is in the new list.
        /// </summary>
        public ObservableCollection<BufferClass> BufferCollection
        {
            get { return _bufferCollection; }
            set
            {
                if (value != _bufferCollection)
                {
                    _bufferCollection = value;
                    OnPropertyChanged("BufferCollection");
                }
            }
        }

        /// <summary>
        /// This object is what GetProjectSettings passes to the scripts. It starts as a blank
        /// BufferClass, and GetProjectContainer replaces it with the first buffer of the list.
        /// </summary>
        public BufferClass SelectedBuffer
        {
            get { return _selectedBuffer; }
            set
            {
                if (value != _selectedBuffer)
                {
                    _selectedBuffer = value;
                    OnPropertyChanged("SelectedBuffer");
                }
            }
        }

        /// <summary>
        /// Set equal to SelectedBuffer by GetProjectContainer; after that it changes only through
        /// this setter, never together with SelectedBuffer.
        /// </summary>
        public BufferClass SelectedBufferOld
        {
            get { return _selectedBufferOld; }
            set
            {
                if (value != _selectedBufferOld)
                {
                    _selectedBufferOld = value;
                    OnPropertyChanged("SelectedBufferOld");
                }
            }
        }

        /// <summary>
        /// Replacing the list leaves SelectedChip and SelectedChipOld untouched, as the buffer list
        /// setter does for its selections.
        /// </summary>
        public ObservableCollection<Chip> ChipCollection
        {
            get { return _chipCollection; }
            set
            {
                if (value != _chipCollection)
                {
                    _chipCollection = value;
                    OnPropertyChanged("ChipCollection");
                }
            }
        }

        /// <summary>
        /// Read by GetProjectSettings. A chip picked from ChipCollection carries the concentration
        /// and hybridization lists that GetChip gave it.
        /// </summary>
        public Chip SelectedChip
        {
            get { return _selectedChip; }
            set
            {
                if (value != _selectedChip)
                {
                    _selectedChip = value;
                    OnPropertyChanged("SelectedChip");
                }
            }
        }

        /// <summary>
        /// Starts null in the constructor and equal to SelectedChip after GetProjectContainer; it
        /// does not follow later changes of SelectedChip.
        /// </summary>
        public Chip SelectedChipOld
        {
            get { return _selectedChipOld; }
            set
            {
                if (value != _selectedChipOld)
                {
                    _selectedChipOld = value;
                    OnPropertyChanged("SelectedChipOld");
                }
            }
        }

        /// <summary>
        /// Stored as text and not checked against any list; the constructor starts it at "No".
        /// </summary>
        public string SelectedThiol
        {
            get { return _selectedThiol; }
            set
            {
                if (value != _selectedThiol)
                {
                    _selectedThiol = value;
                    OnPropertyChanged("SelectedThiol");
                }
            }
        }

        /// <summary>
        /// Handed unchanged to ProjectSettings by GetProjectSettings, together with
        /// SelectRedLedMode.
        /// </summary>
        public string SelectGreenLedMode
        {
            get { return _selectGreenLedMode; }
            set
            {
                if (value != _selectGreenLedMode)
                {
                    _selectGreenLedMode = value;
                    OnPropertyChanged("SelectGreenLedMode");
                }
            }
        }

        public string SelectRedLedMode
        {
            get { return _selectRedLedMode; }
            set
            {
                if (value != _selectRedLedMode)
                {
                    _selectRedLedMode = value;
                    OnPropertyChanged("SelectRedLedMode");
                }
            }
        }

        /// <summary>
        /// Assigning a new dictionary raises "VialsData". Adding to or changing the dictionary in
        /// place raises nothing, since a Dictionary sends no change events.
        /// </summary>
        public Dictionary<string, VialData> VialsData
        {
            get { return _vialsData; }
            set
            {
                if (value != _vialsData)
                {
                    _vialsData = value;
                    OnPropertyChanged("VialsData");
                }
            }
        }

        /// <summary>
        /// Follows the same rule as VialsData, for the positions of GetPositions(true).
        /// </summary>
        public Dictionary<string, VialData> VialsData96
        {
            get { return _vialsData96; }
            set
            {
                if (value != _vialsData96)
                {
                    _vialsData96 = value;
                    OnPropertyChanged("VialsData96");
                }
            }
        }

        /// <summary>
        /// Plain text, starting at "list"; nothing here checks it against fixed values.
        /// </summary>
        public string SelectedAutosamplerView
        {
            get { return _selectedAutosamplerView; }
            set
            {
                if (value != _selectedAutosamplerView)
                {
                    _selectedAutosamplerView = value;
                    OnPropertyChanged("SelectedAutosamplerView");
                }
            }
        }

        /// <summary>
        /// A fresh Autosampler from the constructor. This class does not tie it to IsAutosampler48
        /// or to the vial dictionaries.
        /// </summary>
        public Autosampler AutosamplerInProject
        {
            get { return _autosamplerInProject; }
            set
            {
                if (value != _autosamplerInProject)
                {
                    _autosamplerInProject = value;
                    OnPropertyChanged("AutosamplerInProject");
                }
            }
        }

        /// <summary>
        /// A plain List, so adding or removing samples is not announced; only assigning a new list
        /// raises "AllSamples".
        /// </summary>
        public List<AssaySample> AllSamples
        {
            get { return _allSamples; }
            set
            {
                if (value != _allSamples)
                {
                    _allSamples = value;
                    OnPropertyChanged("AllSamples");
                }
            }
        }

        /// <summary>
        /// Text that starts at "0". The setter compares strings by value, so "0" and "00" count as
        /// a change.
        /// </summary>
        public string TotalTime
        {
            get { return _totalTime; }
            set
            {
                if (value != _totalTime)
                {
                    _totalTime = value;
                    OnPropertyChanged("TotalTime");
                }
            }
        }

        /// <summary>
        /// Kept beside TotalTime with no link between them here; each changes only through its own
        /// setter.
        /// </summary>
        public string NewTotalTime
        {
            get { return _newTotalTime; }
            set
            {
                if (value != _newTotalTime)
                {
                    _newTotalTime = value;
                    OnPropertyChanged("NewTotalTime");
                }
            }
        }

        /// <summary>
        /// The third time text. It also starts at "0" and is independent of the other two.
        /// </summary>
        public string TotalTimeSwitchControl
        {
            get { return _totalTimeSwitchControl; }
            set
            {
                if (value != _totalTimeSwitchControl)
                {
                    _totalTimeSwitchControl = value;
                    OnPropertyChanged("TotalTimeSwitchControl");
                }
            }
        }

        /// <summary>
        /// Starts empty. It is set apart from IsInfo and IsWarning, and nothing here stops both
        /// flags from being true at once.
        /// </summary>
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                if (value != _statusText)
                {
                    _statusText = value;
                    OnPropertyChanged("StatusText");
                }
            }
        }

        public bool IsInfo
        {
            get { return _isInfo; }
            set
            {
                if (value != _isInfo)
                {
                    _isInfo = value;
                    OnPropertyChanged("IsInfo");
                }
            }
        }

        public bool IsWarning
        {
            get { return _isWarning; }
            set
            {
                if (value != _isWarning)
                {
                    _isWarning = value;
                    OnPropertyChanged("IsWarning");
                }
            }
        }

        /// <summary>
        /// Both tooltip texts start empty and are stored exactly as given.
        /// </summary>
        public string SizingToolTip1
        {
            get { return _sizingToolTip1; }
            set
            {
                if (value != _sizingToolTip1)
                {
                    _sizingToolTip1 = value;
                    OnPropertyChanged("SizingToolTip1");
                }
            }
        }

        public string SizingToolTip2
        {
            get { return _sizingToolTip2; }
            set
            {
                if (value != _sizingToolTip2)
                {
                    _sizingToolTip2 = value;
                    OnPropertyChanged("SizingToolTip2");
                }
            }
        }

        /// <summary>
        /// Starts false; only stored and announced here.
        /// </summary>
        public bool IsAddAssayMode
        {
            get { return _isAddAssayMode; }
            set
            {
                if (value != _isAddAssayMode)
                {
                    _isAddAssayMode = value;
                    OnPropertyChanged("IsAddAssayMode");
                }
            }
        }

        /// <summary>
        /// Starts true, while IsCustomNameEditable starts false; the two flags are set
        /// independently.
        /// </summary>
        public bool IsNameEditable
        {
            get { return _isNameEditable; }
            set
            {
                if (value != _isNameEditable)
                {
                    _isNameEditable = value;
                    OnPropertyChanged("IsNameEditable");
                }
            }
        }

        public bool IsCustomNameEditable
        {
            get { return _isCustomNameEditable; }
            set
            {
                if (value != _isCustomNameEditable)
                {
                    _isCustomNameEditable = value;
                    OnPropertyChanged("IsCustomNameEditable");
                }
            }
        }

        /// <summary>
        /// Only stored and announced; adding to a collection here does not set it.
        /// </summary>
        public bool NewAssayCreated
        {
            get { return _newAssayCreated; }
            set
            {
                if (value != _newAssayCreated)
                {
                    _newAssayCreated = value;
                    OnPropertyChanged("NewAssayCreated");
                }
            }
        }

        /// <summary>
        /// Starts false and changes only through this setter.
        /// </summary>
        public bool IsCompleted
        {
            get { return _isCompleted; }
            set
            {
                if (value != _isCompleted)
                {
                    _isCompleted = value;
                    OnPropertyChanged("IsCompleted");
                }
            }
        }

        /// <summary>
        /// Only stored and announced; nothing in this class writes a script.
        /// </summary>
        public bool ShouldSaveScript
        {
            get { return _shouldSaveScript; }
            set
            {
                if (value != _shouldSaveScript)
                {
                    _shouldSaveScript = value;
                    OnPropertyChanged("ShouldSaveScript");
                }
            }
        }

        public bool IsEnough96Well
        {
            get { return _isEnough96Well; }
            set
            {
                if (value != _isEnough96Well)
                {
                    _isEnough96Well = value;
                    OnPropertyChanged("IsEnough96Well");
                }
            }
        }

        public bool IsTooManySamples
        {
            get { return _isTooManySamples; }
            set
            {
                if (value != _isTooManySamples)
                {
                    _isTooManySamples = value;
                    OnPropertyChanged("IsTooManySamples");
                }
            }
        }

        /// <summary>
        /// Starts false; only stored and announced here.
        /// </summary>
        public bool IsRedoUndoActive
        {
            get { return _isRedoUndoActive; }
            set
            {
                if (value != _isRedoUndoActive)
                {
                    _isRedoUndoActive = value;
                    OnPropertyChanged("IsRedoUndoActive");
                }
            }
        }

        /// <summary>
        /// Starts false for every new project; this setter changes only this project's flag.
        /// </summary>
        public bool DontShowMessage
        {
            get { return _dontShowMessage; }
            set
            {
                if (value != _dontShowMessage)
                {
                    _dontShowMessage = value;
                    OnPropertyChanged("DontShowMessage");
                }
            }
        }

        /// <summary>
        /// Each popup flag below is independent and starts false, so several can be true at the
        /// same time.
        /// </summary>
        public bool IsConcLimitPopupVisible
        {
            get { return _isConcLimitPopupVisible; }
            set
            {
                if (value != _isConcLimitPopupVisible)
                {
                    _isConcLimitPopupVisible = value;
                    OnPropertyChanged("IsConcLimitPopupVisible");
                }
            }
        }

        public bool IsDeleteAssayPopupVisible
        {
            get { return _isDeleteAssayPopupVisible; }
            set
            {
                if (value != _isDeleteAssayPopupVisible)
                {
                    _isDeleteAssayPopupVisible = value;
                    OnPropertyChanged("IsDeleteAssayPopupVisible");
                }
            }
        }

        public bool IsDissRatePopupVisible
        {
            get { return _isDissRatePopupVisible; }
            set
            {
                if (value != _isDissRatePopupVisible)
                {
                    _isDissRatePopupVisible = value;
                    OnPropertyChanged("IsDissRatePopupVisible");
                }
            }
        }

        public bool IsExpertPopupVisible
        {
            get { return _isExpertPopupVisible; }
            set
            {
                if (value != _isExpertPopupVisible)
                {
                    _isExpertPopupVisible = value;
                    OnPropertyChanged("IsExpertPopupVisible");
                }
            }
        }

        public bool IsFuncTempVisible
        {
            get { return _isFuncTempVisible; }
            set
            {
                if (value != _isFuncTempVisible)
                {
                    _isFuncTempVisible = value;
                    OnPropertyChanged("IsFuncTempVisible");
                }
            }
        }

        public bool IsHighConcVisible
        {
            get { return _isHighConcVisible; }
            set
            {
                if (value != _isHighConcVisible)
                {
                    _isHighConcVisible = value;
                    OnPropertyChanged("IsHighConcVisible");
                }
            }
        }

        public bool IsPassivationPopupVisible
        {
            get { return _isPassivationPopupVisible; }
            set
            {
                if (value != _isPassivationPopupVisible)
                {
                    _isPassivationPopupVisible = value;
                    OnPropertyChanged("IsPassivationPopupVisible");
                }
            }
        }

        public bool IsReferenceMeltingPopupVisible
        {
            get { return _isReferenceMeltingPopupVisible; }
            set
            {
                if (value != _isReferenceMeltingPopupVisible)
                {
                    _isReferenceMeltingPopupVisible = value;
                    OnPropertyChanged("IsReferenceMeltingPopupVisible");
                }
            }
        }

        /// <summary>
        /// The message flags follow the same rule as the popup flags: they start false and are
        /// changed only by their setters.
        /// </summary>
        public bool IsAssociationBlankMessageVisible
        {
            get { return _isAssociationBlankMessageVisible; }
            set
            {
                if (value != _isAssociationBlankMessageVisible)
                {
                    _isAssociationBlankMessageVisible = value;
                    OnPropertyChanged("IsAssociationBlankMessageVisible");
                }
            }
        }

        public bool IsAnalyteConcentrationLimitationMessageVisible
        {
            get { return _isAnalyteConcentrationLimitationMessageVisible; }
            set
            {
                if (value != _isAnalyteConcentrationLimitationMessageVisible)
                {
                    _isAnalyteConcentrationLimitationMessageVisible = value;
                    OnPropertyChanged("IsAnalyteConcentrationLimitationMessageVisible");
                }
            }
        }

        public bool IsAnalyteConcentrationLimitationBlankMessageVisible
        {
            get { return _isAnalyteConcentrationLimitationBlankMessageVisible; }
            set
            {
                if (value != _isAnalyteConcentrationLimitationBlankMessageVisible)
                {
                    _isAnalyteConcentrationLimitationBlankMessageVisible = value;
                    OnPropertyChanged("IsAnalyteConcentrationLimitationBlankMessageVisible");
                }
            }
        }

        /// <summary>
        /// The setters raise it once per actual change, with the property name as literal text.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event with the given name; the ?. skips the call when no handler is attached.
        /// The names are literal strings, so renaming a property also means changing its string
        /// here, or bindings stop hearing of it.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
