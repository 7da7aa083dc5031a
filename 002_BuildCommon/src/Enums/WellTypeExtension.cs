/*
 * Maps WellType to its display text and back, treating every value other than DeepwellPlate as a
 * PCR plate, and any string other than the exact deepwell text, including null, as PcrPlate.
 */
namespace Build.Common.Enums
{
    public static class WellTypeExtension
    {
        public static string GetStringFromWellType(this WellType wellType)
        {
            return wellType == WellType.DeepwellPlate ? "96 Deepwell plate" : "96 PCR plate";
        }

        public static WellType GetWellTypeFromString(this string wellTypeString)
        {
            return wellTypeString == "96 Deepwell plate" ? WellType.DeepwellPlate : WellType.PcrPlate;
        }
    }
}
