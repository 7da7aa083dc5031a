/*
 * Two interaction modes; Primary is zero and so the default value.
 */
namespace Build.Common.PropertyClasses.Project
{
    public enum InteractionMode
    {
        Primary,
        Secondary
    }
}
