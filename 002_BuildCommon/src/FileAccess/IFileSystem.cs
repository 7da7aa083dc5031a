/*
 * Declares the file and directory operations that callers use through this interface, so any
 * implementation can stand behind them without changing the callers.
 */
using System.Collections.Generic;
using System.IO;

namespace Build.Common.FileAccess
{
    public interface IFileSystem
    {
        string[] DirectoryGetFiles(string path, string searchPattern, SearchOption searchOption);
        string[] DirectoryGetDirectories(string path);

        string[] DirectoryGetFilesLongPaths(string path);
        string GetFileNameWithoutExtension(string path);
        bool FileExists(string path);

        bool DirectoryExist(string path);

        /// <summary>
        /// Returns nothing; matches come back through the list passed by ref, and that variable
        /// must be assigned before the call.
        /// </summary>
        void GetFilesAllDirectories(string path, string searchPattern, ref List<string> listOfFiles);

        /// <summary>
        /// DateTime is fully qualified because System is not imported here.
        /// </summary>
        System.DateTime GetLastWriteTime(string filePath);
        FileStream FileCreate(string path);

        bool HasExtension(string name);
        string GetTempPath();
        string GetRecentProjectsFilePath();

        string[] ReadAllLines(string fileName);

        void WriteAllLines(string fileName, List<string> strings);
    }
}
