using System;

namespace Build.Common.MathExtensions
{
    public static class MathExt
    {
        /// <summary>
        /// Rounds a double to a set number of significant figures. This method is similar to
        /// Math.Round(), but ignores leading zeros and fractional decimal places.
        /// At least one significant number will be maintained.
        /// </summary>
        public static double Round(this double value, int significantFigures = 1)
        {
            if (significantFigures < 1)
            {
                throw new Exception($"The number of significant figures can not be lower than 1 (was {significantFigures})");
            }

            // The shift puts value / shift in (0.1, 1], so rounding to n decimals keeps n
            // significant figures. For example, 0.0347 gives shift 0.1, then 0.347 becomes 0.3,
            // and the result is 0.03. Zero or negative input yields NaN.
            var shift = Math.Pow(10, Math.Ceiling(Math.Log10(value)));
            return Math.Round(value / shift, significantFigures) * shift;
        }

        /// <summary>
        /// Rounds a double up to a set number of significant figures. This method is similar to
        /// Math.Ceiling(), but ignores leading zeros and fractional decimal places.
        /// E.g. Let significantFigures = 1, then
        ///     0.05 -> 0.05
        ///     0.5 -> 0.5
        ///     0.51 -> 0.6
        /// At least one significant number will be maintained.
        /// </summary>
        public static double Ceiling(double value, int significantFigures = 1)
        {
            if (significantFigures < 1)
            {
                throw new Exception($"The number of significant figures can not be lower than 1 (was {significantFigures})");
            }

            // The shift is the place value of the last kept digit. For example, for 0.51 the shift
            // is 0.1 and ceil(5.1) = 6, giving 0.6.
            var shift = Math.Pow(10, Math.Ceiling(Math.Log10(value)) - significantFigures);
            return Math.Ceiling(value / shift) * shift;
        }
    }
}
