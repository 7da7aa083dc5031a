/*
 * Closed-form binding kinetics for a one-site model, provided as static helpers to the simulation
 * classes. Forward functions turn a concentration, and where needed a time, into the fraction
 * bound at equilibrium, during association or during dissociation. Inverse functions turn a target
 * fraction bound, observable rate or time constant back into a concentration, or a signal change
 * into a time. The concentration-range methods chain these inverses to choose the lowest and
 * highest concentration of a series.
 */
using System;
using Build.Common.PropertyClasses.Project.TriangularData;

namespace Build.Common.PropertyClasses.Project.Simulations
{
    [Serializable]
    public static class BioPhysics
    {
        #region Field Declarations
        public const double AVOGADRO_CONSTANT = 6.02214086e23;
        /// <summary>
        /// These are the default bounds of the titration concentration range used by
        /// TitrationSimulation, spanning fifteen decades.
        /// </summary>
        public const double CONCENTRATION_MINIMUM = 1e-15;
        public const double CONCENTRATION_MAXIMUM = 1;
        #endregion
        #region Methods
        /// <summary>
        /// Solves the equilibrium fraction bound for concentration at both bounds. For example,
        /// with DissociationConstant 1e-4, fractions 0.1 and 0.9 give about 1.1e-5 and 9e-4.
        /// </summary>
        public static ConcentrationParameters CalculateConcentrationParameters(KineticsParameters parameters, int concentrationsCount, double fractionBoundEquilibriumMinimum, double fractionBoundInEquilibriumMaximum)
        {
            var concentrationParameters = new ConcentrationParameters()
            {
                ConcentrationHighest = ConcentrationFromEquilibriumFractionBound(parameters, fractionBoundInEquilibriumMaximum),
                ConcentrationLowest = ConcentrationFromEquilibriumFractionBound(parameters, fractionBoundEquilibriumMinimum),
                ConcentrationsCount = concentrationsCount
            };

            return concentrationParameters;
        }

        /// <summary>
        /// A longer time constant means a slower observable rate and so a lower concentration,
        /// which is why timeConstantMaximum sets ConcentrationLowest and timeConstantMinimum sets
        /// ConcentrationHighest. Intersect is called on the equilibrium range with the
        /// time-constant range, and that equilibrium object is returned.
        /// </summary>
        public static ConcentrationParameters CalculateConcentrationParameters (KineticsParameters parameters, int concentrationsCount, double fractionBoundInEquilibriumMinimum, double fractionBoundInEquilibriumMaximum, double timeConstantMinimum, double timeConstantMaximum)
        {
            ConcentrationParameters concentrationParametersEquilibrium = CalculateConcentrationParameters(parameters, concentrationsCount, fractionBoundInEquilibriumMinimum, fractionBoundInEquilibriumMaximum);
            var concentrationParametersTimeConstant = new ConcentrationParameters()
            {
                ConcentrationLowest = ConcentrationFromTimeConstant(parameters, timeConstantMaximum),
                ConcentrationHighest = ConcentrationFromTimeConstant(parameters, timeConstantMinimum),
                ConcentrationsCount = concentrationsCount
            };

            concentrationParametersEquilibrium.Intersect(concentrationParametersTimeConstant);

            return concentrationParametersEquilibrium;
        }

        public static double CalculateFractionBoundInEquilibrium(KineticsParameters parameters, double concentration)
        {
            // Hyperbolic binding: at a concentration equal to DissociationConstant the result is
            // 0.5, and zero concentration gives 0.
            return concentration / (concentration + parameters.DissociationConstant);
        }

        public static double CalculateFractionBoundAssociation(KineticsParameters parameters, double concentration, double time)
        {
            // The equilibrium fraction is scaled by the exponential approach, so the result is 0
            // at time 0. After one time constant (time = 1 / observable rate) it reaches about 63%
            // of the equilibrium value.
            return (1 - Math.Exp(-parameters.ObserableRate(concentration) * time)) * CalculateFractionBoundInEquilibrium(parameters, concentration);
        }

        public static double CalculateFractionBoundDissociation(KineticsParameters parameters,double time, double fractionBoundStart = 1)
        {
            // Decays with OffRate only; concentration plays no part.
            return Math.Exp(-parameters.OffRate * time) * fractionBoundStart;
        }

        public static double ConcentrationFromEquilibriumFractionBound(KineticsParameters parameters, double fractionBound)
        {
            // This is the inverse of CalculateFractionBoundInEquilibrium. A fractionBound of 0.5
            // returns DissociationConstant, and a fractionBound of 1 divides by zero, which gives
            // infinity for doubles.
            return parameters.DissociationConstant * fractionBound / (1 - fractionBound);

        }

        public static double ConcentrationFromObservableRate(KineticsParameters parameters, double observableRate)
        {
            // Inverts an observable rate that is linear in concentration, with slope OnRate and
            // intercept OffRate. A rate below OffRate gives a negative concentration.
            return (observableRate - parameters.OffRate) / parameters.OnRate;
        }

        public static double ConcentrationFromTimeConstant(KineticsParameters parameters, double timeConstant)
        {
            // The time constant is the reciprocal of the observable rate, so a time constant of 0
            // gives an infinite rate.
            return ConcentrationFromObservableRate(parameters, 1.0 / timeConstant);
        }

        public static double GetDefaultConcentrationStepsize()
        {
            // 10^(1/100) is about 1.0233, a ratio step that gives 100 concentrations per decade.
            return Math.Pow(10, 1.0 / 100.0);
        }

        public static double TimeUntilAssociationSignalChange(KineticsParameters parameters, double concentration, double signalChange)
        {
            // Inverts the association exponential to get the time at which the approach reaches
            // signalChange of the equilibrium value. A signalChange of 0.5 gives ln 2 / rate, and
            // 1 gives infinity.
            return Math.Log(1 - signalChange) / -parameters.ObserableRate(concentration);
        }

        public static double TimeUntilDissociationSignalChange(KineticsParameters parameters, double signalChange)
        {
            // Gives the time for the bound fraction to fall by signalChange of its start value
            // under OffRate; for example, 0.5 gives the half-life ln 2 / OffRate.
            return Math.Log(1 - signalChange) / -parameters.OffRate;
        }

        #endregion


    }
}
