/*
 * Holds the settings of a kinetics assay (association and dissociation fluidics, concentration
 * series, rate constants, temperatures, excitation power) and turns them into simulated binding
 * curves, a sample list, axis ticks, sample amounts and a filled-in kinetic script. Changes to
 * flow, volume or time in either fluidic set, or to the highest concentration or rate constants,
 * reach UpdateEverything through SynchronizeFluidics or ReactToPropertyChanged. UpdateEverything
 * then reruns simulation, samples, axes, amounts, legend and excitation settings for this assay
 * and, for capture kits, for a secondary assay. Association and dissociation normally share one
 * flow and a combined volume ceiling that depends on the pump. SetSampleConsumptionValues copies
 * the finished samples and settings into the script object and writes the script's generated
 * samples back into SampleList. Copies are made by binary serialization, so handlers, limits and
 * the optimizer have to be set up again afterwards.
 */
namespace Build.Common.PropertyClasses.Project.Kinetic
{
    using PropertyClasses.Project.ScriptClasses.Assays;
    using PropertyClasses.Project.ConcentrationRangeGeneration;
    using PropertyClasses.Project.Simulations;
    using PropertyClasses.Project.ValueWithUnitData;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using Delimon.Win32.IO;
    using ScriptClasses.Parameters;
    using Enums;
    using SampleClasses;
    using TriangularData;
    using Path = System.IO.Path;

    /// <summary>
    /// Serializable because Clone and CloneWithoutInitialization copy the whole object through
    /// BinaryFormatter; fields marked NonSerialized come back with default values in such copies.
    /// </summary>
    [Serializable]
    public class KineticAssay : SandwichableAssay
    {
        #region Member variables

        /// <summary>
        /// Second assay of a capture kit: UpdateEverything computes it alongside this one,
        /// SetSampleConsumptionValues takes dissociation, flow and pump settings from it, and a
        /// primary assay holding one skips fluidic synchronization entirely.
        /// </summary>
        private KineticAssay _secondaryKineticAssay;

        private bool _isPrimaryInteraction;

        /// <summary>
        /// NonSerialized, so copies rebuild it through SetupAutomaticExperimentParameterOptimizer;
        /// a CloneWithoutInitialization copy has none.
        /// </summary>
        [NonSerialized]
        private ExperimentOptimizer _experimentParameterOptimizer;

        private double _kdCustom;

        private double _konCustom;

        private double _koffCustom;

        private ObservableCollection<string> _proteinCollection;

        private string _selectedProtein;

        private string _proteinTooltip;

        private ObservableCollection<TemperatureData> _temperatureCollection;

        private ObservableCollection<TemperatureData> _primaryTemperatureCollection;

        private TemperatureData _selectedTemperature;

        private TemperatureData _selectedPrimaryTemperature;

        private ObservableCollection<string> _temperatureFunctionalizationCollection;

        private string _selectedTemperatureFunctionalization;

        private ConcentrationData _selectedConcentrationLigandEdit;

        private string _selectedKitOld;

        private int _associationDissociation;

        /// <summary>
        /// _maxX, _stepX and _tickCount describe the x axis that CalculateAxisLimits writes, in
        /// seconds or minutes as _timeString states.
        /// </summary>
        private double _maxX;

        private double _stepX;

        private int _tickCount;

        private string _timeString;

        private double _maxX2;

        private bool _isRegenerate;

        private string _warningMessage;

        private string _cHighWarning;

        private string _cLowWarning;

        private string _cPointsWarning;

        private bool _isAuto;

        private bool _isIndividualDissociations;

        private bool _addExtraBufferDissociation;

        private bool _isBufferDissociation;

        private string _transferVolume;

        private bool _isPerformAsSizingActive;

        private bool _isDynamicMode;

        private bool _isDissRateWarning;

        private bool _isDissRateOpened;

        private GridUnitType _gridHeight;

        private double _cutOffConcentration;

        private string _stockConcentration;

        private string _concentrationMgMl;

        private ObservableCollection<string> _stockUnitCollection;

        private string _selectedStockUnit;

        private bool _isPrimaryKinetic;

        private ObservableCollection<string> _assocConcOrderCollection;

        private string _selectedAssocConcOrder;

        private string _assocExPoValue;

        private string _assocExPoUnit;

        private string _dissocExPoValue;

        private string _dissocExPoUnit;

        private string _stopFlowExPoValue;

        private string _stopFlowExPoUnit;

        private bool _assocDissocLocked;

        private int _interactionIndex;

        private FluidicPump _selectedFluidicPump;

        /// <summary>
        /// Samples per second; GetSamplingRate caps it at the device maximum when it is read, and
        /// SetSampleConsumptionValues turns it into an integration time of 1 divided by the rate.
        /// </summary>
        private double _samplingRate;

        /// <summary>
        /// Ceiling for association plus dissociation volume, set by SetDissociationVolumeLimits:
        /// infinite with the peristaltic pump, 4500 + 50 with the syringe pump.
        /// </summary>
        private double _combinedLimitForFluidicVolumes;

        /// <summary>
        /// NonSerialized, so a deserialized copy has null here until Clone creates a new list;
        /// holds one simulated curve per concentration, in the order of the concentration series.
        /// </summary>
        [NonSerialized]
        private ObservableCollection<KineticsSimulation> _kineticSimulationList;

        #endregion

        #region Properties

        /// <summary>
        /// Concentration series; ReactToPropertyChanged is subscribed to it, so a change of
        /// ConcentrationHighest reruns UpdateEverything.
        /// </summary>
        public ConcentrationParameters AssayConcentrationParameters { get; private set; }

        /// <summary>
        /// Dissociation flow, time and volume; its flow follows the association flow through
        /// SynchronizeFluidics, and its volume range depends on SelectedFluidicPump.
        /// </summary>
        public FluidicParameters DissociationFluidicParameters { get; private set; }

        public KineticAssay(ProjectContainer project) : this()
        {
            // Without a project UpdateEverything does nothing, and SamplingRate and
            // SetSampleConsumptionValues read the project's device and settings.
            Project = project;
            KineticAssayInitialization();
        }

        public KineticAssay()
        {
            // Project stays null here, so the simulation pipeline stays idle until a project is
            // assigned.
            KineticAssayInitialization();
        }

        void KineticAssayInitialization()
        {
            // Subscribes to the assay's own notifications so that WarningMessage,
            // DissociationFlow, SelectedFluidicPump and the kinetics-related names trigger their
            // follow-up work.
            PropertyChanged += ReactToPropertyChanged;

            _samplingRate = 1;
            _isDissRateOpened = false;
            _interactionIndex = 0;

            // The two orders offered for the association series; the selected one goes to the
            // script as ConcOrder.
            _assocConcOrderCollection = new ObservableCollection<string> { "Ascending", "Descending" };
            _selectedAssocConcOrder = "Ascending";

            _isPrimaryInteraction = true;
            _isPrimaryKinetic = true;

            _selectedFluidicPump = FluidicPump.SyringePump;

            // Order matters: the association set must exist before the dissociation set, because
            // SetDissociationVolumeLimits applies the shared ceiling to both, and all three sets
            // must exist before the optimizer is built at the end.
            InitializeAssociationFluidicParameters(true);
            InitializeDissociationFluidicParameters(true);
            InitializeConcentrationParameters(true);
            // 10E-11 is 1e-10, so the custom Kd evaluates to 5e-10; in the same way the custom
            // on-rate is 6e6 and the custom off-rate 3e-3.
            _kdCustom = 5 * 10E-11;
            _konCustom = 6 * 10E+5;
            _koffCustom = 3 * 10E-4;
            // Created here because the field is NonSerialized; Clone creates a fresh one for each
            // copy.
            _kineticSimulationList = new ObservableCollection<KineticsSimulation>();
            _cutOffConcentration = 1;

            // Picks the association flow from the on-rate in three bands: below 1e5 gives 10, 1e5
            // up to 1e7 gives 50, anything higher gives 100; an on-rate of 6e5 gives 50. The
            // assignment passes through SynchronizeFluidics, which copies it to the dissociation
            // set because no secondary assay is attached yet.
            if (AssayKineticsParameters.OnRate < 100000)
            {
                AssociationFluidicParameters.Flow = 10;
            }
            else if (AssayKineticsParameters.OnRate >= 100000 && AssayKineticsParameters.OnRate <= 10000000)
            {
                AssociationFluidicParameters.Flow = 50;
            }
            else
            {
                AssociationFluidicParameters.Flow = 100;
            }

            LigandSampleName = "cNL-B-48-Conjugate";

            _proteinCollection = new ObservableCollection<string>
            {
                "Kd =  50 fM | Biotin <-> Streptavidin",
                "Kd =   1 pM | Adalimumab <–> Human TNF alpha",
                "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1",
                "Kd =   1 nM | Monoclonal antibody <–> Prostate specific antigen",
                "Kd =   5 nM | Polymerase 1 <–> DNA",
                "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2",
                "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2",
                "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2",
                "Custom..."
            };

            // Starts on the 500 pM entry of ProteinCollection; the string must match an entry
            // exactly for a list selection to find it.
            _selectedProtein = "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1";
            _proteinTooltip = "one of the strongest non-covalent interactions known";

            // Each temperature list starts with a single 25 degree entry; the selected
            // temperatures below are separate TemperatureData objects, not members of these lists.
            _temperatureCollection = new ObservableCollection<TemperatureData>
            {
                new TemperatureData
                {
                    Temperature = 25
                }
            };

            _primaryTemperatureCollection = new ObservableCollection<TemperatureData>
            {
                new TemperatureData
                {
                    Temperature = 25
                }
            };

            _selectedTemperature = new TemperatureData
            {
                Temperature = 25
            };

            _selectedPrimaryTemperature = new TemperatureData
            {
                Temperature = 25
            };

            // SetSampleConsumptionValues strips the "°C" suffix and parses the rest, so every
            // entry must keep the form number plus °C; "37°C" becomes 37.
            _temperatureFunctionalizationCollection = new ObservableCollection<string> { "25°C", "37°C" };
            _selectedTemperatureFunctionalization = "25°C";
            // SetSampleConsumptionValues builds the ligand ingredient from this value, scaled by
            // 1e-9, for non-capture and custom kits.
            _selectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM" };
            _selectedKitOld = "Conjugate Hybridization";
            _associationDissociation = 1;
            _isRegenerate = true;
            _maxX = 0;
            _stepX = 0;
            _tickCount = 0;
            _timeString = "Time [s]";
            _maxX2 = 0;
            _warningMessage = "";
            _addExtraBufferDissociation = false;
            _cHighWarning = "";
            _cLowWarning = "";
            _cPointsWarning = "";
            _isAuto = false;
            _gridHeight = GridUnitType.Star;
            _isIndividualDissociations = true;
            _transferVolume = "0";
            AnalyteSampleName = "Analyte";
            MolecularWeightAnalyte = 50;
            MolecularWeightLigand = 20;
            _stockConcentration = "1E-03";
            _concentrationMgMl = "50";
            _isDissRateWarning = false;
            // Puts 3 in the first slot of Electrode3 and makes it the only ElectrodeNr entry, so
            // by default SetSampleConsumptionValues observes electrode 3 alone.
            Electrode3[0] = 3;
            ElectrodeNr = new List<int[]> { Electrode3 };
            _isBufferDissociation = true;
            _selectedStockUnit = "mg/ml";
            _stockUnitCollection = new ObservableCollection<string> { "mg/ml", "M" };
            _isPerformAsSizingActive = true;
            _isDynamicMode = true;
            // Same values that SetExPoParametersForKinetics writes for dynamic measurement; the
            // Mcps unit switches automatic excitation power on in the script.
            _assocExPoValue = "1.8";
            _assocExPoUnit = "Mcps";
            _dissocExPoValue = "1.8";
            _dissocExPoUnit = "Mcps";
            _stopFlowExPoValue = "1.8";
            _stopFlowExPoUnit = "Mcps";
            _assocDissocLocked = true;
            // The script object that SetSampleConsumptionValues fills; it casts ScriptClass back
            // to this Kinetic type, so the two must stay the same object type.
            _scriptClass = new PropertyClasses.Project.ScriptClasses.Assays.Kinetic();

            // The optimizer is handed the four parameter objects, so it can only be built after
            // they exist; OptimizeParameters then runs once on them.
            SetupAutomaticExperimentParameterOptimizer();
            _experimentParameterOptimizer.OptimizeParameters();
        }

