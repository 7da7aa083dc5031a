/*
 * Formats a double axis tick as a molar concentration in engineering style. The magnitude picks a
 * power of 1000; the value is scaled into that band, rounded to two decimals and given the
 * matching molar suffix, from yM up to YM. Convert only checks the input and passes doubles on to
 * ToEngineeringNotation, which chooses the band.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Common.Converter
{
    public class ConvertAxisTickToEngineeringFormat : IValueConverter
    {
        /// <summary>
        /// A null value throws, while a non-double such as a boxed int returns the integer 0 rather
        /// than a string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (!(value is double))
            {
                return 0;
            }

            return ToEngineeringNotation((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The band is floor(log10(|d|)), grouped in threes. Example: 2500 has log10 of about
        /// 3.398, which floors to 3, so it is divided by 1000 and shown as "2.5 kM". -2500 falls in
        /// the same band and keeps its sign, giving "-2.5 kM".
        /// </summary>
        private string ToEngineeringNotation(double d)
        {
            double log10Value = Math.Log10(Math.Abs(d));
            if (Math.Abs(d) >= 1)
            {
                switch ((int)Math.Floor(log10Value))
                {
                    case 0:
                    case 1:
                    case 2:
                        // Rounding happens after the band is fixed, so 999.996 stays in band 2 and
                        // prints "1000" rather than "1 kM". Math.Round with two digits rounds
                        // midpoints to even, and "0.##" drops trailing zeros and uses a period as
                        // separator.
                        return Math.Round(d, 2).ToString("0.##", CultureInfo.InvariantCulture);
                    case 3:
                    case 4:
                    case 5:
                        return Math.Round(d / 1000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " kM";
                    case 6:
                    case 7:
                    case 8:
                        return Math.Round(d / 1000000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " MM";
                    case 9:
                    case 10:
                    case 11:
                        return Math.Round(d / 1000000000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " GM";
                    case 12:
                    case 13:
                    case 14:
                        return Math.Round(d / 1000000000000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " TM";
                    case 15:
                    case 16:
                    case 17:
                        return Math.Round(d / 1000000000000000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " PM";
                    case 18:
                    case 19:
                    case 20:
                        return Math.Round(d / 1000000000000000000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " EM";
                    case 21:
                    case 22:
                    case 23:
                        return Math.Round(d / 1E+21, 2).ToString("0.##", CultureInfo.InvariantCulture) + " ZM";
                    default:
                        // Every magnitude of 1E+24 or more lands here, so very large values print
                        // as large YM numbers.
                        return Math.Round(d / 1E+24, 2).ToString("0.##", CultureInfo.InvariantCulture) + " YM";
                }
            }
            else
            {
                // Zero and NaN both fail this test, because NaN compares false with everything,
                // and both print "0".
                if (Math.Abs(d) > 0)
                {
                    switch ((int)Math.Floor(log10Value))
                    {
                        case -1:
                        case -2:
                        case -3:
                            // Below 1, the floor of log10 is negative. Example: 0.00042 has log10
                            // of about -3.38, which floors to -4, so it is multiplied by 1E+6 and
                            // gives "420 μM". 0.5 floors to -1 and gives "500 mM".
                            return Math.Round(d * 1000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " mM";
                        case -4:
                        case -5:
                        case -6:
                            return Math.Round(d * 1000000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " μM";
                        case -7:
                        case -8:
                        case -9:
                            return Math.Round(d * 1000000000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " nM";
                        case -10:
                        case -11:
                        case -12:
                            return Math.Round(d * 1000000000000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " pM";
                        case -13:
                        case -14:
                        case -15:
                            return Math.Round(d * 1000000000000000, 2).ToString("0.##", CultureInfo.InvariantCulture) + " fM";
                        case -16:
                        case -17:
                        case -18:
                            return Math.Round(d * 1E+18, 2).ToString("0.##", CultureInfo.InvariantCulture) + " aM";

                        case -19:
                        case -20:
                        case -21:
                            return Math.Round(d * 1E+21, 2).ToString("0.##", CultureInfo.InvariantCulture) + " zM";
                        default:
                            // All magnitudes below 1E-21 are scaled by 1E+24, so tiny values round
                            // toward "0 yM"; for example, 1E-30 prints "0 yM".
                            return Math.Round(d * 1E+24, 2).ToString("0.##", CultureInfo.InvariantCulture) + " yM";
                    }
                }
                else
                {
                    return "0";
                }
            }
        }
    }
}
