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
        ConformationalChange,
        // The kinetics assay compares these with the sample type ids of
        // DefinedParameters.SampleTypeList, so they carry those ids.
        Ligand = 3,
        Analyte = 5,
        Buffer = 6,
        Capture = 7
    }
}