        /// <summary>
        /// With optimizeParameters true a fresh default series replaces the current one (3
        /// concentrations from 5.6e-10 to 5e-9, splitting factor 3); with false, as for a
        /// deserialized clone, the existing values stay and only limits and the handler are applied
        /// again.
        /// </summary>
        void InitializeConcentrationParameters(bool optimizeParameters)
        {
            if (optimizeParameters)
            {
                AssayConcentrationParameters = new ConcentrationParameters
                {
                    ConcentrationsCount = 3,
                    ConcentrationLowest = 5.6E-10,
                    ConcentrationSplittingFactor = 3,
                    ConcentrationHighest = 5.0E-9,
                };
            }

            // Highest concentration must lie between 1e-14 and 10 and the count between 0 and 30;
            // from here on a violation raises an exception.
            AssayConcentrationParameters.SetLimitsConcentrationHighest(1e-14, 10);
            AssayConcentrationParameters.SetLimitsConcentrationsCount(0, 30);
            AssayConcentrationParameters.ThrowExceptionUponLimitViolation = true;

            // Lets ConcentrationHighest changes of this object reach ReactToPropertyChanged, which
            // reruns UpdateEverything.
            AssayConcentrationParameters.PropertyChanged += ReactToPropertyChanged;
        }

        /// <summary>
        /// Sets the dissociation volume range and the combined ceiling from the pump, then trims
        /// the volumes to the ceiling. Peristaltic: minimum 50, no ceiling; syringe: dissociation 1
        /// to 4550 and 4550 in total. Runs on initialization and whenever DissociationFlow or
        /// SelectedFluidicPump changes.
        /// </summary>
        void SetDissociationVolumeLimits()
        {
            if (SelectedFluidicPump == FluidicPump.PeristalticPump)
            {
                _combinedLimitForFluidicVolumes = double.PositiveInfinity;
                DissociationFluidicParameters.SetLimitsVolume(50, double.PositiveInfinity);
            }
            else
            {
                _combinedLimitForFluidicVolumes = 4500 + 50;
                // Exceptions on limit violation are off only while the new range is set and are
                // switched back on right after.
                DissociationFluidicParameters.ThrowExceptionUponLimitViolation = false;
                DissociationFluidicParameters.SetLimitsVolume(1, 4500 + 50);
                DissociationFluidicParameters.ThrowExceptionUponLimitViolation = true;
            }

            // Association is the dominant side here, so an excess is taken from dissociation
            // first: with a syringe pump, association 3000 and dissociation 2000 make 5000 > 4550,
            // so dissociation drops to 1550.
            ApplySharedFludicVolumeLimit(AssociationFluidicParameters, DissociationFluidicParameters);
        }

        /// <summary>
        /// Same pattern as the concentration setup: true creates defaults with flow 50 and time 5,
        /// false keeps the current values. Times are in minutes, as CalculateSimulation multiplies
        /// them by 60.
        /// </summary>
        void InitializeAssociationFluidicParameters(bool optimizeParameters)
        {
            if (optimizeParameters)
            {
                AssociationFluidicParameters = new FluidicParameters
                {
                    Flow = 50,
                    Time = 5
                };
            }

            AssociationFluidicParameters.DeactivateAutomaticCalculation("Flow");

            AssociationFluidicParameters.SetLimitsVolume(1, 4500);
            // Time limits in minutes: 5.0 / 60 is five seconds and 72 * 60 is 72 hours.
            AssociationFluidicParameters.SetLimitsTime(5.0 / 60, 72 * 60);
            AssociationFluidicParameters.ThrowExceptionUponLimitViolation = true;

            // SynchronizeFluidics keeps flow and the volume ceiling shared and reruns
            // UpdateEverything; RaiseFluidicTexts refreshes the text properties bound to the page.
            AssociationFluidicParameters.PropertyChanged += SynchronizeFluidics;
            AssociationFluidicParameters.PropertyChanged += RaiseFluidicTexts;
        }

        /// <summary>
        /// As for association, but the default dissociation time is 15 minutes.
        /// </summary>
        void InitializeDissociationFluidicParameters(bool optimizeParameters)
        {
            if (optimizeParameters)
            {
                DissociationFluidicParameters = new FluidicParameters
                {
                    Flow = 50,
                    Time = 15
                };
            }

            DissociationFluidicParameters.DeactivateAutomaticCalculation("Flow");

            // Runs after the association set is initialized, since the shared ceiling is applied
            // to both sets.
            SetDissociationVolumeLimits();
            DissociationFluidicParameters.SetLimitsTime(5.0 / 60, 72 * 60);
            DissociationFluidicParameters.ThrowExceptionUponLimitViolation = true;

            DissociationFluidicParameters.PropertyChanged += SynchronizeFluidics;
            DissociationFluidicParameters.PropertyChanged += RaiseFluidicTexts;
        }

        /// <summary>
        /// Handler on both fluidic sets. A Flow change is copied to the other set; a Volume change
        /// lets the other set dominate, so the edited volume itself is cut back: ceiling 4550,
        /// dissociation 2000, association set to 4000 ends as 2550. Volume, Time and Flow then
        /// rerun UpdateEverything once.
        /// </summary>
        void SynchronizeFluidics(object sender, PropertyChangedEventArgs e)
        {
            // A primary assay with a secondary keeps its two phases independent; nothing is
            // synchronized and UpdateEverything is not called from here.
            if (IsPrimaryKinetic && SecondaryKineticAssay != null)
            {
                return;
            }

            var changedParameters = sender as FluidicParameters;

            if (changedParameters != null)
            {
                var syncingPartner = FluidicSynchronizationPartner(changedParameters);

                switch (e.PropertyName)
                {
                    case "Flow":
                        // The handler is detached while the partner's flow is written so that the
                        // partner's change does not come back here and loop.
                        syncingPartner.PropertyChanged -= SynchronizeFluidics;
                        syncingPartner.Flow = changedParameters.Flow;
                        syncingPartner.PropertyChanged += SynchronizeFluidics;
                        break;
                    case "Volume":
                        // Partner first, edited set second: the edited set is the submissive one
                        // and gets reduced.
                        ApplySharedFludicVolumeLimit(syncingPartner, changedParameters);
                        break;
                }
            }

            if (e.PropertyName == "Volume" || e.PropertyName == "Time" || e.PropertyName == "Flow")
            {
                UpdateEverything();
            }
        }

        /// <summary>
        /// Returns the other of the two sets; anything that is not the association set maps to the
        /// association set.
        /// </summary>
        FluidicParameters FluidicSynchronizationPartner(FluidicParameters fluidicParameters)
        {
            if (fluidicParameters == AssociationFluidicParameters)
            {
                return DissociationFluidicParameters;
            }
            else
            {
                return AssociationFluidicParameters;
            }
        }

        /// <summary>
        /// Reruns the optimizer built in SetupAutomaticExperimentParameterOptimizer; a copy from
        /// CloneWithoutInitialization has no optimizer.
        /// </summary>
        public void AutoCalculateConcentrationParameters()
        {
            _experimentParameterOptimizer.OptimizeParameters();
        }

