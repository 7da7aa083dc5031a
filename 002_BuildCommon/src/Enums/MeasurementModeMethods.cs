/*
 * Converts MeasurementMode values to the labels shown in the user interface and back again. Only
 * "Dynamic Mode" and "Static Mode" are recognised in either direction.
 */
namespace Build.Common.Enums
{
    public static class MeasurementModeMethods
    {
        public static string ToUiString(this MeasurementMode measurementMode)
        {
            switch (measurementMode)
            {
                case MeasurementMode.DynamicMode:
                    return "Dynamic Mode";
                case MeasurementMode.StaticMode:
                    return "Static Mode";
                default:
                    // Any other mode yields an empty string, and passing that string back through
                    // UiStringToMeasurementMode gives StaticMode.
                    return "";
            }
        }
        public static MeasurementMode UiStringToMeasurementMode(string measurementMode)
        {
            switch (measurementMode)
            {
                case "Static Mode":
                    return MeasurementMode.StaticMode;
                case "Dynamic Mode":
                    return MeasurementMode.DynamicMode;
                default:
                    // Unknown, empty or null labels fall back to StaticMode, so this conversion
                    // never fails.
                    return MeasurementMode.StaticMode;
            }
        }
    }
}
