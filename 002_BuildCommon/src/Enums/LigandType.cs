/*
 * Three ligand roles; Control is zero and so the default value.
 */
namespace Build.Common.Enums
{
    public enum LigandType
    {
        Control,
        Target,
        ControlTarget
    }
}
