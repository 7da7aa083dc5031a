/*
 * Three measurement modes; DynamicMode is zero and so the default value.
 */
namespace Build.Common.Enums
{
    public enum MeasurementMode
    {
        DynamicMode,
        StaticMode,
        StoppedFlow
    }
}
