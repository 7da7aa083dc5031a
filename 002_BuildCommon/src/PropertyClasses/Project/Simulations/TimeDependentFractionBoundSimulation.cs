/*
 * Abstract base holding the settings shared by time-dependent binding simulations: baseline
 * length, simulated duration, time step, concentration and kinetics parameters. Every setter
 * stores its value and raises a property-change notification. The constructor fills in defaults,
 * so a derived simulation can run without further setup.
 */
using System;
using Build.Common.PropertyClasses.Project.TriangularData;

namespace Build.Common.PropertyClasses.Project.Simulations
{
    [Serializable]
    public abstract class TimeDependentFractionBoundSimulation : Simulation
    {
        #region Field Declarations
        private double _timeBaseline;
        private double _timeSimulation;
        private double _timeResolution;
        /// <summary>
        /// KineticsSimulation assigns the same parameters object to both of its children.
        /// </summary>
        private KineticsParameters _kineticsParameters;
        private double _concentration;


        /// <summary>
        /// With these defaults, a dissociation run covers only the baseline: times 0 to 25 in steps
        /// of 1, giving 26 points.
        /// </summary>
        private const double DEFAULT_TIME_BASELINE = 25;
        private const double DEFAULT_TIME_RESOLUTION = 1;
        private const double DEFAULT_TIME_SIMULATION = 0;
        private const double DEFAULT_CONCENTRATION = 0;
        private const double DEFAULT_ONRATE = 100000;
        /// <summary>
        /// A DissociationConstant of 1e-4 puts the half-bound concentration at 1e-4.
        /// </summary>
        private const double DEFAULT_DISSOCIATIONCONSTANT = 0.0001;
        #endregion
        #region Properties
        public double TimeBaseline
        {
            get { return _timeBaseline; }
            set
            {
                _timeBaseline = value;
                OnPropertyChanged("TimeBaseline");
            }
        }

        public double TimeSimulation
        {
            get { return _timeSimulation; }
            set
            {
                _timeSimulation = value;
                OnPropertyChanged("TimeSimulation");
            }
        }

        public double TimeResolution
        {
            get { return _timeResolution; }
            set
            {
                _timeResolution = value;
                OnPropertyChanged("TimeResolution");
            }
        }

        public double Concentration
        {
            get { return _concentration; }
            set
            {
                _concentration = value;
                OnPropertyChanged("Concentration");
            }
        }

        public KineticsParameters KineticsParameters
        {
            get { return _kineticsParameters; }
            set
            {
                _kineticsParameters = value;
                OnPropertyChanged("KineticsParameters");
            }
        }
        #endregion
        #region ConstructorsAndDestructor
        /// <summary>
        /// Assigns through the properties, so each default also raises its change notification.
        /// </summary>
        protected TimeDependentFractionBoundSimulation()
        {
            TimeBaseline = DEFAULT_TIME_BASELINE;
            TimeSimulation = DEFAULT_TIME_SIMULATION;
            TimeResolution = DEFAULT_TIME_RESOLUTION;
            Concentration = DEFAULT_CONCENTRATION;
            KineticsParameters = new KineticsParameters() { OnRate = DEFAULT_ONRATE, DissociationConstant = DEFAULT_DISSOCIATIONCONSTANT};
        }
        #endregion
    }
}
