/*
 * Produces a simulated association curve. The bound fraction is zero through the baseline, then
 * BioPhysics' association value for the time since the baseline ended, sampled every
 * TimeResolution.
 */
using System;

namespace Build.Common.PropertyClasses.Project.Simulations
{
    [Serializable]
    public class AssociationSimulation : TimeDependentFractionBoundSimulation
    {
        public override void RunSimulation()
        {
            Clear();

            // The end bound is inclusive; e.g. baseline 10, simulation 20 and resolution 5 give
            // points at 0, 5, …, 30.
            for (double t = 0; t <= TimeBaseline + TimeSimulation; t += TimeResolution)
            {
                KineticsSimulationPoint p = new KineticsSimulationPoint()
                {
                    Time = t,

                    FractionBound = t > TimeBaseline ? BioPhysics.CalculateFractionBoundAssociation(KineticsParameters, Concentration, t - TimeBaseline) : 0.0
                };

                AddSimulationPoint(p);
            }
        }
    }
}
