/*
 * Builds two folder paths: a CustomAssays folder under the user's local application data, and a
 * print folder under the temp path supplied by an IFileSystem instance.
 */
namespace Build.Common
{
    using System;
    using FileSystem = Build.Common.FileAccess.FileSystem;
    using IFileSystem = Build.Common.FileAccess.IFileSystem;

    public static class HelperForPaths
    {
        #region Static Fields

        private static readonly IFileSystem FileSystem = new FileSystem();

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     This methodes returns the Path to the Appdata - for Items like custom Structures, Volmes..
        /// </summary>
        public static string GetCustomItemsFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                   + @"\EvteVik\switchBUILD\CustomAssays";
        }

        public static string GetPrintPathTemp()
        {
            // The parts are joined with no separator, so GetTempPath's result must end in one; the
            // path returned ends in a backslash.
            return FileSystem.GetTempPath() + @"switchBuild\Print\";
        }

        #endregion
    }
}
