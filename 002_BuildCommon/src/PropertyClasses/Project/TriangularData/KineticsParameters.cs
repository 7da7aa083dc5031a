/*
 * Holds on-rate, dissociation constant and off-rate as the three values of a limited triangular
 * data set. The limit setters and getters pass each property name to the base. The observed
 * binding rate and the association and dissociation time constants are derived from the stored
 * rates.
 */
using System;

namespace Build.Common.PropertyClasses.Project.TriangularData
{
    /// <summary>
    /// Dataclass that contains parameteres to pertinent to the main user interface and performs a check to see whether the parameters are
    /// usable in the simulation. I.e. they are within the parameters set in the Setting Studio.
    /// </summary>
    [Serializable]
    public class KineticsParameters: LimitedTriangularData
    {
        public double OnRate
        {
            get { return Value1; }
            set { Value1 = value; }
        }

        public double DissociationConstant
        {
            get { return Value2; }
            set { Value2 = value; }
        }

        public double OffRate
        {
            get { return Value3; }
            set { Value3 = value; }
        }

        public KineticsParameters(): base()
        {
            SetPropertyNames("OnRate", "DissociationConstant", "OffRate");
            SetPropertyUnits("1/M s", "M", "1/s");
        }

        public void SetLimitsOnRate(double minimum, double maximum)
        {
            SetLimits("OnRate", minimum, maximum);
        }

        public void SetLimitsDissociationConstant(double minimum, double maximum)
        {
            SetLimits("DissociationConstant", minimum, maximum);
        }

        public void SetLimitsOffRate(double minimum, double maximum)
        {
            SetLimits("OffRate", minimum, maximum);
        }

        public double[] GetLimitsOnRate()
        {
            return GetLimits("OnRate");
        }

        public double[] GetLimitsDissociationConstant()
        {
            return GetLimits("DissociationConstant");
        }

        public double[] GetLimitsOffRate()
        {
            return GetLimits("OffRate");
        }

        public double ObserableRate(double concentration)
        {
            // Observed rate = c × OnRate + OffRate; OnRate 1e5 1/M s, OffRate 1e-3 1/s and c 1e-8
            // M give 2e-3 1/s.
            return concentration * OnRate + OffRate;
        }

        public double TimeConstantAssociation(double concentration)
        {
            // Reciprocal of the observed rate, 500 s in that example.
            return 1.0 / ObserableRate(concentration);
        }

        public double TimeConstantDissociation()
        {
            // 1 / OffRate, 1000 s for 1e-3 1/s; a zero OffRate gives positive infinity under
            // double division.
            return 1.0 / OffRate;
        }
    }
}
