/*
 * Holds the settings of a titration assay: kinetic constants (Kd, kon, koff), the concentration
 * series, instrument choices and sample data, all raising PropertyChanged for bound views. Changes
 * inside the two parameter objects reach ReactToPropertyChanged. A change to the highest
 * concentration or to any kinetic constant reruns UpdateEverything once Project is set.
 * UpdateEverything runs the simulations, rebuilds the samples, sums the amounts, picks the
 * excitation settings and updates the project time, in that order. SetSampleConsumptionValues
 * turns the current state into the titration script object, then rebuilds the sample lists from
 * the script's samples. Clone copies the assay by binary serialization and rebuilds the parts that
 * are not serialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.ConcentrationRangeGeneration;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Assays;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.Simulations;
using Build.Common.PropertyClasses.Project.TriangularData;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.Common.PropertyClasses.Project.Titration
{
    /// <summary>
    /// Binary serialization covers every field not marked NonSerialized; Clone relies on this, and
    /// rebuilds the optimizer and both simulations afterwards because they are left out.
    /// </summary>
    [Serializable]
    public class TitrationAssay : Assay
    {
        /// <summary>
        /// Built by SetupAutomaticExperimentParameterOptimizer over the parameter objects that
        /// exist at that moment, so it must be rebuilt whenever AssayKineticsParameters or
        /// AssayConcentrationParameters is replaced, as Clone does.
        /// </summary>
        [NonSerialized]
        private ExperimentOptimizer _experimentParameterOptimizer;

        /// <summary>
        /// this() runs the whole default setup first, while Project is still null, so no parameter
        /// event during that setup reaches the body of UpdateEverything. Assigning Project here
        /// does not start an update by itself; the first one comes from a watched parameter change
        /// or from a caller.
        /// </summary>
        public TitrationAssay(ProjectContainer project)
            : this()
        {
            Project = project;
        }

        public TitrationAssay()
        {
            // The three custom defaults agree with each other: 0.061 / 63000 ≈ 9.68e-7, the same
            // Kd that InitializeKineticsParameters uses.
            _kdCustom = 0.0000009680;
            _konCustom = 63000;
            _koffCustom = 0.061;
            // Both parameter objects must exist before SetupAutomaticExperimentParameterOptimizer,
            // the last step of this constructor, which receives them.
            InitializeKineticsParameters(true);
            InitializeConcentrationParameters(true);

            // Both start empty; CalculateSimulation fills the line simulation with many points and
            // the points simulation with one point per concentration.
            _lineTitrationSimulation = new TitrationSimulation();
            _pointsTitrationSimulation = new TitrationSimulation();

            _kitCollection = new ObservableCollection<string>
            {
                "Conjugate Hybridization",
            };
            _selectedKit = "Conjugate Hybridization";

            _proteinCollection = new ObservableCollection<string>
            {
                "Kd =   5 nM | Polymerase 1 <–> DNA",
                "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2",
                "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2",
                "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2",
                "Custom...",
            };

            // The selection is held as text equal to one entry of ProteinCollection.
            _selectedProtein = "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2";
            _proteinTooltip =
                "one of the strongest non-covalent interactions known";
            _temperatureCollection = new ObservableCollection<TemperatureData>
            {
                new TemperatureData() {Temperature = 10},
                new TemperatureData() {Temperature = 20},
                new TemperatureData() {Temperature = 25},
                new TemperatureData() {Temperature = 30},
                new TemperatureData() {Temperature = 37},
                new TemperatureData() {Temperature = 40},
                new TemperatureData() {Temperature = 50},
            };

            _selectedTemperature = new TemperatureData()
            {
                Temperature = 25
            };
            _temperatureFunctionalizationCollection = new ObservableCollection<string>
            {
                "25°C",
                "37°C",
            };

            _selectedTemperatureFunctionalization = "25°C";

            // MaxX stays 0 until CalculateSimulation has run a line simulation that produced at
            // least one point.
            _maxX = 0;
            _stepX = 0;
            _warningMessage3 = "";
            _mark3 = "";

            _selectedPumpRate="10";

            _cHighWarning = "";
            _cLowWarning = "";
            _cPointsWarning = "";

            // With IsAuto false, CalculateSimulation leaves IncubationTime as it is.
            _isManualCalc = false;
            _isAuto = false;

            _concentrationTickCount = 0;

            _addExtraBuffer = false;
            _isSizing = false;
            _isSizingOld = false;

            // Each electrode array holds two ints; SetSampleConsumptionValues reads element 0 and
            // element 1 of all six to build its observe lists.
            _electrode1Size = new int[2];
            _electrode1Size[0] = 0;
            _electrode1Size[1] = 0;
            _electrode2Size = new int[2];
            _electrode2Size[0] = 0;
            _electrode2Size[1] = 0;
            _electrode3Size = new int[2];
            _electrode3Size[0] = 0;
            _electrode3Size[1] = 0;
            _electrode4Size = new int[2];
            _electrode4Size[0] = 0;
            _electrode4Size[1] = 0;
            _electrode5Size = new int[2];
            _electrode5Size[0] = 0;
            _electrode5Size[1] = 0;
            _electrode6Size = new int[2];
            _electrode6Size[0] = 0;
            _electrode6Size[1] = 0;
            // The list holds the same array objects as Electrode2Size and Electrode4Size, so
            // writing Electrode2Size[0] also changes the list entry, while assigning a new array
            // through the Electrode2Size setter does not. The default entries are [2, 0] and [4,
            // 0].
            _electrodeNrSize = new List<int[]>();
            _electrode2Size[0] = 2;
            _electrodeNrSize.Add(_electrode2Size);
            _electrode4Size[0] = 4;
            _electrodeNrSize.Add(_electrode4Size);

            _concentrationLigandCollection = new ObservableCollection<ConcentrationData>
            {
                new ConcentrationData() {SelectedStandardUnit = "nM", ConcentrationWithUnit = "100 nM"},
                new ConcentrationData() {SelectedStandardUnit = "nM", ConcentrationWithUnit = "200 nM"},
                new ConcentrationData() {SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM"},
            };
            // Stored as a bare number; SetSampleConsumptionValues hands it to the script
            // unchanged.
            _selectedConcentrationLigand = 500;
             // SetSampleConsumptionValues scales this object's Concentration by 1e-9 for the
             // ligand ingredient.
             _selectedConcentrationLigandEdit = new ConcentrationData() { SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM" };
            // FillSampleList passes this weight to every analyte sample, and CalculateAosMass
            // multiplies it into every mass term.
            MolecularWeightAnalyte = 50;
            // General Information shows and computes the stock with this weight.
            MolecularWeight = MolecularWeightAnalyte.ToString();
            MolecularWeightLigand = 20;
            _stockConcentration = "1E-03";
            _concentrationMgMl = "50";
            AnalyteSampleName = "Analyte";
            _transferVolume = "0";
            _gridHeight = GridUnitType.Star;
            _isSerialDilutionActivate = false;
            // Set on the field, so the setter's 10 s minimum is not checked; IncubationTime reads
            // 0 until a value is assigned or CalculateSimulation sets it in auto mode.
            _incubationTime = 0;
            _isConcentrationDependentIncubationTime = true;
            _selectedStockUnit = "mg/ml";
            _stockUnitCollection = new ObservableCollection<string>() { "mg/ml", "M" };
            LigandSampleName = "cNL-B-48-Conjugate";
            // Same pair that SetExPoParametersForTitration chooses in static mode.
            _stopFlowExPoValue = "1.8";
            _stopFlowExPoUnit = "Mcps";
            // Seven points, matching the ConcentrationsCount of 7 in
            // InitializeConcentrationParameters.
            _concentrationSpacing = 7;
            _ligandsConcentrationPlotList = new LigandsConcentrationPlot();
            _ligandsConcentrationPlotLine = new LigandsConcentrationPlot();
            _manualVolumeWithoutDeadVolume = "20";
            _manualVolume = "60";
            _checkRecalculateAffinity = true;
            _konRank = 1;
            _koffRank = 2;
            _kdRank = 3;
            // SetSampleConsumptionValues casts ScriptClass back to this Titration type; assigning
            // an object of another type makes that cast throw InvalidCastException.
            _scriptClass = new Build.Common.PropertyClasses.Project.ScriptClasses.Assays.Titration();
            // Must stay last: it needs both parameter objects created above.
            SetupAutomaticExperimentParameterOptimizer();
        }

        /// <summary>
        /// Replacing this object leaves the optimizer and the event subscription on the old one
        /// until InitializeKineticsParameters and SetupAutomaticExperimentParameterOptimizer are
        /// run again.
        /// </summary>
        public KineticsParameters AssayKineticsParameters { get; protected set; }

        public ConcentrationParameters AssayConcentrationParameters { get; private set; }

        /// <summary>
        /// Kd, Kon and Koff read and write the kinetics parameters, which keep Kd = Koff / Kon.
        /// </summary>
        public double Kd
        {
            get { return AssayKineticsParameters.DissociationConstant; }
            set
            {
                // Assigning the value already held raises no event and starts no update.
                if (value != AssayKineticsParameters.DissociationConstant)
                {
                    // The write makes the parameter object raise DissociationConstant, which
                    // ReactToPropertyChanged turns into a call to UpdateEverything; the same holds
                    // for Kon and Koff below.
                    AssayKineticsParameters.DissociationConstant = value;
                    OnPropertyChanged("Kd");
                }
            }
        }

        public double Kon
        {
            get { return AssayKineticsParameters.OnRate; }
            set
            {
                if (value != AssayKineticsParameters.OnRate)
                {
                    AssayKineticsParameters.OnRate = value;
                    OnPropertyChanged("Kon");
                }
            }
        }

        public double Koff
        {
            get { return AssayKineticsParameters.OffRate; }
            set
            {
                if (value != AssayKineticsParameters.OffRate)
                {
                    AssayKineticsParameters.OffRate = value;
                    OnPropertyChanged("Koff");
                }
            }
        }

        /// <summary>
        /// Clow, Chigh, ConcFactor and ConcNumber are the concentration parameters as text, shown
        /// in the current culture, as the callers read them. Text is read in invariant culture
        /// first, then in the current one; text that reads in neither is ignored.
        /// </summary>
        public string Clow
        {
            // Formatted in the current culture, so 3.6e-8 shows as "3.6E-08" in en-US and
            // "3,6E-08" in de-DE.
            get { return AssayConcentrationParameters.ConcentrationLowest.ToString(CultureInfo.CurrentCulture); }
            set
            {
                double concentration;
                // Text that fails to parse, or that equals the stored value, changes nothing and
                // raises nothing. A lowest-concentration change alone does not rerun
                // UpdateEverything; it does only if the parameter object also raises
                // ConcentrationHighest.
                if (TryParseConcentrationText(value, out concentration) && concentration != AssayConcentrationParameters.ConcentrationLowest)
                {
                    AssayConcentrationParameters.ConcentrationLowest = concentration;
                    OnPropertyChanged("Clow");
                }
            }
        }

        public string Chigh
        {
            get { return AssayConcentrationParameters.ConcentrationHighest.ToString(CultureInfo.CurrentCulture); }
            set
            {
                double concentration;
                if (TryParseConcentrationText(value, out concentration) && concentration != AssayConcentrationParameters.ConcentrationHighest)
                {
                    // The parameter object then raises ConcentrationHighest, and
                    // ReactToPropertyChanged reruns UpdateEverything.
                    AssayConcentrationParameters.ConcentrationHighest = concentration;
                    OnPropertyChanged("Chigh");
                }
            }
        }

        public string ConcFactor
        {
            get { return AssayConcentrationParameters.ConcentrationSplittingFactor.ToString(CultureInfo.CurrentCulture); }
            set
            {
                double factor;
                if (TryParseConcentrationText(value, out factor) && factor != AssayConcentrationParameters.ConcentrationSplittingFactor)
                {
                    // Like Clow, a factor change reruns UpdateEverything only if the parameter
                    // object also raises a watched name.
                    AssayConcentrationParameters.ConcentrationSplittingFactor = factor;
                    OnPropertyChanged("ConcFactor");
                }
            }
        }

        /// <summary>
        /// The count is rounded to a whole number and kept within the count limits (2 to 30).
        /// </summary>
        public string ConcNumber
        {
            get { return AssayConcentrationParameters.ConcentrationsCount.ToString(CultureInfo.CurrentCulture); }
            set
            {
                double count;
                // The rounded value is compared, so "7.4" with a count of 7 changes nothing.
                // Math.Round rounds halves to even: "6.5" gives 6 and "7.5" gives 8.
                if (TryParseConcentrationText(value, out count) && (int)Math.Round(count) != AssayConcentrationParameters.ConcentrationsCount)
                {
                    AssayConcentrationParameters.ConcentrationsCount = (int)Math.Round(count);
                    OnPropertyChanged("ConcNumber");
                }
            }
        }

        /// <summary>
        /// Invariant culture is tried first. NumberStyles.Float allows a sign, a decimal point and
        /// an exponent, but no thousands separator. So "2.6E-05" reads in every culture. In de-DE,
        /// "0,5" fails the invariant try and reads as 0.5 in the current one, while "1.000" reads
        /// as 1, not 1000. In en-US, "0,5" fails both and is ignored. Null text fails both tries.
        /// </summary>
        private static bool TryParseConcentrationText(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                   || double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        private int _concentrationSpacing;

        /// <summary>
        /// Number of points of the automatic series: 5, 7 or 9.
        /// </summary>
        public int ConcentrationSpacing
        {
            get { return _concentrationSpacing; }
            set
            {
                if (value != _concentrationSpacing)
                {
                    _concentrationSpacing = value;
                    OnPropertyChanged("ConcentrationSpacing");
                }
            }
        }

        private LigandsConcentrationPlot _ligandsConcentrationPlotList;

        /// <summary>
        /// Setters here and below compare references, so changing the contents of the same object
        /// raises no event.
        /// </summary>
        public LigandsConcentrationPlot LigandsConcentrationPlotList
        {
            get { return _ligandsConcentrationPlotList; }
            set
            {
                if (value != _ligandsConcentrationPlotList)
                {
                    _ligandsConcentrationPlotList = value;
                    OnPropertyChanged("LigandsConcentrationPlotList");
                }
            }
        }

        private LigandsConcentrationPlot _ligandsConcentrationPlotLine;

        public LigandsConcentrationPlot LigandsConcentrationPlotLine
        {
            get { return _ligandsConcentrationPlotLine; }
            set
            {
                if (value != _ligandsConcentrationPlotLine)
                {
                    _ligandsConcentrationPlotLine = value;
                    OnPropertyChanged("LigandsConcentrationPlotLine");
                }
            }
        }

        private string _manualVolume;

        /// <summary>
        /// Kept as text; nothing in this class parses it.
        /// </summary>
        public string ManualVolume
        {
            get { return _manualVolume; }
            set
            {
                if (value != _manualVolume)
                {
                    _manualVolume = value;
                    OnPropertyChanged("ManualVolume");
                }
            }
        }

        private string _manualVolumeWithoutDeadVolume;

        public string ManualVolumeWithoutDeadVolume
        {
            get { return _manualVolumeWithoutDeadVolume; }
            set
            {
                if (value != _manualVolumeWithoutDeadVolume)
                {
                    _manualVolumeWithoutDeadVolume = value;
                    OnPropertyChanged("ManualVolumeWithoutDeadVolume");
                }
            }
        }

        /// <summary>
        /// Starts true in the constructor, so affinity recalculation is on by default.
        /// </summary>
        private bool _checkRecalculateAffinity;

        /// <summary>
        /// False lets the next slider change through without recalculating Kd, Kon and Koff.
        /// </summary>
        public bool CheckRecalculateAffinity
        {
            get { return _checkRecalculateAffinity; }
            set
            {
                if (_checkRecalculateAffinity != value)
                {
                    _checkRecalculateAffinity = value;
                    OnPropertyChanged("CheckRecalculateAffinity");
                }
            }
        }

        private int _kdRank;

        /// <summary>
        /// Rank 1 is the value the user set last, rank 2 the one recalculated from the other two.
        /// </summary>
        public int KdRank
        {
            get { return _kdRank; }
            set
            {
                if (_kdRank != value)
                {
                    _kdRank = value;
                    OnPropertyChanged("KdRank");
                }
            }
        }

        private int _konRank;

        /// <summary>
        /// Defaults are Kon 1, Koff 2 and Kd 3.
        /// </summary>
        public int KonRank
        {
            get { return _konRank; }
            set
            {
                if (_konRank != value)
                {
                    _konRank = value;
                    OnPropertyChanged("KonRank");
                }
            }
        }

        private int _koffRank;

        public int KoffRank
        {
            get { return _koffRank; }
            set
            {
                if (_koffRank != value)
                {
                    _koffRank = value;
                    OnPropertyChanged("KoffRank");
                }
            }
        }

        /// <summary>
        /// With true, a new parameter object with the default series replaces the current one; with
        /// false, the current object is kept and must not be null. Either way, limits are set and
        /// this assay subscribes. Call it once per object, since a second call adds a second
        /// subscription and each change then runs ReactToPropertyChanged twice.
        /// </summary>
        private void InitializeConcentrationParameters(bool optimizeParameters)
        {

            if (optimizeParameters)
            {
                // The four defaults agree with a series of seven points each three times the last:
                // 3.6e-8 × 3^6 ≈ 2.62e-5, which is close to the 2.6e-5 given.
                AssayConcentrationParameters = new ConcentrationParameters()
                {
                    ConcentrationsCount = 7,
                    ConcentrationLowest =  0.000000036,
                    ConcentrationSplittingFactor = 3,
                    ConcentrationHighest = 0.000026,
                };
            }

            // Highest concentration is bounded to 1e-14 to 10, and the count to 2 to 30, the range
            // ConcNumber relies on.
            AssayConcentrationParameters.SetLimitsConcentrationHighest(0.00000000000001, 10);
            AssayConcentrationParameters.SetLimitsConcentrationsCount(2, 30);

            AssayConcentrationParameters.ThrowExceptionUponLimitViolation = true;
            // This subscription is the only link through which changes inside the parameter object
            // reach this assay.
            AssayConcentrationParameters.PropertyChanged += ReactToPropertyChanged;
        }

        private void InitializeKineticsParameters(bool optimizeParameters)
        {

            if (optimizeParameters)
            {
                // Only Kd and kon are given; with Kd = koff / kon, koff comes to 9.68e-7 × 63000 ≈
                // 0.061, the KoffCustom default.
                AssayKineticsParameters = new KineticsParameters()
                {
                    DissociationConstant = 0.0000009680,
                    OnRate = 63000,
                };
            }

            // Kd is bounded to 1e-12 to 0.01 and kon to 100 to 1e9.
            AssayKineticsParameters.SetLimitsDissociationConstant(0.000000000001, 0.01);
            AssayKineticsParameters.SetLimitsOnRate(100, 1000000000);
            AssayKineticsParameters.SetLimitsOffRate(ONE_DALTON_IN_KILODALTON, 1);

            AssayKineticsParameters.ThrowExceptionUponLimitViolation = true;
            AssayKineticsParameters.PropertyChanged += ReactToPropertyChanged;
        }

        /// <summary>
        /// Maps each property name of the parameter objects to the property of this class that
        /// shows it; names not listed here are not forwarded.
        /// </summary>
        private static readonly Dictionary<string, string> JoinedPropertyNames = new Dictionary<string, string>
        {
            {"DissociationConstant", "Kd"},
            {"OnRate", "Kon"},
            {"OffRate", "Koff"},
            {"ConcentrationLowest", "Clow"},
            {"ConcentrationSplittingFactor", "ConcFactor"},
            {"ConcentrationHighest", "Chigh"},
            {"ConcentrationsCount", "ConcNumber"},
        };

        /// <summary>
        /// Shared by both parameter objects, which is why one handler checks kinetic and
        /// concentration names alike.
        /// </summary>
        private void ReactToPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The parameters recalculate one value from the other two, so the joined name of
            // every changed parameter is raised as well.
            string joinedName;
            if (JoinedPropertyNames.TryGetValue(e.PropertyName, out joinedName))
            {
                OnPropertyChanged(joinedName);
            }


            // Only these four names rerun the whole update; ConcentrationLowest,
            // ConcentrationSplittingFactor and ConcentrationsCount only raise their joined names
            // here.
            if (e.PropertyName == "ConcentrationHighest" || e.PropertyName == "DissociationConstant" || e.PropertyName == "OnRate" || e.PropertyName == "OffRate")
            {
                UpdateEverything();
            }


        }

        /// <summary>
        /// Each step reads what the one before it wrote: the simulation points feed the sample
        /// list, the sample list feeds the amounts, and the excitation settings and samples feed
        /// the project time. With Project null, nothing runs. Setters such as IsAuto,
        /// AddExtraBuffer or MolecularWeightAnalyte do not call this, so callers must run it after
        /// changing them.
        /// </summary>
        public void UpdateEverything()
        {
            if (Project != null)
            {
                CalculateSimulation(this);
                FillSampleList(this);
                CalculateAosMass(this);
                SetExPoParametersForTitration();
                // The total time is computed from every assay in the project's AssayCollection, so
                // a change to this assay updates the project-wide time.
                Project.NewTotalTime = GetNewTotalTime(Project.AssayCollection.ToList(), Project);
            }
        }

        private void CalculateSimulation(TitrationAssay titrationAssay)
        {
            // An empty range skips both blocks and leaves IncubationTime and the simulations as
            // they were.
            var concentrationRange = titrationAssay.AssayConcentrationParameters.ConcentrationRange();
            if (concentrationRange.Any() && titrationAssay.IsAuto)
            {
                // Auto incubation time is three time constants at the lowest concentration,
                // converted from seconds to minutes. The lowest concentration binds slowest, so it
                // gives the longest wait. Example: kon = 63000, c = 3.6e-8, koff = 0.061 gives
                // about 47 s, or about 0.79 min. Fast binding gives less than the shortest
                // incubation the assay accepts, 10 s, which is taken then.
                titrationAssay.IncubationTime = Math.Max(TEN_SECONDS_IN_MINUTES, (3 / (titrationAssay.AssayKineticsParameters.OnRate
                                                      * titrationAssay.AssayConcentrationParameters
                                                          .ConcentrationLowest
                                                      + titrationAssay.AssayKineticsParameters.OffRate))/60);
            }
            // With fewer than two concentrations, both simulations keep their earlier points, and
            // FillSampleList then rebuilds the samples from those.
            if (concentrationRange.Count > 1)
            {
                // Both simulations are handed AssayKineticsParameters itself, the object this
                // assay edits.
                titrationAssay.LineTitrationSimulation.KineticsParameters = titrationAssay.AssayKineticsParameters;
                titrationAssay.LineTitrationSimulation.ConcentrationParameters.ConcentrationLowest =
                    concentrationRange.Min();
                titrationAssay.LineTitrationSimulation.ConcentrationParameters.ConcentrationHighest =
                    concentrationRange.Max();
                // The line simulation always gets 1000 points between the lowest and highest
                // concentration, independent of the assay's count; MaxX then takes the X value of
                // its last point.
                titrationAssay.LineTitrationSimulation.ConcentrationParameters.ConcentrationsCount = 1000;
                titrationAssay.LineTitrationSimulation.RunSimulation();
                if (titrationAssay.LineTitrationSimulation.SimulationPoints.Any())
                {
                    titrationAssay.MaxX = titrationAssay.LineTitrationSimulation.SimulationPoints.Last().XValue;
                }

                titrationAssay.PointsTitrationSimulation.KineticsParameters = titrationAssay.AssayKineticsParameters;
                titrationAssay.PointsTitrationSimulation.ConcentrationParameters.ConcentrationLowest =
                    concentrationRange.Min();
                titrationAssay.PointsTitrationSimulation.ConcentrationParameters.ConcentrationHighest =
                    concentrationRange.Max();
                // One point per concentration of the range, so FillSampleList makes exactly one
                // analyte sample per concentration.
                titrationAssay.PointsTitrationSimulation.ConcentrationParameters.ConcentrationsCount =
                    concentrationRange.Count;
                titrationAssay.PointsTitrationSimulation.RunSimulation();
            }
        }

        private void FillSampleList(TitrationAssay titrationAssay)
        {
            // Rebuilt from scratch each time. With AddExtraBuffer, a buffer sample with
            // concentration 0 and type 6 comes first. Seven concentrations then give eight
            // samples: one of type 6, then seven of type 5.
            titrationAssay.SampleList.Clear();
            if (titrationAssay.AddExtraBuffer)
            {
                titrationAssay.SampleList.Add(AssaySample.CreateAssaySample(titrationAssay.AnalyteSampleName, 0,
                                                  titrationAssay.MolecularWeightAnalyte, 6, titrationAssay));
            }

            for (var i = 0; i < titrationAssay.PointsTitrationSimulation.SimulationPoints.Count; i++)
            {
                titrationAssay.SampleList.Add(AssaySample.CreateAssaySample(titrationAssay.AnalyteSampleName,
                                                  titrationAssay.PointsTitrationSimulation.SimulationPoints[i]
                                                      .XValue,
                                                  titrationAssay.MolecularWeightAnalyte, 5, titrationAssay));
            }
        }

        /// <summary>
        /// Sums two totals over the type 5 and 6 samples: AosTotal adds 2.5e-5 × concentration, and
        /// MassTotal adds that amount × 1000 × MolecularWeightAnalyte. Both are text rounded to two
        /// significant digits. Example: a concentration of 2e-6 with weight 50 adds "5.0E-11" to
        /// AosTotal and "2.5E-06" to MassTotal. A buffer sample adds 0.
        /// </summary>
        public void CalculateAosMass(TitrationAssay titrationAssay)
        {
            var sampleListForConcentration = titrationAssay.SampleList
                .Where(x => x.Type.Id == 5 || x.Type.Id == 6).ToList();
            titrationAssay.MassTotal = "0";
            titrationAssay.AosTotal = "0";
            for (var i = 0; i < sampleListForConcentration.Count; i++)
            {
                // Each term is rounded to two significant digits before it is added, and the sum
                // is rounded again after every addition, so the totals carry that rounding across
                // all samples.
                var x = (2.5e-5 * sampleListForConcentration[i].Sample[0].Concentration).ToString("0.0E+00", CultureInfo.InvariantCulture);
                var y = (2.5e-5 * sampleListForConcentration[i].Sample[0].Concentration * 1000 *
                         titrationAssay.MolecularWeightAnalyte).ToString("0.0E+00", CultureInfo.InvariantCulture);
                titrationAssay.AosTotal = (Convert.ToDouble(titrationAssay.AosTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(x, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
                titrationAssay.MassTotal = (Convert.ToDouble(titrationAssay.MassTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(y, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Static mode gives 1.8 Mcps. Dynamic mode gives 1 LED, or 1.8 Mcps when IsSizing is true.
        /// The unit chosen here later decides AutoExcitationPower in SetSampleConsumptionValues,
        /// which compares it with "Mcps".
        /// </summary>
        public void SetExPoParametersForTitration()
        {
            if (SelectedMeasurement == MeasurementMode.StaticMode)
            {
                StopFlowExPoValue = "1.8";
                StopFlowExPoUnit = "Mcps";
            }
            else
            {
                StopFlowExPoValue = 1.ToString();
                StopFlowExPoUnit = "LED";
                if (IsSizing)
                {
                    StopFlowExPoValue = "1.8";
                    StopFlowExPoUnit = "Mcps";
                }
            }
        }

        /// <summary>
        /// The optimizer works on the same parameter objects as this assay. Any values it changes
        /// raise their events here, and a watched name reruns UpdateEverything.
        /// </summary>
        public void AutoCalculateConcentrationParameters()
        {
            _experimentParameterOptimizer.OptimizeParameters();
        }

        /// <summary>
        /// Fills the titration script object from this assay. It sets wait times, the ligand
        /// sample, temperatures, mode and four instrument parameter sets, then has the script
        /// create its instances and sample consumption. Last, it rebuilds SampleList and
        /// scriptClass.Samples from the result, with the ligand samples first. Run it after
        /// UpdateEverything, since it reads SampleList and the kinetic constants.
        /// </summary>
        public void SetSampleConsumptionValues()
        {
            var scriptClass = (Build.Common.PropertyClasses.Project.ScriptClasses.Assays.Titration)ScriptClass;


            var list = new List<string>() {"0", "0", "0", "0", "0", "0"};
            var observeElectrodeList = new List<bool>() { false, false, false, false, false, false };
            var observeBufferElectrodeList = new List<bool>() { false, false, false, false, false, false };
            
            // For each electrode, element 0 being non-zero gives the text of element 1. Otherwise
            // the text is "100" when element 1 is non-zero, and "0" when it is zero. With the
            // default arrays [0, 0], [2, 0] and [4, 0], every entry is "0".
            if (Electrode1Size[0] != 0)
            {
                list.Add(Electrode1Size[1].ToString());
            }
            else
            {
                list.Add(Electrode1Size[1] != 0 ? "100" : "0");
            }
            if (Electrode2Size[0] != 0)
            {
                list.Add(Electrode2Size[1].ToString());

            }
            else
            {
                list.Add(Electrode2Size[1] != 0 ? "100" : "0");
            }
            if (Electrode3Size[0] != 0)
            {
                list.Add(Electrode3Size[1].ToString());

            }
            else
            {
                list.Add(Electrode3Size[1] != 0 ? "100" : "0");
            }
            if (Electrode4Size[0] != 0)
            {
                list.Add(Electrode4Size[1].ToString());

            }
            else
            {
                list.Add(Electrode4Size[1] != 0 ? "100" : "0");
            }
            if (Electrode5Size[0] != 0)
            {
                list.Add(Electrode5Size[1].ToString());

            }
            else
            {
                list.Add(Electrode5Size[1] != 0 ? "100" : "0");
            }
            if (Electrode6Size[0] != 0)
            {
                list.Add(Electrode6Size[1].ToString());

            }
            else
            {
                list.Add(Electrode6Size[1] != 0 ? "100" : "0");
            }
            observeElectrodeList = new List<bool>() { false, false, false, false, false, false };

            // Only the largest non-zero first element of ElectrodeNrSize is marked, 1-based. With
            // the defaults [2, 0] and [4, 0], the maximum is 4, giving false, false, false, true,
            // false, false. With no non-zero entry, all six stay false.
            if (ElectrodeNrSize.Count > 0)
            {
                if (ElectrodeNrSize.Any(x => x[0] != 0))
                {
                    var  maxSwitchCount = ElectrodeNrSize.Where(x => x[0] != 0).Select(y => y[0]).Max();
                    observeElectrodeList = new List<bool>() { maxSwitchCount == 1, maxSwitchCount == 2, maxSwitchCount == 3, maxSwitchCount == 4, maxSwitchCount == 5, maxSwitchCount == 6 };
                }
            }
            // Entry n is true when electrode n has a non-zero element 0, or when its element 1
            // equals n. The defaults give false, true, false, true, false, false.
            observeBufferElectrodeList = new List<bool>() { Electrode1Size[0] != 0 || Electrode1Size[1] == 1, Electrode2Size[0] != 0 || Electrode2Size[1] == 2, Electrode3Size[0] != 0 || Electrode3Size[1] == 3, Electrode4Size[0] != 0 || Electrode4Size[1] == 4, Electrode5Size[0] != 0 || Electrode5Size[1] == 5, Electrode6Size[0] != 0 || Electrode6Size[1] == 6 };
            var waitTimesList = new List<double>();

            // Same wait for every analyte sample: IncubationTime minutes in whole seconds, so 0.5
            // min gives 30 for each. The buffer sample counts only with AddExtraBuffer.
            if (IsConcentrationDependentIncubationTime == false)
            {
                waitTimesList.AddRange(SampleList.Where(x => x.Type.Id == 5 || (x.Type.Id == 6 && AddExtraBuffer)).Select(item => Math.Round(Convert.ToDouble(IncubationTime) * 60)));
            }
            else
            {
                // The wait per sample is three time constants, 3 / (kon × c + koff), capped at
                // IncubationTime × 60 s, with no lower bound here. Example with the defaults: c =
                // 2.6e-5 gives 3 / 1.699 ≈ 1.77, stored as 2 s. The buffer, with c = 0, gives 3 /
                // 0.061 ≈ 49 s before the cap.
                foreach (var protein in SampleList.Where(x => x.Type.Id == 5 || (x.Type.Id == 6 && AddExtraBuffer)))
                {
                    var waitTimeNew = 3 / (Convert.ToDouble(AssayKineticsParameters.OnRate) * protein.Sample.First().Concentration + Convert.ToDouble(AssayKineticsParameters.OffRate));
                    if (waitTimeNew >= Convert.ToDouble(IncubationTime)*60)
                    {
                        waitTimeNew = Convert.ToDouble(IncubationTime) * 60;
                    }

                    waitTimesList.Add(Math.Round(waitTimeNew));
                }
            }


            // Ligand samples are types 3 and 4. When none in SampleList has the name
            // LigandSampleName, FirstOrDefault returns null and the ligand ingredient is left as
            // it was.
            scriptClass.LigandSamples = SampleList.Where(x => x.Type.Id == 3 || x.Type.Id == 4).ToList();
            scriptClass.LigandName = LigandSampleName;
            var liSAmple = scriptClass.LigandSamples.FirstOrDefault(x => x.Name == scriptClass.LigandName);
            if (liSAmple != null)
            {
                liSAmple.Sample = new List<Ingredient>()
                {
                    new Ingredient()
                    {
                        // Scaled by 1e-9, so a Concentration of 500 becomes 5e-7.
                        Concentration = SelectedConcentrationLigandEdit.Concentration*(1E-09),
                        MolecularWeight = MolecularWeightLigand
                    },
                };
            }

            // Each LED mode is turned into "100" when its text contains "Ref", and into "0"
            // otherwise.
            scriptClass.UseControlAs = MyProjectSettings.SelectGreenLedMode.Contains("Ref")
                                                   ? "100"
                                                   : "0";
            scriptClass.UseTargetAs = MyProjectSettings.SelectRedLedMode.Contains("Ref")
                                                 ? "100"
                                                 : "0";
            scriptClass.Name =
                Name;
            scriptClass.Type = Type.ToString();
            scriptClass.RunningBuffer = MyProjectSettings.SelectedBuffer;
            scriptClass.SelectedChip = MyProjectSettings.SelectedChip;
            // Sorted ascending by each sample's main concentration, so FuncSampleList holds the
            // lowest one, the buffer when present. First throws InvalidOperationException when
            // there is no type 5 or 6 sample, so the sample list must be filled first.
            scriptClass.SampleList = SampleList.Where(x => x.Type.Id == 5 || x.Type.Id == 6).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).ToList();
            scriptClass.FuncSampleList = new List<AssaySample>(){scriptClass.SampleList.First()};

            scriptClass.WithSizing = IsSizing;
            scriptClass.WithCalibrationForSizing = false;
            scriptClass.WithCalibrationForAnalyte = false;
            scriptClass.Temperature = (int)SelectedTemperature.Temperature;
            scriptClass.FuncTemperature = Convert.ToDouble(SelectedTemperatureFunctionalization.Replace("°C", ""), CultureInfo.InvariantCulture);
            scriptClass.WaitTimesList = waitTimesList;
            scriptClass.SelectedConcentrationLigand = SelectedConcentrationLigand;
            scriptClass.Mode = SelectedMeasurement == MeasurementMode.StaticMode ? "static" : "dynamic";

            // The functionalization sets come from GlobalParameters called with true for sizing
            // and false for ligand. The sizing status set takes IsSizing as its second argument.
            scriptClass.TrmFunctionalizationParametersForSizing = GetTrmParameterCopy(GlobalParameters.TrmFunctionalizationParameters(true), false);
            scriptClass.TrmStatusParametersForSizing = GetTrmParameterCopy(GlobalParameters.TrmStatusParametersForSizing, IsSizing);
            scriptClass.TrmFunctionalizationParametersForLigand = GetTrmParameterCopy( GlobalParameters.TrmFunctionalizationParameters(false), false);

            scriptClass.TrmFunctionalizationParametersForSizing.ObserveElectrodeList = observeElectrodeList;
            // Auto excitation power follows the unit set by SetExPoParametersForTitration: on for
            // "Mcps", off for "LED".
            scriptClass.TrmStatusParametersForSizing.AutoExcitationPower = StopFlowExPoUnit == "Mcps";
            scriptClass.TrmStatusParametersForSizing.Repositioning = false;
            scriptClass.TrmStatusParametersForSizing.ParametersFromVr = MyProjectSettings.SelectedBuffer.Type == "X40" && SelectedMeasurement == MeasurementMode.DynamicMode;
            scriptClass.TrmStatusParametersForSizing.ObserveElectrodeList = observeBufferElectrodeList;
            // Static mode uses -0.3 and 0.5; dynamic mode uses -0.1 for both potentials. The
            // analyte set below gets the same pair.
            scriptClass.TrmStatusParametersForSizing.RepulsivePotential = SelectedMeasurement == MeasurementMode.StaticMode ? -0.3 : -0.1;
            scriptClass.TrmStatusParametersForSizing.AttractivePotential = SelectedMeasurement == MeasurementMode.StaticMode ? 0.5 : -0.1;
            // With sizing, the status set runs at 5 with 20 cycles and a 0.7 duty cycle; without
            // it, at 10 with 10 cycles and 0.5.
            scriptClass.TrmStatusParametersForSizing.Frequency = IsSizing ? 5 : 10;
            scriptClass.TrmStatusParametersForSizing.Cycles = IsSizing ? 20 : 10;
            scriptClass.TrmStatusParametersForSizing.DutyCycle = IsSizing ? 0.7 : 0.5;
            // Order matters: with sizing, the analyte set is taken from the sizing status set just
            // configured, so it inherits frequency, cycles and duty cycle. Without sizing, it
            // comes from the stop-flow set, whose flag reduces to static mode in that branch.
            scriptClass.TrmStatusParametersForAnalyte = IsSizing ? GetTrmParameterCopy(scriptClass.TrmStatusParametersForSizing, false) : GetTrmParameterCopy(GlobalParameters.TrmStopFlowParameters(SelectedMeasurement == MeasurementMode.StaticMode && !IsSizing), false);
            scriptClass.TrmStatusParametersForAnalyte.AutoExcitationPower = StopFlowExPoUnit == "Mcps";
            scriptClass.TrmStatusParametersForAnalyte.ParametersFromVr = MyProjectSettings.SelectedBuffer.Type == "X40" && SelectedMeasurement == MeasurementMode.DynamicMode;
            scriptClass.TrmStatusParametersForAnalyte.ObserveElectrodeList = observeBufferElectrodeList;
            scriptClass.TrmStatusParametersForAnalyte.RepulsivePotential = SelectedMeasurement == MeasurementMode.StaticMode ? -0.3 : -0.1;
            scriptClass.TrmStatusParametersForAnalyte.AttractivePotential = SelectedMeasurement == MeasurementMode.StaticMode ? 0.5 : -0.1;

            scriptClass.TrmFunctionalizationParametersForLigand.ObserveElectrodeList = observeElectrodeList;

            // Both functionalization sets use 1 for both colors; only the status and analyte sets
            // use StopFlowExPoValue.
            scriptClass.TrmFunctionalizationParametersForSizing.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            // The sizing status and analyte runs use StopFlowExPoValue as excitation power. The
            // functionalization runs use 1. The value is parsed with a point or a comma as decimal
            // separator.
            scriptClass.TrmStatusParametersForSizing.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture), Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture));

            scriptClass.TrmFunctionalizationParametersForLigand.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1, 1);
            scriptClass.TrmStatusParametersForAnalyte.SetExcitationPowerValue(Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture), Convert.ToDouble(StopFlowExPoValue.Replace(',', '.'), CultureInfo.InvariantCulture));
                  

            //Important to fill the sample-property of the new scriptinstance, otherwise the sample consumption gets calculated wrongly
            scriptClass.Samples.Clear();
            // The lines below split scriptClass.Samples as it stands after these two calls.
            scriptClass.CreateScriptInstances();
            scriptClass.SetSampleConsumptionValues();

            var ligand = new List<AssaySample>();
            // Ligand samples are cloned and pointed at this assay, so SampleList and the script
            // hold copies.
            foreach (var sample in scriptClass.Samples.Where(x => x.Type.Id == 3 || x.Type.Id == 4))
            {
                ligand.Add(sample.Clone() as AssaySample);
                ligand.Last().SourceAssay = this;
            }

            // Analyte samples are not cloned: SampleList and the script share these objects once
            // SourceAssay is set.
            var analyteSamples = scriptClass.Samples.Where(x => x.Type.Id != 3 && x.Type.Id != 4).ToList();
            foreach (var sample in analyteSamples)
            {
                sample.SourceAssay = this;
            }

            // A new collection replaces SampleList, holding only the non-ligand samples, in their
            // previous order.
            SampleList=new ObservableCollection<AssaySample>(SampleList.Where(x => x.Type.Id != 3 && x.Type.Id != 4).ToList());

            // Inserting each clone at index 0 reverses their order: ligands A then B end up as B,
            // A, followed by the analytes.
            foreach (var sample in ligand)
            {
                SampleList.Insert(0,sample);
            }

            // The script ends with the ligands in their original order, then the analyte samples.
            scriptClass.Samples.Clear();
            scriptClass.Samples.AddRange(ligand);
            scriptClass.Samples.AddRange(analyteSamples);
        }

        private void SetupAutomaticExperimentParameterOptimizer()
        {
             // Reads both parameter objects at call time; it must run after they are created, and
             // again after they are replaced.
             _experimentParameterOptimizer = new TitrationExperimentOptimizer(AssayKineticsParameters,
                AssayConcentrationParameters);
        }

        [NonSerialized]
        private TitrationSimulation _lineTitrationSimulation;

        /// <summary>
        /// Read-only and not serialized; Clone gives the copy a new instance.
        /// </summary>
        public TitrationSimulation LineTitrationSimulation
        {
            get { return _lineTitrationSimulation; }
        }

        [NonSerialized]
        private TitrationSimulation _pointsTitrationSimulation;

        public TitrationSimulation PointsTitrationSimulation
        {
            get { return _pointsTitrationSimulation; }
        }


        private string _stopFlowExPoValue;

        /// <summary>
        /// Parsed in SetSampleConsumptionValues with a comma turned into a point, so "1,8" and
        /// "1.8" both give 1.8.
        /// </summary>
        public string StopFlowExPoValue
        {
            get { return _stopFlowExPoValue; }
            set
            {
                if (value != _stopFlowExPoValue)
                {
                    _stopFlowExPoValue = value;
                    OnPropertyChanged("StopFlowExPoValue");
                }
            }
        }
        private string _selectedPumpRate;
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

        private string _stopFlowExPoUnit;

        /// <summary>
        /// Only the text "Mcps" turns on auto excitation power in the script's status and analyte
        /// sets.
        /// </summary>
        public string StopFlowExPoUnit
        {
            get { return _stopFlowExPoUnit; }
            set
            {
                if (value != _stopFlowExPoUnit)
                {
                    _stopFlowExPoUnit = value;
                    OnPropertyChanged("StopFlowExPoUnit");
                }
            }
        }
        private ObservableCollection<string> _kitCollection;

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

        private string _selectedKit;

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

        private double _kdCustom;

        public double KdCustom
        {
            get { return _kdCustom; }
            set
            {
                if (value != _kdCustom)
                {
                    _kdCustom = value;
                    OnPropertyChanged("KdCustom");
                }
            }
        }

        private double _konCustom;

        public double KonCustom
        {
            get { return _konCustom; }
            set
            {
                if (value != _konCustom)
                {
                    _konCustom = value;
                    OnPropertyChanged("KonCustom");
                }
            }
        }

        private double _koffCustom;

        public double KoffCustom
        {
            get { return _koffCustom; }
            set
            {
                if (value != _koffCustom)
                {
                    _koffCustom = value;
                    OnPropertyChanged("KoffCustom");
                }
            }
        }

        private ObservableCollection<string> _stockUnitCollection;

        public ObservableCollection<string> StockUnitCollection
        {
            get { return _stockUnitCollection; }
            set
            {
                if (value != _stockUnitCollection)
                {
                    _stockUnitCollection = value;
                    OnPropertyChanged("StockUnitCollection");
                }
            }
        }

        private string _selectedStockUnit;

        public string SelectedStockUnit
        {
            get { return _selectedStockUnit; }
            set
            {
                if (value != _selectedStockUnit)
                {
                    _selectedStockUnit = value;
                    OnPropertyChanged("SelectedStockUnit");
                }
            }
        }

        private string _stockConcentration;

        public string StockConcentration
        {
            get { return _stockConcentration; }
            set
            {
                if (value != _stockConcentration)
                {
                    _stockConcentration = value;
                    OnPropertyChanged("StockConcentration");
                }
            }
        }

        private string _concentrationMgMl;

        public string ConcentrationMgMl
        {
            get { return _concentrationMgMl; }
            set
            {
                if (value != _concentrationMgMl)
                {
                    _concentrationMgMl = value;
                    OnPropertyChanged("ConcentrationMgMl");
                }
            }
        }

        private bool _isSizingOld;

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

        private bool _isSizing;

        /// <summary>
        /// Read by SetExPoParametersForTitration and by the script settings; changing it reruns
        /// neither.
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

        private bool _isConcentrationDependentIncubationTime;

        /// <summary>
        /// IsIncubationTimeManualChanged reads and writes this flag inverted.
        /// </summary>
        public bool IsConcentrationDependentIncubationTime
        {
            get { return _isConcentrationDependentIncubationTime; }
            set
            {
                if (_isConcentrationDependentIncubationTime != value)
                {
                    _isConcentrationDependentIncubationTime = value;
                    OnPropertyChanged("IsConcentrationDependentIncubationTime");
                }
            }
        }

        private double _incubationTime;

        /// <summary>
        /// Minutes; a new value below TEN_SECONDS_IN_MINUTES throws, so 0.1 (6 s) is rejected and
        /// 1.0 / 6 is accepted. Assigning the current value skips the check.
        /// </summary>
        public double IncubationTime
        {
            get { return _incubationTime; }
            set
            {
                if (value != _incubationTime)
                {
                    if (value < TEN_SECONDS_IN_MINUTES)
                    {
                        // In auto mode, CalculateSimulation uses Math.Max with the same minimum,
                        // so its assignment never reaches this throw.
                        throw new ValidationException("Value must be greater than 10 s");
                    }
                    _incubationTime = value;
                    OnPropertyChanged("IncubationTime");
                }
            }
        }

        /// <summary>
        /// 1 / 6 minute is 10 seconds, the smallest incubation time the setter accepts.
        /// </summary>
        public const double TEN_SECONDS_IN_MINUTES = 1.0 / 6;

        private bool _isSerialDilutionActivate;

        public bool IsSerialDilutionActivate
        {
            get { return _isSerialDilutionActivate; }
            set
            {
                if (_isSerialDilutionActivate != value)
                {
                    _isSerialDilutionActivate = value;
                    OnPropertyChanged("IsSerialDilutionActivate");
                }
            }
        }

        private bool _isSerialDilution;

        public bool IsSerialDilution
        {
            get { return _isSerialDilution; }
            set
            {
                if (_isSerialDilution != value)
                {
                    _isSerialDilution = value;
                    OnPropertyChanged("IsSerialDilution");
                }
            }
        }

        /// <summary>
        /// The dead volume of a manual fill, as the user enters it (µl).
        /// </summary>
        private string _manualDeadVolume = "0";

        public string ManualDeadVolume
        {
            get { return _manualDeadVolume; }
            set
            {
                if (_manualDeadVolume != value)
                {
                    _manualDeadVolume = value;
                    OnPropertyChanged("ManualDeadVolume");
                }
            }
        }

        private bool _addExtraBuffer;

        /// <summary>
        /// Read by FillSampleList and by the wait-time filter in SetSampleConsumptionValues;
        /// changing it reruns neither.
        /// </summary>
        public bool AddExtraBuffer
        {
            get { return _addExtraBuffer; }
            set
            {
                if (_addExtraBuffer != value)
                {
                    _addExtraBuffer = value;
                    OnPropertyChanged("AddExtraBuffer");
                }
            }
        }

        private string _transferVolume;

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

        private ObservableCollection<ConcentrationData> _concentrationLigandCollection;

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

        private double _selectedConcentrationLigand;

        /// <summary>
        /// Passed unchanged to the script.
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


        private ConcentrationData _selectedConcentrationLigandEdit;

        public ConcentrationData SelectedConcentrationLigandEdit
        {
            get { return _selectedConcentrationLigandEdit; }
            set
            {
                if (value != _selectedConcentrationLigandEdit)
                {
                    _selectedConcentrationLigandEdit = value;
                    OnPropertyChanged("SelectedConcentrationLigandEdit");
                }
            }
        }

        private int[] _electrode1Size;

        /// <summary>
        /// Compares array references: writing elements of the same array raises no event here.
        /// </summary>
        public int[] Electrode1Size
        {
            get { return _electrode1Size; }
            set
            {
                if (_electrode1Size != value)
                {
                    _electrode1Size = value;
                    OnPropertyChanged("Electrode1Size");
                }
            }
        }

        private int[] _electrode2Size;

        public int[] Electrode2Size
        {
            get { return _electrode2Size; }
            set
            {
                if (_electrode2Size != value)
                {
                    _electrode2Size = value;
                    OnPropertyChanged("Electrode2Size");
                }
            }
        }

        private int[] _electrode3Size;

        public int[] Electrode3Size
        {
            get { return _electrode3Size; }
            set
            {
                if (_electrode3Size != value)
                {
                    _electrode3Size = value;
                    OnPropertyChanged("Electrode3Size");
                }
            }
        }

        private int[] _electrode4Size;

        public int[] Electrode4Size
        {
            get { return _electrode4Size; }
            set
            {
                if (_electrode4Size != value)
                {
                    _electrode4Size = value;
                    OnPropertyChanged("Electrode4Size");
                }
            }
        }

        private int[] _electrode5Size;

        public int[] Electrode5Size
        {
            get { return _electrode5Size; }
            set
            {
                if (_electrode5Size != value)
                {
                    _electrode5Size = value;
                    OnPropertyChanged("Electrode5Size");
                }
            }
        }

        private int[] _electrode6Size;

        public int[] Electrode6Size
        {
            get { return _electrode6Size; }
            set
            {
                if (_electrode6Size != value)
                {
                    _electrode6Size = value;

                    OnPropertyChanged("Electrode6Size");
                }
            }
        }

        private List<int[]> _electrodeNrSize;

        /// <summary>
        /// Entries are the electrode arrays themselves, not copies; SetSampleConsumptionValues
        /// marks only the largest non-zero element 0 among them.
        /// </summary>
        public List<int[]> ElectrodeNrSize
        {
            get { return _electrodeNrSize; }
            set
            {
                if (value != _electrodeNrSize)
                {
                    _electrodeNrSize = value;
                    OnPropertyChanged("ElectrodeNrSize");
                }
            }
        }

        private GridUnitType _gridHeight;

        public GridUnitType GridHeight
        {
            get { return _gridHeight; }
            set
            {
                if (value != _gridHeight)
                {
                    _gridHeight = value;
                    OnPropertyChanged("GridHeight");
                }
            }
        }

        private int _concentrationTickCount;

        public int ConcentrationTickCount
        {
            get { return _concentrationTickCount; }
            set
            {
                if (_concentrationTickCount != value)
                {
                    _concentrationTickCount = value;
                    OnPropertyChanged("ConcentrationTickCount");
                }

            }
        }

        private bool _isAuto;

        /// <summary>
        /// True makes every CalculateSimulation overwrite IncubationTime with the value derived
        /// from the lowest concentration.
        /// </summary>
        public bool IsAuto
        {
            get
            {
                return _isAuto;
            }
            set
            {
                if (_isAuto != value)
                {
                    _isAuto = value;
                    OnPropertyChanged("IsAuto");
                }
            }
        }

        private bool _isManualCalc;

        public bool IsManualCalc
        {
            get
            {
                return _isManualCalc;
            }
            set
            {
                if (_isManualCalc != value)
                {
                    _isManualCalc = value;
                    OnPropertyChanged("IsManualCalc");
                }
            }
        }

        private string _cLowWarning;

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

        private string _cPointsWarning;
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
        private string _cHighWarning;
        public string CHighWarning
        {
            get { return _cHighWarning; }
            set
            {
                if(_cHighWarning != value)
                {
                    _cHighWarning = value;
                    OnPropertyChanged("CHighWarning");
                }
            }
        }

        private string _mark3;

        public string Mark3
        {
            get { return _mark3; }
            set
            {
                if (_mark3 != value)
                {
                    _mark3 = value;
                    OnPropertyChanged("Mark3");
                }
            }
        }
        private string _warningMessage3;

        public string WarningMessage3
        {
            get { return _warningMessage3; }
            set
            {
                if (_warningMessage3 != value)
                {
                    _warningMessage3 = value;
                    OnPropertyChanged("WarningMessage3");
                }
            }
        }

        private string _proteinTooltip;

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

        private int _stepX;

        public int StepX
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

        private double _maxX;

        /// <summary>
        /// Set by CalculateSimulation to the X value of the last line-simulation point.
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


        private ObservableCollection<string> _proteinCollection;

        public ObservableCollection<string> ProteinCollection
        {
            get { return _proteinCollection; }
            set
            {
                if (value != _proteinCollection)
                {
                    _proteinCollection = value;

                    OnPropertyChanged("ProteinCollection");
                }
            }
        }

        private string _selectedProtein;

        public string SelectedProtein
        {
            get { return _selectedProtein; }
            set
            {
                if (value != _selectedProtein)
                {
                    _selectedProtein = value;
                    OnPropertyChanged("SelectedProtein");
                }
            }
        }

        private ObservableCollection<TemperatureData> _temperatureCollection;

        public ObservableCollection<TemperatureData> TemperatureCollection
        {
            get { return _temperatureCollection; }
            set
            {
                if (value != _temperatureCollection)
                {
                    _temperatureCollection = value;

                    OnPropertyChanged("TemperatureCollection");
                }
            }
        }

        private TemperatureData _selectedTemperature;

        /// <summary>
        /// Cast to int for the script's Temperature.
        /// </summary>
        public TemperatureData SelectedTemperature
        {
            get { return _selectedTemperature; }
            set
            {
                if (value != _selectedTemperature)
                {
                    _selectedTemperature = value;
                    OnPropertyChanged("SelectedTemperature");
                }
            }
        }

        private ObservableCollection<string> _temperatureFunctionalizationCollection;

        public ObservableCollection<string> TemperatureCollectionFunctionalization
        {
            get { return _temperatureFunctionalizationCollection; }
            set
            {
                if (value != _temperatureFunctionalizationCollection)
                {
                    _temperatureFunctionalizationCollection = value;

                    OnPropertyChanged("TemperatureCollectionFunctionalization");
                }
            }
        }

        private string _selectedTemperatureFunctionalization;

        /// <summary>
        /// Must be text that SetSampleConsumptionValues can parse after "°C" is removed.
        /// </summary>
        public string SelectedTemperatureFunctionalization
        {
            get { return _selectedTemperatureFunctionalization; }
            set
            {
                if (value != _selectedTemperatureFunctionalization)
                {
                    _selectedTemperatureFunctionalization = value;
                    OnPropertyChanged("SelectedTemperatureFunctionalization");
                }
            }
        }

        private bool _updateKdSliderValues;

        /// <summary>
        /// True while Kd, Kon and Koff match none of the predefined interactions (custom values);
        /// the affinity page sets all three together.
        /// </summary>
        public bool UpdateKdSliderValues
        {
            get { return _updateKdSliderValues; }
            set
            {
                if (_updateKdSliderValues != value)
                {
                    _updateKdSliderValues = value;
                    OnPropertyChanged("UpdateKdSliderValues");
                }
            }
        }

        private bool _updateKonSliderValues;

        public bool UpdateKonSliderValues
        {
            get { return _updateKonSliderValues; }
            set
            {
                if (_updateKonSliderValues != value)
                {
                    _updateKonSliderValues = value;
                    OnPropertyChanged("UpdateKonSliderValues");
                }
            }
        }

        private bool _updateKoffSliderValues;

        public bool UpdateKoffSliderValues
        {
            get { return _updateKoffSliderValues; }
            set
            {
                if (_updateKoffSliderValues != value)
                {
                    _updateKoffSliderValues = value;
                    OnPropertyChanged("UpdateKoffSliderValues");
                }
            }
        }

        private string _concentrationType = "High";

        /// <summary>
        /// Where the selected cNL concentration stands among the offered ones: "Low", "Middle" or
        /// "High" (the default 500 nM is the highest of 100, 200 and 500 nM).
        /// </summary>
        public string ConcentrationType
        {
            get { return _concentrationType; }
            set
            {
                if (value != _concentrationType)
                {
                    _concentrationType = value;
                    OnPropertyChanged("ConcentrationType");
                }
            }
        }

        public object Clone(bool optimizeParameters)
        {
            // Serialize and Deserialize copy the object graph reachable through serialized fields;
            // fields marked NonSerialized come back unset in the copy.
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, this);
            // Rewinds the stream so Deserialize reads from the start of what Serialize wrote.
            stream.Position = 0;
            var clonedObject = formatter.Deserialize(stream);

            ((TitrationAssay)clonedObject).Project = Project;
            ((TitrationAssay)clonedObject)._lineTitrationSimulation = new TitrationSimulation();
            ((TitrationAssay)clonedObject)._pointsTitrationSimulation = new TitrationSimulation();

            // With optimizeParameters true, the clone gets fresh default kinetics and
            // concentration parameters. With false, the deserialized parameter objects are kept
            // with their values. Either way their limits are applied and the clone subscribes its
            // own ReactToPropertyChanged to them, as the copies come back without subscribers.
            ((TitrationAssay) clonedObject).InitializeKineticsParameters(optimizeParameters);
            ((TitrationAssay)clonedObject).InitializeConcentrationParameters(optimizeParameters);

            ((TitrationAssay)clonedObject).SetupAutomaticExperimentParameterOptimizer();
            // The optimizer runs only on fresh default parameters; with false, the copied values
            // are kept as they were.
            if (optimizeParameters)
            {
                ((TitrationAssay)clonedObject)._experimentParameterOptimizer.OptimizeParameters();
            }

            // Returned as object; callers cast it to TitrationAssay.
            return clonedObject;
        }

        /// <summary>
        /// The summary's "set all" box: the one incubation time is waited for every
        /// concentration, instead of the concentration-dependent time.
        /// </summary>
        public bool IsIncubationTimeManualChanged
        {
            // The inverse of IsConcentrationDependentIncubationTime.
            get { return !IsConcentrationDependentIncubationTime; }
            set
            {
                // Acts only when the two flags would agree, that is when a change is needed.
                // Example: with the dependent flag true, setting this to true sets the dependent
                // flag to false and raises both names. Setting it to false does nothing.
                if (value == IsConcentrationDependentIncubationTime)
                {
                    IsConcentrationDependentIncubationTime = !value;
                    OnPropertyChanged("IsIncubationTimeManualChanged");
                }
            }
        }
    }
}
