/*
 * Backs the project screen: it owns the command objects the view binds to, three assay tree
 * collections, the project search lists and the selection state. The constructor builds the shared
 * services (file system, DbsWorker, XMLWriter, TreeFill) and hands them, together with the tree
 * collections and the current project container, to the project commands. Most assay and
 * autosampler commands are built without arguments. Value properties raise PropertyChanged only
 * when the new value differs. Command and collection properties are get-only and keep returning
 * the same instances, so bindings need no notification for them. Setting ProjectSelection makes
 * the new container current before listeners are told.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.ViewModel.Commands;
using Build.ViewModel.Commands.Assays;
using Build.ViewModel.Commands.Project;
using Build.ViewModel.Commands.Project.Kinetic;
using Build.ViewModel.Commands.Project.KineticSizing;
using Build.ViewModel.Commands.Project.Titration;
using Build.XMLWorker.Reader;
using Build.XMLWorker.Writer;
using Build.ZipWorker;
using ModernDialog = FirstFloor.ModernUI.Windows.Controls.ModernDialog;
using System.Windows.Documents;
using Build.Common;
using System.Windows;


namespace Build.ViewModel.ViewModels
{
    /// <summary>
    /// The ViewModel for the "Start->Folder" view used e.g. when opening projects
    /// </summary>
    public class ProjectViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Plain auto-property: unlike the other state here, changing it raises no PropertyChanged,
        /// so bound views are not told when it changes.
        /// </summary>
        public bool TreeHasBeenLoaded { get; set; }

        #region Commands

        /// <summary>
        /// Every command field is readonly and assigned once, mostly in the constructor. The
        /// matching get-only properties below hand out these same instances.
        /// </summary>
        private readonly ICommand _cmdStartLoadTree;
        private readonly ICommand _cmdSaveProject;
        private readonly ICommand _cmdSaveAsProject;
        private readonly ICommand _cmdNewProject;
        private readonly ICommand _cmdOpenProject;
        private readonly ICommand _cmdSearchProject;
        private readonly ICommand _cmdSearchRecentProject;
        private readonly ICommand _cmdSaveAndClose;
        /// <summary>
        /// Shares _treeFill and _fileSystem with the tree loader, but receives only the third of
        /// the three tree collections, plus the project container present at construction.
        /// </summary>
        private readonly ICommand _cmdFillTreeFolder;
        private readonly ICommand _cmdLoadAssay;
        private readonly ICommand _cmdDeleteLoadedAssay;
        private readonly ICommand _cmdDeleteStandardAssay;
        private readonly ICommand _cmdSaveAssay;

        //Calculate the timescales for equilibray plots on the overview page
        private readonly ICommand _cmdCalculateLigandsTimePlots;
        //Calculate the timescales for equilibray plots on the overview page in CEST, NR, DQ
        private readonly ICommand _cmdCalculateLigandsTimePlotsSizing;
        //Recalculate the sliders of the Affinity Overview Page
        private readonly ICommand _cmdRecalculateSliderValues;
        //Calculate the theoretical Affinity constants on the overview page
        private readonly ICommand _cmdRecalculateAffinityConstatsAndTimePlots;
        //Calculate the simluated Concentraton plot at boot up instead of buttonpress
        private readonly ICommand _cmdCalculateLigandsConcentrationPlots;

        //Used to fill in the vials on the autosampler from the kinetics menu tab
        private readonly ICommand _cmdFillVialsKinetics;
        //Used to fill in the vials on the autosampler from the kinetics menu tab in CEST, NR, DQ
        private readonly ICommand _cmdFillVialsKineticSizing;
        //Used to fill in the vials on the autosampler from the titration menu tab
        private readonly ICommand _cmdFillVialsTitration;

        /// <summary>
        /// Like most assay and autosampler commands, this one is built with no constructor
        /// arguments, so it receives none of this view model's services or collections through its
        /// constructor.
        /// </summary>
        private readonly ICommand _cmdCreateNewAssay;

        //Delete/Clear the vial item in an autosampler row
        private readonly ICommand _cmdDeleteVialItem;

        private readonly ICommand _cmdClearAutosamplerForAssay;
        private readonly ICommand _cmdClearWholeAutoSampler;
        private readonly ICommand _cmdUpdateAutosamplerOpacities;
        private readonly ICommand _cmdAutoAssignSamples;
        private readonly ICommand _cmdGoToAutosampler;
        private readonly ICommand _cmdIsSerialDilutionActive;

        private readonly ICommand _cmdCopyAssay;
        private readonly ICommand _cmdPasteAssay;

        private readonly ICommand _cmdGetTotalTime;
        private readonly ICommand _cmdUpdatePlotAndAutosamplerKinetics;
        private readonly ICommand _cmdUpdatePlotAndAutosamplerTitration;
        private readonly ICommand _cmdUpdatePlotAndAutosamplerSize;
        private readonly ICommand _cmdUpdatePlotAndAutosamplerVent;
        private readonly ICommand _cmdFillVialsSize;
        private readonly ICommand _cmdAddSampleSize;
        private readonly ICommand _cmdAddSampleTemperature;

        #endregion Commands

        #region Members
        /// <summary>
        /// Three separate assay collections, all handed to the tree-loading command. Because they
        /// are readonly, the TreeSource properties always return the same instances, and the view
        /// sees changes made to them in place through CollectionChanged rather than
        /// PropertyChanged.
        /// </summary>
        private readonly ObservableCollection<Assay> _treeSource;
        private readonly ObservableCollection<Assay> _treeSource2;
        private readonly ObservableCollection<Assay> _treeSource3;
        //List of loaded projects
        private readonly ObservableCollection<ProjectContainer> _loadedProjects = new ObservableCollection<ProjectContainer>();

        /// <summary>
        /// Created by its field initializer, which runs before the constructor body, so the project
        /// commands built there are handed this instance. A later assignment to ProjectSelection
        /// replaces the field but does not change the reference those command constructors were
        /// given.
        /// </summary>
        private Common.PropertyClasses.Project.ProjectContainer _projectSelection = new Common.PropertyClasses.Project.ProjectContainer();

        // the filesystem our application should work on
        private readonly TreeFill _treeFill;
        /// <summary>
        /// One file-system object is shared by DbsWorker, TreeFill, CmdNewProject and
        /// CmdFillTreeFolder. Its field initializer runs before the constructor, so it already
        /// exists when they are created.
        /// </summary>
        private readonly Build.Common.FileAccess.FileSystem _fileSystem = new Common.FileAccess.FileSystem();
        /// <summary>
        /// Created in the constructor from _fileSystem, then passed to _xmlWriter, the open command
        /// and both search commands.
        /// </summary>
        private DbsWorker _dbsWorker;
        private XMLWriter _xmlWriter;
        private ObservableCollection<string> _searchProjects;
        private string _selectedProject;
        private ObservableCollection<string> _searchRecentProjects;
        private string _selectedRecentProject;
        private bool _closeRequested;
        private bool _isOpenMode;
        /// <summary>
        /// Public field rather than a property: the constructor sets it to the start page, but
        /// changes to it raise no PropertyChanged.
        /// </summary>
        public string HelpWindow;

        //Expands custom assays in the treeview
        private bool _isCustomAssaysTreeExpanded;
        //Used to select an item in the assaysview
        private Assay _selectedAssayElement;
        private Assay _selectedToolElement;
        //Undo and redo history of the changes made on the pages
        private readonly UnDoRedo _unDoObject = new UnDoRedo();


        #endregion

        #region Constructor
        /// <summary>
        /// Order matters here. _dbsWorker must exist before _xmlWriter, which takes it. The three
        /// tree collections must be created before CmdProjectStartLoadTree receives them, or that
        /// command would be handed nulls. NewTotalTimeCalculation is static and shared by all Assay
        /// instances, so constructing another ProjectViewModel sets it again.
        /// </summary>
        public ProjectViewModel()
        {
            _dbsWorker = new DbsWorker(_fileSystem);
            _xmlWriter = new XMLWriter(_dbsWorker);
            // XMLReader.ReadAssay is passed as a method group, so TreeFill receives a delegate it
            // can call rather than an assay that has already been read.
            _treeFill = new TreeFill(_fileSystem, XMLReader.ReadAssay);
            // The assays work out the project's total time through the XML worker's scripts.
            Assay.NewTotalTimeCalculation = AssayXmlWriter.GetNewTotalTime;
            _treeSource = new ObservableCollection<Assay>();
            _treeSource2 = new ObservableCollection<Assay>();
            _treeSource3 = new ObservableCollection<Assay>();

            // The arguments are the first collection, the tree filler, then the second and third
            // collections. TreeSource, TreeSource2 and TreeSource3 expose them in that same order.
            _cmdStartLoadTree = new CmdProjectStartLoadTree(_treeSource, _treeFill, _treeSource2, _treeSource3);
            _cmdFillTreeFolder = new CmdFillTreeFolder(_treeFill, _fileSystem, _treeSource3, _projectSelection);

            // Save, save-as, open and save-and-close all receive the container held in
            // _projectSelection at this moment. Save and save-as also share the one _xmlWriter,
            // which was built on _dbsWorker.
            _cmdSaveProject = new CmdSaveProject(_projectSelection, _xmlWriter);
            _cmdSaveAsProject = new CmdSaveAsProject(_projectSelection, _xmlWriter);
            _cmdNewProject = new CmdNewProject(_fileSystem);
            _cmdOpenProject = new CmdOpenProject(_projectSelection,_dbsWorker);
            _cmdSearchProject = new CmdSearchProject(_dbsWorker);
            _cmdSearchRecentProject = new CmdSearchRecentProject(_dbsWorker);
            _cmdSaveAndClose = new CmdSaveAndClose(_projectSelection);

            // From here on the commands take no constructor arguments.
            _cmdLoadAssay = new CmdLoadAssay();
            _cmdDeleteLoadedAssay = new CmdDeleteLoadedAssay();
            _cmdDeleteStandardAssay = new CmdDeleteStandardAssay();
            _cmdSaveAssay = new CmdSaveAssay();

            _cmdCalculateLigandsTimePlots = new CmdCalculateLigandsTimePlotsKinetic();
            _cmdCalculateLigandsTimePlotsSizing = new CmdCalculateLigandsTimePlotsSizing();
            _cmdRecalculateAffinityConstatsAndTimePlots = new CmdRecalculateAffinityConstatsAndTimePlots();
            _cmdRecalculateSliderValues = new CmdRecalculateSliderValues();
            _cmdCalculateLigandsConcentrationPlots = new CmdCalculateLigandsConcentrationPlots();
            _cmdFillVialsKinetics = new CmdFillVialsKinetic();
            _cmdFillVialsKineticSizing = new CmdFillVialsKineticSizing();

            _cmdFillVialsTitration = new CmdFillVialsTitration();
        
            _cmdCreateNewAssay = new CmdCreateNewAssay();

            _cmdDeleteVialItem = new CmdDeleteVialItem();
            _cmdClearAutosamplerForAssay = new CmdClearAutosamplerForAssay();
            _cmdClearWholeAutoSampler = new CmdClearWholeAutoSampler();
            _cmdUpdateAutosamplerOpacities = new CmdUpdateAutosamplerOpacities();
            _cmdAutoAssignSamples = new CmdAutoAssignSamples();
            _cmdGoToAutosampler = new CmdGoToAutosampler();
            _cmdIsSerialDilutionActive = new CmdIsSerialDilutionActive();
            _cmdCopyAssay = new CmdCopyAssay();
            _cmdPasteAssay = new CmdPasteAssay();

            _cmdGetTotalTime = new CmdGetTotalTime();
            _cmdUpdatePlotAndAutosamplerKinetics = new CmdUpdatePlotAndAutosamplerKinetics();
            _cmdUpdatePlotAndAutosamplerTitration = new CmdUpdatePlotAndAutosamplerTitration();
            _cmdUpdatePlotAndAutosamplerSize = new CmdUpdatePlotAndAutosamplerSize();
            _cmdUpdatePlotAndAutosamplerVent = new CmdUpdatePlotAndAutosamplerVent();
            _cmdFillVialsSize = new CmdFillVialsSize();
            _cmdAddSampleSize = new CmdAddSampleSize();
            _cmdAddSampleTemperature = new CmdAddSampleTemperature();

            // Initial values go through the property setters, not the fields, so each value that
            // differs from the field's default is stored through OnPropertyChanged's path.
            SearchProjects = new ObservableCollection<string>();
            SearchRecentProjects = new ObservableCollection<string>();
            // _selectedProject starts as null, so "test.xml" differs and the setter stores it and
            // raises SelectedProject.
            SelectedProject = "test.xml";
            SelectedRecentProject = "test.xml";
            HelpWindow = "Home.html";
            // CloseRequested and IsOpenMode are already false by default, so these two setters
            // find the value unchanged and raise nothing.
            CloseRequested = false;
            IsOpenMode = false;
           
        }
        #endregion Constructor
        #region Properties
        /// <summary>
        /// Returns early when the new value is == the current one, so selecting the same tool again
        /// raises no event.
        /// </summary>
        public Assay SelectedToolElement
        {
            get { return _selectedToolElement; }
            set
            {
                if (value == _selectedToolElement) return;
                _selectedToolElement = value;
                OnPropertyChanged("SelectedToolElement");
            }
        }

        /// <summary>
        /// Same rule as SelectedToolElement: assigning the assay that is already selected does
        /// nothing.
        /// </summary>
        public Assay SelectedAssayElement
        {
            get { return _selectedAssayElement; }
            set
            {
                if (value == _selectedAssayElement) return;
                _selectedAssayElement = value;
                OnPropertyChanged("SelectedAssayElement");
            }
        }


        public bool IsOpenMode
        {
            get { return _isOpenMode; }
            set
            {
                if (value != _isOpenMode)
                {
                    _isOpenMode = value;
                    OnPropertyChanged("IsOpenMode");
                }
            }
        }

        public bool CloseRequested
        {
            get { return _closeRequested; }
            set
            {
                if (value != _closeRequested)
                {
                    _closeRequested = value;
                    OnPropertyChanged("CloseRequested");
                }
            }
        }

        /// <summary>
        /// Comparison is by reference. Assigning a different collection raises SearchProjects, but
        /// adding to or clearing the current one does not; those changes reach the view through the
        /// collection's own CollectionChanged.
        /// </summary>
        public ObservableCollection<string> SearchProjects
        {
            get {  return _searchProjects; }
            set
            {
                if (value == _searchProjects) return;
                _searchProjects = value;
                OnPropertyChanged("SearchProjects");
            }
        }

        /// <summary>
        /// String != compares contents, so assigning a new "test.xml" string while "test.xml" is
        /// selected raises nothing.
        /// </summary>
        public string SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                if (value != _selectedProject)
                {
                    _selectedProject = value;
                    OnPropertyChanged("SelectedProject");
                }
            }
        }

        /// <summary>
        /// Same reference rule as SearchProjects: only a different collection object raises
        /// SearchRecentProjects.
        /// </summary>
        public ObservableCollection<string> SearchRecentProjects
        {
            get { return _searchRecentProjects; }
            set
            {
                if (value == _searchRecentProjects) return;
                _searchRecentProjects = value;
                OnPropertyChanged("SearchRecentProjects");
            }
        }

        public string SelectedRecentProject
        {
            get { return _selectedRecentProject; }
            set
            {
                if (value != _selectedRecentProject)
                {
                    _selectedRecentProject = value;
                    OnPropertyChanged("SelectedRecentProject");
                }
            }
        }

        /// <summary>
        /// Each command property is get-only and returns the instance built when this view model
        /// was created.
        /// </summary>
        public ICommand CmdSaveAndClose
        {
            get { return _cmdSaveAndClose; }
        }

        public ICommand CmdGoToAutosampler
        {
            get { return _cmdGoToAutosampler; }
        }

        public ICommand CmdIsSerialDilutionActive
        {
            get { return _cmdIsSerialDilutionActive; }
        }

        public ICommand CmdFillVialsKinetic
        {
            get { return _cmdFillVialsKinetics; }
        }

        public ICommand CmdFillVialsKineticSizing
        {
            get { return _cmdFillVialsKineticSizing; }
        }

        public ICommand CmdFillVialsTitration
        {
            get { return _cmdFillVialsTitration; }
        }

        /// <summary>
        /// Returns the _cmdCalculateLigandsTimePlots field, which holds a
        /// CmdCalculateLigandsTimePlotsKinetic; the property name follows the command type, not the
        /// field.
        /// </summary>
        public ICommand CmdCalculateLigandsTimePlotsKinetic
        {
            get { return _cmdCalculateLigandsTimePlots; }
        }
        public ICommand CmdCalculateLigandsTimePlotsSizing
        {
            get { return _cmdCalculateLigandsTimePlotsSizing; }
        }

        public ICommand CmdRecalculateAffinityConstatsAndTimePlots
        {
            get { return _cmdRecalculateAffinityConstatsAndTimePlots; }
        }

        public ICommand CmdRecalculateSliderValues
        {
            get { return _cmdRecalculateSliderValues; }
        }

        public ICommand CmdCalculateLigandsConcentrationPlots
        {
            get { return _cmdCalculateLigandsConcentrationPlots; }
        }

        public ICommand CmdSaveProject
        {
            get { return _cmdSaveProject; }
        }

        public ICommand CmdSaveAsProject
        {
            get { return _cmdSaveAsProject; }
        }
        public ICommand CmdNewProject
        {
            get { return _cmdNewProject; }
        }
        public ICommand CmdOpenProject
        {
            get { return _cmdOpenProject;}
        }

        public ICommand CmdSearchProject
        {
            get { return _cmdSearchProject; }
        }
        public ICommand CmdSearchRecentProject
        {
            get { return _cmdSearchRecentProject; }
        }

        public ICommand CmdStartLoadTree
        {
            get { return _cmdStartLoadTree; }
        }

        public ICommand CmdDeleteVialItem
        {
            get { return _cmdDeleteVialItem; }
        }

        public ICommand CmdClearAutosamplerForAssay
        {
            get { return _cmdClearAutosamplerForAssay; }
        }

        public ICommand CmdClearWholeAutoSampler
        {
            get { return _cmdClearWholeAutoSampler; }
        }

        public ICommand CmdUpdateAutosamplerOpacities
        {
            get { return _cmdUpdateAutosamplerOpacities; }
        }

        public ICommand CmdAutoAssignSamples
        {
            get { return _cmdAutoAssignSamples; }
        }

        public ICommand CmdCopyAssay
        {
            get { return _cmdCopyAssay; }
        }

        public ICommand CmdPasteAssay
        {
            get { return _cmdPasteAssay; }
        }

        public ObservableCollection<Assay> TreeSource
        {
            get { return _treeSource; }
        }

        public ObservableCollection<Assay> TreeSource2
        {
            get { return _treeSource2; }
        }

        public ObservableCollection<Assay> TreeSource3
        {
            get { return _treeSource3; }
        }
        /// <summary>
        /// Get-only over a readonly field, so the list object itself is never replaced here; only
        /// its contents can change.
        /// </summary>
        public ObservableCollection<ProjectContainer> LoadedProjects
        {
            get { return _loadedProjects; }
        }
        /// <summary>
        /// Uses !=, so assigning the current container again does nothing. A null value is stored
        /// and still raises the event; the ?. only skips SetAsCurrentProject. That call comes
        /// before OnPropertyChanged, so listeners reacting to the event find the new container
        /// already current.
        /// </summary>
        public ProjectContainer ProjectSelection
        {
            get { return _projectSelection; }
            set
            {
                if (value != _projectSelection)
                {
                    _projectSelection = value;
                    // The scripts are built with the settings of the selected project.
                    _projectSelection?.SetAsCurrentProject();
                    OnPropertyChanged("ProjectSelection");
                }
            }
        }
        public ICommand CmdFillTreeFolder
        {
            get { return _cmdFillTreeFolder; }
        }
        public ICommand CmdLoadAssay
        {
            get { return _cmdLoadAssay;}
        }

        public ICommand CmdDeleteLoadedAssay
        {
            get { return _cmdDeleteLoadedAssay; }
        }

        public ICommand CmdDeleteStandardAssay
        {
            get { return _cmdDeleteStandardAssay;}
        }

        public ICommand CmdSaveAssay
        {
            get { return _cmdSaveAssay; }
        }

        public ICommand CmdCreateNewAssay
        {
            get { return _cmdCreateNewAssay; }
        }

        public ICommand CmdGetTotalTime
        {
            get { return _cmdGetTotalTime; }
        }

        public ICommand CmdUpdatePlotAndAutosamplerKinetics
        {
            get { return _cmdUpdatePlotAndAutosamplerKinetics; }
        }

        public ICommand CmdUpdatePlotAndAutosamplerTitration
        {
            get { return _cmdUpdatePlotAndAutosamplerTitration; }
        }

        public ICommand CmdUpdatePlotAndAutosamplerSize
        {
            get { return _cmdUpdatePlotAndAutosamplerSize; }
        }

        public ICommand CmdUpdatePlotAndAutosamplerVent
        {
            get { return _cmdUpdatePlotAndAutosamplerVent; }
        }

        public ICommand CmdFillVialsSize
        {
            get { return _cmdFillVialsSize; }
        }

        public ICommand CmdAddSampleSize
        {
            get { return _cmdAddSampleSize; }
        }

        public ICommand CmdAddSampleTemperature
        {
            get { return _cmdAddSampleTemperature; }
        }

        /// <summary>
        /// Get-only: the UnDoRedo object created with this view model is the one history that every
        /// caller shares.
        /// </summary>
        public UnDoRedo UnDoObject
        {
            get { return _unDoObject; }
        }
        #endregion Properties


        #region Implase PropertyChangedEventHandle for the MVVM-Pattern
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual so a derived class can change how notifications are raised. The handler is
        /// copied to a local first, so a subscriber detaching between the null check and the call
        /// cannot cause a null invocation. Callers here pass names explicitly; leaving the argument
        /// out lets CallerMemberName fill in the calling property's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        //Adds the assay chosen in the new-assay menu of the project screen
        private readonly ICommand _cmdAddAssay = new CmdAddAssay();

        /// <summary>
        /// Unlike most commands, this one and the cut and duplicate commands below are created by
        /// field initializers, which run before the constructor body. They also take no arguments.
        /// </summary>
        public ICommand CmdAddAssay
        {
            get { return _cmdAddAssay; }
        }

        //Cut and duplicate of the selected assay in the project screen's assay list
        private readonly ICommand _cmdCutAssay = new CmdCutAssay();
        /// <summary>
        /// Created with the view model, like _cmdCutAssay above, and exposed through the get-only
        /// CmdDuplicateAssay property.
        /// </summary>
        private readonly ICommand _cmdDuplicateAssay = new CmdDuplicateAssay();

        public ICommand CmdCutAssay
        {
            get { return _cmdCutAssay; }
        }

        public ICommand CmdDuplicateAssay
        {
            get { return _cmdDuplicateAssay; }
        }
    }
}
