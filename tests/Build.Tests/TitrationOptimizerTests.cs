/*
 * Tests how the titration optimizer sets the concentration series from the dissociation constant,
 * and how a caller's upper limit overrides that until it is reset.
 */
using System;
using Build.Common.PropertyClasses.Project.ConcentrationRangeGeneration;
using Build.Common.PropertyClasses.Project.TriangularData;
using Xunit;

namespace Build.Tests
{
    public class TitrationOptimizerTests
    {
        /// <summary>
        /// The on-rate is fixed and only Kd varies. OnRate is set first, then DissociationConstant.
        /// </summary>
        private static KineticsParameters Kinetics(double kd)
        {
            return new KineticsParameters { OnRate = 63000, DissociationConstant = kd };
        }

        [Fact]
        public void RangeRunsFromATenthToNineTenthsBoundRoundedToOneFigure()
        {
            var concentrations = new ConcentrationParameters { ConcentrationsCount = 7 };
            var optimizer = new TitrationExperimentOptimizer(Kinetics(1e-6), concentrations);

            optimizer.OptimizeParameters();

            // 9 Kd at the top; (81)^(1/6) = 2.08 is rounded up to 3, and the lowest follows.
            Assert.Equal(9e-6, concentrations.ConcentrationHighest, 12);
            Assert.Equal(3, concentrations.ConcentrationSplittingFactor, 12);
            // The lowest value is 9e-6 / 3^6 = 9e-6 / 729, which is about 1.23e-8.
            Assert.Equal(9e-6 / Math.Pow(3, 6), concentrations.ConcentrationLowest, 14);
            Assert.Equal(7, concentrations.ConcentrationsCount);
        }

        [Fact]
        public void DefaultsFollowKdUntilACallerSetsALimit()
        {
            var kinetics = Kinetics(1e-6);
            var concentrations = new ConcentrationParameters { ConcentrationsCount = 7 };
            var optimizer = new TitrationExperimentOptimizer(kinetics, concentrations);

            // The optimizer reads Kd when it runs, so a change made after it was built still
            // applies: the top is 9 * 1e-8.
            kinetics.DissociationConstant = 1e-8;
            optimizer.OptimizeParameters();
            Assert.Equal(9e-8, concentrations.ConcentrationHighest, 14);

            // A caller's maximum cuts the range and stays over later runs.
            optimizer.ConcentrationMaximum = 2e-8;
            optimizer.OptimizeParameters();
            Assert.Equal(2e-8, concentrations.ConcentrationHighest, 14);

            // The reset clears the caller's maximum, so the top returns to 9 Kd.
            optimizer.ResetOptimizationParameters();
            optimizer.OptimizeParameters();
            Assert.Equal(9e-8, concentrations.ConcentrationHighest, 14);
        }
    }
}
