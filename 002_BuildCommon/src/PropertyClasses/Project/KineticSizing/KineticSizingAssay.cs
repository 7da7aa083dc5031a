/*
 * Holds the settings of a kinetic assay that can also run as a sizing assay, all as
 * change-notifying properties. These cover fluidics, concentration series, kinetic constants,
 * electrodes, temperatures and excitation powers, and the class turns them into curve simulations,
 * sample lists, chart axes and a configured script. Property changes from the assay itself and
 * from its concentration and fluidic parameter objects arrive in ReactToPropertyChanged. A time,
 * volume, flow, concentration or rate change leads to UpdateEverything, which simulates the
 * curves, rebuilds SampleList, sets the axis ticks, totals sample consumption and resets the
 * excitation powers, also for SecondaryKineticAssay when a capture kit is chosen.
 * SetSampleConsumptionValues copies the assay state into the KineticSizing script class and merges
 * the script's samples back into SampleList. Clone and CloneWithoutInitialization copy the assay
 * through a binary serialization round trip.
 */
namespace Build.Common.PropertyClasses.Project.KineticSizing
{
	using Build.Common.Enums;
	using Build.Common.PropertyClasses.Project.ConcentrationRangeGeneration;
	using Build.Common.PropertyClasses.Project.Kinetics;
	using Build.Common.PropertyClasses.Project.Simulations;
	using Build.Common.PropertyClasses.Project.TriangularData;
	using Build.Common.PropertyClasses.Project.ValueWithUnitData;
	using Build.Common.PropertyClasses.Project.SampleClasses;
	using Build.Common.PropertyClasses.Project.ScriptClasses.Assays;
	using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
	using System;
	using System.Linq;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.IO;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Windows;
	using System.Windows.Media;
	using System.ComponentModel;
	using System.Linq.Expressions;
	using System.Globalization;
	using System.Windows.Forms;

	/// <summary>
	/// This class represents a kind of assay type. It allows to run  interrupted kinetics
	/// and it can be customized in such a way (with more kind of different stopped flow injections),
	/// in order to use it for optimization of kinetics parameters (sizing method).
	/// </summary>
	[Serializable]
	public class KineticSizingAssay : SandwichableAssay
	{
		#region members

		/// <summary>
		/// The second kinetic of a capture kit. UpdateEverything simulates it as well and takes its
		/// analyte samples, and SetSampleConsumptionValues reads its dissociation flow, volume,
		/// pump and electrode choices in place of this assay's whenever the kit is not "Conjugate
		/// Hybridization".
		/// </summary>
		private KineticSizingAssay _secondaryKineticAssay;
		/// <summary>
		/// Only stored and reported through IsPrimaryInteraction; no method shown here reads it.
		/// </summary>
		private bool _isPrimaryInteraction;

		/// <summary>
		/// Not serialized, so a deserialized copy has no optimizer until
		/// SetupAutomaticExperimentParameterOptimizer runs again, as Clone does. It holds
		/// references to the four parameter objects it was built with.
		/// </summary>
		[NonSerialized]
		private ExperimentOptimizer _experimentParameterOptimizer;

		#region association members:

		/// <summary>
		/// Contains the time and concentration information for the simulations within the interesting
		/// kinetics time interval (those with marked OnRate, OffRate and DissociationConstant).
		/// </summary>
		[NonSerialized]
		private ObservableCollection<AssociationSimulation> _associationSimulationList;

		#endregion association members

		#region dissociation members:

		/// <summary>
		/// Contains the dissociation flow as a string.
		/// </summary>
		private string _dissociationFlow;

		/// <summary>
		/// Contains the time and concentration information for the dissociation simulations.
		/// </summary>
		[NonSerialized]
		private ObservableCollection<DissociationSimulation> _dissociationSimulationList;

		#endregion dissociation members

		#region knetics members:

		/// <summary>
		/// Kd of custom protein binding pair
		/// </summary>
		private double _kdCustom;

		/// <summary>
		/// kon of custom protein binding pair
		/// </summary>
		private double _konCustom;

		/// <summary>
		/// koff of custom protein binding pair
		/// </summary>
		private double _koffCustom;

		/// <summary>
		/// The list of possible target molecules.
		/// </summary>
		private ObservableCollection<string> _proteinCollection;

		/// <summary>
		/// The target protein to be studied.
		/// </summary>
		private string _selectedProtein;

		/// <summary>
		/// Current tooltip for selected protein.
		/// </summary>
		private string _proteinTooltip;

		#endregion kinetics members:

		#region temperature members

		/// <summary>
		/// This list contains the list of temperatures (in °C) at which we can perform a functionalization.
		/// </summary>
		private ObservableCollection<TemperatureData> _temperatureCollection;

		/// <summary>
		/// The list of temperatures for the primary ligand.
		/// </summary>
		private ObservableCollection<TemperatureData> _primaryTemperatureCollection;

		/// <summary>
		/// This member holds the value of the selected temperature.
		/// </summary>
		private TemperatureData _selectedTemperature;

		/// <summary>
		/// This member holds the value of the selected temperature for the primary ligand.
		/// </summary>
		private TemperatureData _selectedPrimaryTemperature;

		/// <summary>
		/// Entries carry a "°C" suffix; SetSampleConsumptionValues strips it and parses the rest
		/// with the invariant culture, so "37°C" becomes 37.0.
		/// </summary>
		private ObservableCollection<string> _temperatureFunctionalizationCollection;
		private string _selectedTemperatureFunctionalization;

		#endregion temperature members

		/// <summary>
		/// The value of SelectedConcentrationLigand property. It represents a selected ligand concentration in nM unit.
		/// </summary>
		private ConcentrationData _selectedConcentrationLigandEdit;

		/// <summary>
		/// Contains the kit, that was selected before.
		/// </summary>
		private string _selectedKitOld;

		/// <summary>
		/// contains information if current simulation represents only the association,
		/// only dissociation or both.
		/// </summary>
		private int _associationDissociation;

		/// <summary>
		/// Value containing the maximal x-value in seconds, between start of the chart and
		/// the end of the simulation
		/// </summary>
		private double _maxX;

		/// <summary>
		/// Value containing the maximal x-value in seconds, typycally where the association finishes.
		/// </summary>
		private double _maxAssociationX;

		/// <summary>
		/// Value containing the minimal x-value in seconds where dissociation start
		/// </summary>
		private double _minDissociationX;

		/// <summary>
		/// value containing the distance between two x-ticks in a association diagrams
		/// </summary>
		private double _stepXAss;

		/// <summary>
		/// value containing the distance between two x-ticks in a dissociation diagrams
		/// </summary>
		private double _stepXDis;

		/// <summary>
		/// Tick counts, time axis label and secondary maximum for the charts; CalculateAxisLimits
		/// writes the counts and label on every update, while _maxX2 is only initialized and
		/// exposed here.
		/// </summary>
		private int _tickCountDis;
		private int _tickCountAss;
		private string _timeString;
		private double _maxX2;

		private bool _isRegenerate;

		/// <summary>
		/// Indicates whether user wants to have a chart with the individual dissociations, or only
		/// the last one should be shown.
		/// </summary>
		private bool _isIndividualDissociations;

		/// <summary>
		/// Makes assay be a sizing assay if true.
		/// </summary>
		private bool _isSizing;

		/// <summary>
		/// Only initialized to false and exposed through IsSizingOld; nothing in this class
		/// compares it with _isSizing.
		/// </summary>
		private bool _isSizingOld;

		/// <summary>
		/// Contains warning message shown in the left lower corner if some parameters are not good.
		/// </summary>
		private string _warningMessage;

		/// <summary>
		/// Warning for the analyte concentration range. It indicates, that the highest concentration is to low to perform a good fit. 
		/// </summary>
		private string _cHighWarning;

		/// <summary>
		/// Warning for the analyte concentration range. It indicates, that the smallest value is pretty low and the association
		/// phase is to predefined that there are no points left in the "middle" of the association phase.
		/// </summary>
		private string _cLowWarning;

		/// <summary>
		/// Warning for the analyte concentration range. It indicates, that the amount of points is smaller than defined and so 
		/// the fit might be wrong.
		/// </summary>
		private string _cPointsWarning;

		/// <summary>
		/// Says if assay optimization chooses the best one. Used for the auto optimization button.
		/// </summary>
		private bool _isAuto;

		/// <summary>
		/// Indicates whether user wants to have a chart with the association surface only.
		/// </summary>
		private bool _isAssociationOnly;

		/// <summary>
		/// Indicates whether user wants to have a chart with the individual dissociations, or only last one and the extra buffer,
		/// in order to check for drift of base line and signal.
		/// </summary>
		private bool _addExtraBufferDissociation;

		/// <summary>
		/// Starts true and is only exposed through its property here; the dissociation list choice
		/// in SetSampleConsumptionValues reads AddExtraBufferDissociation instead.
		/// </summary>
		private bool _isBufferDissociation;

		/// <summary>
		/// Contains the transfer volume, that is then going to be optimized later on.
		/// </summary>
		private string _transferVolume;

		/// <summary>
		/// Contains the value if performing sizing within a static mode is selected.
		/// </summary>
		private bool _isPerformAsSizingActive;

		/// <summary>
		/// Says if in a static mode we are actually running a dynamic experiment.
		/// </summary>
		private bool _isDynamicMode;

		/// <summary>
		/// Warning and expander state for the dissociation rate, held for binding only; no method
		/// here sets them apart from the initialization.
		/// </summary>
		private bool _isDissRateWarning;
		private bool _isDissRateOpened;
		private GridUnitType _gridHeight;

		/// <summary>
		/// Contains list of all electrode-combinations for the whole sizing kinetic.
		/// </summary>
		private List<int[]> _electrodeNrDiss;

		/// <summary>
		/// This member is a container vor the electrode 1 within the static mode and 
		/// one of the electrodes within the dynamic mode, where we use electrodes 1 and 5 
		/// simultaneously for the detection of the surface kinetics.
		/// </summary>
		private int[] _electrode1Diss;

		/// <summary>
		/// The member is a container vor the electrode 2 within the static experiment.
		/// </summary>
		private int[] _electrode2Diss;

		/// <summary>
		/// The member is a container vor the electrode 3 within the static mode and 
		/// one of the electrodes within the dynamic mode, where we use electrodes 1 and 5 
		/// simultaneously for the detection of the surface kinetics.
		/// </summary>
		private int[] _electrode3Diss;

		/// <summary>
		/// The member is a container vor the electrode 4 within the static experiment.
		/// </summary>
		private int[] _electrode4Diss;

		/// <summary>
		/// The member is a container vor the electrode 5 within the static mode and 
		/// one of the electrodes within the dynamic mode, where we use electrodes 1 and 5 
		/// simultaneously for the detection of the surface kinetics.
		/// </summary>
		private int[] _electrode5Diss;

		/// <summary>
		/// The member is a container vor the electrode 6 within the static experiment.
		/// </summary>
		private int[] _electrode6Diss;

		/// <summary>
		/// Contains list of all electrode-combinations for the whole sizing kinetic.
		/// </summary>
		private List<int[]> _electrodeNrSize;

		/// <summary>
		/// This member is a container vor the electrode 1 within the static mode and 
		/// one of the electrodes within the dynamic mode, where we use electrodes 1 and 5 
		/// simultaneously for the detection of the surface kinetics.
		/// </summary>
		private int[] _electrode1Size;

		/// <summary>
		/// The member is a container vor the electrode 2 within the static experiment.
		/// </summary>
		private int[] _electrode2Size;

		/// <summary>
		/// The member is a container vor the electrode 3 within the static mode and 
		/// one of the electrodes within the dynamic mode, where we use electrodes 1 and 5 
		/// simultaneously for the detection of the surface kinetics.
		/// </summary>
		private int[] _electrode3Size;

		/// <summary>
		/// The member is a container vor the electrode 4 within the static experiment.
		/// </summary>
		private int[] _electrode4Size;

		/// <summary>
		/// The member is a container vor the electrode 5 within the static mode and 
		/// one of the electrodes within the dynamic mode, where we use electrodes 1 and 5 
		/// simultaneously for the detection of the surface kinetics.
		/// </summary>
		private int[] _electrode5Size;

		/// <summary>
		/// The member is a container vor the electrode 6 within the static experiment.
		/// </summary>
		private int[] _electrode6Size;

		/// <summary>
		/// Stock and cut-off concentration settings for binding; the class initializes them
		/// ("1E-03", 1.0) but does not compute with them.
		/// </summary>
		private double _cutOffConcentration;
		private string _stockConcentration;

		/// <summary>
		/// This member contains current concentration of ligand vaccine in mg/ml.
		/// </summary>
		private string _concentrationMgMl;

		/// <summary>
		/// Unit choices for StockConcentration; the default selection "mg/ml" is the first entry of
		/// the list.
		/// </summary>
		private ObservableCollection<string> _stockUnitCollection;
		private string _selectedStockUnit;
		// the boolean value indicating, as to whether the analyte is assigned to the primary or secondary
		private bool _isPrimaryKinetic;

		/// <summary>
		/// Collection of possible concentration orders.
		/// </summary>
		private ObservableCollection<string> _assocConcOrderCollection;

		/// <summary>
		/// The selected one of concentration order collection.
		/// </summary>
		private string _selectedAssocConcOrder;

		#region Ex.Po. handling for static mode (not as sizing)...

		/// <summary>
		/// String containing the value of Ex.Po. for Association phase within the static mode
		/// (not as sizing) containing the digital value for the excitation power as a string.
		/// </summary>
		private string _assocExPoValue;

		/// <summary>
		/// String containing the value of Ex.Po. for Association phase within the static mode
		/// (not as sizing) containing the unit for the excitation power as a string.
		/// </summary>
		private string _assocExPoUnit;

		/// <summary>
		/// String containing the value of Ex.Po. for Dissociation phase within the static mode
		/// (not as sizing) containing the digital value for the excitation power as a string.
		/// </summary>
		private string _dissocExPoValue;

		/// <summary>
		/// String containing the value of Ex.Po. for Dissociation phase within the static mode
		/// (not as sizing) containing the unit for the excitation power as a string.
		/// </summary>
		private string _dissocExPoUnit;

		/// <summary>
		/// String containing the value of Ex.Po. for Stop-Flow phase within the static mode
		/// (not as sizing) containing the digital value for the excitation power as a string.
		/// </summary>
		private string _stopFlowExPoValue;

		/// <summary>
		/// String containing the value of Ex.Po. for Stop-Flow phase within the static mode
		/// (not as sizing) containing the unit for the excitation power as a string.
		/// </summary>
		private string _stopFlowExPoUnit;

		#endregion Ex.Po. handling for static mode (not as sizing)...

		/// <summary>
		/// String containing the value indicating that Association Ex.Po. and Dissociation Ex.Po. are permanently locked.
		/// </summary>
		private bool _assocDissocLocked;

		/// <summary>
		/// Plain bound values: the interaction index starts at 0 and the fluidic pump starts as the
		/// syringe pump.
		/// </summary>
		private int _interactionIndex;

		/// <summary>
		/// Changing the pump through SelectedFluidicPump makes ReactToPropertyChanged reapply the
		/// dissociation volume limits, because the two pump types have different allowed volume
		/// ranges.
		/// </summary>
		private FluidicPump _selectedFluidicPump;

		/// <summary>
		/// Ranks of the three affinity constants, as explained at KdRank; initialization gives Kon
		/// rank 1, Koff rank 2 and Kd rank 3.
		/// </summary>
		private int _kdRank;
		private int _konRank;
		private int _koffRank;
		private bool _checkRecalculateAffinity;
		private bool _isLimit;
		private int _concentrationSpacing;
		/// <summary>
		/// Collection of time plots the view binds to; initialization gives it an empty collection
		/// and nothing here fills it.
		/// </summary>
		private ObservableCollection<LigandsTimePlot> _ligantsTimePlotList;
		private string _manualVolume;
		private string _manualVolumeWithoutDeadVolume;
		private string _manualDeadVolume;
		private bool _updateKdSliderValues;
		private bool _updateKonSliderValues;
		private bool _updateKoffSliderValues;
		private string _concentrationType;

		#endregion members

		#region properties

		/// <summary>
		/// Created in InitializeDissociationFluidicParameters when asked to optimize; the assay
		/// subscribes to its PropertyChanged there, so its Volume, Time and Flow changes reach
		/// ReactToPropertyChanged with it as sender.
		/// </summary>
		public FluidicParameters DissociationFluidicParameters { get; private set; }
		/// <summary>
		/// Created in InitializeConcentrationParameters; the Clow, Chigh, ConcFactor and ConcNumber
		/// texts all read and write this object, and CalculateSimulation takes the concentration
		/// series from it.
		/// </summary>
		public ConcentrationParameters AssayConcentrationParameters { get; private set; }

