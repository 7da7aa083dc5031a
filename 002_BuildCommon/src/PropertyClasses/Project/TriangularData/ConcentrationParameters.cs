/*
 * Keeps a dilution series as three linked values, lowest concentration, splitting factor and
 * highest concentration, plus a point count, related by highest = lowest × factor^(count − 1).
 * Each CalculateValue override gives one value from the other two and the count, and
 * ConcentrationRange expands the series into its individual points. Every count set is clamped to
 * integer limits and is then followed by the base class's UpdateAutoValue. The extension class
 * trims the two end points of a series or cuts it to the overlap with another range, widening the
 * count limits for a moment where the clamp would get in the way.
 */
using Build.Common.MathExtensions;
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Linq;

namespace Build.Common.PropertyClasses.Project.TriangularData
{
    /// <summary>
    /// Class that handles concentration parameters and manages them to stay within a certain range permissible by the user. Permissible
    /// set as limits in the Setting Studio. 
    /// </summary>
    [Serializable]
    public sealed class ConcentrationParameters: LimitedTriangularData
    {
        private int _concentrationsMinimum = 1;
        private int _concentrationsMaximum = int.MaxValue;
        private int _concentrationsCount = 3;
        public int ConcentrationsCount
        {
            get { return _concentrationsCount; }
            set
            {
                // The count is stored before UpdateAutoValue runs because the CalculateValue
                // overrides read ConcentrationsCount; in the other order they would compute with
                // the old count.
                SetConcentrationsCount(value);
                UpdateAutoValue();
                OnPropertyChanged("ConcentrationsCount");
            }
        }

        public double ConcentrationLowest
        {
            get { return Value1; }
            set { Value1 = value; }
        }

        public double ConcentrationSplittingFactor
        {
            get { return Value2; }
            set { Value2 = value; }
        }

        public double ConcentrationHighest
        {
            get { return Value3; }
            set { Value3 = value; }
        }

        public ConcentrationParameters():base()
        {
            SetPropertyNames("ConcentrationLowest", "ConcentrationSplittingFactor", "ConcentrationHighest");
            SetPropertyUnits("M", "", "M");
        }

        
        /// <summary>
        /// Builds count entries lowest × factor^i for i = 0 … count − 1; lowest 1e-9 M, factor 10
        /// and count 3 give 1e-9, 1e-8, 1e-7. A count of zero gives an empty list.
        /// </summary>
        public List<double> ConcentrationRange()
        {
            List<double> concentrationRange = new List<double>();
            for (int concentrationIndex = 0; concentrationIndex < _concentrationsCount;
                concentrationIndex++)
            {
                concentrationRange.Add(ConcentrationLowest *
                                       Math.Pow(ConcentrationSplittingFactor, concentrationIndex));
            }
            return concentrationRange;
        }

        public void SetLimitsConcentrationLowest(double minimum, double maximum)
        {
            SetLimits("ConcentrationLowest", minimum, maximum);
        }

        public void SetLimitsConcentrationSplittingFactor(double minimum, double maximum)
        {
            SetLimits("ConcentrationSplittingFactor", minimum, maximum);
        }

        public void SetLimitsConcentrationHighest(double minimum, double maximum)
        {
            SetLimits("ConcentrationHighest", minimum, maximum);
        }

        /// <summary>
        /// Stores these limits through the base SetLimits; the clamp in SetConcentrationsCount
        /// reads only the integer fields set by the int overload.
        /// </summary>
        public void SetLimitsConcentrationsCount(double minimum, double maximum)
        {
            SetLimits("ConcentrationsCount", minimum, maximum);
        }

        /// <summary>
        /// Highest = lowest × factor^(count − 1): 1e-9 × 10² = 1e-7 for three points.
        /// </summary>
        protected override double CalculateValue3()
        {
            return ConcentrationLowest * Math.Pow(ConcentrationSplittingFactor, ConcentrationsCount - 1);
        }

        /// <summary>
        /// Inverse of CalculateValue3: 1e-7 / 10² = 1e-9 for three points.
        /// </summary>
        protected override double CalculateValue1()
        {
            return ConcentrationHighest / Math.Pow(ConcentrationSplittingFactor, ConcentrationsCount - 1);
        }

