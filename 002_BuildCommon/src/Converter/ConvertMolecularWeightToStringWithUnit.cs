/*
 * Shows a molecular weight double as text with a unit and parses edited text back. Both directions
 * go through one static MolecularWeightData instance, which every converter instance and binding
 * shares. Each call writes a property and then reads the other one back, so the two steps must
 * stay adjacent. ValidationRegex exposes the data class's pattern for input validation.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.Common.Converter
{
    public class ConvertMolecularWeightToStringWithUnit : IValueConverter
    {
        public static string ValidationRegex
        {
            get
            {
                // Regex.ToString returns the pattern text the regex was built from.
                return MolecularWeightData.RegexMain.ToString();
            }
        }

        private static readonly MolecularWeightData MolecularWeightData = new MolecularWeightData();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            // The value must be a boxed double; an int or a string throws InvalidCastException.
            MolecularWeightData.MolecularWeight = (double)value;
            return MolecularWeightData.MolecularWeightWithUnit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            var ratioMixingString = (string)value;
            if (ratioMixingString == null) {
                throw new ArgumentNullException("temperatureString");
            }
            // Text that the parse does not take leaves the NaN set first, and the bound weight as
            // it is.
            MolecularWeightData.MolecularWeight = double.NaN;
            MolecularWeightData.MolecularWeightWithUnit = ratioMixingString;
            // Binding.DoNothing is the WPF value that cancels the source update for this call; it
            // is not an error or validation result.
            return double.IsNaN(MolecularWeightData.MolecularWeight) ? Binding.DoNothing : MolecularWeightData.MolecularWeight;
        }
    }
}
