/*
 * Splits a kinetics run into association and dissociation phases whose durations in seconds add up
 * to the total. Each CalculateValue override solves that sum for one value from the other two.
 */
using System;

namespace Build.Common.PropertyClasses.Project.TriangularData
{
    [Serializable]
    public class KineticsTimeFragments: TriangularData
    {
        public double TimeAssociation
        {
            get { return Value1; }
            set { Value1 = value; }
        }

        public double TimeDissociation
        {
            get { return Value2; }
            set { Value2 = value; }
        }

        public double TimeKinetics
        {
            get { return Value3; }
            set { Value3 = value; }
        }

        public KineticsTimeFragments() : base()
        {
            SetPropertyNames("TimeAssociation", "TimeDissociation", "TimeKinetics");
            SetPropertyUnits("s", "s", "s");
        }

        protected override double CalculateValue3()
        {
            // Total = association + dissociation, e.g. 300 s + 600 s = 900 s; the other two
            // overrides subtract from this sum.
            return Value1 + Value2;
        }

        protected override double CalculateValue1()
        {
            return Value3 - Value2;
        }

        protected override double CalculateValue2()
        {
            return Value3 - Value1;
        }
    }
}