        /// <summary>
        /// Factor = (highest / lowest)^(1 / (count − 1)), e.g. (1e-7 / 1e-9)^(1/2) = 10. A single
        /// point has no spacing, so 1 is returned and the exponent never divides by zero.
        /// </summary>
        protected override double CalculateValue2()
        {
            if (ConcentrationsCount > 1)
            {
                return Math.Pow(ConcentrationHighest/ConcentrationLowest, 1.0/(ConcentrationsCount - 1));
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Accepts the bounds in either order. The current count is not re-clamped here; it only
        /// meets the new bounds on the next ConcentrationsCount set.
        /// </summary>
        public void SetLimitsConcentrationsCount(int limit1, int limit2)
        {
            _concentrationsMinimum = Math.Min(limit1, limit2);
            _concentrationsMaximum = Math.Max(limit1, limit2);
        }

        public int GetMaximumConcentrationCount()
        {
            return _concentrationsMaximum;
        }

        public int GetMinimumConcentrationCount()
        {
            return _concentrationsMinimum;
        }

        /// <summary>
        /// Clamps into [minimum, maximum]: with bounds 1 and 5, 7 becomes 5 and 0 becomes 1.
        /// </summary>
        private void SetConcentrationsCount(int value)
        {
            int maximum = _concentrationsMaximum;
            int minimum = _concentrationsMinimum;
            _concentrationsCount =
                value >= maximum ? maximum : value <= minimum ? minimum : value;
        }

        /// <summary>
        /// Solves the series relation for the point count and rounds to the nearest integer:
        /// minimum 1e-9, step 10, maximum 1e-7 give log10(100) + 1 = 3.
        /// </summary>
        public static int CalculateCount(double concentrationMinimum, double concentrationStep, double concentrationMaximum)
        {
            return (int)Math.Round(Math.Log(concentrationMaximum / concentrationMinimum, concentrationStep) + 1);
        }
    }

    

    public static class ConcentrationParametersIntersectionExtension
    {
        /// <summary>
        /// This function is used when an asymmetric interaction (i.e. an interaction with onRate and offRate not equal zero) is to be inverted.
        /// In this process asymmetric reaction become symmetric. The dilution series will trim the extreme values of the dilutions when there
        /// are dependencies.
        /// </summary>
        /// <param name="concentrationParameters">Concentration parameters (dilution series parameters)</param>
        public static void TrimExtremes(this ConcentrationParameters concentrationParameters)
        {
            int minimumCount = concentrationParameters.GetMinimumConcentrationCount();
            int maximumCount = concentrationParameters.GetMaximumConcentrationCount();
            // Raises the maximum so count + 2 survives the clamp in the ConcentrationsCount
            // setter; a count already at its maximum would otherwise not grow, and the indexes
            // below would pick other points.
            concentrationParameters.SetLimitsConcentrationsCount(minimumCount,
                Math.Max(maximumCount, concentrationParameters.ConcentrationsCount + 2));
            concentrationParameters.ConcentrationsCount += 2;
            // The range holds count + 2 points, at least three, so indexes 1 and Count − 2 exist.
            // With lowest 1e-9, factor 10 and count 3 at this point, the five points run 1e-9 …
            // 1e-5, and lowest and highest become 1e-8 and 1e-6.
            List<double> concentrationRange = concentrationParameters.ConcentrationRange();
            concentrationParameters.ConcentrationLowest = concentrationRange[1];
            concentrationParameters.ConcentrationHighest = concentrationRange[concentrationRange.Count-2];
            // The count drops back while the widened limits still apply; only afterwards are the
            // saved limits restored.
            concentrationParameters.ConcentrationsCount -= 2;
            concentrationParameters.SetLimitsConcentrationsCount(minimumCount, maximumCount);
        }

        /// <summary>
        /// This function will truncate concentration dilution series will to a minimum and a maximum. 
        /// </summary>
        /// <param name="concentrationParameters">Concentrations parameters</param>
        /// <param name="minimum">The minimum range in Molar (M)</param>
        /// <param name="maximum">The maximum range in Molar (M)</param>
        public static void Intersect(this ConcentrationParameters concentrationParameters, double minimum, double maximum)
        {
            // Touching ranges count as disjoint because AreIntersecting compares strictly; an
            // Exception is then thrown before anything is changed.
            if (!AreIntersecting(concentrationParameters, minimum, maximum)) 
            {
                throw new Exception("Concentration parameters do not overlap");
            }
            // Keeps the inner bounds of both ranges: a series 1e-9 … 1e-6 cut to 1e-8 … 1e-5
            // becomes 1e-8 … 1e-6.
            concentrationParameters.ConcentrationLowest = Math.Max(concentrationParameters.ConcentrationLowest, minimum);
            concentrationParameters.ConcentrationHighest = Math.Min(concentrationParameters.ConcentrationHighest, maximum);
        }

        public static void Intersect(this ConcentrationParameters concentrationParameters, ConcentrationParameters intersectionParameters)
        {
            Intersect(concentrationParameters, intersectionParameters.ConcentrationLowest, intersectionParameters.ConcentrationHighest);
        }

        public static bool AreIntersecting(this ConcentrationParameters concentrationParameters, double minimum, double maximum)
        {
            return concentrationParameters.ConcentrationLowest < maximum
                && concentrationParameters.ConcentrationHighest > minimum;
        }

        public static bool AreIntersecting(this ConcentrationParameters concentrationParameters, ConcentrationParameters intersectionParameters)
        {
            return AreIntersecting(concentrationParameters, intersectionParameters.ConcentrationLowest, intersectionParameters.ConcentrationHighest);
        }
    }
}
