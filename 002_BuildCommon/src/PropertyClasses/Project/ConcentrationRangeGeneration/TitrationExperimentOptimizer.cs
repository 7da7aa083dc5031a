using Build.Common.PropertyClasses.Project.TriangularData;

namespace Build.Common.PropertyClasses.Project.ConcentrationRangeGeneration
{
    /// <summary>
    /// Derives the concentration range of a titration: a titration measures at equilibrium, so
    /// the range runs between the concentrations where a tenth and nine tenths of the ligand are
    /// bound, within two decades either side of the dissociation constant. There are no
    /// association and dissociation times to fit.
    /// </summary>
    public class TitrationExperimentOptimizer : ExperimentOptimizer
    {
        public const double FRACTION_BOUND_MINIMUM = 0.1;
        public const double FRACTION_BOUND_MAXIMUM = 0.9;

        public TitrationExperimentOptimizer(KineticsParameters kineticsParameters, ConcentrationParameters concentrationParameters) : base(kineticsParameters, concentrationParameters)
        {
        }

        public override void OptimizeParameters()
        {
            // Defaults are reapplied on every run until a caller sets any limit property.
            if (IsUsingDefaultParameters)
            {
                ApplyDefaultParameters();
            }

            OptimizeConcentrationParameters();
        }

        protected override void ApplyDefaultParameters()
        {
            ConcentrationMinimum = KineticsParameters.DissociationConstant / 100;
            ConcentrationMaximum = KineticsParameters.DissociationConstant * 100;

            FractionBoundMinimum = FRACTION_BOUND_MINIMUM;
            FractionBoundMaximum = FRACTION_BOUND_MAXIMUM;
            // Must come last, because each limit setter above has just cleared this flag.
            IsUsingDefaultParameters = true;
        }

        protected override ConcentrationParameters OptimizedConcentrationParameters()
        {
            var concentrationParameters = ConcentrationParametersFromFractionBoundLimits();
            concentrationParameters.Intersect(ConcentrationParametersFromConcentrationLimits());

            return concentrationParameters;
        }
    }
}
