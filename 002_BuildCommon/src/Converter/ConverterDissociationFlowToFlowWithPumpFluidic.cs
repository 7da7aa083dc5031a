/*
 * Converts a flow value, a fluidic pump and an editing flag into display text for a WPF
 * multi-binding, and parses such text back into a flow and a pump. Convert shows only the flow
 * while editing and puts the pump's short name in front otherwise. ConvertBack runs the shared
 * regex over the typed text, sends the flow to the first source and the pump to the second when a
 * name is present, and never writes the editing flag.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using Build.Common.Enums;

namespace Build.Common.Converter
{
    public class ConverterDissociationFlowToFlowWithPumpFluidic : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any input the binding has not yet set yields null, before the casts below could
            // throw on it.
            if (value.Any(x => x == DependencyProperty.UnsetValue))
            {
                return null;
            }

            var flow = (double) value[0];
            // A second value that is not a pump falls back to the enum's zero value.
            var pump = value[1] is FluidicPump @enum ? @enum : default(FluidicPump);
            var editing = (bool) value[2];

            // Example: flow 12 gives "12" while editing, and otherwise the pump's short name, a
            // colon, a space and "12".
            return editing ? $"{flow}" : $"{pump.GetShortName()}: {flow}";
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return new object[] {Binding.DoNothing, Binding.DoNothing, Binding.DoNothing};
            }

            // IsMatch is not anchored, so any text containing a digit passes; text with no digit
            // leaves every source unchanged.
            if (!PumpFlowStringRegex.IsMatch((string) value))
            {
                return new object[] {Binding.DoNothing, Binding.DoNothing, Binding.DoNothing};
            }

            return new object[]
                {ExtractFlowFromPumpFlowString((string) value), ExtractPumpFromPumpFlowString((string) value) ?? (object) Binding.DoNothing, Binding.DoNothing};
        }

        /// <summary>
        /// The upper-case prefix and its colon are optional, so "AB: 15", "AB:15" and "15" all
        /// match; the flow group takes whole digits only, so "1.5" yields flow 1.
        /// </summary>
        private static readonly Regex PumpFlowStringRegex =
            new Regex(@"((?<fluidicPumpShortName>[A-Z]+):\s?)?(?<flow>\d+)");

        private static double ExtractFlowFromPumpFlowString(string pumpFlowString)
        {
            // ConvertBack calls this only on text that matches, so the flow group holds digits.
            return System.Convert.ToDouble(PumpFlowStringRegex.Match(pumpFlowString).Groups["flow"].Value);
        }

        private static FluidicPump? ExtractPumpFromPumpFlowString(string pumpFlowString)
        {
            // An empty group means the text had no prefix, and the null result makes ConvertBack
            // leave the pump source as it is.
            string match = PumpFlowStringRegex.Match(pumpFlowString).Groups["fluidicPumpShortName"].Value;
            if (match == string.Empty)
            {
                return null;
            }

            return match.GetFluidicPumpFromShortName();
        }
    }
}
