/*
 * Wraps the file and directory calls used by the program behind IFileSystem, so callers can swap
 * in a different implementation. Most methods forward directly to System.IO, while listing,
 * recursion and file-name handling go through the LongPath alias and first turn '/' into '\\'.
 * Name handling splits at the first dot and accepts null, and the recent projects file sits at a
 * fixed path under the user's local application data folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LongPath = Delimon.Win32.IO;

namespace Build.Common.FileAccess
{
    public class FileSystem : IFileSystem
    {
        public string[] DirectoryGetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        public string[] DirectoryGetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }

        public bool FileExists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public FileStream FileCreate(string path)
        {
            // Forward slashes are converted because paths may be written with '/'. The folder is
            // made first, as the recent projects file's folder may not exist yet.
            var correctedPath = path.Replace('/', '\\');
            Directory.CreateDirectory(Path.GetDirectoryName(correctedPath));
            return System.IO.File.Create(correctedPath);
        }

        public bool DirectoryExist(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Walks the tree depth-first and appends to the caller's list, so a folder's own files
        /// come before those of its subfolders, and files already in the list are kept.
        /// </summary>
        public void GetFilesAllDirectories(string path, string searchPattern, ref List<string> listOfFiles)
        {
            var correctedPath = path.Replace('/', '\\');
            // Only the top-level path is normalised here; the subfolder paths returned below are
            // passed on as they are.
            listOfFiles.AddRange(LongPath.Directory.GetFiles(correctedPath, searchPattern));

            var subDirectories = LongPath.Directory.GetDirectories(correctedPath);
            foreach (var directoryInfo in subDirectories)
            {
                GetFilesAllDirectories(directoryInfo, searchPattern, ref listOfFiles);
            }
        }

        public System.DateTime GetLastWriteTime(string filePath)
        {
            return System.IO.File.GetLastWriteTime(filePath);
        }

        public string[] DirectoryGetFilesLongPaths(string path)
        {
            // Takes no search pattern, so every file directly in the folder is returned and
            // subfolders are not searched.
            return LongPath.Directory.GetFiles(path.Replace('/', '\\'));
        }

        public string GetFileNameWithoutExtension(string path)
        {
            if (path == null)
            {
                return null;
            }

            // Splits at the first dot instead of the last, so "run.v2.dbb" gives "run", and a name
            // that starts with a dot gives an empty string.
            return GetFileName(path).Split('.').First();
        }

        public string GetFileName(string path)
        {
            if (path == null)
            {
                return null;
            }

            return LongPath.Path.GetFileName(path.Replace('/', '\\'));
        }

        /// <summary>
        /// Any dot counts as an extension, so "v1.2 notes" is treated as having one and a name that
        /// is null is treated as having none.
        /// </summary>
        public bool HasExtension(string name)
        {
            if (name == null)
            {
                return false;
            }

            return name.Contains('.');
        }

        public string GetTempPath()
        {
            return Path.GetTempPath();
        }

        public string GetRecentProjectsFilePath()
        {
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // The folder below local application data may not exist yet; FileCreate creates it
            // before it writes this file.
            return folderPath + "\\Northwind Labs\\switchBUILD\\recent.txt";
        }

        public string[] ReadAllLines(string fileName)
        {
            return System.IO.File.ReadAllLines(fileName);
        }

        public void WriteAllLines(string fileName, List<string> strings)
        {
            // WriteAllLines replaces any existing file, so the whole list must be passed each
            // time.
            System.IO.File.WriteAllLines(fileName, strings.ToArray());
        }
    }
}
