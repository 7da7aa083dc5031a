/*
 * Names the generic X and Y of a simulation point as time and fraction bound for kinetics curves,
 * and adds unit conversions for display.
 */
using System;

namespace Build.Common.PropertyClasses.Project.Simulations
{
    [Serializable]
    public class KineticsSimulationPoint : SimulationPoint
    {
        #region Properties
        public double Time
        {
            get { return XValue; }
            set { XValue = value; }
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

        public double TimeInMinutes
        {
            // Dividing by 60 and by 3600 implies that Time is in seconds.
            get { return XValue/60; }
        }

        public double TimeInHours
        {
            get { return XValue/3600; }
        }
        #endregion
    }
}
