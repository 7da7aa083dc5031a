/*
 * Computes an equilibrium titration curve, storing one point with the equilibrium fraction bound
 * for each concentration in the configured range. The constructor sets a default range from
 * BioPhysics.CONCENTRATION_MINIMUM to CONCENTRATION_MAXIMUM, with a count derived from the default
 * ratio step, and sets default kinetics parameters.
 */
using System;
using Build.Common.PropertyClasses.Project.TriangularData;

namespace Build.Common.PropertyClasses.Project.Simulations
{
    [Serializable]
    public class TitrationSimulation : Simulation
    {
        #region Field Declarations
        private ConcentrationParameters _concentrationParameters;
        private KineticsParameters _kineticsParameters;

        private const double DEFAULT_ONRATE = 100000;
        private const double DEFAULT_DISSOCIATIONCONSTANT = 0.0001;
        #endregion
        #region ConstructorAndDestructor
        public TitrationSimulation()
        {
            // The default range spans fifteen decades, from 1e-15 to 1, stepped by the ratio
            // 10^(1/100).
            _concentrationParameters = new ConcentrationParameters()
            {
                ConcentrationHighest = BioPhysics.CONCENTRATION_MAXIMUM,
                ConcentrationLowest = BioPhysics.CONCENTRATION_MINIMUM,
                ConcentrationsCount = ConcentrationParameters.CalculateCount(BioPhysics.CONCENTRATION_MINIMUM, BioPhysics.GetDefaultConcentrationStepsize(), BioPhysics.CONCENTRATION_MAXIMUM)
            };
            _kineticsParameters = new KineticsParameters() { OnRate = DEFAULT_ONRATE, DissociationConstant = DEFAULT_DISSOCIATIONCONSTANT };
        }

        #endregion
        #region Properties
        public KineticsParameters KineticsParameters
        {
            get
            {
                return _kineticsParameters;
            }
            set
            {
                _kineticsParameters = value;
                OnPropertyChanged("KineticsParameters");
            }
        }

        public ConcentrationParameters ConcentrationParameters
        {
            get { return _concentrationParameters; }
            set
            {
                // Replacing the range only raises a notification; the points change only on the
                // next RunSimulation.
                _concentrationParameters = value;
                OnPropertyChanged("ConcentrationParameters");
            }
        }
#endregion


        public override void RunSimulation()
        {
            Clear();
            foreach (var concentration in _concentrationParameters.ConcentrationRange())
            {
                // With the default DissociationConstant of 1e-4, a concentration of 1e-4 gives
                // 0.5, 1 gives about 0.9999, and 1e-15 gives about 1e-11.
                var point =new TitrationSimulationPoint()
                {
                    Concentration = concentration,
                    FractionBound = BioPhysics.CalculateFractionBoundInEquilibrium(KineticsParameters, concentration)
                };

                AddSimulationPoint(point);
            }
        }
    }
}
