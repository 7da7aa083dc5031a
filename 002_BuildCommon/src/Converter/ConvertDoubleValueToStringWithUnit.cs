/*
 * Formats a numeric string from the binding source as a scaled number with an SI prefix and unit,
 * and parses such text back into a plain numeric string. Convert parses the source text and passes
 * the number to ToEngineeringValueNotation and ToEngineeringUnitNotation. Both pick the same group
 * of three decimal exponents, so the scaled number and the prefix always agree. ConvertBack hands
 * the edited text to FromEngineeringToDouble, which strips the prefix and unit and multiplies by
 * the prefix's power of ten. The converter parameter is the unit text in both directions, and "-1"
 * is the shared marker for a value that cannot be shown or parsed.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Common.Converter
{
    /// <summary>
    /// Converts a string representing a value (eventually with an unit) to a value with an engineering unit.
    /// </summary>
    public class ConvertDoubleValueToStringWithUnit : IValueConverter
    {
        #region --------------Implement IValueConverter-----------------

        /// <summary>Converts a value.</summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.The parameter represents the unit string to append to the value string</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unlike ConvertBack, a null source gives the placeholder text instead of an
            // exception.
            if (value == null)
            {
                return "N/A";
            }

            // A missing or non-string parameter gives a null unit, which string concatenation
            // treats as empty, so only the prefix is appended.
            var unit = parameter as string;

            // The source must already be a string; a boxed double is not converted and shows the
            // placeholder.
            if (!(value is string valueString))
            {
                return "N/A";
            }

            // This parse uses the current culture, matching the current-culture ToString that
            // FromEngineeringToDouble writes back.
            if (!double.TryParse(valueString, out double strippedValue))
            {
                return "N/A";
            }

            // -1 is the failure marker from FromEngineeringToDouble, so a source holding exactly
            // -1 is also shown as "N/A".
            if (strippedValue != -1)
            {
                // Worked example with unit "Hz": 4700 gives floor(log10 4700) = 3, so the value
                // becomes 4.7 and the prefix "k", for "4.7kHz".
                return ToEngineeringValueNotation(strippedValue) + ToEngineeringUnitNotation(strippedValue, unit);
            }
            else
            {
                return "N/A";
            }
        }

        /// <summary>Converts a value.</summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// value
        /// or
        /// value
        /// or
        /// value
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null edit throws, whereas Convert tolerates null.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The unit must match the one given to Convert so the same suffix can be stripped from
            // the edited text.
            var unit = parameter as string;

            if (!(value is string engValue))
            {
                throw new ArgumentNullException("value");
            }

            // The result is a string, so the source stays a string; unparsable text becomes "-1",
            // which Convert then shows as "N/A".
            return FromEngineeringToDouble(engValue, unit);
        }
        #endregion

        #region --------------Methods-------------

        /// <summary>
        /// Prefix letters are tested in a fixed order and the first one found anywhere in the text
        /// wins; that branch removes the letter and the unit, parses the rest in the invariant
        /// culture, and scales it. Because the search covers the whole text, a letter inside the
        /// unit itself also takes a branch. Only the "M", "a" and "aDa" tests look at which unit is
        /// in use.
        /// </summary>
        private string FromEngineeringToDouble(string valueString, string unit)
        {
            // With no unit there is nothing to strip, so a character that never appears in the
            // text stands in for it.
            if (string.IsNullOrEmpty(unit))
            {
                unit = "\0";
            }

            // Example with unit "Hz": "4.7kHz" becomes "4.7", parses to 4.7 and returns 4700 as
            // text.
            if (valueString.Contains("k"))
            {
                valueString = valueString.Replace("k", "").Replace(unit, "");
                // Float together with AllowThousands accepts exponents and group separators, so
                // "1,200k" parses to 1200 and returns 1200000.
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e3).ToString() : "-1";
            }

            // With unit "M", a single "M" is the unit alone, so only a doubled "MM" counts as
            // mega. Replacing the unit removes both letters: "5MM" becomes "5" and returns
            // 5000000.
            if (valueString.Contains("MM") && unit == "M")
            {
                valueString = valueString.Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e6).ToString() : "-1";
            }

            // For any other unit, "M" is the mega prefix; with unit "Hz", "2.5MHz" becomes "2.5"
            // and returns 2500000.
            if (valueString.Contains("M") && unit != "M")
            {
                valueString = valueString.Replace("M", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e6).ToString() : "-1";
            }

            if (valueString.Contains("G"))
            {
                valueString = valueString.Replace("G", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e9).ToString() : "-1";
            }

            if (valueString.Contains("T"))
            {
                valueString = valueString.Replace("T", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e12).ToString() : "-1";
            }

            if (valueString.Contains("P"))
            {
                valueString = valueString.Replace("P", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e15).ToString() : "-1";
            }

            if (valueString.Contains("EM"))
            {
                valueString = valueString.Replace("E", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e18).ToString() : "-1";
            }

            if (valueString.Contains("Z"))
            {
                valueString = valueString.Replace("Z", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e21).ToString() : "-1";
            }

            if (valueString.Contains("Y"))
            {
                valueString = valueString.Replace("Y", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e24).ToString() : "-1";
            }

            // The milli test comes after every large prefix, so text that also holds one of those
            // letters is scaled by that prefix instead.
            if (valueString.Contains("m"))
            {
                valueString = valueString.Replace("m", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-3).ToString() : "-1";
            }

            // Three spellings of micro are accepted: two look-alike characters and a plain "u".
            // The second character is the one ToEngineeringUnitNotation writes, so displayed text
            // round-trips.
            if (valueString.Contains("μ"))
            {
                valueString = valueString.Replace("μ", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-6).ToString() : "-1";
            }

            if (valueString.Contains("µ"))
            {
                valueString = valueString.Replace("µ", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-6).ToString() : "-1";
            }

            if (valueString.Contains("u"))
            {
                valueString = valueString.Replace("u", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-6).ToString() : "-1";
            }

            if (valueString.Contains("n"))
            {
                valueString = valueString.Replace("n", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-9).ToString() : "-1";
            }

            if (valueString.Contains("p"))
            {
                valueString = valueString.Replace("p", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-12).ToString() : "-1";
            }

            if (valueString.Contains("f"))
            {
                valueString = valueString.Replace("f", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-15).ToString() : "-1";
            }

            // The "a" test is skipped when the unit contains "a", so a unit such as "Da" is not
            // read as atto; with unit "Da", "3aDa" falls through to the next test.
            if (valueString.Contains("a") && !unit.Contains("a"))
            {
                valueString = valueString.Replace("a", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-18).ToString() : "-1";
            }

            // Removing the whole "aDa" removes prefix and unit at once: "3aDa" becomes "3" and is
            // scaled by 1e-18.
            if (valueString.Contains("aDa") && unit == "Da")
            {
                valueString = valueString.Replace("aDa", "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-18).ToString() : "-1";
            }

            if (valueString.Contains("z"))
            {
                valueString = valueString.Replace("z", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-21).ToString() : "-1";
            }

            if (valueString.Contains("y"))
            {
                valueString = valueString.Replace("y", "").Replace(unit, "");
                return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value) ? (value * 1e-24).ToString() : "-1";
            }

            // No prefix was found, so the unit is removed and the number is used at its own scale:
            // "250Hz" returns "250".
            valueString = valueString.Replace(unit, "");
            return double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double valueWithoutUnit) ? valueWithoutUnit.ToString() : "-1";
        }

        /// <summary>
        /// Picks the prefix from floor(log10 |d|), one prefix per three exponents; the sign of d
        /// plays no part. Its case groups must stay in step with ToEngineeringValueNotation, or the
        /// text would show a scaled number with the wrong prefix.
        /// </summary>
        private string ToEngineeringUnitNotation(double d, string unit)
        {
            var exponant = Math.Log10(Math.Abs(d));
            if (Math.Abs(d) >= 1)
            {
                switch ((int)Math.Floor(exponant))
                {
                    case 0:
                    case 1:
                    case 2:
                        return unit;
                    case 3:
                    case 4:
                    case 5:
                        return "k" + unit;
                    case 6:
                    case 7:
                    case 8:
                        return "M" + unit;
                    case 9:
                    case 10:
                    case 11:
                        return "G" + unit;
                    case 12:
                    case 13:
                    case 14:
                        return "T" + unit;
                    case 15:
                    case 16:
                    case 17:
                        return "P" + unit;
                    case 18:
                    case 19:
                    case 20:
                        return "E" + unit;
                    case 21:
                    case 22:
                    case 23:
                        return "Z" + unit;
                    default:
                        return "Y" + unit;
                }
            }

            // Values below 1 go the other way: 0.25 gives floor(log10 0.25) = -1, so the prefix is
            // milli.
            if (Math.Abs(d) > 0)
            {
                switch ((int)Math.Floor(exponant))
                {
                    case -3:
                    case -2:
                    case -1:
                        return "m" + unit;
                    case -6:
                    case -5:
                    case -4:
                        return "µ" + unit;
                    case -9:
                    case -8:
                    case -7:
                        return "n" + unit;
                    case -12:
                    case -11:
                    case -10:
                        return "p" + unit;
                    case -15:
                    case -14:
                    case -13:
                        return "f" + unit;
                    case -18:
                    case -17:
                    case -16:
                        return "a" + unit;
                    case -21:
                    case -20:
                    case -19:
                        return "z" + unit;
                    // Any exponent below -21 falls here, so very small values all use the smallest
                    // prefix rather than failing.
                    default:
                        return "y" + unit;
                }
            }

            // Zero has no logarithm and fails both range checks, so it gets the bare unit.
            return unit;
        }

        /// <summary>
        /// Divides or multiplies d by the power of ten that matches the prefix chosen for the same
        /// exponent, keeping the sign, and writes it in the invariant culture.
        /// </summary>
        private string ToEngineeringValueNotation(double d)
        {
            var exponant = Math.Log10(Math.Abs(d));
            if (Math.Abs(d) >= 1)
            {
                switch ((int)Math.Floor(exponant))
                {
                    case 0:
                    case 1:
                    case 2:
                        return d.ToString(CultureInfo.InvariantCulture);
                    case 3:
                    case 4:
                    case 5:
                        return (d / 1e3).ToString(CultureInfo.InvariantCulture);
                    case 6:
                    case 7:
                    case 8:
                        return (d / 1e6).ToString(CultureInfo.InvariantCulture);
                    case 9:
                    case 10:
                    case 11:
                        return (d / 1e9).ToString(CultureInfo.InvariantCulture);
                    case 12:
                    case 13:
                    case 14:
                        return (d / 1e12).ToString(CultureInfo.InvariantCulture);
                    case 15:
                    case 16:
                    case 17:
                        return (d / 1e15).ToString(CultureInfo.InvariantCulture);
                    case 18:
                    case 19:
                    case 20:
                        return (d / 1e18).ToString(CultureInfo.InvariantCulture);
                    case 21:
                    case 22:
                    case 23:
                        return (d / 1e21).ToString(CultureInfo.InvariantCulture);
                    // Exponents of 24 and above all land here, so the number shown can run past
                    // three digits, e.g. 5e26 shows as 500.
                    default:
                        return (d / 1e24).ToString(CultureInfo.InvariantCulture);
                }
            }

            if (Math.Abs(d) > 0)
            {
                switch ((int)Math.Floor(exponant))
                {
                    case -3:
                    case -2:
                    case -1:
                        // Worked example: 0.25 times 1e3 gives "250", shown with the milli prefix.
                        return (d * 1e3).ToString(CultureInfo.InvariantCulture);
                    case -6:
                    case -5:
                    case -4:
                        return (d * 1e6).ToString(CultureInfo.InvariantCulture);
                    case -9:
                    case -8:
                    case -7:
                        return (d * 1e9).ToString(CultureInfo.InvariantCulture);
                    case -12:
                    case -11:
                    case -10:
                        return (d * 1e12).ToString(CultureInfo.InvariantCulture);
                    case -15:
                    case -14:
                    case -13:
                        return (d * 1e15).ToString(CultureInfo.InvariantCulture);
                    case -18:
                    case -17:
                    case -16:
                        return (d * 1e18).ToString(CultureInfo.InvariantCulture);
                    case -21:
                    case -20:
                    case -19:
                        return (d * 1e21).ToString(CultureInfo.InvariantCulture);
                    default:
                        return (d * 1e24).ToString(CultureInfo.InvariantCulture);
                }
            }

            // Zero is written as "0", which, with the bare unit, reads as "0Hz" for unit "Hz".
            return "0";
        }
        #endregion
    }
}
