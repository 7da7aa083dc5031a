/*
 * Turns a device into the list of flow-rate strings offered in the UI. Convert reads the device
 * from the first binding value and passes its syringe-only flag to GetFlowCollection. For a
 * syringe-only device the list holds just that pump's rates as bare numbers. Otherwise it holds a
 * header line for each pump, peristaltic first, followed by that pump's rates prefixed with its
 * short name. ConvertBack throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Build.Common.Device;
using Build.Common.Enums;

namespace Build.Common.Converter
{
    public class ConvertFluidicPumpToFluidicPumpCollection : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast needs the first bound value to be a SwitchSenseDevice; any other type
            // throws InvalidCastException.
            var switchSenseDevice = (SwitchSenseDevice)value[0];
            return GetFlowCollection(switchSenseDevice.IsSupportedOnlySyringePump());
        }

        public static ObservableCollection<string> GetFlowCollection(bool isOnlySyringePumpSupported)
        {
            if (isOnlySyringePumpSupported)
            {
                // In this branch the entries are plain double.ToString output, with no header line
                // and no pump prefix.
                return new ObservableCollection<string>(FluidicPumpExtension.GetAvailableFlowRates(FluidicPump.SyringePump).Select(x=>x.ToString()).ToList());
            }
            var flowCollection = new ObservableCollection<string>();

            // Iterate through all possible FluidicPumps and add sections and their flow rates
            foreach (var fluidicPump in new[] { FluidicPump.PeristalticPump, FluidicPump.SyringePump })
            {
                // A header is the pump's full name followed by a colon, which sets it apart from
                // the rate entries added below it.
                flowCollection.Add(PumpSectionHeader(fluidicPump));
                foreach (var flow in FluidicPumpExtension.GetAvailableFlowRates(fluidicPump))
                {
                    // An entry is the short name, a colon, a space and the rate, so the same rate
                    // offered by both pumps still gives two distinct strings.
                    flowCollection.Add(PumpFlowRateEntry(fluidicPump, flow));
                }
            }

            return flowCollection;
        }

        public static string PumpSectionHeader(FluidicPump fluidicPump)
        {
            return $"{FluidicPumpExtension.GetName(fluidicPump)}:";
        }

        public static string PumpFlowRateEntry(FluidicPump fluidicPump, double flow)
        {
            return $"{FluidicPumpExtension.GetShortName(fluidicPump)}: {flow}";
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
