/*
 * Seven buffer kinds; X40 is zero and so the default value.
 */
namespace Build.Common.PropertyClasses.Project
{
    public enum BufferType
    {
        X40,
        X140,
        Custom,
        ThiolBased,
        BufferA,
        BufferB,
        Azide
    }
}