        /// <summary>
        /// Fills the Kinetic script from this assay, and from its secondary for capture kits, then
        /// swaps the script's generated samples into SampleList. It picks the observed electrode,
        /// the frequency from chip and complex weight, potentials and excitation power from
        /// measurement mode and buffer, the sample lists, and volumes, flows and temperatures.
        /// Needs Project with its settings and device, and a SampleList built by UpdateEverything.
        /// </summary>
        public void SetSampleConsumptionValues()
        {
            PropertyClasses.Project.ScriptClasses.Assays.Kinetic kineticScript = (PropertyClasses.Project.ScriptClasses.Assays.Kinetic)ScriptClass;
            var consumptionValues = new List<string> { "0", "0", "0", "0", "0", "0" };
            var observeElectrodes = new List<bool> { false, false, false, false, false, false };
            int val = 10;
            double complexMolecularWeight = 0;
            var copyAssay = this;

            // A capture kit without a secondary assay returns at once and leaves the script as it
            // was.
            if ((copyAssay.SelectedKit.ToLower().Contains("capture")) &&
                (copyAssay.SecondaryKineticAssay == null))
            {
                return;
            }

            // Read from this assay before copyAssay may be replaced by the secondary's copy, so
            // the NTA volume and primary flow set further down stay this assay's values.
            double associationFluidicVolume = copyAssay.AssociationFluidicParameters.Volume;
            double associationFluidicFlow = copyAssay.AssociationFluidicParameters.Flow;

            if (copyAssay.SelectedKit == "Capture: His-tag" && copyAssay.SecondaryKineticAssay != null)
            {
                // For the His-tag kit the electrode data are read from an uninitialized copy of
                // the secondary that is given this assay's electrodes and, as ligand name, this
                // assay's analyte name.
                copyAssay = SecondaryKineticAssay.CloneWithoutInitialization() as KineticAssay;

                if (copyAssay != null)
                {
                    copyAssay.LigandSampleName = AnalyteSampleName;
                    copyAssay.AnalyteSampleName = copyAssay.AnalyteSampleName;
                    copyAssay.ElectrodeNr = new List<int[]>(ElectrodeNr);
                    copyAssay.Electrode1 = Electrode1;
                    copyAssay.Electrode2 = Electrode2;
                    copyAssay.Electrode3 = Electrode3;
                    copyAssay.Electrode4 = Electrode4;
                    copyAssay.Electrode5 = Electrode5;
                    copyAssay.Electrode6 = Electrode6;
                }
            }

            if (copyAssay.Electrode1[0] != 0)
            {
                consumptionValues.Add(copyAssay.Electrode1[1].ToString());
            }
            else
            {
                consumptionValues.Add(copyAssay.Electrode1[1] != 0 ? "100" : "0");
            }

            consumptionValues.Add(copyAssay.Electrode1[1] != 0 ? "100" : "0");

            if (copyAssay.Electrode2[0] != 0)
            {
                consumptionValues.Add(copyAssay.Electrode2[1].ToString());
            }
            else
            {
                consumptionValues.Add(copyAssay.Electrode2[1] != 0 ? "100" : "0");
            }

            if (copyAssay.Electrode3[0] != 0)
            {
                consumptionValues.Add(copyAssay.Electrode3[1].ToString());
            }
            else
            {
                consumptionValues.Add(copyAssay.Electrode3[1] != 0 ? "100" : "0");
            }

            if (copyAssay.Electrode4[0] != 0)
            {
                consumptionValues.Add(copyAssay.Electrode4[1].ToString());
            }
            else
            {
                consumptionValues.Add(copyAssay.Electrode4[1] != 0 ? "100" : "0");
            }

            if (copyAssay.Electrode5[0] != 0)
            {
                consumptionValues.Add(copyAssay.Electrode5[1].ToString());
            }
            else
            {
                consumptionValues.Add(copyAssay.Electrode5[1] != 0 ? "100" : "0");
            }

            if (copyAssay.Electrode6[0] != 0)
            {
                consumptionValues.Add(copyAssay.Electrode6[1].ToString());
            }
            else
            {
                consumptionValues.Add(copyAssay.Electrode6[1] != 0 ? "100" : "0");
            }

            // Exactly one electrode is observed: the highest non-zero first entry among the
            // ElectrodeNr arrays. With the default ElectrodeNr holding Electrode3 whose first
            // entry is 3, only the third flag is true; with no non-zero entry all flags stay
            // false.
            observeElectrodes = new List<bool> { false, false, false, false, false, false };
            if (copyAssay.ElectrodeNr.Count > 0)
            {
                if (copyAssay.ElectrodeNr.Any(x => x[0] != 0))
                {
                    var currentElectrodeToUse = copyAssay.ElectrodeNr.Where(x => x[0] != 0).Select(y => y[0]).Max();
                    observeElectrodes = new List<bool>
                    {
                        currentElectrodeToUse == 1,
                        currentElectrodeToUse == 2,
                        currentElectrodeToUse == 3,
                        currentElectrodeToUse == 4,
                        currentElectrodeToUse == 5,
                        currentElectrodeToUse == 6
                    };
                }
            }

            // Frequency for kinetics and association; 10 unless the chip groups below change it.
            val = 10;
            // The default weights 50 and 20 give a complex weight of 70, below the 150 threshold.
            complexMolecularWeight = MolecularWeightAnalyte + MolecularWeightLigand;

            // For the first group of four chips the frequency is 20 below a complex weight of 150
            // and 10 from 150 on; for the second group of four it is 10 and 5; any other chip
            // keeps 10. With the default weight of 70 on a first-group chip it is 20.
            if (MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC481 ||
                MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC482 ||
                MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC2482 ||
                MyProjectSettings.SelectedChip.SelectedChipName == ChipName.ENZ541)
            {
                if (complexMolecularWeight < 150)
                {
                    val = 20;
                }
                else if (complexMolecularWeight >= 150)
                {
                    val = 10;
                }
            }
            else if (MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC961 ||
                     MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC962 ||
                     MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC2962 ||
                     MyProjectSettings.SelectedChip.SelectedChipName == ChipName.ENZ801)
            {
                if (complexMolecularWeight < 150)
                {
                    val = 10;
                }
                else if (complexMolecularWeight >= 150)
                {
                    val = 5;
                }
            }

            // Three sets of potentials and excitation power for association, dissociation and stop
            // flow; automatic excitation power is on only when the unit is exactly "Mcps".
            var assocParameters = new TrmSettings
            {
                Vr = "-0.3",
                Va = "0.5",
                LedGreen = AssocExPoValue,
                LedRed = AssocExPoValue,
                AutoExcPo = AssocExPoUnit == "Mcps",
                ParametersVr = true
            };

            var dissocParameters = new TrmSettings
            {
                Vr = "-0.3",
                Va = "0.5",
                LedGreen = DissocExPoValue,
                LedRed = DissocExPoValue,
                AutoExcPo = DissocExPoUnit == "Mcps",
                ParametersVr = false
            };

            var stopFlowParameters = new TrmSettings
            {
                Vr = "-0.1",
                Va = "-0.1",
                LedGreen = StopFlowExPoValue,
                LedRed = StopFlowExPoValue,
                AutoExcPo = StopFlowExPoUnit == "Mcps",
                ParametersVr = false
            };

            // Chosen by mode and buffer; && binds tighter than ||. Dynamic mode uses the
            // association set unless the buffer is X140 or Custom, which use the dissociation set;
            // static mode with X40, X140, Custom or ThiolBased uses stop flow; every other case
            // keeps the association set.
            TrmSettings currentTrm = assocParameters;

            if (SelectedMeasurement == MeasurementMode.DynamicMode && MyProjectSettings.SelectedBuffer.Type == BufferType.X40.ToString() ||
                SelectedMeasurement == MeasurementMode.DynamicMode && MyProjectSettings.SelectedBuffer.Type != BufferType.X140.ToString() && MyProjectSettings.SelectedBuffer.Type != BufferType.Custom.ToString())
            {
                currentTrm = assocParameters;
            }
            else if (SelectedMeasurement == MeasurementMode.DynamicMode && MyProjectSettings.SelectedBuffer.Type == BufferType.X140.ToString() ||
                     SelectedMeasurement == MeasurementMode.DynamicMode && MyProjectSettings.SelectedBuffer.Type == BufferType.Custom.ToString())
            {
                currentTrm = dissocParameters;
            }
            else if (SelectedMeasurement == MeasurementMode.StaticMode && MyProjectSettings.SelectedBuffer.Type == BufferType.X40.ToString())
            {
                currentTrm = stopFlowParameters;
            }
            else if (SelectedMeasurement == MeasurementMode.StaticMode && (MyProjectSettings.SelectedBuffer.Type == BufferType.X140.ToString() || MyProjectSettings.SelectedBuffer.Type == BufferType.Custom.ToString() || MyProjectSettings.SelectedBuffer.Type == BufferType.ThiolBased.ToString()))
            {
                currentTrm = stopFlowParameters;
            }

            // Every sample is tagged with this assay as its source before the script reads them.
            foreach (var sample in SampleList)
            {
                sample.SourceAssay = this;
            }

            // Sample types are matched by number here: 8 for helper samples, further down 5 or 6
            // for the concentration series and 3, 4 or 8 for the samples the script regenerates.
            kineticScript.HelperSamplesList = SampleList.Where(x => x.Type.Id == 8).ToList();
            kineticScript.LigandSample = SampleList.FirstOrDefault(x => x.Type.Id == (int)AssayType.Ligand);
            kineticScript.LigandName = LigandSampleName;

            // The ligand ingredient is rebuilt from SelectedConcentrationLigandEdit, scaled by
            // 1e-9, for kits without "capture" in their name and for kits containing "custom";
            // capture kits keep the ligand sample as it is.
            if (!SelectedKit.ToLower().Contains("capture") || SelectedKit.ToLower().Contains("custom"))
            {
                if (kineticScript.LigandSample != null)
                {
                    kineticScript.LigandSample.Sample = new List<Ingredient>()
                    {
                        new Ingredient
                        {
                            Concentration = SelectedConcentrationLigandEdit.Concentration*1.0E-9,
                            MolecularWeight = MolecularWeightLigand
                        }
                    };
                }
            }

            // A green or red LED mode containing "Ref" sets the control or target use to "100",
            // anything else to "0".
            kineticScript.UseControlAs = MyProjectSettings.SelectGreenLedMode.Contains("Ref") ? "100" : "0";
            kineticScript.UseTargetAs = MyProjectSettings.SelectRedLedMode.Contains("Ref") ? "100" : "0";
            kineticScript.Name = Name;
            kineticScript.Type = Type.ToString();

            kineticScript.ConcOrder = SelectedAssocConcOrder;
            kineticScript.RunningBuffer = MyProjectSettings.SelectedBuffer;
            kineticScript.HisTaggedProtein = SampleList.FirstOrDefault(x => x.Type.Id == (int)AssayType.Capture);
            // NTA association volume only for the His-tag kit, primary association flow for every
            // kit except Conjugate Hybridization; both rounded to whole numbers from the values
            // read before copyAssay was replaced.
            kineticScript.AssociationVolumeNta = SelectedKit == "Capture: His-tag" ? (int)Math.Round(associationFluidicVolume) : 0;
            kineticScript.AssociationFlowPrimary = SelectedKit != "Conjugate Hybridization" ? (int)Math.Round(associationFluidicFlow) : 0;
            kineticScript.SelectedChip = MyProjectSettings.SelectedChip;
            // Both lists hold the samples with type 5 or 6, ascending by the concentration of each
            // sample's main ingredient; KineticSampleList may be replaced just below.
            kineticScript.SampleList = SampleList.Where(x => (x.Type.Id == 5) || (x.Type.Id == 6)).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).ToList();
            kineticScript.KineticSampleList = SampleList.Where(x => (x.Type.Id == 5) || (x.Type.Id == 6)).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).ToList();
            kineticScript.AssociationSampleList = new List<AssaySample>();


