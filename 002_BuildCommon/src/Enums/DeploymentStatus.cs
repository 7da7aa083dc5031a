/*
 * Three deployment stages; Development is zero and so the default value.
 */
namespace Build.Common.Enums
{
    public enum DeploymentStatus
    {
        Development,
        Stable,
        QualityControlled
    }
}
