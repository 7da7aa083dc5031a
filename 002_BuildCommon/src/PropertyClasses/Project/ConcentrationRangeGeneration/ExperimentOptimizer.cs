/*
 * Base for working out the concentration range of a binding experiment from kinetic constants.
 * Three sets of limits (fraction bound, time constant and absolute concentration) each turn into a
 * candidate ConcentrationParameters, and the derived class merges them in
 * OptimizedConcentrationParameters. OptimizeConcentrationParameters then rounds the result and
 * writes it into the ConcentrationParameters instance given to the constructor, so the caller sees
 * the change. Every limit setter clears IsUsingDefaultParameters, which tells the derived class
 * whether it may recompute the defaults.
 */
using System;
using Build.Common.MathExtensions;
using Build.Common.PropertyClasses.Project.TriangularData;
using Build.Common.PropertyClasses.Project.Simulations;

namespace Build.Common.PropertyClasses.Project.ConcentrationRangeGeneration
{
    public abstract class ExperimentOptimizer
    {
        /// <summary>
        /// Used by IsRecommendedKinetics as the lower bound on 1 / (2 * OffRate).
        /// </summary>
        protected const double TIME_RESOLUTION_LIMIT = 0.25;

        /// <summary>
        /// Splitting factors below this value are rounded up to two significant figures instead of
        /// one.
        /// </summary>
        protected const double CONCENTRATION_SPLITTING_WHOLE_NUMBER_MINIMUM = 2;
        /// <summary>
        /// Base of MinimumSplittingBetweenHighestLowestConcentration, raised to the number of
        /// concentrations.
        /// </summary>
        protected const double CONCENTRATION_SPLITTING_ABSOLUTE_MINIMUM = 1.1;

        public KineticsParameters KineticsParameters { get; }

        public ConcentrationParameters ConcentrationParameters { get; }

        /// <summary>
        /// Starts true and is cleared by any limit setter below, including the setters called by
        /// ApplyDefaultParameters, so overrides must set it back to true at their end.
        /// </summary>
        protected bool IsUsingDefaultParameters = true;

        private double _fractionBoundMaximum;
        public double FractionBoundMaximum
        {
            get => _fractionBoundMaximum;
            set
            {
                _fractionBoundMaximum = value;
                IsUsingDefaultParameters = false;
            }
        }

        private double _fractionBoundMinimum;
        public double FractionBoundMinimum
        {
            get => _fractionBoundMinimum;
            set
            {
                _fractionBoundMinimum = value;
                IsUsingDefaultParameters = false;
            }
        }

        /// <summary>
        /// This initial value holds only until the constructor's ApplyDefaultParameters call, which
        /// may overwrite it.
        /// </summary>
        private double _concentrationMaximum = BioPhysics.CONCENTRATION_MAXIMUM;
        public double ConcentrationMaximum
        {
            get => _concentrationMaximum;
            set
            {
                _concentrationMaximum = value;
                IsUsingDefaultParameters = false;
            }
        }

        private double _concentrationMinimum = BioPhysics.CONCENTRATION_MINIMUM;
        public double ConcentrationMinimum
        {
            get => _concentrationMinimum;
            set
            {
                _concentrationMinimum = value;
                IsUsingDefaultParameters = false;
            }
        }
        
        private double _timeConstantMaximumHighestConcentration;
        public double TimeConstantMaximumHighestConcentration
        {
            get => _timeConstantMaximumHighestConcentration;
            set
            {
                _timeConstantMaximumHighestConcentration = value;
                IsUsingDefaultParameters = false;
            }
        }

        private double _timeConstantMaximumLowestConcentration;
        public double TimeConstantMaximumLowestConcentration
        {
            get => _timeConstantMaximumLowestConcentration;
            set
            {
                _timeConstantMaximumLowestConcentration = value;
                IsUsingDefaultParameters = false;
            }
        }

        protected ExperimentOptimizer(KineticsParameters kineticsParameters, ConcentrationParameters concentrationParameters)
        {
            ConcentrationParameters = concentrationParameters;
            KineticsParameters = kineticsParameters;
            // ApplyDefaultParameters is an override that runs before the derived constructor body,
            // so it may use only the two properties set just above and must not touch
            // derived-class members.
            ApplyDefaultParameters();
        }