            // Uses the secondary's IsIndividualDissociations for non-conjugate kits with a
            // secondary, otherwise this assay's. Without individual dissociations only the highest
            // analyte is dissociated, after a buffer sample if any: analytes at 1, 3 and 9 nM give
            // KineticSampleList [buffer, 9 nM] and AssociationSampleList [1 nM, 3 nM]. This path
            // needs at least one Analyte sample.
            if (((SelectedKit != "Conjugate Hybridization") && (SecondaryKineticAssay != null)) ? !SecondaryKineticAssay.IsIndividualDissociations : !IsIndividualDissociations)
            {
                kineticScript.KineticSampleList = new List<AssaySample>
                {
                    (from x in SampleList where x.Type.Id == (int) AssayType.Analyte select x).
                    OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).Last()
                };

                if ((from x in SampleList where x.Type.Id == (int) AssayType.Buffer select x).Any())
                {
                    kineticScript.KineticSampleList.Insert(0,
                        (from x in SampleList where x.Type.Id == (int) AssayType.Buffer select x).First());
                }

                kineticScript.AssociationSampleList = (from x in SampleList where x.Type.Id == (int) AssayType.Analyte select x).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).ToList();
                kineticScript.AssociationSampleList.RemoveAt(kineticScript.AssociationSampleList.Count - 1);
            }

            // Holds the first Capture sample, or a single null entry when there is none.
            kineticScript.SandwichSampleList = new List<AssaySample> { (from x in SampleList where x.Type.Id == (int)AssayType.Capture select x).FirstOrDefault() };
            // For non-conjugate kits with a secondary, kinetics flow, dissociation volume and
            // secondary association volume and flow come from the secondary; otherwise from this
            // assay, with the secondary values 0. Flows are truncated by the int cast, volumes
            // rounded.
            kineticScript.KineticsFlow = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? (int)SecondaryKineticAssay.DissociationFluidicParameters.Flow : (int)DissociationFluidicParameters.Flow;
            kineticScript.AssociationVolume = (int)Math.Round(AssociationFluidicParameters.Volume);
            kineticScript.DissociationVolume = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? (int)Math.Round(SecondaryKineticAssay.DissociationFluidicParameters.Volume) : (int)Math.Round(DissociationFluidicParameters.Volume);
            kineticScript.AssociationSecondaryVolume = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? (int)Math.Round(SecondaryKineticAssay.AssociationFluidicParameters.Volume) : 0;
            kineticScript.AssociationSecondaryFlow = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? (int)SecondaryKineticAssay.DissociationFluidicParameters.Flow : 0;
            // Temperatures are truncated to whole degrees.
            kineticScript.Temperature = (int)SelectedTemperature.Temperature;
            kineticScript.PrimaryTemperature = (int)SelectedPrimaryTemperature.Temperature;
            // The degree suffix is removed and the number parsed with invariant culture: "25°C"
            // gives 25.
            kineticScript.FuncTemperature = Convert.ToDouble(SelectedTemperatureFunctionalization.Replace("°C", ""), CultureInfo.InvariantCulture);
            kineticScript.SelectedConcentrationLigand = SelectedConcentrationLigand;
            kineticScript.SelectedKit = SelectedKit;
            kineticScript.Mode = SelectedMeasurement == MeasurementMode.StaticMode ? "static" : "dynamic";
            // Peristaltic pump only on devices that support more than the syringe pump, and only
            // if the assay owning the dissociation (the secondary for non-conjugate kits with one)
            // selected it.
            kineticScript.WithPeristalticPump = !Project.SelectedDevice.IsSupportedOnlySyringePump() && (SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? SecondaryKineticAssay.SelectedFluidicPump == FluidicPump.PeristalticPump : SelectedFluidicPump == FluidicPump.PeristalticPump);
            // Flags a series with splitting factor 1, read from the same assay as the dissociation
            // settings.
            kineticScript.IsDilutionFactor1 = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor == 1 : AssayConcentrationParameters.ConcentrationSplittingFactor == 1;
            kineticScript.CaptureConcentration = Convert.ToDouble(HisTagConcentration);
            // Regeneration and functionalization sets start from the global TRM parameters and get
            // only the observed electrodes; kinetics and association sets also take the chosen
            // potentials and frequency.
            kineticScript.TrmParametersForRegenerationNta = GetTrmParameterCopy(GlobalParameters.TrmParametersForRegenerationNta, false);
            kineticScript.TrmParametersForRegenerationNta.ObserveElectrodeList = observeElectrodes;
            kineticScript.TrmParametersForFunctionalization = GetTrmParameterCopy(GlobalParameters.TrmFunctionalizationParameters(false), false);
            kineticScript.TrmParametersForFunctionalization.ObserveElectrodeList = observeElectrodes;
            kineticScript.TrmParametersForKinetics = GetTrmParameterCopy(GlobalParameters.TrmParametersForKinetics, false);

            kineticScript.TrmParametersForKinetics.AutoExcitationPower = currentTrm.AutoExcPo;
            kineticScript.TrmParametersForKinetics.ParametersFromVr = currentTrm.ParametersVr;
            kineticScript.TrmParametersForKinetics.ObserveElectrodeList = observeElectrodes;
            // Parsed with invariant culture from the chosen set: -0.3 and 0.5 for the association
            // and dissociation sets, -0.1 and -0.1 for stop flow.
            kineticScript.TrmParametersForKinetics.RepulsivePotential = Convert.ToDouble(currentTrm.Vr, CultureInfo.InvariantCulture);
            kineticScript.TrmParametersForKinetics.AttractivePotential = Convert.ToDouble(currentTrm.Va, CultureInfo.InvariantCulture);
            kineticScript.TrmParametersForKinetics.Frequency = val;
            // Integration time is the reciprocal of the capped sampling rate: a rate of 1 gives 1,
            // a rate of 4 gives 0.25.
            kineticScript.TrmParametersForKinetics.IntegrationTime = 1.0 / SamplingRate;

            kineticScript.TrmParametersForAssociation = GetTrmParameterCopy(GlobalParameters.TrmParametersForAssociation, false);
            kineticScript.TrmParametersForAssociation.AutoExcitationPower = currentTrm.AutoExcPo;
            kineticScript.TrmParametersForAssociation.ParametersFromVr = currentTrm.ParametersVr;
            kineticScript.TrmParametersForAssociation.ObserveElectrodeList = observeElectrodes;
            kineticScript.TrmParametersForAssociation.RepulsivePotential = Convert.ToDouble(currentTrm.Vr, CultureInfo.InvariantCulture);
            kineticScript.TrmParametersForAssociation.AttractivePotential = Convert.ToDouble(currentTrm.Va, CultureInfo.InvariantCulture);
            kineticScript.TrmParametersForAssociation.Frequency = val;

            // With regeneration every concentration-series sample is functionalized, lowest first;
            // without it only the lowest one, or a single null entry when there is none.
            if (IsRegenerate)
            {
                kineticScript.FuncSampleList = SampleList.Where(x => (x.Type.Id == 5) || (x.Type.Id == 6)).OrderBy(y => y.Sample[y.MainSampleIndex].Concentration).ToList();
            }
            else
            {
                kineticScript.FuncSampleList = new List<AssaySample>() { SampleList.Where(x => (x.Type.Id == 5) || (x.Type.Id == 6)).OrderBy(y => y.Sample[y.MainSampleIndex].Concentration).ToList().FirstOrDefault() };
            }

            // Regeneration and functionalization use excitation value 1 for both colours; kinetics
            // and association use the chosen set's LED value, with a comma turned into a dot
            // before the invariant parse, so "1,8" reads as 1.8.
            kineticScript.TrmParametersForRegenerationNta.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            kineticScript.TrmParametersForFunctionalization.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            kineticScript.TrmParametersForKinetics.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble(currentTrm.LedGreen.Replace(',', '.'), CultureInfo.InvariantCulture), Convert.ToDouble(currentTrm.LedRed.Replace(',', '.'), CultureInfo.InvariantCulture));
            kineticScript.TrmParametersForAssociation.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble(currentTrm.LedGreen.Replace(',', '.'), CultureInfo.InvariantCulture), Convert.ToDouble(currentTrm.LedRed.Replace(',', '.'), CultureInfo.InvariantCulture));
            // The script's samples are emptied so that CreateScriptInstances and the script's
            // SetSampleConsumptionValues build them from the lists set above.
            kineticScript.Samples.Clear();

            kineticScript.CreateScriptInstances();
            kineticScript.SetSampleConsumptionValues();

            // Script samples with type 3, 4 or 8 are cloned and tagged with this assay; the other
            // script samples are kept as they are and tagged as well.
            var newAnalyteSamples = new List<AssaySample>();

            foreach (var sample in kineticScript.Samples.Where(x => (x.Type.Id == 3) || (x.Type.Id == 4) || (x.Type.Id == 8)))
            {
                newAnalyteSamples.Add(sample.Clone() as AssaySample);
                newAnalyteSamples.Last().SourceAssay = this;
            }

            var additions = kineticScript.Samples.Where(x => (x.Type.Id != 3) && (x.Type.Id != 4) && (x.Type.Id != 8)).ToList();
            foreach (var sample in additions)
            {
                sample.SourceAssay = this;
            }

            // SampleList keeps its own samples except types 3, 4 and 8, which are replaced by the
            // clones. Inserting each clone at index 0 reverses their order: script order a, b, c
            // ends as c, b, a at the head of SampleList.
            SampleList = new ObservableCollection<AssaySample>(SampleList.Where(x => (x.Type.Id != 3) && (x.Type.Id != 4) && (x.Type.Id != 8)).ToList());

            foreach (var sample in newAnalyteSamples)
            {
                SampleList.Insert(0, sample);
            }

            // The script then holds the same clone objects first and its other samples after them,
            // so SampleList and the script share these instances.
            kineticScript.Samples.Clear();
            kineticScript.Samples.AddRange(newAnalyteSamples);
            kineticScript.Samples.AddRange(additions);
        }

        /// <summary>
        /// Receives this assay's own notifications and those of AssayConcentrationParameters, and
        /// tells them apart by property name only.
        /// </summary>
        protected override void ReactToPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A non-empty warning goes to the status line, an empty one clears it; nothing else
            // runs for this name.
            if (e.PropertyName == HelperForDelegates.GetPropertyName(() => WarningMessage))
            {
                if (!string.IsNullOrEmpty(WarningMessage))
                {
                    HelperForStatusLine.SetStatusLine(Project, true, false, WarningMessage);
                }
                else
                {
                    HelperForStatusLine.ResetStatusLine(Project);
                }

                return;
            }

            // Flow or pump changes only recompute the dissociation volume range and ceiling; a
            // flow set through DissociationFlow has already passed SynchronizeFluidics by way of
            // the fluidic parameters.
            if (e.PropertyName == "DissociationFlow" || e.PropertyName == "SelectedFluidicPump")
            {
                SetDissociationVolumeLimits();
                return;
            }

            // Highest concentration or any rate constant reruns the whole pipeline, whichever
            // subscribed object raises the name.
            if (e.PropertyName == "ConcentrationHighest" || e.PropertyName == "DissociationConstant" || e.PropertyName == "OnRate" || e.PropertyName == "OffRate")
            {
                UpdateEverything();
            }
        }

        /// <summary>
        /// Lowers the submissive volume so that both volumes together stay within
        /// _combinedLimitForFluidicVolumes; the dominant one is left alone unless that is not
        /// enough. With an infinite ceiling (peristaltic pump) nothing changes.
        /// </summary>
        void ApplySharedFludicVolumeLimit(FluidicParameters dominantFluidicParameters, FluidicParameters submissiveFluidicParameters)
        {
            // Detached while the volume is written so that SynchronizeFluidics does not run again
            // for this change.
            submissiveFluidicParameters.PropertyChanged -= SynchronizeFluidics;

            if (dominantFluidicParameters.Volume + submissiveFluidicParameters.Volume > _combinedLimitForFluidicVolumes)
            {
                submissiveFluidicParameters.Volume = _combinedLimitForFluidicVolumes - dominantFluidicParameters.Volume;
            }

            submissiveFluidicParameters.PropertyChanged += SynchronizeFluidics;

            // If the sum still exceeds the ceiling after the write, the call repeats with the
            // roles swapped so that the other side is reduced.
            if (dominantFluidicParameters.Volume + submissiveFluidicParameters.Volume > _combinedLimitForFluidicVolumes)
            {
                ApplySharedFludicVolumeLimit(submissiveFluidicParameters, dominantFluidicParameters);
            }
        }

        /// <summary>
        /// Reruns simulation, sample list, axes, sample amounts, legend, excitation settings and
        /// the project's total time; does nothing without a project.
        /// </summary>
        public void UpdateEverything()
        {
            if (Project != null)
            {
                CalculateSimulation(this);
                FillSampleList(this);
                CalculateAxisLimits(this);

                // For capture kits with a secondary, the secondary is computed the same way, then
                // this assay's Analyte samples are dropped and all of the secondary's samples
                // appended.
                if (SelectedKit.ToLower().Contains("capture") && SecondaryKineticAssay != null)
                {
                    CalculateSimulation(SecondaryKineticAssay);
                    FillSampleList(SecondaryKineticAssay);
                    CalculateAxisLimits(SecondaryKineticAssay);

                    SampleList = new ObservableCollection<AssaySample>(SampleList.Where(x => x.Type.Id != (int)AssayType.Analyte));

                    foreach (var sample in SecondaryKineticAssay.SampleList)
                    {
                        SampleList.Add(sample);
                    }
                }

                bool isSandwich = false;
                int samplesCountSandwich = 0;

                // For a regenerating capture run with a secondary, the sample count is the
                // secondary's concentration count plus one for an extra buffer association: 3
                // concentrations with the extra buffer give 4.
                if (SecondaryKineticAssay != null && IsRegenerate && SelectedKit.ToLower().Contains("capture"))
                {
                    isSandwich = true;
                    samplesCountSandwich = Convert.ToInt32(SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount) + (SecondaryKineticAssay.AddExtraBufferAssociation ? 1 : 0);
                    SamplesCount = samplesCountSandwich;
                }

                CalculateAosMass(this, Project.IsAutosampler48, isSandwich, samplesCountSandwich, IsPrimaryKinetic);
                UpdateLegend(this, IsPrimaryKinetic);

                if (SelectedKit.ToLower().Contains("capture") && SecondaryKineticAssay != null)
                {
                    CalculateAosMass(SecondaryKineticAssay, Project.IsAutosampler48, isSandwich, samplesCountSandwich, SecondaryKineticAssay.IsPrimaryKinetic);
                    UpdateLegend(SecondaryKineticAssay, SecondaryKineticAssay.IsPrimaryKinetic);
                }

                // Overwrites the excitation settings on every update, so they always follow the
                // current measurement mode.
                SetExPoParametersForKinetics();

                // Recomputed over all assays of the project, not only this one.
                Project.NewTotalTime = GetNewTotalTime(Project.AssayCollection.ToList(), Project);
            }
        }

        /// <summary>
        /// Builds one simulated curve per concentration with a 25 s baseline, phase times converted
        /// from minutes to seconds and a time step of twice the total duration per screen pixel: 5
        /// min association and 15 min dissociation give 1200 s, which on a 1920-pixel screen makes
        /// a step of 1.25 s.
        /// </summary>
        static void CalculateSimulation(KineticAssay kineticAssay)
        {
            int screenWidth = Screen.PrimaryScreen.Bounds.Width;
            List<double> concentrations = kineticAssay.AssayConcentrationParameters.ConcentrationRange();

            // An extra buffer association adds a zero concentration in front: [1, 3, 9] becomes
            // [0, 1, 3, 9].
            if (kineticAssay.AddExtraBufferAssociation)
            {
                concentrations.Insert(0, 0);
            }

            // The list is cleared first, so it never mixes curves from an earlier run.
            kineticAssay.KineticSimulationList.Clear();
            for (int i = 0; i < concentrations.Count; ++i)
            {
                KineticsSimulation kineticsSimulation;

                // A primary capture step has no dissociation phase, so its time step is based on
                // the association time alone.
                if (kineticAssay.IsPrimaryKinetic && kineticAssay.SelectedKit.ToLower().Contains("capture"))
                {
                    kineticsSimulation = new KineticsSimulation
                    {
                        KineticsParameters = kineticAssay.AssayKineticsParameters,
                        Concentration = concentrations[i],
                        ColorDisplay = ColorsPaletteForOverlay.GetColor(i),
                        TimeBaselineAssociation = 25,
                        TimeBaselineDissociation = 0,
                        TimeAssociation = kineticAssay.AssociationFluidicParameters.Time * 60,
                        TimeDissociation = 0,
                        TimeResolution = 2 * (kineticAssay.AssociationFluidicParameters.Time * 60 / screenWidth)
                    };

                }
                else
                {
                    kineticsSimulation = new KineticsSimulation
                    {
                        KineticsParameters = kineticAssay.AssayKineticsParameters,
                        Concentration = concentrations[i],
                        ColorDisplay = ColorsPaletteForOverlay.GetColor(i),
                        TimeBaselineAssociation = 25,
                        TimeBaselineDissociation = 0,
                        TimeAssociation = kineticAssay.AssociationFluidicParameters.Time * 60,
                        TimeDissociation = kineticAssay.DissociationFluidicParameters.Time * 60,
                        TimeResolution = 2 * ((kineticAssay.AssociationFluidicParameters.Time * 60 + kineticAssay.DissociationFluidicParameters.Time * 60) / screenWidth)
                    };
                }

                // Without individual dissociations only the last curve and zero-concentration
                // curves keep their dissociation: with [0, 1, 3, 9], the curves at 1 and 3 end
                // after association.
                if (!kineticAssay.IsIndividualDissociations && (i < concentrations.Count - 1) && (concentrations[i] != 0))
                {
                    kineticsSimulation.TimeDissociation = 0;
                }

                // Each curve is simulated before it is added, so listeners of the collection
                // receive finished curves.
                kineticsSimulation.RunSimulation();
                kineticAssay.KineticSimulationList.Add(kineticsSimulation);
            }
        }

        /// <summary>
        /// Rebuilds SampleList from KineticSimulationList in the same order, each sample taking its
        /// curve's colour. A zero curve yields a Buffer sample only for Conjugate Hybridization or
        /// a secondary assay; other curves yield Capture samples for a primary capture step and
        /// Analyte samples otherwise. CalculateAosMass pairs samples with curves from the end
        /// because a leading zero curve may have no sample.
        /// </summary>
        static void FillSampleList(KineticAssay kineticAssay)
        {
            kineticAssay.SampleList.Clear();

            for (int i = 0; i < kineticAssay.KineticSimulationList.Count; ++i)
            {
                if (kineticAssay.KineticSimulationList[i].Concentration == 0)
                {
                    if (kineticAssay.SelectedKit == "Conjugate Hybridization" || !kineticAssay.IsPrimaryKinetic)
                    {
                        var buffer = AssaySample.CreateAssaySample(kineticAssay.AnalyteSampleName, 0, kineticAssay.MolecularWeightAnalyte, (int)AssayType.Buffer, kineticAssay);
                        buffer.ColorForOverlay = kineticAssay.KineticSimulationList[i].ColorDisplay.ToString();
                        kineticAssay.SampleList.Add(buffer);
                    }
                }
                else
                {
                    if (kineticAssay.IsPrimaryKinetic)
                    {
                        if (kineticAssay.SelectedKit.ToLower().Contains("capture"))
                        {
                            var analyte = AssaySample.CreateAssaySample(kineticAssay.AnalyteSampleName, kineticAssay.KineticSimulationList[i].Concentration, kineticAssay.MolecularWeightAnalyte, (int)AssayType.Capture, kineticAssay);
                            analyte.ColorForOverlay = kineticAssay.KineticSimulationList[i].ColorDisplay.ToString();
                            kineticAssay.SampleList.Add(analyte);
                        }
                        else
                        {
                            var analyte = AssaySample.CreateAssaySample(kineticAssay.AnalyteSampleName, kineticAssay.KineticSimulationList[i].Concentration, kineticAssay.MolecularWeightAnalyte, (int)AssayType.Analyte, kineticAssay);
                            analyte.ColorForOverlay = kineticAssay.KineticSimulationList[i].ColorDisplay.ToString();
                            kineticAssay.SampleList.Add(analyte);
                        }
                    }
                    else
                    {
                        var analyte = AssaySample.CreateAssaySample(kineticAssay.AnalyteSampleName, kineticAssay.KineticSimulationList[i].Concentration, kineticAssay.MolecularWeightAnalyte, (int)AssayType.Analyte, kineticAssay);
                        analyte.ColorForOverlay = kineticAssay.KineticSimulationList[i].ColorDisplay.ToString();
                        kineticAssay.SampleList.Add(analyte);
                    }
                }
            }
        }

        /// <summary>
        /// Sets MaxX, TickCount, StepX and the axis label from the last curve, which keeps its
        /// dissociation phase in every case and so spans the full time range.
        /// </summary>
        void CalculateAxisLimits(KineticAssay kineticAssay)
        {
            if (kineticAssay.KineticSimulationList.Any())
            {
                kineticAssay.MaxX = kineticAssay.KineticSimulationList.Last().SimulationPoints.Select(x => x.XValue).Max();
                double localMaxX = kineticAssay.MaxX;
                int localTickCount = 0;
                int step = 10;

                // Between 1 and 600 s the axis stays in seconds: the step starts at 10 and grows
                // by 10 until at most 20 ticks remain, partial steps counting as a tick. 325 s
                // gives 32 ticks at 10, then 16 + 1 at 20, so 17 ticks of 20. Few ticks become 5:
                // 45 s gives 5 ticks of 5, 3 s gives 5 ticks of 1.
                if ((localMaxX < 600) && (localMaxX > 1))
                {
                    localTickCount = (int)localMaxX / step;

                    while (localTickCount > 20)
                    {
                        step += 10;
                        localTickCount = (int)localMaxX / step;
                        if ((localMaxX % step) != 0)
                        {
                            localTickCount++;
                        }
                    }

                    if ((localTickCount <= 5) && (localMaxX > 5))
                    {
                        localTickCount = 5;
                        step = 5;
                    }
                    else if ((localTickCount <= 5) && (localMaxX < 5))
                    {
                        localTickCount = 5;
                        step = 1;
                    }

                    kineticAssay.MaxX = localMaxX;
                    kineticAssay.TickCount = localTickCount;
                    kineticAssay.TimeString = "Time (s)";
                    kineticAssay.StepX = step;
                }
                else if (localMaxX < 1)
                {
                    // Below 1 s the axis has 5 ticks, the step shrinking with the range: 0.05,
                    // then 0.01 below 0.05, then ONE_DALTON_IN_KILODALTON below 0.01.
                    kineticAssay.MaxX = localMaxX;

                    if (localMaxX < 0.05)
                    {
                        if (localMaxX < 0.01)
                        {
                            kineticAssay.StepX = ONE_DALTON_IN_KILODALTON;
                        }
                        else
                        {
                            kineticAssay.StepX = 0.01;
                        }
                    }
                    else
                    {
                        kineticAssay.StepX = 0.05;
                    }

                    kineticAssay.TickCount = 5;
                    kineticAssay.TimeString = "Time (s)";
                }
                else
                {
                    // From 600 s on, and also at exactly 1 s, the axis is in minutes. 7200 s
                    // becomes 120 min with 12 ticks of 10; 1200 s becomes 20 min, only 2 ticks of
                    // 10, so the step drops to 5 and gives 4 ticks.
                    localMaxX = localMaxX / 60;

                    // The cast applies to localMaxX before the division, so fractional minutes are
                    // truncated and the remainder check adds the partial tick.
                    localTickCount = (int)localMaxX / step;

                    while (localTickCount > 20)
                    {
                        step += 10;
                        localTickCount = (int)localMaxX / step;

                        if ((localMaxX % step) != 0)
                        {
                            localTickCount++;
                        }
                    }

                    if (localTickCount <= 5)
                    {
                        step = 5;
                        localTickCount = (int)localMaxX / step;

                        if ((localMaxX % step) != 0)
                        {
                            localTickCount++;
                        }
                    }

                    // MaxX is written again in minutes, after the assignment in seconds above
                    // already raised its own change.
                    kineticAssay.MaxX = localMaxX;
                    kineticAssay.TickCount = localTickCount;
                    kineticAssay.TimeString = "Time (min)";
                    kineticAssay.StepX = step;
                }
            }
        }

        /// <summary>
        /// Writes the excitation settings that SetSampleConsumptionValues reads: dynamic
        /// measurement gets 1.8 Mcps for all three phases, any other mode 1 LED, except that stop
        /// flow returns to 1.8 Mcps when sizing is inactive and IsDynamicMode is set.
        /// UpdateEverything calls this, so any manual entry is replaced on the next update.
        /// </summary>
        public void SetExPoParametersForKinetics()
        {
            if (SelectedMeasurement == MeasurementMode.DynamicMode)
            {
                AssocExPoValue = "1.8";
                AssocExPoUnit = "Mcps";
                DissocExPoValue = "1.8";
                DissocExPoUnit = "Mcps";
                StopFlowExPoValue = "1.8";
                StopFlowExPoUnit = "Mcps";
            }
            else
            {
                AssocExPoValue = 1.ToString();
                AssocExPoUnit = "LED";
                DissocExPoValue = 1.ToString();
                DissocExPoUnit = "LED";
                StopFlowExPoValue = 1.ToString();
                StopFlowExPoUnit = "LED";

                if (!IsPerformAsSizingActive && IsDynamicMode)
                {
                    StopFlowExPoValue = "1.8";
                    StopFlowExPoUnit = "Mcps";
                }
            }
        }

        /// <summary>
        /// Resets AosTotal and MassTotal and adds up per-sample volume and mass from
        /// CalculateAosMassForAnalytes over the relevant samples, using the association volume and
        /// each sample's matching curve concentration.
        /// </summary>
        public void CalculateAosMass(KineticAssay kineticAssay, bool isAutosampler48,
            bool isSandwich, int samplesCount, bool isPrimaryKinetic)
        {
            var samples = kineticAssay.SampleList;

            kineticAssay.AosTotal = "0";
            kineticAssay.MassTotal = "0";

            List<AssaySample> relevantSamples;


            // The condition reduces to a primary assay whose kit is not Conjugate Hybridization,
            // which counts Capture samples; every other case counts Analyte and Buffer samples.
            if (isPrimaryKinetic && (!isPrimaryKinetic || kineticAssay.SelectedKit != "Conjugate Hybridization"))
            {
                relevantSamples = samples.Where(x => x.Type.Id == (int)AssayType.Capture).ToList();
            }
            else
            {
                relevantSamples = samples.Where(x => (x.Type.Id == (int)AssayType.Analyte) || (x.Type.Id == (int)AssayType.Buffer)).ToList();
            }

            var copyList = relevantSamples;

            // Each sample is paired with a simulation from the end of the list, as a leading zero
            // simulation may have no sample, so the totals stay "0" if there are more samples than
            // simulations.
            if (copyList.Count > kineticAssay.KineticSimulationList.Count)
            {
                return;
            }

            if (kineticAssay.KineticSimulationList.Count > 0)
            {
                string volume;
                string mass;
                // Example pairing: 4 curves [0, 1, 3, 9] and 3 Capture samples use curve indices
                // 1, 2 and 3, so the leading zero curve is skipped.
                for (int i = 0; i < copyList.Count; i++)
                {
                    CalculateAosMassForAnalytes(kineticAssay, isSandwich, isPrimaryKinetic,
                        kineticAssay.AssociationFluidicParameters.Volume, isAutosampler48, samplesCount,
                        out volume, out mass, kineticAssay.KineticSimulationList[i + kineticAssay.KineticSimulationList.Count - copyList.Count].Concentration);
                    // Totals are kept as strings in 0.0E+00 form and parsed again on each step, so
                    // every partial sum is rounded to two significant digits: a volume of 1.26E-05
                    // added to "0" is stored as 1.3E-05.
                    kineticAssay.AosTotal = (Convert.ToDouble(kineticAssay.AosTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(volume, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                    kineticAssay.MassTotal = (Convert.ToDouble(kineticAssay.MassTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(mass, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                }

                // Mode and legend are updated only when there is at least one curve.
                kineticAssay.InteractionMode = isPrimaryKinetic ? InteractionMode.Primary : InteractionMode.Secondary;
                kineticAssay.UpdateLegend();
            }
        }

        /// <summary>
        /// Needs all four parameter objects; called during initialization and again in Clone, since
        /// the optimizer field is NonSerialized.
        /// </summary>
        void SetupAutomaticExperimentParameterOptimizer()
        {
            _experimentParameterOptimizer = new KineticsExperimentOptimizer(AssayKineticsParameters, AssayConcentrationParameters, AssociationFluidicParameters, DissociationFluidicParameters);
        }

        /// <summary>
        /// Caps the stored rate at the device maximum when read, writing the capped value back
        /// without a change notification; needs Project and its selected device.
        /// </summary>
        double GetSamplingRate()
        {
            if (_samplingRate > Project.SelectedDevice.SamplingRateMaximum)
            {
                _samplingRate = Project.SelectedDevice.SamplingRateMaximum;
            }

            return _samplingRate;
        }

        public ObservableCollection<KineticsSimulation> KineticSimulationList
        {
            get { return _kineticSimulationList; }
        }

        public double SamplingRate
        {
            get
            {
                return GetSamplingRate();
            }
            set
            {
                // The setter stores any value unchecked; the cap is applied on the next read.
                if (value != _samplingRate)
                {
                    _samplingRate = value;
                    OnPropertyChanged("SamplingRate");
                }
            }
        }

        /// <summary>
        /// A change reaches ReactToPropertyChanged, which recomputes the dissociation volume range
        /// and the combined ceiling.
        /// </summary>
        public FluidicPump SelectedFluidicPump
        {
            get
            {
                return _selectedFluidicPump;
            }
            set
            {
                if (value != _selectedFluidicPump)
                {
                    _selectedFluidicPump = value;
                    OnPropertyChanged("SelectedFluidicPump");
                }
            }
        }

        /// <summary>
        /// Reads and writes the dissociation set's flow; it notifies even for an unchanged value,
        /// which leads ReactToPropertyChanged to recompute the dissociation volume limits.
        /// </summary>
        public double DissociationFlow
        {
            get
            {
                return DissociationFluidicParameters.Flow;
            }
            set
            {
                DissociationFluidicParameters.Flow = value;
                OnPropertyChanged("DissociationFlow");
            }
        }

        public int InteractionIndex
        {
            get
            {
                return _interactionIndex;
            }
            set
            {
                if (value != _interactionIndex)
                {
                    _interactionIndex = value;
                    OnPropertyChanged("InteractionIndex");
                }
            }
        }

        public bool IsDissRateOpened
        {
            get
            {
                return _isDissRateOpened;
            }
            set
            {
                if (value != _isDissRateOpened)
                {
                    _isDissRateOpened = value;
                    OnPropertyChanged("IsDissRateOpened");
                }
            }
        }

        public bool IsDissRateWarning
        {
            get
            {
                return _isDissRateWarning;
            }
            set
            {
                if (value != _isDissRateWarning)
                {
                    _isDissRateWarning = value;
                    OnPropertyChanged("IsDissRateWarning");
                }
            }
        }

        public bool AssocDissocLocked
        {
            get
            {
                return _assocDissocLocked;
            }
            set
            {
                if (value != _assocDissocLocked)
                {
                    _assocDissocLocked = value;
                    OnPropertyChanged("AssocDissocLocked");
                }
            }
        }

        public string AssocExPoValue
        {
            get
            {
                return _assocExPoValue;
            }
            set
            {
                if (value != _assocExPoValue)
                {
                    _assocExPoValue = value;
                    OnPropertyChanged("AssocExPoValue");
                }
            }
        }

        public string DissocExPoValue
        {
            get
            {
                return _dissocExPoValue;
            }
            set
            {
                if (value != _dissocExPoValue)
                {
                    _dissocExPoValue = value;
                    OnPropertyChanged("DissocExPoValue");
                }
            }
        }

        public string StopFlowExPoValue
        {
            get
            {
                return _stopFlowExPoValue;
            }
            set
            {
                if (value != _stopFlowExPoValue)
                {
                    _stopFlowExPoValue = value;
                    OnPropertyChanged("StopFlowExPoValue");
                }
            }
        }

        public string AssocExPoUnit
        {
            get
            {
                return _assocExPoUnit;
            }
            set
            {
                if (value != _assocExPoUnit)
                {
                    _assocExPoUnit = value;
                    OnPropertyChanged("AssocExPoUnit");
                }
            }
        }

        public string DissocExPoUnit
        {
            get
            {
                return _dissocExPoUnit;
            }
            set
            {
                if (value != _dissocExPoUnit)
                {
                    _dissocExPoUnit = value;
                    OnPropertyChanged("DissocExPoUnit");
                }
            }
        }

        public string StopFlowExPoUnit
        {
            get
            {
                return _stopFlowExPoUnit;
            }
            set
            {
                if (value != _stopFlowExPoUnit)
                {
                    _stopFlowExPoUnit = value;
                    OnPropertyChanged("StopFlowExPoUnit");
                }
            }
        }

        public ObservableCollection<string> AssocConcOrderCollection
        {
            get
            {
                return _assocConcOrderCollection;
            }
            set
            {
                if (value != _assocConcOrderCollection)
                {
                    _assocConcOrderCollection = value;
                    OnPropertyChanged("AssocConcOrderCollection");
                }
            }
        }

        public string SelectedAssocConcOrder
        {
            get
            {
                return _selectedAssocConcOrder;
            }
            set
            {
                if (value != _selectedAssocConcOrder)
                {
                    _selectedAssocConcOrder = value;
                    OnPropertyChanged("SelectedAssocConcOrder");
                }
            }
        }

        public bool IsPrimaryKinetic
        {
            get
            {
                return _isPrimaryKinetic;
            }
            set
            {
                if (value != _isPrimaryKinetic)
                {
                    _isPrimaryKinetic = value;
                    OnPropertyChanged("IsPrimaryKinetic");
                }
            }
        }

        public bool IsPrimaryInteraction
        {
            get
            {
                return _isPrimaryInteraction;
            }
            set
            {
                if (value != _isPrimaryInteraction)
                {
                    _isPrimaryInteraction = value;
                    OnPropertyChanged("IsPrimaryInteraction");
                }
            }
        }

        public bool IsPerformAsSizingActive
        {
            get { return _isPerformAsSizingActive; }
            set
            {
                if (value != _isPerformAsSizingActive)
                {
                    _isPerformAsSizingActive = value;
                    OnPropertyChanged("IsPerformAsSizingActive");
                }
            }
        }

        public bool IsDynamicMode
        {
            get { return _isDynamicMode; }
            set
            {
                if (value != _isDynamicMode)
                {
                    _isDynamicMode = value;
                    OnPropertyChanged("IsDynamicMode");
                }
            }
        }

        public KineticAssay SecondaryKineticAssay
        {
            get
            {
                return _secondaryKineticAssay;
            }
            set
            {
                if (value != _secondaryKineticAssay)
                {
                    _secondaryKineticAssay = value;
                    OnPropertyChanged("SecondaryKineticAssay");
                }
            }
        }

        public ObservableCollection<string> StockUnitCollection
        {
            get
            {
                return _stockUnitCollection;
            }
            set
            {
                if (value != _stockUnitCollection)
                {
                    _stockUnitCollection = value;
                    OnPropertyChanged("StockUnitCollection");
                }
            }
        }

        public string SelectedStockUnit
        {
            get
            {
                return _selectedStockUnit;
            }
            set
            {
                if (value != _selectedStockUnit)
                {
                    _selectedStockUnit = value;
                    OnPropertyChanged("SelectedStockUnit");
                }
            }
        }

        public string StockConcentration
        {
            get
            {
                return _stockConcentration;
            }
            set
            {
                if (value != _stockConcentration)
                {
                    _stockConcentration = value;
                    OnPropertyChanged("StockConcentration");
                }
            }
        }

        public string ConcentrationMgMl
        {
            get
            {
                return _concentrationMgMl;
            }
            set
            {
                if (value != _concentrationMgMl)
                {
                    _concentrationMgMl = value;
                    OnPropertyChanged("ConcentrationMgMl");
                }
            }
        }

        public double CutOffConcentration
        {
            get
            {
                return _cutOffConcentration;
            }

            set
            {
                if (_cutOffConcentration != value)
                {
                    _cutOffConcentration = value;
                    OnPropertyChanged("CutOffConcentration");
                }
            }
        }

        public bool IsBufferDissociation
        {
            get { return _isBufferDissociation; }
            set
            {
                if (_isBufferDissociation != value)
                {
                    _isBufferDissociation = value;
                    OnPropertyChanged("IsBufferDissociation");
                }
            }
        }

        public string SelectedKitOld
        {
            get
            {
                return _selectedKitOld;
            }
            set
            {
                if (value != _selectedKitOld)
                {
                    _selectedKitOld = value;
                    OnPropertyChanged("SelectedKitOld");
                }
            }
        }

        public string TransferVolume
        {
            get { return _transferVolume; }

            set
            {
                if (value != _transferVolume)
                {
                    _transferVolume = value;
                    OnPropertyChanged("TransferVolume");
                }
            }
        }

        /// <summary>
        /// Read by CalculateSimulation to cut dissociation phases and by SetSampleConsumptionValues
        /// to choose the dissociated samples.
        /// </summary>
        public bool IsIndividualDissociations
        {
            get { return _isIndividualDissociations; }

            set
            {
                if (_isIndividualDissociations != value)
                {
                    _isIndividualDissociations = value;
                    OnPropertyChanged("IsIndividualDissociations");
                }
            }
        }

        public bool AddExtraBufferDissociation
        {
            get { return _addExtraBufferDissociation; }

            set
            {
                if (_addExtraBufferDissociation != value)
                {
                    _addExtraBufferDissociation = value;
                    OnPropertyChanged("AddExtraBufferDissociation");
                }
            }
        }

        public GridUnitType GridHeight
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

        public bool IsAuto
        {
            get { return _isAuto; }

            set
            {
                if (_isAuto != value)
                {
                    _isAuto = value;
                    OnPropertyChanged("IsAuto");
                }
            }
        }

        public string CLowWarning
        {
            get { return _cLowWarning; }

            set
            {
                if (_cLowWarning != value)
                {
                    _cLowWarning = value;
                    OnPropertyChanged("CLowWarning");
                }
            }
        }

        public string CPointsWarning
        {
            get { return _cPointsWarning; }

            set
            {
                if (_cPointsWarning != value)
                {
                    _cPointsWarning = value;
                    OnPropertyChanged("CPointsWarning");
                }
            }
        }

        public string CHighWarning
        {
            get { return _cHighWarning; }

            set
            {
                if (_cHighWarning != value)
                {
                    _cHighWarning = value;
                    OnPropertyChanged("CHighWarning");
                }
            }
        }

        /// <summary>
        /// A change is mirrored to the status line by ReactToPropertyChanged; an empty string
        /// clears it.
        /// </summary>
        public string WarningMessage
        {
            get { return _warningMessage; }

            set
            {
                if (_warningMessage != value)
                {
                    _warningMessage = value;
                    OnPropertyChanged("WarningMessage");
                }
            }
        }

        public string ProteinTooltip
        {
            get { return _proteinTooltip; }

            set
            {
                if (_proteinTooltip != value)
                {
                    _proteinTooltip = value;
                    OnPropertyChanged("ProteinTooltip");
                }
            }
        }

        /// <summary>
        /// Read by UpdateEverything for the sandwich sample count and by SetSampleConsumptionValues
        /// to choose which samples are functionalized.
        /// </summary>
        public bool IsRegenerate
        {
            get { return _isRegenerate; }

            set
            {
                if (_isRegenerate != value)
                {
                    _isRegenerate = value;
                    OnPropertyChanged("IsRegenerate");
                }
            }
        }

        public string TimeString
        {
            get { return _timeString; }

            set
            {
                if (_timeString != value)
                {
                    _timeString = value;
                    OnPropertyChanged("TimeString");
                }
            }
        }

        public int TickCount
        {
            get { return _tickCount; }

            set
            {
                if (_tickCount != value)
                {
                    _tickCount = value;
                    OnPropertyChanged("TickCount");
                }
            }
        }

        public double StepX
        {
            get { return _stepX; }

            set
            {
                if (_stepX != value)
                {
                    _stepX = value;
                    OnPropertyChanged("StepX");
                }
            }
        }

        /// <summary>
        /// In seconds or minutes depending on TimeString, as set by CalculateAxisLimits.
        /// </summary>
        public double MaxX
        {
            get { return _maxX; }

            set
            {
                if (_maxX != value)
                {
                    _maxX = value;
                    OnPropertyChanged("MaxX");
                }
            }
        }

        public double MaxX2
        {
            get { return _maxX2; }

            set
            {
                if (_maxX2 != value)
                {
                    _maxX2 = value;
                    OnPropertyChanged("MaxX2");
                }
            }
        }

        public int AssociationDissociation
        {
            get
            {
                return _associationDissociation;
            }
            set
            {
                if (value != _associationDissociation)
                {
                    _associationDissociation = value;
                    OnPropertyChanged("AssociationDissociation");
                }
            }
        }

        public ObservableCollection<string> ProteinCollection
        {
            get
            {
                return _proteinCollection;
            }
            set
            {
                if (value != _proteinCollection)
                {
                    _proteinCollection = value;
                    OnPropertyChanged("ProteinCollection");
                }
            }
        }

        public string SelectedProtein
        {
            get
            {
                return _selectedProtein;
            }
            set
            {
                if (value != _selectedProtein)
                {
                    _selectedProtein = value;
                    OnPropertyChanged("SelectedProtein");
                }
            }
        }

        public ObservableCollection<TemperatureData> TemperatureCollection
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

        public ObservableCollection<TemperatureData> PrimaryTemperatureCollection
        {
            get
            {
                return _primaryTemperatureCollection;
            }
            set
            {
                if (value != _primaryTemperatureCollection)
                {
                    _primaryTemperatureCollection = value;
                    OnPropertyChanged("PrimaryTemperatureCollection");
                }
            }
        }

        public TemperatureData SelectedTemperature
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

        public TemperatureData SelectedPrimaryTemperature
        {
            get
            {
                return _selectedPrimaryTemperature;
            }
            set
            {
                if (value != _selectedPrimaryTemperature)
                {
                    _selectedPrimaryTemperature = value;
                    OnPropertyChanged("SelectedPrimaryTemperature");
                }
            }
        }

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

        public ConcentrationData SelectedConcentrationLigandEdit
        {
            get
            {
                return _selectedConcentrationLigandEdit;
            }
            set
            {
                if (value != _selectedConcentrationLigandEdit)
                {
                    _selectedConcentrationLigandEdit = value;
                    OnPropertyChanged("SelectedConcentrationLigandEdit");
                }
            }
        }

        public double KdCustom
        {
            get
            {
                return _kdCustom;
            }

            set
            {
                if (value != _kdCustom)
                {
                    _kdCustom = value;
                    OnPropertyChanged("KdCustom");
                }
            }
        }

        public double KonCustom
        {
            get
            {
                return _konCustom;
            }

            set
            {
                if (value != _konCustom)
                {
                    _konCustom = value;
                    OnPropertyChanged("KonCustom");
                }
            }
        }

        public double KoffCustom
        {
            get
            {
                return _koffCustom;
            }

            set
            {
                if (value != _koffCustom)
                {
                    _koffCustom = value;
                    OnPropertyChanged("KoffCustom");
                }
            }
        }

        public bool Busy { get; set; }

        #endregion

        /// <summary>
        /// Deep copy through BinaryFormatter, which runs no constructor, so the copy gets back its
        /// project, its own-change handler, a new simulation list, limits and handlers on its
        /// parameter sets and a new optimizer. True resets the parameter sets to defaults and
        /// optimizes them; false keeps the copied values.
        /// </summary>
        public object Clone(bool optimizeParameters)
        {
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            var ms = new MemoryStream();
            formatter.Serialize(ms, this);
            ms.Position = 0;
            KineticAssay assayClone = formatter.Deserialize(ms) as KineticAssay;

            if (assayClone != null)
            {
                assayClone.Project = Project;
                assayClone.PropertyChanged += assayClone.ReactToPropertyChanged;
                // The list is NonSerialized and therefore null after deserialization.
                assayClone._kineticSimulationList = new ObservableCollection<KineticsSimulation>();
                assayClone.InitializeAssociationFluidicParameters(optimizeParameters);
                assayClone.InitializeDissociationFluidicParameters(optimizeParameters);
                assayClone.InitializeConcentrationParameters(optimizeParameters);
                assayClone.InitializeKineticsParameters(optimizeParameters);
                assayClone.SetupAutomaticExperimentParameterOptimizer();

                if (optimizeParameters)
                {
                    assayClone._experimentParameterOptimizer.OptimizeParameters();
                }

                if (assayClone.SecondaryKineticAssay != null)
                {
                    // Cloned from this assay's own secondary, so the copy's secondary gets the
                    // same setup instead of staying a bare deserialized object.
                    assayClone.SecondaryKineticAssay = SecondaryKineticAssay.Clone(optimizeParameters) as KineticAssay;
                }
            }

            return assayClone;
        }

        /// <summary>
        /// Plain deep copy with only the project restored: no handlers, no limits applied again,
        /// and the simulation list and optimizer left null. SetSampleConsumptionValues uses such a
        /// copy for electrode data.
        /// </summary>
        public object CloneWithoutInitialization()
        {
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            var ms = new MemoryStream();
            formatter.Serialize(ms, this);
            ms.Position = 0;
            KineticAssay assayClone = formatter.Deserialize(ms) as KineticAssay;

            if (assayClone != null)
            {
                assayClone.Project = Project;
            }

            return assayClone;
        }

        /// <summary>
        /// The association volume as text with unit ("50 µl"), for the page's volume box and the
        /// undo entry that names it. Text that is no volume leaves the volume as it is.
        /// </summary>
        public string AssVolume
        {
            get
            {
                // Rounded to three decimals before formatting; RaiseFluidicTexts raises this
                // getter again whenever the association set changes.
                return new VolumeData { Volume = MathExtensions.MathExt.Round(AssociationFluidicParameters.Volume, 3) }.VolumeWithUnit;
            }
            set
            {
                var volume = new VolumeData();
                // Text is trimmed and checked against VolumeData's pattern before parsing, so
                // invalid input returns without any change or notification.
                if (value == null || !volume.RegexMain.Match(value.Trim()).Success)
                {
                    return;
                }
                volume.VolumeWithUnit = value.Trim();
                // The write passes through SynchronizeFluidics, which may cut the volume to the
                // shared ceiling and reruns UpdateEverything, so the value read back can differ
                // from the one entered.
                AssociationFluidicParameters.Volume = volume.Volume;
                OnPropertyChanged("AssVolume");
            }
        }

        /// <summary>
        /// The dissociation volume as text with unit, like AssVolume.
        /// </summary>
        public string DisVolume
        {
            get
            {
                return new VolumeData { Volume = MathExtensions.MathExt.Round(DissociationFluidicParameters.Volume, 3) }.VolumeWithUnit;
            }
            set
            {
                var volume = new VolumeData();
                if (value == null || !volume.RegexMain.Match(value.Trim()).Success)
                {
                    return;
                }
                volume.VolumeWithUnit = value.Trim();
                // Same path as AssVolume; with a syringe pump the dissociation volume also has its
                // own range of 1 to 4550.
                DissociationFluidicParameters.Volume = volume.Volume;
                OnPropertyChanged("DisVolume");
            }
        }

        /// <summary>
        /// The association and dissociation times as text with unit ("5 min"), for the page's time
        /// boxes and the undo entries that name them. Text that is no time leaves the time as it is.
        /// </summary>
        public string TimeAssociation
        {
            get
            {
                // Unlike the volume texts, the time is formatted without rounding.
                return new TimeData { Time = AssociationFluidicParameters.Time }.TimeWithUnit;
            }
            set
            {
                var time = new TimeData();
                if (value == null || !time.RegexMain.Match(value.Trim()).Success)
                {
                    return;
                }
                time.TimeWithUnit = value.Trim();
                // The write passes through SynchronizeFluidics, which reruns UpdateEverything for
                // a Time change.
                AssociationFluidicParameters.Time = time.Time;
                OnPropertyChanged("TimeAssociation");
            }
        }

        public string TimeDissociation
        {
            get
            {
                return new TimeData { Time = DissociationFluidicParameters.Time }.TimeWithUnit;
            }
            set
            {
                var time = new TimeData();
                if (value == null || !time.RegexMain.Match(value.Trim()).Success)
                {
                    return;
                }
                time.TimeWithUnit = value.Trim();
                DissociationFluidicParameters.Time = time.Time;
                OnPropertyChanged("TimeDissociation");
            }
        }

        /// <summary>
        /// The highest concentration as text with unit ("5 nM"), as the page's highest-concentration
        /// box shows it, for the undo entry that names it. Text that is no concentration leaves the
        /// concentration as it is.
        /// </summary>
        public string ConcentrationHighestWithUnit
        {
            get
            {
                return new ConcentrationData { Concentration = AssayConcentrationParameters.ConcentrationHighest }.ConcentrationWithUnit;
            }
            set
            {
                var concentration = new ConcentrationData();
                if (value == null || !concentration.RegexMain.Match(value.Trim()).Success)
                {
                    return;
                }
                concentration.ConcentrationWithUnit = value.Trim();
                // No notification of its own: the concentration set raises ConcentrationHighest,
                // which ReactToPropertyChanged turns into UpdateEverything, and the 1e-14 to 10
                // limits apply with exceptions enabled.
                AssayConcentrationParameters.ConcentrationHighest = concentration.Concentration;
            }
        }

        /// <summary>
        /// A volume or time that the fluidic parameters change by themselves (time from volume and
        /// flow, the shared volume limit) shows in the boxes bound to the texts above.
        /// </summary>
        void RaiseFluidicTexts(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to every property name of the sender, flow included, and refreshes volume and
            // time text together.
            if (sender == AssociationFluidicParameters)
            {
                OnPropertyChanged("AssVolume");
                OnPropertyChanged("TimeAssociation");
            }
            else if (sender == DissociationFluidicParameters)
            {
                OnPropertyChanged("DisVolume");
                OnPropertyChanged("TimeDissociation");
            }
        }
    }
}
