/*
 * Lists the kinds of files, and the Folder entry, that the program tells apart, numbered from zero
 * in declaration order.
 */
namespace Build.Common.Enums
{
    public enum FileType
    {
        /// <summary>
        /// UnknownFile is zero, so an unset FileType holds this value.
        /// </summary>
        UnknownFile,
        SizingFile,
        ThermalMeltingFile,
        TitrationFile,
        KineticFile,
        KineticSizingFile,
        PassivationFile,
        ChannelFile,
        VentFile,
        WashFile,
        AddAssayFile,
        RegenerationFile,
        Folder,
        KdOnOff,
        Common,
        Water,
        Blank,
        Calibration,
        Sweep,
        AssayManager1D,
        Consistency,
        InitialValue,
        Concentration,
        CaptureParametersProject
    }
}
