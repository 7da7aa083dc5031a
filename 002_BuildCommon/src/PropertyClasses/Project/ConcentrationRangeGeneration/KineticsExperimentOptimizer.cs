/*
 * Specialises ExperimentOptimizer for association and dissociation kinetics runs, setting both the
 * concentration range and the association and dissociation times. OptimizeParameters switches off
 * the limit exceptions of the two FluidicParameters, recomputes the defaults unless a limit was
 * set by hand, optimizes the concentrations, and then sets both times, which depend on the new
 * highest concentration. At the end it restores the exception flags. Both FluidicParameters
 * objects are shared with the caller and changed in place.
 */
using System;
using Build.Common.MathExtensions;
using Build.Common.PropertyClasses.Project.TriangularData;
using Build.Common.PropertyClasses.Project.Simulations;

namespace Build.Common.PropertyClasses.Project.ConcentrationRangeGeneration
{
    public class KineticsExperimentOptimizer : ExperimentOptimizer
    {
        /// <summary>
        /// Hold the exception settings that DisableParameterValidationExceptions found, so that
        /// EnableParameterValidationExceptions can restore them.
        /// </summary>
        private bool _cachedAssociationThrowExceptionUponLimitViolation;
        private bool _cachedDissociationThrowExceptionUponLimitViolation;

        /// <summary>
        /// Default fraction-bound range, from 10 % bound up to full binding.
        /// </summary>
        public const double FRACTION_BOUND_MINIMUM = 0.1;
        public const double FRACTION_BOUND_MAXIMUM = 1;

        /// <summary>
        /// Added to both computed association and dissociation times.
        /// </summary>
        public const double TIME_MINIMUM_KINETICS = 20; // seconds

        /// <summary>
        /// Caps the default time constants; the 60 is also the divisor of both optimized times.
        /// </summary>
        public const double TIME_CONSTANT_HIGHEST_CONCENTRATION_MAXIMUM = 60; // seconds
        public const double TIME_CONSTANT_LOWEST_CONCENTRATION_MAXIMUM = 300; // seconds
        
        protected FluidicParameters AssociationFluidicParameters { get; }
        protected FluidicParameters DissociationFluidicParameters { get; }

        private void DisableParameterValidationExceptions()
        {
            // Both flags are cached before either is changed; calling Enable without an earlier
            // Disable sets both to false, because the cache starts false.
            _cachedAssociationThrowExceptionUponLimitViolation = AssociationFluidicParameters.ThrowExceptionUponLimitViolation;
            _cachedDissociationThrowExceptionUponLimitViolation = DissociationFluidicParameters.ThrowExceptionUponLimitViolation;

            if (_cachedAssociationThrowExceptionUponLimitViolation)
            {
                AssociationFluidicParameters.ThrowExceptionUponLimitViolation = false;
            }

            if (_cachedDissociationThrowExceptionUponLimitViolation)
            {
                DissociationFluidicParameters.ThrowExceptionUponLimitViolation = false;
            }
        }

        private void EnableParameterValidationExceptions()
        {
            AssociationFluidicParameters.ThrowExceptionUponLimitViolation = _cachedAssociationThrowExceptionUponLimitViolation;
            DissociationFluidicParameters.ThrowExceptionUponLimitViolation = _cachedDissociationThrowExceptionUponLimitViolation;

            // The cache is cleared so a later Enable without a Disable does not reapply stale
            // values.
            _cachedAssociationThrowExceptionUponLimitViolation = false;
            _cachedDissociationThrowExceptionUponLimitViolation = false;
        }

        public KineticsExperimentOptimizer(KineticsParameters kineticsParameters, ConcentrationParameters concentrationParameters, FluidicParameters associationFluidicParameters, FluidicParameters dissociationFluidicParameters) : base(kineticsParameters, concentrationParameters)
        {
            AssociationFluidicParameters = associationFluidicParameters;
            DissociationFluidicParameters = dissociationFluidicParameters;
        }

