using System;

namespace Build.Common.PropertyClasses.Project.TriangularData
{
    /// <summary>
    /// DataClass that handles Fluidic parameters that are in the main form. 
    /// Contains logic to check inputs for limits set in the Setting Studio.
    /// </summary>
    [Serializable]
    public class FluidicParameters : LimitedTriangularData
    {
        public double Time
        {
            get { return Value1; }
            set { Value1 = value; }
        }

        public double Flow
        {
            get { return Value2; }
            set { Value2 = value; }
        }

        public double Volume
        {
            get { return Value3; }
            set { Value3 = value; }
        }

        public FluidicParameters(): base()
        {
            // The names must match the strings passed to SetLimits below, because limits are
            // looked up by property name.
            SetPropertyNames("Time", "Flow", "Volume");
            SetPropertyUnits("min", "µl/min", "µl");
        }

        public void SetLimitsVolume(double minimum, double maximum)
        {
            SetLimits("Volume", minimum, maximum);
        }

        public void SetLimitsFlow(double minimum, double maximum)
        {
            SetLimits("Flow", minimum, maximum);
        }

        /// <summary>
        /// The minimum and maximum time as set in the Setting Studio.
        /// </summary>
        /// <param name="minimum">Minimum Time [min]</param>
        /// <param name="maximum">Maximum Time [min]</param>
        public void SetLimitsTime(double minimum, double maximum)
        {
            SetLimits("Time", minimum, maximum);
        }
    }
}
