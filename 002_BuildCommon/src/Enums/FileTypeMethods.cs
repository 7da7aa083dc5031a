/*
 * Turns a stored file type name back into its FileType value by an exact, case-sensitive match
 * against the thirteen names in the switch.
 */
namespace Build.Common.Enums
{
    public static class FileTypeMethods
    {
        public static FileType ConvertStringToFileType(string fileTypeString)
        {
            switch (fileTypeString)
            {
                case "UnknownFile":
                    return FileType.UnknownFile;
                case "KineticFile":
                    return FileType.KineticFile;
                case "KineticSizingFile":
                    return FileType.KineticSizingFile;
                case "SizingFile":
                    return FileType.SizingFile;
                case "ThermalMeltingFile":
                    return FileType.ThermalMeltingFile;
                case "TitrationFile":
                    return FileType.TitrationFile;
                case "PassivationFile":
                    return FileType.PassivationFile;
                case "ChannelFile":
                    return FileType.ChannelFile;
                case "VentFile":
                    return FileType.VentFile;
                case "WashFile":
                    return FileType.WashFile;
                case "AddAssayFile":
                    return FileType.AddAssayFile;
                case "RegenerationFile":
                    return FileType.RegenerationFile;
                case "Common":
                    return FileType.Common;
                // Any other text, including null, an empty string or a name that differs only in
                // case, falls back to UnknownFile instead of throwing, so a misspelled name cannot
                // be told apart from a stored UnknownFile.
                default:
                    return FileType.UnknownFile;
            }
        }
    }
}
