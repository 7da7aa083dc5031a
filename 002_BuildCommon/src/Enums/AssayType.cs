namespace Build.Common.Enums
{
    /// <summary>
    /// Values carry no explicit numbers, so each member's integer is its position; inserting or
    /// reordering changes any stored or cast values.
    /// </summary>
    public enum AssayType
    {
        Kinetics,
        Titration,
        Sizing,
        Melting,
        PolymeraseActivity,
        ConformationalChange
    }
}