        public override void OptimizeParameters()
        {
            DisableParameterValidationExceptions();

            // Defaults are rebuilt on every run from the current KineticsParameters, but once any
            // limit setter has been called the limits set by hand are kept.
            if (IsUsingDefaultParameters)
            {
                ApplyDefaultParameters();
            }

            // Concentrations must come first, because the association time is computed from the
            // ConcentrationHighest that this step has just rounded.
            OptimizeConcentrationParameters();
            OptimizeKineticsTimes();

            EnableParameterValidationExceptions();
        }

        protected override void ApplyDefaultParameters()
        {
            // With a dissociation constant of 1e-9 the default range runs from 1e-9 to 1e-4.
            ConcentrationMinimum = KineticsParameters.DissociationConstant;
            ConcentrationMaximum = KineticsParameters.DissociationConstant * 100000;

            // The time constant at the concentration that gives 90 % bound, capped at 60 seconds.
            TimeConstantMaximumHighestConcentration = Math.Min(TIME_CONSTANT_HIGHEST_CONCENTRATION_MAXIMUM,
                KineticsParameters.TimeConstantAssociation(
                    BioPhysics.ConcentrationFromEquilibriumFractionBound(KineticsParameters, 0.9)));
            // Reads the ConcentrationMinimum set a few lines above, so these assignments must stay
            // in this order.
            TimeConstantMaximumLowestConcentration = Math.Min(TIME_CONSTANT_LOWEST_CONCENTRATION_MAXIMUM,
                KineticsParameters.TimeConstantAssociation(ConcentrationMinimum));

            FractionBoundMinimum = FRACTION_BOUND_MINIMUM;
            FractionBoundMaximum = FRACTION_BOUND_MAXIMUM;
            // Restores the flag that the setter calls above cleared.
            IsUsingDefaultParameters = true;
        }

        protected override ConcentrationParameters OptimizedConcentrationParameters()
        {
            // Starts from the fraction-bound range and merges it in turn with the time-constant
            // range and the absolute concentration range through Intersect.
            var concentrationParameters = ConcentrationParametersFromFractionBoundLimits();
            concentrationParameters.Intersect(ConcentrationParametersFromTimeConstantLimits());
            concentrationParameters.Intersect(ConcentrationParametersFromConcentrationLimits());

            return concentrationParameters;
        }

        private void OptimizeKineticsTimes()
        {
            // Both times are first set to the minimum each FluidicParameters reports for "Time",
            // and are then overwritten below.
            ResetFludicTimes();

            AssociationFluidicParameters.Time = GetOptimizeAssociationFluidicParameters();
            DissociationFluidicParameters.Time = GetOptimizeDissociationFluidicParameters();
        }

        private void ResetFludicTimes()
        {
            AssociationFluidicParameters.Time = AssociationFluidicParameters.GetMinimum("Time");
            DissociationFluidicParameters.Time = DissociationFluidicParameters.GetMinimum("Time");
        }

        private double GetOptimizeAssociationFluidicParameters()
        {
            // The time for the signal to reach 0.99999 of its change at the highest concentration,
            // plus 20 seconds, divided by 60 and rounded to one significant figure; 100 seconds
            // gives 120 / 60 = 2.
            return MathExt.Round((BioPhysics.TimeUntilAssociationSignalChange(
                         KineticsParameters,
                         ConcentrationParameters.ConcentrationHighest,
                         0.99999) +
                     TIME_MINIMUM_KINETICS) / TIME_CONSTANT_HIGHEST_CONCENTRATION_MAXIMUM);
        }

        private double GetOptimizeDissociationFluidicParameters()
        {
            // Uses a 0.99 signal change, which does not depend on concentration, and then the same
            // plus 20, divided by 60 and one significant figure rounding as the association time.
            return MathExt.Round((BioPhysics.TimeUntilDissociationSignalChange(KineticsParameters, 0.99) +
                     TIME_MINIMUM_KINETICS) / TIME_CONSTANT_HIGHEST_CONCENTRATION_MAXIMUM);
        }
    }
}