        public void ResetOptimizationParameters()
        {
            ApplyDefaultParameters();
            // Set after ApplyDefaultParameters because that method's calls to the setters clear
            // the flag.
            IsUsingDefaultParameters = true;
        }

        public abstract void OptimizeParameters();

        protected abstract void ApplyDefaultParameters();

        public bool IsRecommendedKinetics()
        {
            // True only for an OffRate below 2: an OffRate of 1 gives 0.5 > 0.25, while 2 gives
            // exactly 0.25 and fails.
            return (1.0 / (2.0 * KineticsParameters.OffRate)) > TIME_RESOLUTION_LIMIT;
        }

        protected void OptimizeConcentrationParameters()
        {
            var concentrationParameters = OptimizedConcentrationParameters();
            // Rounded to one significant figure, so 345 becomes 300 and 0.0072 becomes 0.007; the
            // lowest concentration is not written back.
            ConcentrationParameters.ConcentrationHighest = MathExt.Round(concentrationParameters.ConcentrationHighest);
            // The splitting factor is always rounded up (see RoundSplittingFactor).
            ConcentrationParameters.ConcentrationSplittingFactor =
                RoundSplittingFactor(concentrationParameters.ConcentrationSplittingFactor);
        }

        protected abstract ConcentrationParameters OptimizedConcentrationParameters();

        protected ConcentrationParameters ConcentrationParametersFromFractionBoundLimits()
        {
            // The highest concentration comes from the maximum fraction bound and the lowest from
            // the minimum, each through the equilibrium relation in BioPhysics.
            return new ConcentrationParameters
            {
                ConcentrationHighest = ConcentrationFromFractionBound(FractionBoundMaximum),
                ConcentrationLowest = ConcentrationFromFractionBound(FractionBoundMinimum),
                ConcentrationsCount = ConcentrationParameters.ConcentrationsCount
            };
        }

        protected ConcentrationParameters ConcentrationParametersFromTimeConstantLimits()
        {
            return new ConcentrationParameters
            {
                ConcentrationHighest = ConcentrationFromTimeConstant(TimeConstantMaximumHighestConcentration),
                ConcentrationLowest = ConcentrationFromTimeConstant(TimeConstantMaximumLowestConcentration),
                ConcentrationsCount = ConcentrationParameters.ConcentrationsCount
            };
        }

        protected ConcentrationParameters ConcentrationParametersFromConcentrationLimits()
        {
            return new ConcentrationParameters
            {
                ConcentrationLowest = ConcentrationMinimum,
                ConcentrationHighest = ConcentrationMaximum,
                ConcentrationsCount = ConcentrationParameters.ConcentrationsCount,
            };
        }

        private double ConcentrationFromFractionBound(double fractionBound)
        {
            return BioPhysics.ConcentrationFromEquilibriumFractionBound(KineticsParameters, fractionBound);
        }

        private double ConcentrationFromTimeConstant(double timeConstant)
        {
            return BioPhysics.ConcentrationFromTimeConstant(KineticsParameters, timeConstant);
        }

        protected double MinimumSplittingBetweenHighestLowestConcentration()
        {
            // The smallest ratio allowed between highest and lowest concentration, for example
            // 1.1^8 ≈ 2.14 with 8 concentrations.
            return Math.Pow(CONCENTRATION_SPLITTING_ABSOLUTE_MINIMUM, ConcentrationParameters.ConcentrationsCount);
        }

        private double RoundSplittingFactor(double splittingFactor)
        {
            var numberOfTrailingZeros = 1;

            // Factors below 2 get a second significant figure, so 1.53 becomes 1.6 instead of 2,
            // while 3.2 becomes 4.
            if (splittingFactor < CONCENTRATION_SPLITTING_WHOLE_NUMBER_MINIMUM)
            {
                numberOfTrailingZeros += 1;
            }

            return MathExt.Ceiling(splittingFactor, numberOfTrailingZeros);
        }

        private double RoundConcentration(double concentration)
        {
            return MathExt.Round(concentration);
        }
    }
}
