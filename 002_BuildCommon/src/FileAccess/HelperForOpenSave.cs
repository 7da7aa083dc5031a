/*
 * Proposes the next free default project name in a folder by finding the existing "new assay"
 * project files and continuing their numbering. File names are read through IFileSystem, and the
 * trailing number of each is parsed.
 */
using System.Linq;
using System;

namespace Build.Common.FileAccess
{
    public static class HelperForOpenSave
    {
        public static string GetNewProjectName(IFileSystem fileSystem, string defaultPath)
        {
            const string newProjectName = "new assay 1";
            // The "new assay" test runs on the full path while the extension test ignores case, so
            // "New Assay 3.DBB" is skipped but "new assay 3.DBB" is counted.
            var projectNamesList = (from x in fileSystem.DirectoryGetFilesLongPaths(defaultPath) where x.Contains("new assay") && x.EndsWith(".dbb", StringComparison.OrdinalIgnoreCase) select x).ToList();

            if (projectNamesList.Any())
            {
                // Takes the largest number plus one instead of filling gaps, so files numbered 1
                // and 4 give "new assay 5".
                var newIndex = projectNamesList.Select(x => ConvertToInt(x, fileSystem)).Max() + 1;
                return "new assay " + newIndex;
            }

            return newProjectName;
        }

        private static int ConvertToInt(string filePath, IFileSystem fileSystem)
        {
            int index;

            // The last space-separated word of the name before its first dot is parsed, and a
            // failed parse leaves 0, so "new assay copy.dbb" counts as 0 and on its own still
            // leads to "new assay 1".
            Int32.TryParse(fileSystem.GetFileNameWithoutExtension(filePath).Split(' ').Last(), out index);

            return index;
        }

    }
}
