/*
 * Two pump kinds; SyringePump is zero and so the default value.
 */
namespace Build.Common.Enums
{
    public enum FluidicPump
    {
        SyringePump,
        PeristalticPump
    }
}
