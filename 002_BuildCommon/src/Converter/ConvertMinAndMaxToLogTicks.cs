/*
 * Builds minor tick positions for an axis in log10 units. Convert takes exactly two boxed doubles,
 * the lower and upper decade exponents, and truncates both to ints. For each decade from the lower
 * bound up to, but not including, the upper bound, it adds log10(j·10^i) for j from 1 to 9. The
 * result is a WPF DoubleCollection. ConvertBack throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace Build.Common.Converter
{
    public class ConvertMinAndMaxToLogTicks : IMultiValueConverter
    {
        #region Methods

        #region public methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            if (values.Count() != 2)
            {
                throw new InvalidOperationException("2 values are needed");
            }

            var logTicks = new List<double>();
            // Truncation goes toward zero, so -1.5 becomes -1 and 2.9 becomes 2. The check below
            // therefore compares the truncated values: 1.2 and 1.8 both become 1 and throw.
            var valueMin = (int)Math.Truncate((double)values[0]);
            var valueMax = (int)Math.Truncate((double)values[1]);
            if (valueMax <= valueMin) {
                throw new InvalidOperationException("the second value must be bigger than the first one");
            }
            // every 10th power get 9 ticks
            for (var i = valueMin; i < valueMax; i++)
            {
                for (var j = 1; j <= 9; j++)
                {
                    // Example: min 0 and max 2 give 18 ticks: 0, 0.301 … 0.954 for the first
                    // decade, then 1, 1.301 … 1.954. No tick is placed at 2 itself.
                    var tick = (Math.Pow(10, i)) * j;
                    logTicks.Add(Math.Log10(tick));
                }
            }

            return new DoubleCollection(logTicks);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
        #endregion
    }
}
