/*
 * Holds a fixed registry of four device profiles keyed by SwitchSenseDeviceType. Each profile
 * pairs a display name, a maximum sampling rate, the supported chip types and the supported pumps.
 * Callers either look up a profile by key or pass two flags to the bool overload, which also
 * records the device generation in the static DeviceType. IsDualColor and IsDRX2 read that static
 * field rather than the instance, so their answer reflects the most recent call to the bool
 * overload.
 */
using System.Collections.Generic;
using System.Linq;
using Build.Common.Enums;

namespace Build.Common.Device
{
    public class SwitchSenseDevice
    {
        public string Name;

        public double SamplingRateMaximum;

        public List<ChipName> SupportedChipTypes;

        public List<FluidicPump> SupportedFluicFluidicPumps;

        /// <summary>
        /// Shared by both DRX2 profiles. The profiles hold references to this list rather than
        /// copies, so changing one profile's list changes it for every profile that uses it.
        /// </summary>
        private static List<ChipName> supportAllChipTypes = new List<ChipName>
        {
            ChipName.MPC481,
            ChipName.MPC482,
            ChipName.MPC961,
            ChipName.MPC962,
            ChipName.ENZ541,
            ChipName.ENZ801,
            ChipName.MPC2482,
            ChipName.MPC2962
        };

        /// <summary>
        /// Used by both DRX profiles; it leaves out MPC2482 but keeps MPC2962.
        /// </summary>
        private static List<ChipName> supportAllExceptMpc2ChipTypes = new List<ChipName>
        {
            ChipName.MPC481,
            ChipName.MPC482,
            ChipName.MPC961,
            ChipName.MPC962,
            ChipName.ENZ541,
            ChipName.ENZ801,
            ChipName.MPC2962
        };

        private static List<FluidicPump> onlySyringPump = new List<FluidicPump>{FluidicPump.SyringePump};
        private static List<FluidicPump> bothPumps = new List<FluidicPump>{FluidicPump.SyringePump,FluidicPump.PeristalticPump};

        /// <summary>
        /// Public and static, so all instances share it and any code can write it. It keeps its
        /// default value until the bool overload runs.
        /// </summary>
        public static DeviceType DeviceType;

        private static Dictionary<SwitchSenseDeviceType,SwitchSenseDevice> _deviceList = new Dictionary<SwitchSenseDeviceType, SwitchSenseDevice>
        {
            {SwitchSenseDeviceType.DRXWithSyringePump , new SwitchSenseDevice{Name = "DRX",SamplingRateMaximum = 10,SupportedChipTypes = supportAllExceptMpc2ChipTypes,SupportedFluicFluidicPumps = onlySyringPump}},
            {SwitchSenseDeviceType.DRXWithPeristalticPump , new SwitchSenseDevice{Name = "DRX with Peristaltic Pump",SamplingRateMaximum = 10,SupportedChipTypes = supportAllExceptMpc2ChipTypes,SupportedFluicFluidicPumps = bothPumps}},
            {SwitchSenseDeviceType.DRX2WithSyringePump , new SwitchSenseDevice{Name = "DRX2",SamplingRateMaximum = 5,SupportedChipTypes = supportAllChipTypes,SupportedFluicFluidicPumps = onlySyringPump}},
            {SwitchSenseDeviceType.DRX2WithPeristalticPump , new SwitchSenseDevice{Name = "DRX2 with Peristaltic Pump",SamplingRateMaximum = 5,SupportedChipTypes = supportAllChipTypes,SupportedFluicFluidicPumps = bothPumps}}
        };

        public static SwitchSenseDevice GetSwitchSenseDevice(SwitchSenseDeviceType switchSenseDeviceType)
        {
            // Returns the same registry instance on every call; a key that is not in the
            // dictionary throws KeyNotFoundException.
            return _deviceList[switchSenseDeviceType];
        }

        public bool IsDualColor()
        {
            return DeviceType == DeviceType.DRX2;
        }

        public bool IsDRX2 {  get { return IsDualColor();} }

        public bool IsSupportedOnlySyringePump()
        {

            // An empty pump list also counts as syringe-only, because All returns true when there
            // are no elements.
            return SupportedFluicFluidicPumps.All(x => x != FluidicPump.PeristalticPump);
        }

        public static SwitchSenseDevice GetSwitchSenseDevice(bool isDrx2,bool isOnlySyringePump)
        {
             SwitchSenseDeviceType switchSenseDeviceType;

            // The four branches cover every pair of flags: (false, true) gives DRX with syringe
            // pump, (false, false) gives DRX with peristaltic pump, (true, true) gives DRX2 with
            // syringe pump, and (true, false) gives DRX2 with peristaltic pump.
            if (!isDrx2 & isOnlySyringePump)
            {
                switchSenseDeviceType = SwitchSenseDeviceType.DRXWithSyringePump;
            }
            else if (!isDrx2 && !isOnlySyringePump)
            {
                switchSenseDeviceType = SwitchSenseDeviceType.DRXWithPeristalticPump;
            }
            else if (isDrx2 & isOnlySyringePump)
            {
                switchSenseDeviceType = SwitchSenseDeviceType.DRX2WithSyringePump;
            }
            else 
            {
                switchSenseDeviceType = SwitchSenseDeviceType.DRX2WithPeristalticPump;
            }

            DeviceType = isDrx2 ? DeviceType.DRX2 : DeviceType.DRX;

            return GetSwitchSenseDevice(switchSenseDeviceType);
            }
    }
}
