/*
 * Two plate kinds; PcrPlate is zero and so the default value.
 */
namespace Build.Common.Enums
{
    public enum WellType
    {
        PcrPlate,
        DeepwellPlate
    }
}