		/// <summary>
		/// Contains the time and concentration information for the simulations within the interesting
		/// kinetics time interval (those with marked OnRate, OffRate and DissociationConstant).
		/// </summary>
		public ObservableCollection<AssociationSimulation> AssociationSimulationList
		{
			get
			{
				// Not serialized; the list is recreated in the initialization and in Clone, and
				// CalculateSimulation clears and refills it rather than replacing it, so bound
				// views keep the same collection.
				return _associationSimulationList;
			}
		}

		/// <summary>
		/// Contains the time and concentration information for the dissociation simulations.
		/// </summary>
		public ObservableCollection<DissociationSimulation> DissociationSimulationList
		{
			get
			{
				return _dissociationSimulationList;
			}
		}

		/// <summary>
		/// The setter raises "SelectedFluidicPump", on which ReactToPropertyChanged recalculates
		/// the dissociation volume limits.
		/// </summary>
		public FluidicPump SelectedFluidicPump
		{
			get { return _selectedFluidicPump; }
			set
			{
				if( value != _selectedFluidicPump )
				{
					_selectedFluidicPump = value;
					OnPropertyChanged( "SelectedFluidicPump" );
				}
			}
		}

		/// <summary>
		/// Reads and writes the flow stored in DissociationFluidicParameters, not the
		/// _dissociationFlow text field. Setting it raises "DissociationFlow", which makes
		/// ReactToPropertyChanged reapply the dissociation volume limits for the selected pump.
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
				OnPropertyChanged( "DissociationFlow" );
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
				if( value != _kdCustom )
				{
					_kdCustom = value;
					OnPropertyChanged( "KdCustom" );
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
				if( value != _konCustom )
				{
					_konCustom = value;
					OnPropertyChanged( "KonCustom" );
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
				if( value != _koffCustom )
				{
					_koffCustom = value;
					OnPropertyChanged( "KoffCustom" );
				}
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
				if( value != _interactionIndex )
				{
					_interactionIndex = value;
					OnPropertyChanged( "InteractionIndex" );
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
				if( value != _isDissRateOpened )
				{
					_isDissRateOpened = value;
					OnPropertyChanged( "IsDissRateOpened" );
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
				if( value != _isDissRateWarning )
				{
					_isDissRateWarning = value;
					OnPropertyChanged( "IsDissRateWarning" );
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
				if( value != _assocDissocLocked )
				{
					_assocDissocLocked = value;
					OnPropertyChanged( "AssocDissocLocked" );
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
				if( value != _assocExPoValue )
				{
					_assocExPoValue = value;
					OnPropertyChanged( "AssocExPoValue" );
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
				if( value != _dissocExPoValue )
				{
					_dissocExPoValue = value;
					OnPropertyChanged( "DissocExPoValue" );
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
				if( value != _stopFlowExPoValue )
				{
					_stopFlowExPoValue = value;
					OnPropertyChanged( "StopFlowExPoValue" );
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
				if( value != _assocExPoUnit )
				{
					_assocExPoUnit = value;
					OnPropertyChanged( "AssocExPoUnit" );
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
				if( value != _dissocExPoUnit )
				{
					_dissocExPoUnit = value;
					OnPropertyChanged( "DissocExPoUnit" );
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
				if( value != _stopFlowExPoUnit )
				{
					_stopFlowExPoUnit = value;
					OnPropertyChanged( "StopFlowExPoUnit" );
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
				if( value != _assocConcOrderCollection )
				{
					_assocConcOrderCollection = value;
					OnPropertyChanged( "AssocConcOrderCollection" );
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
				if( value != _selectedAssocConcOrder )
				{
					_selectedAssocConcOrder = value;
					OnPropertyChanged( "SelectedAssocConcOrder" );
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
				if( value != _isPrimaryKinetic )
				{
					_isPrimaryKinetic = value;
					OnPropertyChanged( "IsPrimaryKinetic" );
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
				if( value != _isPrimaryInteraction )
				{
					_isPrimaryInteraction = value;
					OnPropertyChanged( "IsPrimaryInteraction" );
				}
			}
		}

		public bool IsPerformAsSizingActive
		{
			get
			{
				return _isPerformAsSizingActive;
			}
			set
			{
				if( value != _isPerformAsSizingActive )
				{
					_isPerformAsSizingActive = value;
					OnPropertyChanged( "IsPerformAsSizingActive" );
				}

			}
		}

		public bool IsDynamicMode
		{
			get
			{
				return _isDynamicMode;
			}
			set
			{
				if( value != _isDynamicMode )
				{
					_isDynamicMode = value;
					OnPropertyChanged( "IsDynamicMode" );
				}
			}
		}

		public KineticSizingAssay SecondaryKineticAssay
		{
			get
			{
				return _secondaryKineticAssay;
			}
			set
			{
				if( value != _secondaryKineticAssay )
				{
					_secondaryKineticAssay = value;
					OnPropertyChanged( "SecondaryKineticAssay" );
				}
			}
		}

		/// <summary>
		/// The assay whose dissociation spots the summary's spot boxes show and set: the secondary
		/// kinetic with a capture kit, this one otherwise.
		/// </summary>
		public KineticSizingAssay DissociationKineticAssay
		{
			// The kit test ignores letter case, so any kit name containing "capture", such as
			// "Capture: His-tag", selects SecondaryKineticAssay, which may still be null.
			get { return SelectedKit.ToLower().Contains( "capture" ) ? SecondaryKineticAssay : this; }
		}

		public ObservableCollection<string> StockUnitCollection
		{
			get
			{
				return _stockUnitCollection;
			}
			set
			{
				if( value != _stockUnitCollection )
				{
					_stockUnitCollection = value;
					OnPropertyChanged( "StockUnitCollection" );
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
				if( value != _selectedStockUnit )
				{
					_selectedStockUnit = value;
					OnPropertyChanged( "SelectedStockUnit" );
				}
			}
		}

		public string StockConcentration
		{
			get { return _stockConcentration; }
			set
			{
				if( value != _stockConcentration )
				{
					_stockConcentration = value;
					OnPropertyChanged( "StockConcentration" );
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
				if( value != _concentrationMgMl )
				{
					_concentrationMgMl = value;
					OnPropertyChanged( "ConcentrationMgMl" );
				}
			}
		}

		public double CutOffConcentration
		{
			get { return _cutOffConcentration; }
			set
			{
				if( _cutOffConcentration != value )
				{
					_cutOffConcentration = value;
					OnPropertyChanged( "CutOffConcentration" );
				}
			}
		}

		public bool IsBufferDissociation
		{
			get
			{
				return _isBufferDissociation;
			}
			set
			{
				if( _isBufferDissociation != value )
				{
					_isBufferDissociation = value;
					OnPropertyChanged( "IsBufferDissociation" );
				}
			}
		}

		public string SelectedKitOld
		{
			get { return _selectedKitOld; }
			set
			{
				if( value != _selectedKitOld )
				{
					_selectedKitOld = value;
					OnPropertyChanged( "SelectedKitOld" );
				}
			}
		}

		public int[] Electrode1Diss
		{
			get
			{
				return _electrode1Diss;
			}
			set
			{
				if( _electrode1Diss != value )
				{
					_electrode1Diss = value;
					OnPropertyChanged( "Electrode1Diss" );
				}
			}
		}

		public int[] Electrode2Diss
		{
			get
			{
				return _electrode2Diss;
			}
			set
			{
				if( _electrode2Diss != value )
				{
					_electrode2Diss = value;
					OnPropertyChanged( "Electrode2Diss" );
				}
			}
		}

		public int[] Electrode3Diss
		{
			get
			{
				return _electrode3Diss;
			}
			set
			{
				if( _electrode3Diss != value )
				{
					_electrode3Diss = value;
					OnPropertyChanged( "Electrode3Diss" );
				}
			}
		}

		public int[] Electrode4Diss
		{
			get
			{
				return _electrode4Diss;
			}
			set
			{
				if( _electrode4Diss != value )
				{
					_electrode4Diss = value;
					OnPropertyChanged( "Electrode4Diss" );
				}
			}
		}

		public int[] Electrode5Diss
		{
			get
			{
				return _electrode5Diss;
			}
			set
			{
				if( _electrode5Diss != value )
				{
					_electrode5Diss = value;
					OnPropertyChanged( "Electrode5Diss" );
				}
			}
		}

		public int[] Electrode6Diss
		{
			get
			{
				return _electrode6Diss;
			}
			set
			{
				if( _electrode6Diss != value )
				{
					_electrode6Diss = value;
					OnPropertyChanged( "Electrode6Diss" );
				}
			}
		}

		public List<int[]> ElectrodeNrDiss
		{
			get
			{
				return _electrodeNrDiss;
			}
			set
			{
				if( value != _electrodeNrDiss )
				{
					_electrodeNrDiss = value;
					OnPropertyChanged( "ElectrodeNrDiss" );
				}
			}
		}

		public int[] Electrode1Size
		{
			get
			{
				return _electrode1Size;
			}
			set
			{
				if( _electrode1Size != value )
				{
					_electrode1Size = value;
					OnPropertyChanged( "Electrode1Size" );
				}
			}
		}

		public int[] Electrode2Size
		{
			get
			{
				return _electrode2Size;
			}
			set
			{
				if( _electrode2Size != value )
				{
					_electrode2Size = value;
					OnPropertyChanged( "Electrode2Size" );
				}
			}
		}

		public int[] Electrode3Size
		{
			get
			{
				return _electrode3Size;
			}
			set
			{
				if( _electrode3Size != value )
				{
					_electrode3Size = value;
					OnPropertyChanged( "Electrode3Size" );
				}
			}
		}

		public int[] Electrode4Size
		{
			get
			{
				return _electrode4Size;
			}
			set
			{
				if( _electrode4Size != value )
				{
					_electrode4Size = value;
					OnPropertyChanged( "Electrode4Size" );
				}
			}
		}

		public int[] Electrode5Size
		{
			get
			{
				return _electrode5Size;
			}
			set
			{
				if( _electrode5Size != value )
				{
					_electrode5Size = value;
					OnPropertyChanged( "Electrode5Size" );
				}
			}
		}

		public int[] Electrode6Size
		{
			get
			{
				return _electrode6Size;
			}
			set
			{
				if( _electrode6Size != value )
				{
					_electrode6Size = value;
					OnPropertyChanged( "Electrode6Size" );
				}
			}
		}

		public List<int[]> ElectrodeNrSize
		{
			get
			{
				return _electrodeNrSize;
			}
			set
			{
				if( value != _electrodeNrSize )
				{
					_electrodeNrSize = value;
					OnPropertyChanged( "ElectrodeNrSize" );
				}
			}
		}

		public string TransferVolume
		{
			get
			{
				return _transferVolume;
			}
			set
			{
				if( value != _transferVolume )
				{
					_transferVolume = value;
					OnPropertyChanged( "TransferVolume" );
				}
			}
		}

		public bool IsAssociationOnly
		{
			get
			{
				return _isAssociationOnly;
			}
			set
			{
				if( _isAssociationOnly != value )
				{
					_isAssociationOnly = value;
					OnPropertyChanged( "IsAssociationOnly" );
				}
			}
		}

		public bool AddExtraBufferDissociation
		{
			get
			{
				return _addExtraBufferDissociation;
			}
			set
			{
				if( _addExtraBufferDissociation != value )
				{
					_addExtraBufferDissociation = value;
					OnPropertyChanged( "AddExtraBufferDissociation" );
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
				if( value != _gridHeight )
				{
					_gridHeight = value;
					OnPropertyChanged( "GridHeight" );
				}
			}
		}

		public bool IsAuto
		{
			get { return _isAuto; }
			set
			{
				if( _isAuto != value )
				{
					_isAuto = value;
					OnPropertyChanged( "IsAuto" );
				}
			}
		}

		public string CLowWarning
		{
			get
			{
				return _cLowWarning;
			}
			set
			{
				if( _cLowWarning != value )
				{
					_cLowWarning = value;
					OnPropertyChanged( "CLowWarning" );
				}
			}
		}

		public string CPointsWarning
		{
			get
			{
				return _cPointsWarning;
			}
			set
			{
				if( _cPointsWarning != value )
				{
					_cPointsWarning = value;
					OnPropertyChanged( "CPointsWarning" );
				}
			}
		}

		public string CHighWarning
		{
			get
			{
				return _cHighWarning;
			}
			set
			{
				if( _cHighWarning != value )
				{
					_cHighWarning = value;
					OnPropertyChanged( "CHighWarning" );
				}
			}
		}

		public string WarningMessage
		{
			get { return _warningMessage; }
			set
			{
				if( _warningMessage != value )
				{
					_warningMessage = value;
					OnPropertyChanged( "WarningMessage" );
				}
			}
		}

		public string ProteinTooltip
		{
			get
			{
				return _proteinTooltip;
			}
			set
			{
				if( _proteinTooltip != value )
				{
					_proteinTooltip = value;
					OnPropertyChanged( "ProteinTooltip" );
				}
			}
		}

		public bool IsRegenerate
		{
			get
			{
				return _isRegenerate;
			}
			set
			{
				if( _isRegenerate != value )
				{
					_isRegenerate = value;
					OnPropertyChanged( "IsRegenerate" );
				}
			}
		}

		public bool IsIndividualDissociations
		{
			get
			{
				return _isIndividualDissociations;
			}
			set
			{
				if( _isIndividualDissociations != value )
				{
					_isIndividualDissociations = value;
					OnPropertyChanged( "IsIndividualDissociations" );
				}
			}
		}

		public bool IsSizing
		{
			get
			{
				return _isSizing;
			}
			set
			{
				if( _isSizing != value )
				{
					_isSizing = value;
					OnPropertyChanged( "IsSizing" );
				}
			}
		}

		public bool IsSizingOld
		{
			get
			{
				return _isSizingOld;
			}
			set
			{
				if( _isSizingOld != value )
				{
					_isSizingOld = value;
					OnPropertyChanged( "IsSizingOld" );
				}
			}
		}

		public string TimeString
		{
			get { return _timeString; }
			set
			{
				if( _timeString != value )
				{
					_timeString = value;
					OnPropertyChanged( "TimeString" );
				}
			}
		}
		public int TickCountDis
		{
			get { return _tickCountDis; }
			set
			{
				if( _tickCountDis != value )
				{
					_tickCountDis = value;
					OnPropertyChanged( "TickCountDis" );
				}

			}
		}
		public int TickCountAss
		{
			get { return _tickCountAss; }
			set
			{
				if( _tickCountAss != value )
				{
					_tickCountAss = value;
					OnPropertyChanged( "TickCountAss" );
				}
			}
		}

		public double StepXAss
		{
			get { return _stepXAss; }
			set
			{
				if( _stepXAss != value )
				{
					_stepXAss = value;
					OnPropertyChanged( "StepXAss" );
				}
			}
		}

		public double StepXDis
		{
			get { return _stepXDis; }
			set
			{
				if( _stepXDis != value )
				{
					_stepXDis = value;
					OnPropertyChanged( "StepXDis" );
				}
			}
		}

		public double MaxX
		{
			get { return _maxX; }
			set
			{
				if( _maxX != value )
				{
					_maxX = value;
					OnPropertyChanged( "MaxX" );
				}
			}
		}

		public double MaxAssociationX
		{
			get { return _maxAssociationX; }
			set
			{
				if( _maxAssociationX != value )
				{
					_maxAssociationX = value;
					OnPropertyChanged( "MaxAssociationX" );
				}
			}
		}

		public double MinDissociationX
		{
			get { return _minDissociationX; }
			set
			{
				if( _minDissociationX != value )
				{
					_minDissociationX = value;
					OnPropertyChanged( "MinDissociationX" );
				}
			}
		}

		public double MaxX2
		{
			get { return _maxX2; }
			set
			{
				if( _maxX2 != value )
				{
					_maxX2 = value;
					OnPropertyChanged( "MaxX2" );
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
				if( value != _associationDissociation )
				{
					_associationDissociation = value;
					OnPropertyChanged( "AssociationDissociation" );
				}
			}
		}

		/// <summary>
		/// The list of possible target molecules.
		/// </summary>
		public ObservableCollection<string> ProteinCollection
		{
			get { return _proteinCollection; }
			set
			{
				if( value != _proteinCollection )
				{
					_proteinCollection = value;
					OnPropertyChanged( "ProteinCollection" );
				}
			}
		}

		/// <summary>
		/// The target protein to be studied.
		/// </summary>
		public string SelectedProtein
		{
			get
			{
				return _selectedProtein;
			}
			set
			{
				if( value != _selectedProtein )
				{
					_selectedProtein = value;
					OnPropertyChanged( "SelectedProtein" );
				}
			}
		}

		/// <summary>
		/// This list contains the list of temperatures (in °C) at which we can perform a functionalization.
		/// </summary>
		public ObservableCollection<TemperatureData> TemperatureCollection
		{
			get
			{
				return _temperatureCollection;
			}
			set
			{
				if( value != _temperatureCollection )
				{
					_temperatureCollection = value;
					OnPropertyChanged( "TemperatureCollection" );
				}
			}
		}

		/// <summary>
		/// The list of temperatures for the primary ligand.
		/// </summary>
		public ObservableCollection<TemperatureData> PrimaryTemperatureCollection
		{
			get
			{
				return _primaryTemperatureCollection;
			}
			set
			{
				if( value != _primaryTemperatureCollection )
				{
					_primaryTemperatureCollection = value;
					OnPropertyChanged( "PrimaryTemperatureCollection" );
				}
			}
		}

		/// <summary>
		/// This member holds the value of the selected temperature.
		/// </summary>
		public TemperatureData SelectedTemperature
		{
			get
			{
				return _selectedTemperature;
			}
			set
			{
				if( value != _selectedTemperature )
				{
					_selectedTemperature = value;
					OnPropertyChanged( "SelectedTemperature" );
				}
			}
		}

		/// <summary>
		/// This member holds the value of the selected temperature for the primary ligand.
		/// </summary>
		public TemperatureData SelectedPrimaryTemperature
		{
			get
			{
				return _selectedPrimaryTemperature;
			}
			set
			{
				if( value != _selectedPrimaryTemperature )
				{
					_selectedPrimaryTemperature = value;
					OnPropertyChanged( "SelectedPrimaryTemperature" );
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
				if( value != _temperatureFunctionalizationCollection )
				{
					_temperatureFunctionalizationCollection = value;
					OnPropertyChanged( "TemperatureCollectionFunctionalization" );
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
				if( value != _selectedTemperatureFunctionalization )
				{
					_selectedTemperatureFunctionalization = value;
					OnPropertyChanged( "SelectedTemperatureFunctionalization" );
				}
			}
		}

		/// <summary>
		/// The value of SelectedConcentrationLigand property. It represents a selected ligand concentration in nM unit.
		/// </summary>
		public ConcentrationData SelectedConcentrationLigandEdit
		{
			get { return _selectedConcentrationLigandEdit; }
			set
			{
				if( value != _selectedConcentrationLigandEdit )
				{
					_selectedConcentrationLigandEdit = value;
					OnPropertyChanged( "SelectedConcentrationLigandEdit" );
				}
			}
		}

		/// <summary>
		/// Method to determine if assay is busy with calculation of association and dissociation rate.
		/// </summary>
		public bool Busy { get; set; }

		/// <summary>
		/// Pass-throughs to AssayKineticsParameters that raise nothing themselves.
		/// ReactToPropertyChanged raises "Kd", "Kon" or "Koff" when the kinetics parameters report
		/// DissociationConstant, OnRate or any other rate property.
		/// </summary>
		public double Kd
		{
			get { return AssayKineticsParameters.DissociationConstant; }
			set { AssayKineticsParameters.DissociationConstant = value; }
		}

		public double Kon
		{
			get { return AssayKineticsParameters.OnRate; }
			set { AssayKineticsParameters.OnRate = value; }
		}

		public double Koff
		{
			get { return AssayKineticsParameters.OffRate; }
			set { AssayKineticsParameters.OffRate = value; }
		}

		/// <summary>
		/// Rank 1 marks the affinity constant the user set last, rank 2 the one to recalculate and
		/// rank 3 the one left as it is.
		/// </summary>
		public int KdRank
		{
			get { return _kdRank; }
			set
			{
				if( value != _kdRank )
				{
					_kdRank = value;
					OnPropertyChanged( "KdRank" );
				}
			}
		}

		public int KonRank
		{
			get { return _konRank; }
			set
			{
				if( value != _konRank )
				{
					_konRank = value;
					OnPropertyChanged( "KonRank" );
				}
			}
		}

		public int KoffRank
		{
			get { return _koffRank; }
			set
			{
				if( value != _koffRank )
				{
					_koffRank = value;
					OnPropertyChanged( "KoffRank" );
				}
			}
		}

		/// <summary>
		/// False while the recalculation command writes the constants back, so that the slider
		/// handlers do not start another recalculation.
		/// </summary>
		public bool CheckRecalculateAffinity
		{
			get { return _checkRecalculateAffinity; }
			set
			{
				if( value != _checkRecalculateAffinity )
				{
					_checkRecalculateAffinity = value;
					OnPropertyChanged( "CheckRecalculateAffinity" );
				}
			}
		}

		/// <summary>
		/// Set when a limit of the affinity constants forced the ranks to change.
		/// </summary>
		public bool IsLimit
		{
			get { return _isLimit; }
			set
			{
				if( value != _isLimit )
				{
					_isLimit = value;
					OnPropertyChanged( "IsLimit" );
				}
			}
		}

		public int ConcentrationSpacing
		{
			get { return _concentrationSpacing; }
			set
			{
				if( value != _concentrationSpacing )
				{
					_concentrationSpacing = value;
					OnPropertyChanged( "ConcentrationSpacing" );
				}
			}
		}

		public ObservableCollection<LigandsTimePlot> LigantsTimePlotList
		{
			get { return _ligantsTimePlotList; }
			set
			{
				if( value != _ligantsTimePlotList )
				{
					_ligantsTimePlotList = value;
					OnPropertyChanged( "LigantsTimePlotList" );
				}
			}
		}

		/// <summary>
		/// The concentration series as text in 0.0E+00 form; they read and write the concentration parameters.
		/// </summary>
		public string Clow
		{
			// Formatted with one decimal in scientific notation and the invariant culture, so
			// 5.6e-10 reads "5.6E-10" and 5e-09 reads "5.0E-09". Text that fails to parse is
			// ignored and the old value stays.
			get { return AssayConcentrationParameters.ConcentrationLowest.ToString( "0.0E+00", CultureInfo.InvariantCulture ); }
			set
			{
				double clow;
				if( double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out clow ) )
				{
					AssayConcentrationParameters.ConcentrationLowest = clow;
				}
			}
		}

		public string Chigh
		{
			get { return AssayConcentrationParameters.ConcentrationHighest.ToString( "0.0E+00", CultureInfo.InvariantCulture ); }
			set
			{
				double chigh;
				if( double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out chigh ) )
				{
					AssayConcentrationParameters.ConcentrationHighest = chigh;
				}
			}
		}

		public string ConcFactor
		{
			// Unlike Clow and Chigh, both formatting and parsing use the current culture here, so
			// the decimal separator follows the system setting; unparsable text leaves the factor
			// unchanged.
			get { return AssayConcentrationParameters.ConcentrationSplittingFactor.ToString(); }
			set
			{
				double concFactor;
				if( double.TryParse( value, out concFactor ) )
				{
					AssayConcentrationParameters.ConcentrationSplittingFactor = concFactor;
				}
			}
		}

		public string ConcNumber
		{
			// Formatting is invariant but parsing uses the current culture and integer rules, so
			// "3.5" fails and leaves the count unchanged.
			get { return AssayConcentrationParameters.ConcentrationsCount.ToString( CultureInfo.InvariantCulture ); }
			set
			{
				int concNumber;
				if( int.TryParse( value, out concNumber ) )
				{
					AssayConcentrationParameters.ConcentrationsCount = concNumber;
				}
			}
		}

		/// <summary>
		/// The association and dissociation steps as text, times in minutes; they read and write the fluidic parameters.
		/// </summary>
		public string TimeAssociation
		{
			// Time in minutes as plain invariant text, e.g. 5.0 shows as "5".
			// ReactToPropertyChanged raises this name when the association parameters change, so
			// the box follows edits made elsewhere.
			get { return AssociationFluidicParameters.Time.ToString( CultureInfo.InvariantCulture ); }
			set
			{
				double time;
				if( double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out time ) )
				{
					AssociationFluidicParameters.Time = time;
				}
			}
		}

		public string TimeDissociation
		{
			get { return DissociationFluidicParameters.Time.ToString( CultureInfo.InvariantCulture ); }
			set
			{
				double time;
				if( double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out time ) )
				{
					DissociationFluidicParameters.Time = time;
				}
			}
		}

		public string AssociationVolume
		{
			get { return AssociationFluidicParameters.Volume.ToString( CultureInfo.InvariantCulture ); }
			set
			{
				double volume;
				if( double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out volume ) )
				{
					AssociationFluidicParameters.Volume = volume;
				}
			}
		}

		public string DissociationVolume
		{
			get { return DissociationFluidicParameters.Volume.ToString( CultureInfo.InvariantCulture ); }
			set
			{
				double volume;
				if( double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out volume ) )
				{
					DissociationFluidicParameters.Volume = volume;
				}
			}
		}

		/// <summary>
		/// The analyte volumes the user sets for manual vial filling: with the dead volume, without
		/// it, and the dead volume itself.
		/// </summary>
		public string ManualVolume
		{
			// Plain text values; this class only sets the defaults "0", "0." and "0" and notifies
			// on change.
			get { return _manualVolume; }
			set
			{
				if( value != _manualVolume )
				{
					_manualVolume = value;
					OnPropertyChanged( "ManualVolume" );
				}
			}
		}

		public string ManualVolumeWithoutDeadVolume
		{
			get { return _manualVolumeWithoutDeadVolume; }
			set
			{
				if( value != _manualVolumeWithoutDeadVolume )
				{
					_manualVolumeWithoutDeadVolume = value;
					OnPropertyChanged( "ManualVolumeWithoutDeadVolume" );
				}
			}
		}

		private bool _isSerialDilution;

		/// <summary>
		/// Serial dilution flags for binding; they start false and no method here reads them.
		/// </summary>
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

		public string ManualDeadVolume
		{
			get { return _manualDeadVolume; }
			set
			{
				if( value != _manualDeadVolume )
				{
					_manualDeadVolume = value;
					OnPropertyChanged( "ManualDeadVolume" );
				}
			}
		}


		/// <summary>
		/// Set when the Kd slider left the reference interactions, so that releasing it
		/// recalculates the time plots and vials.
		/// </summary>
		public bool UpdateKdSliderValues
		{
			get { return _updateKdSliderValues; }
			set
			{
				if( value != _updateKdSliderValues )
				{
					_updateKdSliderValues = value;
					OnPropertyChanged( "UpdateKdSliderValues" );
				}
			}
		}

		public bool UpdateKonSliderValues
		{
			get { return _updateKonSliderValues; }
			set
			{
				if( value != _updateKonSliderValues )
				{
					_updateKonSliderValues = value;
					OnPropertyChanged( "UpdateKonSliderValues" );
				}
			}
		}

		public bool UpdateKoffSliderValues
		{
			get { return _updateKoffSliderValues; }
			set
			{
				if( value != _updateKoffSliderValues )
				{
					_updateKoffSliderValues = value;
					OnPropertyChanged( "UpdateKoffSliderValues" );
				}
			}
		}

		/// <summary>
		/// Where the selected ligand concentration stands in the offered list: "Low", "Middle" or
		/// "High".
		/// </summary>
		public string ConcentrationType
		{
			get { return _concentrationType; }
			set
			{
				if( value != _concentrationType )
				{
					_concentrationType = value;
					OnPropertyChanged( "ConcentrationType" );
				}
			}
		}

		#endregion properties

		#region constructors

		/// <summary>
		/// Chains to the parameterless constructor, so the initialization runs once while Project
		/// is still null and again after Project is assigned, replacing the parameter objects with
		/// fresh defaults.
		/// </summary>
		public KineticSizingAssay( ProjectContainer project )
			: this()
		{
			this.Project = project;

			KineticSizingAssayInitialization();
		}

		/// <summary>
		/// Builds a complete default assay with no project; UpdateEverything does nothing until a
		/// Project is set.
		/// </summary>
		public KineticSizingAssay()
		{
			KineticSizingAssayInitialization();
		}

		#endregion constructors

		#region methods

		/// <summary>
		/// Initializes all default parameters of the assay and calculates the simulation.
		/// </summary>
		private void KineticSizingAssayInitialization()
		{
			// Subscribes first so that the parameter objects created below can route their
			// PropertyChanged events into ReactToPropertyChanged; without a Project those events
			// only adjust limits and raise names, since UpdateEverything returns at once.
			PropertyChanged += ReactToPropertyChanged;

			_isDissRateOpened = false;
			_interactionIndex = 0;

			// Kon is set last and Koff is recalculated, as in the kinetic parameters.
			_konRank = 1;
			_koffRank = 2;
			_kdRank = 3;
			_checkRecalculateAffinity = true;
			_isLimit = false;
			_concentrationSpacing = 4;
			// Defaults for the interaction slider and manual vial filling; "0." and "0" are both
			// text, and the concentration type starts at "High".
			_ligantsTimePlotList = new ObservableCollection<LigandsTimePlot>();
			_manualVolume = "0";
			_manualVolumeWithoutDeadVolume = "0.";
			_manualDeadVolume = "0";
			_updateKdSliderValues = false;
			_updateKonSliderValues = false;
			_updateKoffSliderValues = false;
			_concentrationType = "High";

			// The selected order must be one of these two strings, because
			// SetSampleConsumptionValues passes it to the script as ConcOrder unchanged.
			_assocConcOrderCollection = new ObservableCollection<string>() { "Ascending", "Descending" };
			_selectedAssocConcOrder = "Ascending";

			_isPrimaryInteraction = true;
			_isPrimaryKinetic = true;

			#region preset initialization

			// The pump is set before the dissociation parameters are initialized, because
			// SetDissociationVolumeLimits inside that initialization reads it to choose the volume
			// range.
			_selectedFluidicPump = FluidicPump.SyringePump;
			_dissociationFlow = "50";

			// All three parameter objects must exist before the flow block below and before
			// SetupAutomaticExperimentParameterOptimizer, which captures references to them;
			// passing true creates them with default values.
			InitializeAssociationFluidicParameters( true );
			InitializeDissociationFluidicParameters( true );
			InitializeConcentrationParameters( true );

			// Custom pair defaults: Kd 5e-10, kon 6e6 (6000 times 1000) and koff 0.003; they are
			// only stored and exposed here.
			_kdCustom = 5e-10;
			_konCustom = 6000.0 * 1000.0;
			_koffCustom = 0.003;

			// initialize references collections
			_associationSimulationList = new ObservableCollection<AssociationSimulation>();
			// Not serialized, so Clone must recreate both lists; CalculateSimulation expects them
			// to exist and clears them.
			_dissociationSimulationList = new ObservableCollection<DissociationSimulation>();

			_cutOffConcentration = 1.0;

			#region set flow based on the on-rate

			// if on-rate is defined, set the flow based on it
			if( AssayKineticsParameters.OnRate < 100000.0 )
			{
				// Picks the association flow from the band of the current on-rate: below 1e5 gives
				// 10, from 1e5 up to 1e7 inclusive gives 50, above that gives 100. For example an
				// on-rate of 6e6 selects 50. The value read is the one AssayKineticsParameters
				// holds now, not _konCustom.
				AssociationFluidicParameters.Flow = 10.0;
			}
			else if( AssayKineticsParameters.OnRate >= 100000.0 && AssayKineticsParameters.OnRate <= 10000000.0 )
			{
				AssociationFluidicParameters.Flow = 50.0;
			}
			else
			{
				AssociationFluidicParameters.Flow = 100.0;
			}

			#endregion set flow based on the on-rate

			#endregion preset initialization

			// SetSampleConsumptionValues later looks up the ligand sample whose Name equals this
			// text, so renaming it changes which sample gets the ligand concentration.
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
								"Custom...",
							};

			// The default is written exactly as the third collection entry, so equality with that
			// entry holds.
			_selectedProtein = "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1";
			_proteinTooltip = "one of the strongest non-covalent interactions known";

			// Both temperature lists offer 25 °C only; the selected temperatures are separate
			// objects with the same value, and SetSampleConsumptionValues casts their Temperature
			// to int.
			_temperatureCollection = new ObservableCollection<TemperatureData>
													{
														new TemperatureData{Temperature = 25},
													};

			_primaryTemperatureCollection = new ObservableCollection<TemperatureData>
													{
														new TemperatureData{Temperature = 25},
													};

			_selectedTemperature = new TemperatureData { Temperature = 25 };
			_selectedPrimaryTemperature = new TemperatureData { Temperature = 25 };

			_temperatureFunctionalizationCollection = new ObservableCollection<string> { "25°C", "37°C" };
			_selectedTemperatureFunctionalization = "25°C";

			// Ligand concentration in nM; SetSampleConsumptionValues multiplies its Concentration
			// by 1e-09 when it writes the ligand ingredient.
			_selectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM" };

			// Assigned through the property so that "SelectedKit" is raised and
			// DissociationKineticAssay is re-announced, while _selectedKitOld is set directly
			// without notification.
			SelectedKit = "Conjugate Hybridization";
			_selectedKitOld = "Conjugate Hybridization";

			// Value 1 makes CalculateSimulation draw both association and dissociation curves in
			// palette colors; 0 greys the dissociation and other values grey the association.
			_associationDissociation = 1;

			_isRegenerate = true;
			_isIndividualDissociations = true;
			_isSizing = false;
			_isSizingOld = false;

			_maxX = 0.0;
			_maxAssociationX = 0.0;
			_minDissociationX = 0.0;

			_stepXAss = 0.0;
			_stepXDis = 0.0;

			_tickCountAss = 0;
			_tickCountDis = 0;
			_timeString = "Time [s]";
			_maxX2 = 0.0;

			_warningMessage = "";

			_addExtraBufferDissociation = false;
			_cHighWarning = "";
			_cLowWarning = "";
			_cPointsWarning = "";
			_isAuto = false;

			_gridHeight = GridUnitType.Star;

			_isAssociationOnly = false;
			_transferVolume = "0";

			AnalyteSampleName = "Analyte";

			MolecularWeightAnalyte = 50.0;
			MolecularWeightLigand = 20.0;

			_stockConcentration = "1E-03";
			_concentrationMgMl = "50";

			_isDissRateWarning = false;

			// Electrode arrays have two slots; a nonzero first slot marks the electrode as
			// selected by its number. ElectrodeNr holds the Electrode3 array itself, so later
			// in-place edits of Electrode3 show through ElectrodeNr as well.
			Electrode3[0] = 3;
			ElectrodeNr = new List<int[]>() { Electrode3 };

			#region Dissociation electrodes initialization

			// Creates six fresh two-slot arrays and an empty list; by default only electrode 3 is
			// marked for dissociation, and the list holds that same array.
			InitializeDissociationElectrodes();
			_electrode3Diss[0] = 3;
			_electrodeNrDiss.Add( _electrode3Diss );

			#endregion Dissociation electrodes initialization

			#region Size electrodes initialization

			// Stop-flow electrodes mirror the dissociation layout: six two-slot arrays, all zero,
			// after which electrodes 2 and 4 are marked and put into ElectrodeNrSize by reference.
			// With these defaults SetSampleConsumptionValues reports WithStoppedFlow as true.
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

			_electrodeNrSize = new List<int[]>();
			_electrode2Size[0] = 2;
			_electrodeNrSize.Add( _electrode2Size );
			_electrode4Size[0] = 4;
			_electrodeNrSize.Add( _electrode4Size );

			#endregion Size electrodes initialization

			_isBufferDissociation = true;

			_selectedStockUnit = "mg/ml";
			_stockUnitCollection = new ObservableCollection<string> { "mg/ml", "M" };

			_isPerformAsSizingActive = true;
			_isDynamicMode = true;

			_assocExPoValue = "1.8";
			_assocExPoUnit = "Mcps";
			_dissocExPoValue = "1.8";
			_dissocExPoUnit = "Mcps";
			_stopFlowExPoValue = "1.8";
			_stopFlowExPoUnit = "Mcps";

			_assocDissocLocked = true;

			// The script class must be a ScriptClasses.Assays.KineticSizing, since
			// SetSampleConsumptionValues casts ScriptClass to that type.
			_scriptClass = new ScriptClasses.Assays.KineticSizing();

			// The optimizer is built last, after all four parameter objects exist, and runs once
			// over the defaults; changes it makes to those objects travel through their
			// PropertyChanged subscriptions like user edits.
			SetupAutomaticExperimentParameterOptimizer();

			// optimize on initialization for assay standard values test
			_experimentParameterOptimizer.OptimizeParameters();
		}

		/// <summary>
		/// Replaces all six dissociation electrode arrays with zeroed two-slot arrays and empties
		/// ElectrodeNrDiss. Arrays held elsewhere, such as in a list built earlier, keep their old
		/// contents.
		/// </summary>
		public void InitializeDissociationElectrodes()
		{
			_electrode1Diss = new int[2];
			_electrode2Diss = new int[2];
			_electrode3Diss = new int[2];
			_electrode4Diss = new int[2];
			_electrode5Diss = new int[2];
			_electrode6Diss = new int[2];

			_electrodeNrDiss = new List<int[]>();
		}

		/// <summary>
		/// Volume limits depend only on the selected pump, so ReactToPropertyChanged calls this
		/// again whenever the pump or the dissociation flow changes.
		/// </summary>
		private void SetDissociationVolumeLimits()
		{
			// for peristaltic pump: [50, infinity)
			if( SelectedFluidicPump == FluidicPump.PeristalticPump )
			{
				DissociationFluidicParameters.SetLimitsVolume( 50.0, Double.PositiveInfinity );
			}

			// for syringe pump: [1, 4550]
			else
			{
				DissociationFluidicParameters.SetLimitsVolume( 1.0, 4550.0 );
			}
		}

		/// <summary>
		/// With true it replaces AssayConcentrationParameters by a default series of 3
		/// concentrations from 5.6e-10 to 5e-09 with splitting factor 3; with false it keeps the
		/// existing object, as after deserialization in Clone. Either way limits, the exception
		/// flag and the change handler are applied.
		/// </summary>
		private void InitializeConcentrationParameters( bool optimizeParameters )
		{
			if( optimizeParameters )
			{
				AssayConcentrationParameters = new ConcentrationParameters
				{
					ConcentrationsCount = 3,
					ConcentrationLowest = 5.6e-10,
					ConcentrationSplittingFactor = 3.0,
					ConcentrationHighest = 5e-09,
				};
			}

			// Initialize dilution series limits
			// =================================
			AssayConcentrationParameters.SetLimitsConcentrationHighest( 0.00000000000001, 10.0 );
			// The highest concentration may lie between 1e-14 and 10 and the count between 0 and
			// 30; the exception flag is switched on only after these limits are in place.
			AssayConcentrationParameters.SetLimitsConcentrationsCount( 0, 30 );
			AssayConcentrationParameters.ThrowExceptionUponLimitViolation = true;

			// react to property changes
			// =========================
			AssayConcentrationParameters.PropertyChanged += ReactToPropertyChanged;
		}

		/// <summary>
		/// With true it creates association fluidics of flow 50 and time 5 minutes; with false it
		/// reuses the current object. Automatic recalculation of Flow is then deactivated, so the
		/// flow stays as set while the other values are adjusted.
		/// </summary>
		private void InitializeAssociationFluidicParameters( bool optimizeParameters )
		{
			if( optimizeParameters )
			{
				AssociationFluidicParameters = new FluidicParameters
				{
					Flow = 50.0,
					Time = 5.0
				};
			}

			// Initialize flow handling
			// ========================
			AssociationFluidicParameters.DeactivateAutomaticCalculation( "Flow" );

			// Initialize volume limits
			// ========================
			AssociationFluidicParameters.SetLimitsVolume( 1.0, 4500.0 );

			// Initialize time limits
			// ======================
			AssociationFluidicParameters.SetLimitsTime( 1.0 / 12.0, 4320.0 );
			// Time limits are in minutes: 1/12 of a minute is 5 seconds and 4320 minutes is 72
			// hours. Volume limits are 1 to 4500.
			AssociationFluidicParameters.ThrowExceptionUponLimitViolation = true;

			// react to property changes
			// =========================
			AssociationFluidicParameters.PropertyChanged += ReactToPropertyChanged;
		}

		/// <summary>
		/// Same pattern as the association setup, with a default time of 15 minutes; the volume
		/// limits come from SetDissociationVolumeLimits, so they already reflect the selected pump.
		/// </summary>
		private void InitializeDissociationFluidicParameters( bool optimizeParameters )
		{
			if( optimizeParameters )
			{
				DissociationFluidicParameters = new FluidicParameters
				{
					Flow = 50.0,
					Time = 15.0
				};
			}

			// Initialize flow handling
			// ========================
			DissociationFluidicParameters.DeactivateAutomaticCalculation( "Flow" );

			// Initialize volume limits
			// ========================
			SetDissociationVolumeLimits();

			// Initialize time limits
			// ======================
			DissociationFluidicParameters.SetLimitsTime( 1.0 / 12.0, 4320.0 );
			// The handler is attached after limits and flags, so setting them up raises nothing
			// into ReactToPropertyChanged from this object.
			DissociationFluidicParameters.ThrowExceptionUponLimitViolation = true;

			// react to property changes
			// =========================
			DissociationFluidicParameters.PropertyChanged += ReactToPropertyChanged;
		}

		/// <summary>
		/// Reruns the optimizer over the current parameter objects; it works only after
		/// SetupAutomaticExperimentParameterOptimizer has run, which both constructors and Clone
		/// ensure.
		/// </summary>
		public void AutoCalculateConcentrationParameters()
		{
			_experimentParameterOptimizer.OptimizeParameters();
		}

		/// <summary>
		/// Copies the assay's state into the KineticSizing script class: sample lists, fluidics,
		/// temperatures, electrodes, TRM settings and excitation powers. It then lets the script
		/// create its sample instances and compute consumption, and merges the resulting samples
		/// back into SampleList. The cast throws if ScriptClass is of another type.
		/// </summary>
		public void SetSampleConsumptionValues()
		{
			ScriptClasses.Assays.KineticSizing kinetics = (ScriptClasses.Assays.KineticSizing)ScriptClass;

			// for association and stop-flow
			List<string> electrodesCountAssociation = new List<string>() { "0", "0", "0", "0", "0", "0" };
			// These lists have one entry per electrode 1 to 6, in that order; each observe list is
			// reassigned further down before it is used.
			List<bool> observeElectrodesAssociation = new List<bool> { false, false, false, false, false, false };                                           // <-- false = 0; no sizing after Association

			// for dissociation
			List<bool> observeElectrodesDissociation = new List<bool> { false, false, false, false, false, false };                                           // <-- false = 0; no sizing after Association

			// pre is the TRM frequency for association and dissociation; it stays 10 unless the
			// chip and molecular weight checks below change it.
			int pre = 10;
			double molWeight = 0;

			// assay starts as this instance and is replaced by a clone of the secondary kinetic
			// for the His-tag capture kit; the electrode reads below use assay, while most script
			// fields read this instance directly.
			KineticSizingAssay assay = this;

			// A capture kit cannot be scripted without its secondary kinetic, so the method leaves
			// the script untouched in that case.
			if( assay.SelectedKit.ToLower().Contains( "capture" ) && assay.SecondaryKineticAssay == null )
			{
				return;
			}

			#region Association fluidics data...

			// set association flow and volume
			// ================================
			double associationVolume = assay.AssociationFluidicParameters.Volume;
			// Taken from this assay before assay may be swapped, so the NTA volume and flow
			// further down always describe this assay's association step.
			double associationFlow = assay.AssociationFluidicParameters.Flow;

			#endregion Association fluidics data...

			#region Copy pump parameters from secondary kinetic...

			#region Capture...

			// Only the exact kit name "Capture: His-tag" takes this path. The clone gives the
			// secondary's settings, and this assay's electrode choices are copied onto it so the
			// reads below see the user's selection.
			if( assay.SelectedKit == "Capture: His-tag" && SecondaryKineticAssay != null )
			{
				// copy assay relevant data for sizing assay from Secondary Kinetic Assay (for Micro-calibration)
				// ==============================================================================================
				assay = SecondaryKineticAssay.CloneWithoutInitialization() as KineticSizingAssay;

				// CloneWithoutInitialization leaves the clone's simulation lists and optimizer
				// unset, which is enough here because only stored fields and electrode arrays are
				// read from it.
				if( assay != null )
				{
					// some additional values have to be assigned
					// ==========================================
					assay.LigandSampleName = AnalyteSampleName;
					assay.AnalyteSampleName = assay.AnalyteSampleName;
					// New lists are made, but the int arrays inside them and the single Electrode
					// fields are shared with this assay, not copied.
					assay.ElectrodeNr = new List<int[]>( ElectrodeNr );
					assay.ElectrodeNrSize = new List<int[]>( ElectrodeNrSize );
					assay.Electrode1 = Electrode1;
					assay.Electrode2 = Electrode2;
					assay.Electrode3 = Electrode3;
					assay.Electrode4 = Electrode4;
					assay.Electrode5 = Electrode5;
					assay.Electrode6 = Electrode6;
					assay.Electrode1Size = Electrode1Size;
					assay.Electrode2Size = Electrode2Size;
					assay.Electrode3Size = Electrode3Size;
					assay.Electrode4Size = Electrode4Size;
					assay.Electrode5Size = Electrode5Size;
					assay.Electrode6Size = Electrode6Size;
				}
			}

			#endregion Capture...

			#endregion Copy pump parameters from secondary kinetic...

			#region Set electrode count limits...

			// set 0 or 100% for the number of electrodes for association
			// ==========================================================
			if( assay.Electrode1[0] != 0 )
			{
				// For each electrode: a nonzero first slot means the electrode is selected by
				// number and its second slot is written as text; otherwise a nonzero second slot
				// gives "100" and zero gives "0". For example {3, 50} yields "50", {0, 2} yields
				// "100" and {0, 0} yields "0".
				electrodesCountAssociation.Add( assay.Electrode1[1].ToString() );
			}
			else
			{
				electrodesCountAssociation.Add( assay.Electrode1[1] != 0 ? "100" : "0" );
			}

			electrodesCountAssociation.Add( assay.Electrode1[1] != 0 ? "100" : "0" );

			if( assay.Electrode2[0] != 0 )
			{
				electrodesCountAssociation.Add( assay.Electrode2[1].ToString() );
			}
			else
			{
				electrodesCountAssociation.Add( assay.Electrode2[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode3[0] != 0 )
			{
				electrodesCountAssociation.Add( assay.Electrode3[1].ToString() );
			}
			else
			{
				electrodesCountAssociation.Add( assay.Electrode3[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode4[0] != 0 )
			{
				electrodesCountAssociation.Add( assay.Electrode4[1].ToString() );
			}
			else
			{
				electrodesCountAssociation.Add( assay.Electrode4[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode5[0] != 0 )
			{
				electrodesCountAssociation.Add( assay.Electrode5[1].ToString() );
			}
			else
			{
				electrodesCountAssociation.Add( assay.Electrode5[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode6[0] != 0 )
			{
				electrodesCountAssociation.Add( assay.Electrode6[1].ToString() );
			}
			else
			{
				electrodesCountAssociation.Add( assay.Electrode6[1] != 0 ? "100" : "0" );
			}

			// electrode observation for sizing after association
			// NOT USED IN THIS CONTEXT ANYMORE DUE TO MICROPLUG CREATION PROCESS!!!!
			List<string> preselectedElectrodesForSizingAfterAssociation = new List<string>();

			#endregion Set electrode count limits...

			#region Observe sizing electrodes count for sizing after dissociation...

			// get electrodes count for sizing after dissociation
			// ==================================================
			if( assay.Electrode1Diss[0] != 0 )
			{
				// The same three-way rule applied to the six dissociation arrays, gathered into
				// their own list.
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode1Diss[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode1Diss[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode2Diss[0] != 0 )
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode2Diss[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode2Diss[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode3Diss[0] != 0 )
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode3Diss[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode3Diss[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode4Diss[0] != 0 )
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode4Diss[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode4Diss[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode5Diss[0] != 0 )
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode5Diss[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode5Diss[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode6Diss[0] != 0 )
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode6Diss[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterAssociation.Add( assay.Electrode6Diss[1] != 0 ? "100" : "0" );
			}

			#endregion Observe sizing electrodes count for sizing after dissociation...

			#region Observe sizing electrodes count for stop-flow (after association and dissociation)...

			// get electrodes count for sizing after association
			// =================================================
			List<string> preselectedElectrodesForSizingAfterSampling = new List<string>();

			if( assay.Electrode1Size[0] != 0 )
			{
				// The same three-way rule applied to the six stop-flow (size) arrays.
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode1Size[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode1Size[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode2Size[0] != 0 )
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode2Size[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode2Size[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode3Size[0] != 0 )
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode3Size[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode3Size[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode4Size[0] != 0 )
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode4Size[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode4Size[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode5Size[0] != 0 )
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode5Size[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode5Size[1] != 0 ? "100" : "0" );
			}

			if( assay.Electrode6Size[0] != 0 )
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode6Size[1].ToString() );
			}
			else
			{
				preselectedElectrodesForSizingAfterSampling.Add( assay.Electrode6Size[1] != 0 ? "100" : "0" );
			}

			#endregion Observe sizing electrodes count for stop-flow (after association and dissociation)...

			#region ...assay specific Excitation Powers settings...

			// observed electrodes for association: only the highest selected electrode
			// ========================================================================
			observeElectrodesAssociation = new List<bool> { false, false, false, false, false, false };

			// Association observes a single electrode, the highest selected one. If ElectrodeNr
			// holds arrays with first slots 3 and 5, the maximum is 5 and only the fifth entry
			// becomes true; with nothing selected all six stay false.
			if( assay.ElectrodeNr.Count > 0 )
			{
				if( assay.ElectrodeNr.Any( x => x[0] != 0 ) )
				{
					// Unlike the other reads, this uses the arrays in ElectrodeNr rather than the
					// Electrode1 to Electrode6 fields.
					int maxElectrode = assay.ElectrodeNr.Where( x => x[0] != 0 ).Select( y => y[0] ).Max();

					observeElectrodesAssociation = new List<bool> { maxElectrode == 1, maxElectrode == 2, maxElectrode == 3, maxElectrode == 4, maxElectrode == 5, maxElectrode == 6 };
				}
			}

			// Entry k is true when electrode k's first slot is nonzero or its second slot equals
			// k; with Electrode3 = {3, 0} only the third entry is true.
			observeElectrodesDissociation = new List<bool> { assay.Electrode1[0] != 0 || assay.Electrode1[1] == 1, assay.Electrode2[0] != 0 || assay.Electrode2[1] == 2, assay.Electrode3[0] != 0 || assay.Electrode3[1] == 3, assay.Electrode4[0] != 0 || assay.Electrode4[1] == 4, assay.Electrode5[0] != 0 || assay.Electrode5[1] == 5, assay.Electrode6[0] != 0 || assay.Electrode6[1] == 6 };
			// Same test on the size arrays; with the defaults {0,0}, {2,0}, {0,0}, {4,0}, {0,0},
			// {0,0} the second and fourth entries are true.
			List<bool> observeElectrodesStopFlow = new List<bool> { assay.Electrode1Size[0] != 0 || assay.Electrode1Size[1] == 1, assay.Electrode2Size[0] != 0 || assay.Electrode2Size[1] == 2, assay.Electrode3Size[0] != 0 || assay.Electrode3Size[1] == 3, assay.Electrode4Size[0] != 0 || assay.Electrode4Size[1] == 4, assay.Electrode5Size[0] != 0 || assay.Electrode5Size[1] == 5, assay.Electrode6Size[0] != 0 || assay.Electrode6Size[1] == 6 };
			pre = 10;

			// The frequency depends on the combined molecular weight of analyte and ligand; with
			// the defaults 50 and 20 the sum is 70, which is below 150.
			molWeight = MolecularWeightAnalyte + MolecularWeightLigand;

			if( MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC481 || MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC482
				|| MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC2482 || MyProjectSettings.SelectedChip.SelectedChipName == ChipName.ENZ541 )
			{
				// First group of four chip names: 20 below a combined weight of 150, 10 from 150
				// up; with the default sum of 70 this gives 20.
				if( molWeight < 150 )
				{
					pre = 20;
				}
				else if( molWeight >= 150 )
				{
					pre = 10;
				}
			}
			else if( MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC961 || MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC962
					 || MyProjectSettings.SelectedChip.SelectedChipName == ChipName.MPC2962 || MyProjectSettings.SelectedChip.SelectedChipName == ChipName.ENZ801 )
			{
				// Second group of four chip names: 10 below 150, 5 from 150 up. Chips in neither
				// group keep the initial 10.
				if( molWeight < 150 )
				{
					pre = 10;
				}
				else if( molWeight >= 150 )
				{
					pre = 5;
				}
			}

			// Nine TRM setting sets, three per phase (association, dissociation, stop-flow):
			// static, dynamic and thiol. Static and dynamic use Vr -0.3 and Va 0.5, thiol uses
			// -0.1 for both, and only the static sets take potentials from Vr. Each phase's LED
			// text and unit come from its Ex.Po. properties, and automatic excitation power is on
			// when the unit is "Mcps".
			var trmParamsAssociationStaticMode = new TrmSettings { Vr = "-0.3", Va = "0.5", LedGreen = AssocExPoValue, LedRed = AssocExPoValue, AutoExcPo = AssocExPoUnit == "Mcps" ? true : false, ParametersVr = true };
			var trmParamsAssociationDynamicMode = new TrmSettings { Vr = "-0.3", Va = "0.5", LedGreen = AssocExPoValue, LedRed = AssocExPoValue, AutoExcPo = AssocExPoUnit == "Mcps" ? true : false, ParametersVr = false };
			var trmParamsAssociationDynamicModeThiol = new TrmSettings { Vr = "-0.1", Va = "-0.1", LedGreen = AssocExPoValue, LedRed = AssocExPoValue, AutoExcPo = AssocExPoUnit == "Mcps" ? true : false, ParametersVr = false };
			var trmParamDissociationStaticMode = new TrmSettings { Vr = "-0.3", Va = "0.5", LedGreen = DissocExPoValue, LedRed = DissocExPoValue, AutoExcPo = DissocExPoUnit == "Mcps" ? true : false, ParametersVr = true };
			var trmParamDissociationDynamicMode = new TrmSettings { Vr = "-0.3", Va = "0.5", LedGreen = DissocExPoValue, LedRed = DissocExPoValue, AutoExcPo = DissocExPoUnit == "Mcps" ? true : false, ParametersVr = false };
			var trmParamDissociationDynamicModeThiol = new TrmSettings { Vr = "-0.1", Va = "-0.1", LedGreen = DissocExPoValue, LedRed = DissocExPoValue, AutoExcPo = DissocExPoUnit == "Mcps" ? true : false, ParametersVr = false };
			var trmParamStopFlowStaticMode = new TrmSettings { Vr = "-0.3", Va = "0.5", LedGreen = StopFlowExPoValue, LedRed = StopFlowExPoValue, AutoExcPo = StopFlowExPoUnit == "Mcps" ? true : false, ParametersVr = true };
			var trmParamStopFlowDynamicMode = new TrmSettings { Vr = "-0.3", Va = "0.5", LedGreen = StopFlowExPoValue, LedRed = StopFlowExPoValue, AutoExcPo = StopFlowExPoUnit == "Mcps" ? true : false, ParametersVr = false };
			var trmParamStopFlowDynamicModeThiol = new TrmSettings { Vr = "-0.1", Va = "-0.1", LedGreen = StopFlowExPoValue, LedRed = StopFlowExPoValue, AutoExcPo = StopFlowExPoUnit == "Mcps" ? true : false, ParametersVr = false };

			// Exactly one set per phase is chosen by the chain below; the first branch whose
			// condition holds wins.
			TrmSettings trmParamStopFlow;
			TrmSettings trmParamAssociation;
			TrmSettings trmParamDissociation;

			#region static...

			if( SelectedMeasurement == MeasurementMode.StaticMode && MyProjectSettings.SelectedBuffer.Type == BufferType.X40.ToString() )
			{
				// Static mode with the X40 buffer uses the static sets for all three phases.
				trmParamStopFlow = trmParamStopFlowStaticMode;
				trmParamAssociation = trmParamsAssociationStaticMode;
				trmParamDissociation = trmParamDissociationStaticMode;
			}
			else if( SelectedMeasurement == MeasurementMode.StaticMode && (MyProjectSettings.SelectedBuffer.Type == BufferType.X140.ToString() || MyProjectSettings.SelectedBuffer.Type == BufferType.Custom.ToString()) )
			{
				// Static mode with the X140 or Custom buffer uses the dynamic sets for all three
				// phases.
				trmParamStopFlow = trmParamStopFlowDynamicMode;
				trmParamAssociation = trmParamsAssociationDynamicMode;
				trmParamDissociation = trmParamDissociationDynamicMode;
			}
			else if( SelectedMeasurement == MeasurementMode.StaticMode && MyProjectSettings.SelectedBuffer.Type == BufferType.X40.ToString() && IsSizing == true )
			{
				trmParamStopFlow = trmParamStopFlowStaticMode;
				trmParamAssociation = trmParamsAssociationDynamicModeThiol;
				trmParamDissociation = trmParamDissociationDynamicModeThiol;
			}
			else if( SelectedMeasurement == MeasurementMode.StaticMode && MyProjectSettings.SelectedBuffer.Type == BufferType.X40.ToString() && IsSizing == false )
			{
				// Here stop-flow takes the static set only when perform-as-sizing is off and
				// dynamic mode is on; otherwise it takes the thiol set, as association and
				// dissociation do.
				if( IsPerformAsSizingActive == false && IsDynamicMode == true )
				{
					trmParamStopFlow = trmParamStopFlowStaticMode;
				}
				else
				{
					trmParamStopFlow = trmParamStopFlowDynamicModeThiol;
				}

				trmParamAssociation = trmParamsAssociationDynamicModeThiol;
				trmParamDissociation = trmParamDissociationDynamicModeThiol;
			}
			else if( SelectedMeasurement == MeasurementMode.StaticMode && (MyProjectSettings.SelectedBuffer.Type == BufferType.X140.ToString() || MyProjectSettings.SelectedBuffer.Type == BufferType.Custom.ToString()) && IsSizing == true )
			{
				trmParamStopFlow = trmParamStopFlowDynamicMode;
				trmParamAssociation = trmParamsAssociationDynamicModeThiol;
				trmParamDissociation = trmParamDissociationDynamicModeThiol;
			}
			else if( SelectedMeasurement == MeasurementMode.StaticMode && (MyProjectSettings.SelectedBuffer.Type == BufferType.X140.ToString() || MyProjectSettings.SelectedBuffer.Type == BufferType.Custom.ToString() || MyProjectSettings.SelectedBuffer.Type == BufferType.ThiolBased.ToString()) && IsSizing == false )
			{
				// Static mode with the thiol-based buffer and no sizing reaches this branch.
				// Stop-flow uses the dynamic set when perform-as-sizing is off and dynamic mode is
				// on, the thiol set otherwise; association and dissociation use the thiol sets.
				if( IsPerformAsSizingActive == false && IsDynamicMode == true )
				{
					trmParamStopFlow = trmParamStopFlowDynamicMode;
				}
				else
				{
					trmParamStopFlow = trmParamStopFlowDynamicModeThiol;
				}
				trmParamAssociation = trmParamsAssociationDynamicModeThiol;
				trmParamDissociation = trmParamDissociationDynamicModeThiol;
			}
			else
			{
				// Every other case, including any measurement mode other than static, falls back
				// to the static sets.
				trmParamStopFlow = trmParamStopFlowStaticMode;
				trmParamAssociation = trmParamsAssociationStaticMode;
				trmParamDissociation = trmParamDissociationStaticMode;
			}

			#endregion static...

			#endregion ...assay specific Excitation Powers settings...

			// Marks every current sample as belonging to this assay before the script copies them.
			foreach( AssaySample sample in SampleList )
			{
				sample.SourceAssay = this;
			}

			// First, define HelperSamplesList...
			// ================================
			kinetics.HelperSamplesList = SampleList.Where( x => x.Type.Id == 8 ).ToList();
			// Define LigandSamples...
			// ================================
			kinetics.LigandSamples = SampleList.Where( x => x.Type.Id == 3 || x.Type.Id == 4 ).ToList();
			// Ligand samples are the types 3 and 4 and helper samples type 8; the ligand name
			// picks one of them below.
			kinetics.LigandName = LigandSampleName;

			#region Conjugate Hybridization MADE ligand sample retentions - in order to keep the Sample2SensorPropsJsonSerialized for sensors already Sample2SensorPropsJsonSerialized!!

			if( SelectedKit.ToLower().Contains( "capture" ) == false || SelectedKit.ToLower().Contains( "custom" ) == true )
			{
				// For kits without "capture" in the name, or with "custom" in it, the ligand
				// sample matching LigandSampleName gets a single ingredient. If no sample has that
				// name nothing changes.
				AssaySample ligandSample = kinetics.LigandSamples.FirstOrDefault( x => x.Name == kinetics.LigandName );

				if( ligandSample != null )
				{
					// The nM concentration times 1e-09: 500 nM gives 5e-07.
					ligandSample.Sample = new List<Ingredient> { new Ingredient { Concentration = SelectedConcentrationLigandEdit.Concentration * 1e-09, MolecularWeight = MolecularWeightLigand } };
				}
			}

			#endregion Conjugate Hybridization MADE ligand sample retentions - in order to keep the Sample2SensorPropsJsonSerialized for sensors already Sample2SensorPropsJsonSerialized!!

			// Each LED mode containing "Ref" makes the matching script field "100", otherwise "0".
			kinetics.UseControlAs = MyProjectSettings.SelectGreenLedMode.Contains( "Ref" ) ? "100" : "0";
			kinetics.UseTargetAs = MyProjectSettings.SelectRedLedMode.Contains( "Ref" ) ? "100" : "0";

			kinetics.Name = Name;
			kinetics.Type = Type.ToString();
			kinetics.ConcOrder = SelectedAssocConcOrder;
			kinetics.RunningBuffer = MyProjectSettings.SelectedBuffer;
			kinetics.HisTaggedProtein = SampleList.FirstOrDefault( x => x.Type.Id == 7 );
			// NTA volume and flow are rounded to whole numbers and set only for "Capture:
			// His-tag"; 12.6 becomes 13, other kits get 0.
			kinetics.AssociationVolumeNta = SelectedKit == "Capture: His-tag" ? (int)Math.Round( associationVolume ) : 0;
			kinetics.AssociationFlowNta = SelectedKit == "Capture: His-tag" ? (int)Math.Round( associationFlow ) : 0;
			kinetics.SelectedChip = MyProjectSettings.SelectedChip;
			// Both lists hold the analyte samples of types 5 and 6, sorted ascending by the
			// concentration of each sample's main ingredient; flow values below are truncated by
			// the int cast while volumes are rounded.
			kinetics.SampleList = SampleList.Where( x => x.Type.Id == 5 || x.Type.Id == 6 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).ToList();
			kinetics.AssociationList = SampleList.Where( x => x.Type.Id == 5 || x.Type.Id == 6 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).ToList();
			kinetics.SandwichSampleList = new List<AssaySample>() { SampleList.FirstOrDefault( x => x.Type.Id == 7 ) };
			kinetics.AssociationFlow = (int)AssociationFluidicParameters.Flow;
			// For any kit other than "Conjugate Hybridization" with a secondary kinetic present,
			// dissociation flow and volume and the secondary association come from
			// SecondaryKineticAssay; otherwise from this assay, with the secondary association
			// fields set to 0.
			kinetics.DissociationFlow = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? (int)SecondaryKineticAssay.DissociationFluidicParameters.Flow : (int)DissociationFluidicParameters.Flow;
			kinetics.AssociationVolume = (int)Math.Round( AssociationFluidicParameters.Volume );
			kinetics.DissociationVolume = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? (int)Math.Round( SecondaryKineticAssay.DissociationFluidicParameters.Volume ) : (int)Math.Round( DissociationFluidicParameters.Volume );
			kinetics.AssociationSecondaryVolume = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? (int)Math.Round( SecondaryKineticAssay.AssociationFluidicParameters.Volume ) : 0;
			kinetics.AssociationSecondaryFlow = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? (int)SecondaryKineticAssay.AssociationFluidicParameters.Flow : 0;
			kinetics.WithSizing = IsSizing;
			kinetics.WithCalibrationForSizing = false;
			kinetics.WithCalibrationForLigand = false;
			kinetics.WithCalibrationForAnalyte = false;
			kinetics.Temperature = (int)SelectedTemperature.Temperature;
			kinetics.PrimaryTemperature = (int)SelectedPrimaryTemperature.Temperature;
			kinetics.FuncTemperature = Convert.ToDouble( SelectedTemperatureFunctionalization.Replace( "°C", "" ), CultureInfo.InvariantCulture );
			kinetics.SelectedConcentrationLigand = SelectedConcentrationLigand;
			kinetics.SelectedKit = SelectedKit;
			kinetics.Mode = SelectedMeasurement == MeasurementMode.StaticMode ? "static" : "dynamic";
			// A device that supports only the syringe pump forces false; otherwise the pump choice
			// comes from the secondary kinetic under the same kit test as above, else from this
			// assay.
			kinetics.WithPeristalticPump = Project.SelectedDevice.IsSupportedOnlySyringePump() ? false : SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? SecondaryKineticAssay.SelectedFluidicPump == FluidicPump.PeristalticPump : SelectedFluidicPump == FluidicPump.PeristalticPump;
			// Stopped flow and dissociation are on when any listed electrode array has a nonzero
			// slot.
			kinetics.WithStoppedFlow = ElectrodeNrSize.Count( x => x[0] != 0 || x[1] != 0 ) > 0;
			kinetics.WithDissociation = SelectedKit == "Conjugate Hybridization" ? ElectrodeNrDiss.Count( x => x[0] != 0 || x[1] != 0 ) > 0 : SecondaryKineticAssay.ElectrodeNrDiss.Count( x => x[0] != 0 || x[1] != 0 ) > 0;
			// True only when the splitting factor equals 1.0 exactly.
			kinetics.IsDilutionFactor1 = SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null ? SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationSplittingFactor == 1.0 : AssayConcentrationParameters.ConcentrationSplittingFactor == 1.0;
			// Converted with the current culture.
			kinetics.CaptureConcentration = Convert.ToDouble( HisTagConcentration );
			// Each TRM parameter set starts from a global set passed through GetTrmParameterCopy;
			// the script's sets are edited below, so those edits land on the result of that call.
			kinetics.TrmParametersForSizing = GetTrmParameterCopy( GlobalParameters.TrmFunctionalizationParameters( true ), false );
			kinetics.TrmStatusParametersForSizing = GetTrmParameterCopy( GlobalParameters.TrmStatusParametersForSizing, IsSizing );
			kinetics.TrmParametersForRegenerationNta = GetTrmParameterCopy( GlobalParameters.TrmParametersForRegenerationNta, false );
			kinetics.TrmParametersForFunctionalization = GetTrmParameterCopy( GlobalParameters.TrmFunctionalizationParameters( false ), false );
			kinetics.TrmParametersForAssociation = GetTrmParameterCopy( GlobalParameters.TrmParametersForAssociation, false );
			kinetics.TrmParametersForDissociation = GetTrmParameterCopy( GlobalParameters.TrmParametersForDissociation, false );

			#region Set either: secondary/primary sample lists for sizing assays...

			// Chooses which analyte samples get a dissociation step; for a capture kit with a
			// secondary kinetic the flags come from the secondary, while the samples come from
			// this SampleList, which UpdateEverything filled with the secondary's analyte samples.
			if( SelectedKit != "Conjugate Hybridization" && SecondaryKineticAssay != null )
			{
				// Individual dissociations: every type 5 and 6 sample, ascending by concentration.
				if( SecondaryKineticAssay.IsIndividualDissociations )
				{
					kinetics.DissociationList = SampleList.Where( x => x.Type.Id == 5 || x.Type.Id == 6 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).ToList();
				}
				else
				{
					if( SecondaryKineticAssay.AddExtraBufferDissociation )
					{
						// Extra buffer dissociation: the first type 6 sample plus the type 5
						// sample with the highest concentration; either entry is null when no
						// sample of that type exists.
						kinetics.DissociationList = new List<AssaySample>
						{
							SampleList.FirstOrDefault( x => x.Type.Id == 6 ),
							SampleList.Where( x => x.Type.Id == 5 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).LastOrDefault()
						};
					}
					else
					{
						kinetics.DissociationList = new List<AssaySample> { SampleList.Where( x => x.Type.Id == 5 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).LastOrDefault() };
					}
				}
			}
			else if( IsIndividualDissociations )
			{
				// The same three choices as above, with the flags taken from this assay.
				kinetics.DissociationList = SampleList.Where( x => x.Type.Id == 5 || x.Type.Id == 6 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).ToList();
			}
			else
			{
				if( AddExtraBufferDissociation )
				{
					kinetics.DissociationList = new List<AssaySample>
					{
						SampleList.FirstOrDefault( x => x.Type.Id == 6 ),
						SampleList.Where( x => x.Type.Id == 5 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).LastOrDefault()
					};
				}
				else
				{
					kinetics.DissociationList = new List<AssaySample> { SampleList.Where( x => x.Type.Id == 5 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).LastOrDefault() };
				}
			}

			#endregion Set either: secondary/primary sample lists for sizing assays...

			// Association, regeneration, functionalization and sizing all observe the single
			// highest selected electrode; dissociation and stop-flow use their own lists.
			kinetics.TrmParametersForSizing.ObserveElectrodeList = observeElectrodesAssociation;
			kinetics.TrmStatusParametersForSizing.AutoExcitationPower = trmParamStopFlow.AutoExcPo;
			kinetics.TrmStatusParametersForSizing.ParametersFromVr = (bool)trmParamStopFlow.ParametersVr;
			kinetics.TrmStatusParametersForSizing.ObserveElectrodeList = observeElectrodesStopFlow;
			kinetics.TrmStatusParametersForSizing.RepulsivePotential = Convert.ToDouble( trmParamStopFlow.Vr, CultureInfo.InvariantCulture );
			kinetics.TrmStatusParametersForSizing.AttractivePotential = Convert.ToDouble( trmParamStopFlow.Va, CultureInfo.InvariantCulture );
			// Sizing runs at frequency 5 with 20 cycles and duty cycle 0.7; otherwise the
			// frequency is pre with 10 cycles and 0.5.
			kinetics.TrmStatusParametersForSizing.Frequency = IsSizing ? 5 : pre;
			kinetics.TrmStatusParametersForSizing.Cycles = IsSizing ? 20 : 10;
			kinetics.TrmStatusParametersForSizing.DutyCycle = IsSizing ? 0.7 : 0.5;
			kinetics.TrmParametersForRegenerationNta.ObserveElectrodeList = observeElectrodesAssociation;
			kinetics.TrmParametersForFunctionalization.ObserveElectrodeList = observeElectrodesAssociation;
			kinetics.TrmParametersForAssociation.AutoExcitationPower = trmParamAssociation.AutoExcPo;
			kinetics.TrmParametersForAssociation.ParametersFromVr = (bool)trmParamAssociation.ParametersVr;
			kinetics.TrmParametersForAssociation.ObserveElectrodeList = observeElectrodesAssociation;
			kinetics.TrmParametersForAssociation.RepulsivePotential = Convert.ToDouble( trmParamAssociation.Vr, CultureInfo.InvariantCulture );
			kinetics.TrmParametersForAssociation.AttractivePotential = Convert.ToDouble( trmParamAssociation.Va, CultureInfo.InvariantCulture );
			kinetics.TrmParametersForAssociation.Frequency = pre;
			kinetics.TrmParametersForDissociation.AutoExcitationPower = trmParamDissociation.AutoExcPo;
			kinetics.TrmParametersForDissociation.ParametersFromVr = (bool)trmParamDissociation.ParametersVr;
			kinetics.TrmParametersForDissociation.ObserveElectrodeList = observeElectrodesDissociation;
			kinetics.TrmParametersForDissociation.RepulsivePotential = Convert.ToDouble( trmParamDissociation.Vr, CultureInfo.InvariantCulture );
			kinetics.TrmParametersForDissociation.AttractivePotential = Convert.ToDouble( trmParamDissociation.Va, CultureInfo.InvariantCulture );
			kinetics.TrmParametersForDissociation.Frequency = pre;

			if( IsSizing )
			{
				// With sizing the analyte status parameters start as a copy of the stop-flow
				// sizing set just configured, so they share its frequency, cycles and potentials.
				kinetics.TrmStatusParametersForAnalyte = GetTrmParameterCopy( kinetics.TrmStatusParametersForSizing, false );
			}
			else
			{
				// Without sizing the global stop-flow set is requested with a flag that is true
				// only in static mode, without sizing and with dynamic mode off; the chosen
				// stop-flow settings are then written over it below.
				kinetics.TrmStatusParametersForAnalyte = GetTrmParameterCopy( GlobalParameters.TrmStopFlowParameters( SelectedMeasurement == MeasurementMode.StaticMode && IsSizing == false && IsDynamicMode == false ), false );
			}

			if( !IsSizing )
			{
				kinetics.TrmStatusParametersForAnalyte.AutoExcitationPower = trmParamStopFlow.AutoExcPo;
				kinetics.TrmStatusParametersForAnalyte.ParametersFromVr = (bool)trmParamStopFlow.ParametersVr;
				kinetics.TrmStatusParametersForAnalyte.ObserveElectrodeList = observeElectrodesStopFlow;
				kinetics.TrmStatusParametersForAnalyte.RepulsivePotential = Convert.ToDouble( trmParamStopFlow.Vr, CultureInfo.InvariantCulture );
				kinetics.TrmStatusParametersForAnalyte.AttractivePotential = Convert.ToDouble( trmParamStopFlow.Va, CultureInfo.InvariantCulture );
			}

			// With regeneration every analyte sample is functionalized; without it only the
			// lowest-concentration one is, and that entry is null when there is no analyte sample.
			if( IsRegenerate )
			{
				kinetics.FuncSampleList = SampleList.Where( x => x.Type.Id == 5 || x.Type.Id == 6 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).ToList();
			}
			else
			{
				kinetics.FuncSampleList = new List<AssaySample>() { SampleList.Where( x => x.Type.Id == 5 || x.Type.Id == 6 ).OrderBy( x => x.Sample[x.MainSampleIndex].Concentration ).ToList().FirstOrDefault() };
			}

			// Sizing, regeneration and functionalization use a fixed excitation power of 1.0 for
			// both LEDs.
			kinetics.TrmParametersForSizing.SetExcitationPowerValue( Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1.0, 1.0 );

			// The other sets parse their LED text after replacing a comma with a dot, so "1,8" and
			// "1.8" both give 1.8; text that is not a number throws here.
			kinetics.TrmStatusParametersForSizing.SetExcitationPowerValue( Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble( trmParamStopFlow.LedGreen.Replace( ',', '.' ), CultureInfo.InvariantCulture ), Convert.ToDouble( trmParamStopFlow.LedRed.Replace( ',', '.' ), CultureInfo.InvariantCulture ) );

			kinetics.TrmParametersForRegenerationNta.SetExcitationPowerValue( Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1.0, 1.0 );

			kinetics.TrmParametersForFunctionalization.SetExcitationPowerValue( Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, 1.0, 1.0 );

			kinetics.TrmStatusParametersForAnalyte.SetExcitationPowerValue( Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble( trmParamStopFlow.LedGreen.Replace( ',', '.' ), CultureInfo.InvariantCulture ), Convert.ToDouble( trmParamStopFlow.LedRed.Replace( ',', '.' ), CultureInfo.InvariantCulture ) );

			kinetics.TrmParametersForAssociation.SetExcitationPowerValue( Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble( trmParamAssociation.LedGreen.Replace( ',', '.' ), CultureInfo.InvariantCulture ), Convert.ToDouble( trmParamAssociation.LedRed.Replace( ',', '.' ), CultureInfo.InvariantCulture ) );

			kinetics.TrmParametersForDissociation.SetExcitationPowerValue( Project.SelectedDevice.IsDualColor(), MyProjectSettings.SelectGreenLedMode, MyProjectSettings.SelectRedLedMode, Convert.ToDouble( trmParamDissociation.LedGreen.Replace( ',', '.' ), CultureInfo.InvariantCulture ), Convert.ToDouble( trmParamDissociation.LedRed.Replace( ',', '.' ), CultureInfo.InvariantCulture ) );

			// Clearing before CreateScriptInstances lets the script build its sample list from the
			// values set above, and its own SetSampleConsumptionValues then fills in the
			// consumption data.
			kinetics.Samples.Clear();
			kinetics.CreateScriptInstances();

			// Get the full script-related metadata for all samples involved in this assay prepared by script class
			// ====================================================================================================
			kinetics.SetSampleConsumptionValues();

			// Ligand and helper samples (types 3, 4 and 8) are cloned and assigned to this assay,
			// while all other script samples are kept as they are and only reassigned.
			List<AssaySample> indiSamples = new List<AssaySample>();

			foreach( AssaySample sample in kinetics.Samples.Where( x => x.Type.Id == 3 || x.Type.Id == 4 || x.Type.Id == 8 ) )
			{
				indiSamples.Add( sample.Clone() as AssaySample );
				indiSamples.Last().SourceAssay = this;
			}

			List<AssaySample> restSamples = kinetics.Samples.Where( x => x.Type.Id != 3 && x.Type.Id != 4 && x.Type.Id != 8 ).ToList();

			foreach( AssaySample sample in restSamples )
			{
				sample.SourceAssay = this;
			}

			// SampleList keeps its own samples except types 3, 4 and 8, which are replaced by the
			// clones.
			SampleList = new ObservableCollection<AssaySample>( SampleList.Where( x => x.Type.Id != 3 && x.Type.Id != 4 && x.Type.Id != 8 ).ToList() );

			foreach( AssaySample sample in indiSamples )
			{
				// Each clone is inserted at position 0, so they end up before the other samples in
				// reverse order: clones A, B, C become C, B, A.
				SampleList.Insert( 0, sample );
			}

			// The script's list is rebuilt as clones first, in their original order, then the
			// remaining samples, so both lists share the same clone objects.
			kinetics.Samples.Clear();
			kinetics.Samples.AddRange( indiSamples );
			kinetics.Samples.AddRange( restSamples );
		}

		/// <summary>
		/// Handles change notifications from the assay itself and from its concentration, fluidic
		/// and kinetics parameter objects; branches are checked in order and only the first
		/// matching one runs.
		/// </summary>
		protected override void ReactToPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// automatically set and reset the corresponding status line
			// =========================================================
			if( e.PropertyName == HelperForDelegates.GetPropertyName( () => WarningMessage ) )
			{
				// A non-empty warning is shown on the project's status line, and an empty or null
				// one resets it.
				if( !String.IsNullOrEmpty( WarningMessage ) )
				{
					HelperForStatusLine.SetStatusLine( Project, true, false, WarningMessage );
				}
				else
				{
					HelperForStatusLine.ResetStatusLine( Project );
				}
			}

			// if either pump type or dissociation flow has been changed, the dissociation volume limits have to be recalculated
			// ==================================================================================================================
			else if( e.PropertyName == "DissociationFlow" || e.PropertyName == "SelectedFluidicPump" )
			{
				// Only the volume limits change here; a flow change from the dissociation
				// parameters also arrives as "Flow" and then goes through the recalculation branch
				// below.
				SetDissociationVolumeLimits();
			}

			// the dissociation spots are shown from the assay that kit and secondary kinetic name
			// ====================================================================================
			else if( e.PropertyName == "SelectedKit" || e.PropertyName == "SecondaryKineticAssay" )
			{
				// Views bound to DissociationKineticAssay must re-read it because it depends on
				// both the kit and the secondary kinetic.
				OnPropertyChanged( "DissociationKineticAssay" );
			}

			// otherwise, the simulation and the plot have to be recalculated
			// ==============================================================
			else if(
				e.PropertyName == "Volume"
				|| e.PropertyName == "Time"
				|| e.PropertyName == "Flow"
				|| e.PropertyName == "Volume"
				|| e.PropertyName == "Time"
				|| e.PropertyName == "Flow"
				|| e.PropertyName == "ConcentrationHighest"
				|| e.PropertyName == "DissociationConstant"
				|| e.PropertyName == "OnRate"
				|| e.PropertyName == "OffRate" )
			{
				// Any time, volume, flow, highest concentration or rate change reaches this
				// branch. First the dependent text or constant property of the sending object is
				// re-announced, then everything is recalculated.
				if( sender == AssayKineticsParameters )
				{
					// DissociationConstant maps to "Kd", OnRate to "Kon" and any other name from
					// the kinetics parameters to "Koff".
					OnPropertyChanged( e.PropertyName == "DissociationConstant" ? "Kd" : e.PropertyName == "OnRate" ? "Kon" : "Koff" );
				}
				// the summary's volume and time boxes are bound to the texts of the fluidic parameters
				else if( sender == AssociationFluidicParameters )
				{
					OnPropertyChanged( "AssociationVolume" );
					OnPropertyChanged( "TimeAssociation" );
				}
				else if( sender == DissociationFluidicParameters )
				{
					OnPropertyChanged( "DissociationVolume" );
					OnPropertyChanged( "TimeDissociation" );
				}

				// Runs for every matching change, including those raised while the optimizer or
				// initialization sets values, as long as a Project is present.
				UpdateEverything();
			}
		}

		/// <summary>
		/// Recomputes everything that depends on the parameters, in order: simulations, sample
		/// lists, axis limits, sample consumption and legend, Ex.Po. defaults and the project's
		/// total time. Each of the first three steps relies on the one before it.
		/// </summary>
		public void UpdateEverything()
		{
			// Without a project there is nothing to update, which also keeps construction and
			// deserialization from running simulations.
			if( Project != null )
			{
				// for primary kinetics
				// ====================
				CalculateSimulation( this );
				// FillSampleList reads the simulation list just computed, and CalculateAxisLimits
				// reads its points, so this order must stay.
				FillSampleList( this );
				CalculateAxisLimits( this );

				// for secondary kinetics
				// ======================
				if( SelectedKit.ToLower().Contains( "capture" ) && SecondaryKineticAssay != null )
				{
					// For a capture kit the secondary kinetic is processed the same way, and its
					// analyte samples then replace this assay's type 5 samples.
					CalculateSimulation( SecondaryKineticAssay );
					FillSampleList( SecondaryKineticAssay );
					CalculateAxisLimits( SecondaryKineticAssay );

					// regenerate the analyte sample list
					// ==================================

					// throw out old analyte samples
					SampleList = new ObservableCollection<AssaySample>( SampleList.Where( x => x.Type.Id != 5 ) );

					// add analyte samples for every analyte sample of the secondary kinetics
					foreach( AssaySample sample in SecondaryKineticAssay.SampleList )
					{
						// The secondary's sample objects are added themselves, so both assays'
						// lists share them.
						SampleList.Add( sample );
					}
				}

				// for surface regeneration buffer/surface
				// =======================================
				bool	captureIsSandwich	= false; 
				// Consumption for a capture kit with regeneration counts the secondary's
				// concentrations plus one when the secondary has an extra buffer association; 3
				// concentrations with the extra buffer give 4.
				int		samplesCount		= 0;
				if( SecondaryKineticAssay != null && IsRegenerate && SelectedKit.ToLower().Contains( "capture" ) )
				{
					captureIsSandwich	= true;
					samplesCount		= Convert.ToInt32( SecondaryKineticAssay.AssayConcentrationParameters.ConcentrationsCount ) + ( SecondaryKineticAssay.AddExtraBufferAssociation ? 1 : 0 );

					SamplesCount = samplesCount;
				}

				// Consumption is calculated from the sample lists filled above, for this assay
				// first and then for the secondary under the same capture test.
				CalculateAosMass( this, Project.IsAutosampler48, captureIsSandwich, samplesCount, IsPrimaryKinetic );
				UpdateLegend( this, IsPrimaryKinetic );

				// for surface regeneration buffer/surface
				// =======================================
				if( SelectedKit.ToLower().Contains( "capture" ) && SecondaryKineticAssay != null )
				{
					CalculateAosMass( SecondaryKineticAssay, Project.IsAutosampler48, captureIsSandwich, samplesCount, SecondaryKineticAssay.IsPrimaryKinetic );
					UpdateLegend( SecondaryKineticAssay, SecondaryKineticAssay.IsPrimaryKinetic );
				}

				#region Ex.Po. handling for static mode (not as sizing)...

				// Resets all Ex.Po. values from the measurement mode on every update, so values
				// typed into these fields do not survive a recalculation.
				SetExPoParametersForKineticSizing();

				#endregion Ex.Po. handling for static mode (not as sizing)...

				// calculate the higher ones
				// =========================
				Project.NewTotalTime = GetNewTotalTime( Project.AssayCollection.ToList(), Project );
			}
		}

		/// <summary>
		/// Fills the assay's association and dissociation lists with one simulation pair per
		/// concentration of its series, coloured by index, and blanks dissociation curves that
		/// should not be shown. Time values are in seconds, converted from the minutes held by the
		/// fluidic parameters.
		/// </summary>
		private void CalculateSimulation( KineticSizingAssay kineticSizingAssay )
		{
			// The resolution is chosen so each curve gets about two points per pixel of the
			// primary screen: a 5-minute step on a 1920-pixel screen gives 2 × 300 / 1920 = 0.3125
			// seconds.
			int screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;

			// The series is taken fresh on each call and a zero concentration is put in front when
			// an extra buffer association is requested, so index 0 is then the buffer curve.
			List<double> concentrations = kineticSizingAssay.AssayConcentrationParameters.ConcentrationRange();

			if( kineticSizingAssay.AddExtraBufferAssociation )
			{
				concentrations.Insert( 0, 0.0 );
			}

			// The lists are cleared rather than replaced, so views bound to them stay attached.
			kineticSizingAssay.AssociationSimulationList.Clear();
			kineticSizingAssay.DissociationSimulationList.Clear();

			for( int i = 0; i < concentrations.Count; i++ )
			{
				// Both simulations of a pair share the kinetics parameters object and start with a
				// 25-second baseline.
				AssociationSimulation associationSimulation = new AssociationSimulation
				{
					KineticsParameters = kineticSizingAssay.AssayKineticsParameters,
					Concentration = concentrations[i],
					ColorDisplay = ColorsPaletteForOverlay.GetColor( i ),

					TimeBaseline = 25.0,
					TimeSimulation = kineticSizingAssay.AssociationFluidicParameters.Time * 60.0,
					TimeResolution = 2.0 * kineticSizingAssay.AssociationFluidicParameters.Time * 60.0 / screenWidth
				};

				DissociationSimulation dissociationSimulation = new DissociationSimulation
				{
					KineticsParameters = kineticSizingAssay.AssayKineticsParameters,
					Concentration = concentrations[i],
					ColorDisplay = ColorsPaletteForOverlay.GetColor( i ),

					TimeBaseline = 25.0,
					TimeSimulation = kineticSizingAssay.DissociationFluidicParameters.Time * 60.0,
					TimeResolution = 2.0 * kineticSizingAssay.DissociationFluidicParameters.Time * 60.0 / screenWidth
				};

				// AssociationDissociation 0 greys the dissociation (RGB 160, 160, 160), 1 colours
				// both, and any other value greys the association.
				if( kineticSizingAssay.AssociationDissociation == 0 )
				{
					associationSimulation.ColorDisplay = ColorsPaletteForOverlay.GetColor( i );
					dissociationSimulation.ColorDisplay = Color.FromRgb( 160, 160, 160 );
				}
				else if( kineticSizingAssay.AssociationDissociation == 1 )
				{
					associationSimulation.ColorDisplay = ColorsPaletteForOverlay.GetColor( i );
					dissociationSimulation.ColorDisplay = ColorsPaletteForOverlay.GetColor( i );
				}
				else
				{
					associationSimulation.ColorDisplay = Color.FromRgb( 160, 160, 160 );
					dissociationSimulation.ColorDisplay = ColorsPaletteForOverlay.GetColor( i );
				}

				// The zero-concentration buffer curve keeps a grey dissociation unless an extra
				// buffer dissociation is also requested.
				if( concentrations[i] == 0.0 && kineticSizingAssay.AddExtraBufferAssociation && !kineticSizingAssay.AddExtraBufferDissociation )
				{
					associationSimulation.ColorDisplay = ColorsPaletteForOverlay.GetColor( i );
					dissociationSimulation.ColorDisplay = Color.FromRgb( 160, 160, 160 );
				}

				// calculate simulation points
				associationSimulation.RunSimulation();

				// set the reference point for the association simulation
				dissociationSimulation.ReferencePoint = (KineticsSimulationPoint)associationSimulation.SimulationPoints.Last();

				// calculate simulation points
				if( dissociationSimulation.TimeSimulation != 0.0 )
				{
					// A dissociation time of zero skips the run, leaving the dissociation curve
					// without points.
					dissociationSimulation.RunSimulation();
				}

				// Every dissociation simulation is added even when emptied, so both lists keep the
				// same length and index i refers to the same concentration in each.
				kineticSizingAssay.AssociationSimulationList.Add( associationSimulation );

				// When only the last dissociation should be shown, every curve whose concentration
				// differs from the last one in the series loses its dissociation points. The zero
				// buffer curve is kept only when both extra buffer association and dissociation
				// are set.
				if( kineticSizingAssay.IsIndividualDissociations == false && concentrations.Count > 1 )
				{
					if( concentrations[i] != 0 || !kineticSizingAssay.AddExtraBufferAssociation || !kineticSizingAssay.AddExtraBufferDissociation )
					{
						if( concentrations[i] != concentrations[concentrations.Count - 1] )
						{
							dissociationSimulation.SimulationPoints.Clear();
						}
					}
				}

				// A primary kinetic with a capture kit shows no dissociation at all; the secondary
				// kinetic holds it.
				if( kineticSizingAssay.IsPrimaryKinetic == true && kineticSizingAssay.SelectedKit.ToLower().Contains( "capture" ) )
				{
					dissociationSimulation.SimulationPoints.Clear();
				}

				kineticSizingAssay.DissociationSimulationList.Add( dissociationSimulation );
			}
		}

		/// <summary>
		/// Rebuilds the assay's SampleList with one analyte sample per association simulation, each
		/// carrying that simulation's concentration and colour text.
		/// </summary>
		private void FillSampleList( KineticSizingAssay kineticSizingAssay )
		{
			// The list is emptied first, so any sample added elsewhere is lost on each update.
			kineticSizingAssay.SampleList.Clear();

			for( int i = 0; i < kineticSizingAssay.AssociationSimulationList.Count; i++ )
			{
				// The zero buffer curve gets a type 6 sample only for the "Conjugate
				// Hybridization" kit or a secondary kinetic; otherwise it gets no sample.
				if( kineticSizingAssay.AssociationSimulationList[i].Concentration == 0.0 )
				{
					if( kineticSizingAssay.SelectedKit == "Conjugate Hybridization" || kineticSizingAssay.IsPrimaryKinetic == false )
					{
						AssaySample sample = AssaySample.CreateAssaySample( kineticSizingAssay.AnalyteSampleName, 0.0, kineticSizingAssay.MolecularWeightAnalyte, 6, kineticSizingAssay );
						sample.ColorForOverlay = kineticSizingAssay.AssociationSimulationList[i].ColorDisplay.ToString();

						kineticSizingAssay.SampleList.Add( sample );
					}
				}
				else
				{
					// A primary kinetic with a capture kit gets type 7 samples; all other non-zero
					// concentrations get type 5.
					if( kineticSizingAssay.IsPrimaryKinetic == true )
					{
						if( kineticSizingAssay.SelectedKit.ToLower().Contains( "capture" ) )
						{
							AssaySample sample = AssaySample.CreateAssaySample( kineticSizingAssay.AnalyteSampleName, kineticSizingAssay.AssociationSimulationList[i].Concentration, kineticSizingAssay.MolecularWeightAnalyte, 7, kineticSizingAssay );
							sample.ColorForOverlay = kineticSizingAssay.AssociationSimulationList[i].ColorDisplay.ToString();

							kineticSizingAssay.SampleList.Add( sample );
						}
						else
						{
							AssaySample sample = AssaySample.CreateAssaySample( kineticSizingAssay.AnalyteSampleName, kineticSizingAssay.AssociationSimulationList[i].Concentration, kineticSizingAssay.MolecularWeightAnalyte, 5, kineticSizingAssay );
							sample.ColorForOverlay = kineticSizingAssay.AssociationSimulationList[i].ColorDisplay.ToString();

							kineticSizingAssay.SampleList.Add( sample );
						}
					}
					else
					{
						AssaySample sample = AssaySample.CreateAssaySample( kineticSizingAssay.AnalyteSampleName, kineticSizingAssay.AssociationSimulationList[i].Concentration, kineticSizingAssay.MolecularWeightAnalyte, 5, kineticSizingAssay );
						sample.ColorForOverlay = kineticSizingAssay.AssociationSimulationList[i].ColorDisplay.ToString();

						kineticSizingAssay.SampleList.Add( sample );
					}
				}
			}
		}

		/// <summary>
		/// Sets the maximum x-values, tick counts, tick spacing and axis label of both charts from
		/// the last simulated curve. Times up to 600 seconds stay in seconds, longer ones are
		/// converted to minutes.
		/// </summary>
		public void CalculateAxisLimits( KineticSizingAssay kineticSizingAssay )
		{
			// timeSimulation is the largest x-value of the last dissociation curve when it has
			// points, otherwise of the last association curve.
			Double timeSimulation = 0.0;

			// get time simulation
			// ===================
			if( kineticSizingAssay.DissociationSimulationList.Any() == false && kineticSizingAssay.AssociationSimulationList.Any() == false )
			{
				// With no simulations nothing is computed and the previous axis values remain.
				return;
			}

			// The last dissociation curve is the one kept when only the last dissociation is
			// shown, so its range sets the chart end and the start of the dissociation axis.
			if( kineticSizingAssay.DissociationSimulationList.Last().SimulationPoints.Any() )
			{
				timeSimulation = kineticSizingAssay.DissociationSimulationList.Last().SimulationPoints.Max( x => x.XValue );

				kineticSizingAssay.MaxX = timeSimulation;
				kineticSizingAssay.MinDissociationX = kineticSizingAssay.DissociationSimulationList.Last().SimulationPoints.Min( x => x.XValue );
			}
			else
			{
				// Without dissociation points MinDissociationX keeps its previous value.
				timeSimulation = kineticSizingAssay.AssociationSimulationList.Last().SimulationPoints.Max( x => x.XValue );
				kineticSizingAssay.MaxX = timeSimulation;
			}

			kineticSizingAssay.MaxAssociationX = kineticSizingAssay.AssociationSimulationList.Last().SimulationPoints.Max( x => x.XValue );

			// calculations with seconds
			// =========================

			int xTickAmountUpperBound = 0;
			// paddingX is the tick spacing in seconds, starting at 10.
			double paddingX = 10.0;

			// timeSimulation < 10 min
			if( timeSimulation < 600.0 && timeSimulation > 1 )
			{
				// Between 1 and 600 seconds the spacing grows in steps of 10 until at most 20
				// ticks fit. For 300 seconds: 10 gives 30 ticks, 20 gives 15. Since MaxX equals
				// timeSimulation, TickCountDis becomes 15 and is then capped at 10 with the step
				// doubled to 40; an association ending at 100 seconds gets 5 ticks of 20.
				xTickAmountUpperBound = (int)( timeSimulation / paddingX );

				// An uneven remainder adds one tick, so the last partial interval still gets a
				// tick.
				while( xTickAmountUpperBound > 20 )
				{
					paddingX += 10;
					xTickAmountUpperBound = (int)( timeSimulation / paddingX );

					if( ( timeSimulation ) % paddingX != 0 )
					{
						xTickAmountUpperBound += 1;
					}
				}

				// Few ticks fall back to 5 ticks of 5 seconds, or of 1 second when the curve is
				// shorter than 5 seconds.
				if( xTickAmountUpperBound <= 5 && timeSimulation > 5 )
				{
					paddingX = 5;
					xTickAmountUpperBound = 5;
				}
				else if( xTickAmountUpperBound <= 5 && timeSimulation < 5 )
				{
					paddingX = 1;
					xTickAmountUpperBound = 5;
				}

				// Each chart gets a share of the ticks in proportion to its own length relative to
				// timeSimulation.
				kineticSizingAssay.TickCountDis = (int)( ( kineticSizingAssay.MaxX / timeSimulation ) * xTickAmountUpperBound );
				kineticSizingAssay.TickCountAss = (int)( ( kineticSizingAssay.MaxAssociationX / timeSimulation ) * xTickAmountUpperBound );
				kineticSizingAssay.TimeString = "Time (s)";
				kineticSizingAssay.StepXDis = paddingX;
				kineticSizingAssay.StepXAss = paddingX;

				if( kineticSizingAssay.TickCountDis > 10 )
				{
					kineticSizingAssay.TickCountDis = 10;
					kineticSizingAssay.StepXDis = kineticSizingAssay.StepXDis * 2;
				}

				if( kineticSizingAssay.TickCountAss > 10 )
				{
					kineticSizingAssay.TickCountAss = 10;
					kineticSizingAssay.StepXAss = kineticSizingAssay.StepXAss * 2;
				}

				// Fewer than 2 ticks are raised to 2, and the step becomes a quarter of the
				// spacing truncated to an integer, so a spacing of 10 gives 2.
				if( kineticSizingAssay.TickCountAss < 2 )
				{
					kineticSizingAssay.TickCountAss = 2;
					kineticSizingAssay.StepXAss = (int)( paddingX / 4 );
				}

				if( kineticSizingAssay.TickCountDis < 2 )
				{
					kineticSizingAssay.TickCountDis = 2;
					kineticSizingAssay.StepXDis = (int)( paddingX / 4 );
				}
			}
			else if( timeSimulation < 1 )
			{
				// Below one second the spacing is chosen from the length: under 0.01 the constant
				// as it stands, under 0.05 a spacing of 0.01, otherwise 0.05; the counts assume 10
				// ticks over the whole curve.
				if( timeSimulation < 0.05 )
				{
					if( timeSimulation < 0.01 )
					{
						paddingX = ONE_DALTON_IN_KILODALTON;
					}
					else
					{
						paddingX = 0.01;
					}
				}
				else
				{
					paddingX = 0.05;
				}

				kineticSizingAssay.TickCountDis = (int)( ( kineticSizingAssay.MaxX / timeSimulation ) * 10 );
				kineticSizingAssay.TimeString = "Time (s)";
				kineticSizingAssay.TickCountAss = (int)( ( kineticSizingAssay.MaxAssociationX / timeSimulation ) * 10 );
				kineticSizingAssay.StepXDis = paddingX;
				kineticSizingAssay.StepXAss = paddingX;

				if( kineticSizingAssay.TickCountDis > 10 )
				{
					kineticSizingAssay.TickCountDis = 10;
					kineticSizingAssay.StepXDis = kineticSizingAssay.StepXDis * 2;
				}

				if( kineticSizingAssay.TickCountAss > 10 )
				{
					kineticSizingAssay.TickCountAss = 10;
					kineticSizingAssay.StepXAss = kineticSizingAssay.StepXAss * 2;
				}

				if( kineticSizingAssay.TickCountAss < 2 )
				{
					kineticSizingAssay.TickCountAss = 2;
					// Here the quarter step is not truncated, so a spacing of 0.05 gives 0.0125.
					kineticSizingAssay.StepXAss = paddingX / 4;
				}

				if( kineticSizingAssay.TickCountDis < 2 )
				{
					kineticSizingAssay.TickCountDis = 2;
					kineticSizingAssay.StepXDis = paddingX / 4;
				}
			}

			// calculations with min
			// =====================
			else
			{
				// Longer curves are scaled to minutes. For 1200 seconds the spacing grows from 10
				// until 60 gives exactly 20 ticks; 60 seconds becomes a step of 1 minute.
				// TickCountDis is (20 / 20) × 20 = 20, capped at 10 with the step raised to 2,
				// giving 10 ticks of 2 minutes; an association ending at 300 seconds gets 5 ticks
				// of 1 minute.
				xTickAmountUpperBound = (int)( timeSimulation / paddingX );

				while( xTickAmountUpperBound > 20 )
				{
					paddingX += 10;
					xTickAmountUpperBound = (int)( timeSimulation / paddingX );

					if( ( timeSimulation ) % paddingX != 0 )
					{
						xTickAmountUpperBound += 1;
					}
				}

				// Too few ticks fall back to 5-second spacing before the conversion, counting a
				// partial last interval as a tick.
				if( xTickAmountUpperBound <= 5 )
				{
					paddingX = 5;

					xTickAmountUpperBound = (int)( timeSimulation / paddingX );

					if( ( timeSimulation ) % paddingX != 0 )
					{
						xTickAmountUpperBound += 1;
					}
				}

				// The spacing is rounded up to whole tens of seconds before being turned into
				// minutes, and spacings above 10 minutes are rounded up to whole tens of minutes.
				paddingX = Math.Ceiling( paddingX / 10 ) * 10;
				paddingX /= 60;

				if( paddingX > 10 )
				{
					paddingX = Math.Ceiling( paddingX / 10 ) * 10;
				}

				// All stored x-values are converted to minutes here, so MaxX, MaxAssociationX and
				// MinDissociationX hold minutes in this branch and seconds in the others.
				timeSimulation /= 60;
				kineticSizingAssay.MaxX /= 60;
				kineticSizingAssay.MaxAssociationX /= 60;
				kineticSizingAssay.MinDissociationX /= 60;
				kineticSizingAssay.TickCountDis = (int)( ( kineticSizingAssay.MaxX / timeSimulation ) * xTickAmountUpperBound );
				kineticSizingAssay.TickCountAss = (int)( ( kineticSizingAssay.MaxAssociationX / timeSimulation ) * xTickAmountUpperBound );

				// A chart at least gets one tick when its share rounds down to zero.
				if( kineticSizingAssay.TickCountDis == 0 )
				{
					kineticSizingAssay.TickCountDis = 1;
				}

				if( kineticSizingAssay.TickCountAss == 0 )
				{
					kineticSizingAssay.TickCountAss = 1;
				}

				kineticSizingAssay.TimeString = "Time (min)";

				// prepare appearance and wanted amount of ticks
				kineticSizingAssay.StepXDis = Math.Ceiling( paddingX );
				// Steps are whole minutes; the adjustments below aim at 5 to 10 ticks per chart.
				kineticSizingAssay.StepXAss = Math.Ceiling( paddingX );

				// Fewer than 5 ticks: the step is scaled by count / 5, capped at a fifth of the
				// chart length rounded up, rounded up to tens above 10, and the count is set to 5.
				if( kineticSizingAssay.TickCountDis < 5 )
				{
					kineticSizingAssay.StepXDis = Math.Ceiling( kineticSizingAssay.StepXDis * ( kineticSizingAssay.TickCountDis / 5.0 ) );

					if( kineticSizingAssay.StepXDis > Math.Ceiling( kineticSizingAssay.MaxX / 5.0 ) )
					{
						kineticSizingAssay.StepXDis = Math.Ceiling( kineticSizingAssay.MaxX / 5.0 );
					}

					if( kineticSizingAssay.StepXDis > 10 )
					{
						kineticSizingAssay.StepXDis = Math.Ceiling( kineticSizingAssay.StepXDis / 10 ) * 10;
					}

					kineticSizingAssay.TickCountDis = 5;
				}

				// More than 10 ticks: the step is scaled by count / 10, rounded up to tens above
				// 10, and the count is set to 10.
				if( kineticSizingAssay.TickCountDis > 10 )
				{
					kineticSizingAssay.StepXDis = Math.Ceiling( kineticSizingAssay.StepXDis * ( kineticSizingAssay.TickCountDis / 10.0 ) );

					if( kineticSizingAssay.StepXDis > 10 )
					{
						kineticSizingAssay.StepXDis = Math.Ceiling( kineticSizingAssay.StepXDis / 10 ) * 10;
					}

					kineticSizingAssay.TickCountDis = 10;
				}

				// The association chart uses the same two adjustments with its own length.
				if( kineticSizingAssay.TickCountAss < 5 )
				{
					kineticSizingAssay.StepXAss = Math.Ceiling( kineticSizingAssay.StepXAss * ( kineticSizingAssay.TickCountAss / 5.0 ) );

					if( kineticSizingAssay.StepXAss > Math.Ceiling( kineticSizingAssay.MaxAssociationX / 5.0 ) )
					{
						kineticSizingAssay.StepXAss = Math.Ceiling( kineticSizingAssay.MaxAssociationX / 5.0 );
					}

					if( kineticSizingAssay.StepXAss > 10 )
					{
						kineticSizingAssay.StepXAss = Math.Ceiling( kineticSizingAssay.StepXAss / 10 ) * 10;
					}

					kineticSizingAssay.TickCountAss = 5;
				}

				if( kineticSizingAssay.TickCountAss > 10 )
				{
					kineticSizingAssay.StepXAss = Math.Ceiling( kineticSizingAssay.StepXAss * ( kineticSizingAssay.TickCountAss / 10.0 ) );

					if( kineticSizingAssay.StepXAss > 10 )
					{
						kineticSizingAssay.StepXAss = Math.Ceiling( kineticSizingAssay.StepXAss / 10 ) * 10;
					}

					kineticSizingAssay.TickCountAss = 10;
				}
			}
		}

		/// <summary>
		/// Totals the analyte volume (AosTotal) and mass (MassTotal) the assay's samples need
		/// during association, both as invariant text in 0.0E+00 form. The per-sample values come
		/// from CalculateAosMassForAnalytes with the association volume and each sample's simulated
		/// concentration.
		/// </summary>
		public void CalculateAosMass( KineticSizingAssay kineticSizingAssay, bool isAutosampler48, bool isSandwich, int samplesCount, bool isPrimaryKinetic )
		{
			var sampleList = kineticSizingAssay.SampleList;

			// Totals are reset first, so an early return leaves both at "0".
			kineticSizingAssay.AosTotal = "0";
			kineticSizingAssay.MassTotal = "0";

			List<AssaySample> analyteSamples;
			// A primary kinetic with any kit except "Conjugate Hybridization" counts its type 7
			// samples; all other cases count types 5 and 6.
			if( isPrimaryKinetic && !(isPrimaryKinetic && kineticSizingAssay.SelectedKit == "Conjugate Hybridization") )
			{
				analyteSamples = sampleList.Where( x => x.Type.Id == 7 ).ToList();
			}
			else
			{
				analyteSamples = sampleList.Where( x => x.Type.Id == 5 || x.Type.Id == 6 ).ToList();
			}

			// Samples are matched to the last simulations, because a buffer curve at the front may
			// have no sample. With 4 simulations and 3 samples, sample 0 uses simulation 1 and
			// sample 2 uses simulation 3.
			List<AssaySample> association = analyteSamples;

			// only calculate within the time the association is calculated
			// ============================================================
			if( kineticSizingAssay.AssociationSimulationList == null || association.Count > kineticSizingAssay.AssociationSimulationList.Count )
			{
				// More samples than simulations cannot be matched this way, so nothing is
				// totalled.
				return;
			}

			if( kineticSizingAssay.AssociationSimulationList.Count > 0 )
			{
				for( int i = 0; i < association.Count; i++ )
				{
					// calculate consumption of sample in [nl] out of flow, assay data and position
					CalculateAosMassForAnalytes( kineticSizingAssay, isSandwich, isPrimaryKinetic, kineticSizingAssay.AssociationFluidicParameters.Volume, isAutosampler48, samplesCount, out string sampleNeed, out string massNeed, kineticSizingAssay.AssociationSimulationList[i + kineticSizingAssay.AssociationSimulationList.Count - association.Count].Concentration );

					// Each running total is parsed, increased and written back with two
					// significant digits, so rounding builds up: 1.2E-01 plus 3.4E-02 is 0.154 and
					// is stored as "1.5E-01".
					kineticSizingAssay.AosTotal = (Convert.ToDouble( kineticSizingAssay.AosTotal, CultureInfo.InvariantCulture ) + Convert.ToDouble( sampleNeed, CultureInfo.InvariantCulture )).ToString( "0.0E+00", CultureInfo.InvariantCulture );
					kineticSizingAssay.MassTotal = (Convert.ToDouble( kineticSizingAssay.MassTotal, CultureInfo.InvariantCulture ) + Convert.ToDouble( massNeed, CultureInfo.InvariantCulture )).ToString( "0.0E+00", CultureInfo.InvariantCulture );
				}
			}
		}

		#region Ex.Po. handling for static mode (not as sizing)...

		/// <summary>
		/// Resets the excitation power values and units of all three phases from the measurement
		/// mode. Because UpdateEverything calls it on every recalculation, these settings always
		/// follow the mode and sizing flags.
		/// </summary>
		public void SetExPoParametersForKineticSizing()
		{
			// Static mode uses 1.8 in Mcps for every phase; SetSampleConsumptionValues turns the
			// "Mcps" unit into automatic excitation power.
			if( SelectedMeasurement == MeasurementMode.StaticMode )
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
				// Other modes use LED level 1, written with the current culture. Stop-flow
				// switches to 1.8 Mcps when perform-as-sizing is off in dynamic mode, or when
				// perform-as-sizing and sizing are both on.
				AssocExPoValue = 1.ToString();
				AssocExPoUnit = "LED";
				DissocExPoValue = 1.ToString();
				DissocExPoUnit = "LED";
				StopFlowExPoValue = 1.ToString();
				StopFlowExPoUnit = "LED";

				if( IsPerformAsSizingActive == false && IsDynamicMode == true )
				{
					StopFlowExPoValue = "1.8";
					StopFlowExPoUnit = "Mcps";
				}

				if( IsPerformAsSizingActive == true && IsSizing == true )
				{
					StopFlowExPoValue = "1.8";
					StopFlowExPoUnit = "Mcps";
				}
			}
		}

		#endregion Ex.Po. handling for static mode (not as sizing)...

		#region Serialization

		/// <summary>
		/// Creates a deep copy of the current KineticSizingAssay object
		/// </summary>
		/// <returns></returns>
		public object Clone( bool optimizeParameters )
		{
			// A binary round trip copies every serializable field; the [NonSerialized] simulation
			// lists and optimizer come back unset and are rebuilt below.
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();

			formatter.Serialize( stream, this );
			stream.Position = 0;

			// The result is the deserialized object; if the cast fails the method returns null
			// without any of the setup below.
			object returnObj = formatter.Deserialize( stream ) as KineticSizingAssay;

			KineticSizingAssay cloneAssay = returnObj as KineticSizingAssay;

			if( cloneAssay != null )
			{
				// The copy gets this assay's project and its own handler subscription before its
				// parameters are touched.
				cloneAssay.Project = Project;
				cloneAssay.PropertyChanged += cloneAssay.ReactToPropertyChanged;

				// initialize references collections
				cloneAssay._associationSimulationList = new ObservableCollection<AssociationSimulation>();
				// Both simulation lists are recreated because CalculateSimulation clears them and
				// would fail on null.
				cloneAssay._dissociationSimulationList = new ObservableCollection<DissociationSimulation>();

				// With true every parameter object is replaced by defaults and optimized; with
				// false the deserialized objects are kept and only get their limits and handlers
				// back.
				cloneAssay.InitializeAssociationFluidicParameters( optimizeParameters );
				cloneAssay.InitializeDissociationFluidicParameters( optimizeParameters );
				cloneAssay.InitializeConcentrationParameters( optimizeParameters );
				cloneAssay.InitializeKineticsParameters( optimizeParameters );

				// The optimizer must be built after the parameter initialization above, since it
				// keeps references to the four objects current at this moment.
				cloneAssay.SetupAutomaticExperimentParameterOptimizer();

				if( optimizeParameters )
				{
					cloneAssay._experimentParameterOptimizer.OptimizeParameters();
				}

				// The secondary kinetic is replaced by a clone made from this assay's secondary
				// with the same flag, so it too gets fresh lists, handlers and optimizer.
				if( cloneAssay.SecondaryKineticAssay != null )
				{
					cloneAssay.SecondaryKineticAssay = SecondaryKineticAssay.Clone( optimizeParameters ) as KineticSizingAssay;
				}
			}

			return returnObj;
		}

		/// <summary>
		/// Creates a deep copy of the current KineticSizingAssay object
		/// </summary>
		/// <returns></returns>
		public object CloneWithoutInitialization()
		{
			// Same binary round trip as Clone but with no rebuilding: the copy has null simulation
			// lists and no optimizer and must not be updated or optimized until they are set up.
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();

			formatter.Serialize( stream, this );
			stream.Position = 0;

			object returnObj = formatter.Deserialize( stream ) as KineticSizingAssay;

			KineticSizingAssay cloneAssay = returnObj as KineticSizingAssay;

			if( cloneAssay != null )
			{
				// Only the project is restored; the copy has no handler subscription from this
				// method.
				cloneAssay.Project = Project;
			}

			return returnObj;
		}

		#endregion Serialization

		/// <summary>
		/// Builds a new KineticsExperimentOptimizer bound to the current kinetics, concentration
		/// and both fluidic parameter objects; it has to be called again whenever any of them is
		/// replaced, as Clone does.
		/// </summary>
		private void SetupAutomaticExperimentParameterOptimizer()
		{
			_experimentParameterOptimizer = new KineticsExperimentOptimizer( AssayKineticsParameters, AssayConcentrationParameters, AssociationFluidicParameters, DissociationFluidicParameters );
		}

		#endregion methods
	}
}
