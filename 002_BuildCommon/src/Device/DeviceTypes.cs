/*
 * Two enums: one names the device models, the other names each model paired with its pump type.
 */
namespace Build.Common.Device
{
    public enum DeviceType
    {
        DRX,
        DRX2
    }

    public enum SwitchSenseDeviceType
    {
        DRXWithPeristalticPump,
        DRX2WithPeristalticPump,
        DRXWithSyringePump,
        DRX2WithSyringePump
    }
}
