/*
 * Names a simulation point's X and Y as concentration and equilibrium fraction bound, and also
 * gives the fraction as a percentage.
 */
using System;

namespace Build.Common.PropertyClasses.Project.Simulations
{
    [Serializable]
    public class TitrationSimulationPoint : SimulationPoint
    {
        public double Concentration
        {
            get {return XValue; }
            set { XValue = value;}
        }

        public double FractionBound
        {
            get { return YValue; }
            set { YValue = value; }

        }

        public double FractionBoundInPercent
        {
            get { return YValue*100; }
        }
    }
}
