/*
 * Produces a dissociation curve: a flat baseline at the reference point's fraction bound, then
 * exponential decay under the off rate. Every time is shifted by the reference point's time, so
 * the curve can continue after an association run.
 */
using System;


namespace Build.Common.PropertyClasses.Project.Simulations
{
    [Serializable]
    public class DissociationSimulation : TimeDependentFractionBoundSimulation
    {
        #region Properties
        public KineticsSimulationPoint ReferencePoint {get; set;}
        #endregion

        #region ConstructorAndDestructor
        public DissociationSimulation():base()
        {
            // The default start is fully bound at time 0.
            ReferencePoint = new KineticsSimulationPoint() { Time = 0, FractionBound = 1 };
        }
        #endregion

        #region Methods
        public override void RunSimulation()
        {
            Clear();

            var fractionBoundStart = ReferencePoint.FractionBound;
            // TimeResolution must be positive or this loop never ends.
            for (var time = 0.0; time <= TimeBaseline + TimeSimulation; time += TimeResolution)
            {
                var point = new KineticsSimulationPoint()
                {
                    Time = time + ReferencePoint.Time,
                    FractionBound = time <= TimeBaseline ? fractionBoundStart : BioPhysics.CalculateFractionBoundDissociation(KineticsParameters, (time - TimeBaseline), fractionBoundStart)
                };

                AddSimulationPoint(point);
            }
        }
      
        #endregion
    }
}
