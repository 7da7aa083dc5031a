/*
 * Handles project archives and version strings. Open copies the first XML entry of a zip into
 * memory, and CreateNew writes a project's XML stream into a new zip. Static helpers compare and
 * classify dotted four-part version strings by their numeric parts. The instance members keep a
 * recent-projects list file through the injected file system: paths are added at the front, and
 * missing files are pruned and the list saved back each time it is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses.Project;
using Ionic.Zip;

namespace Build.ZipWorker
{
    public class DbsWorker
    {
        private IFileSystem _fileSystem;

        public DbsWorker(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public static bool VersionNewerOrEqualTo(string versionToBeTested, string currentSoftwareVersion)
        {
            if (versionToBeTested == null)
            {
                return false;
            }

            string[] baseVersion = versionToBeTested.Split('.');
            if (Convert.ToInt16(baseVersion[2]) > 3)
            {
                throw new InvalidOperationException("Version not supported");
            }
            string[] currentSoftwareInformation = currentSoftwareVersion.Split('.');

            if (Convert.ToInt16(baseVersion[0]) > Convert.ToInt16(currentSoftwareInformation[0]))
            {
                return true;
            }
            if (Convert.ToInt16(baseVersion[0]) == Convert.ToInt16(currentSoftwareInformation[0]))
            {
                if (Convert.ToInt16(baseVersion[1]) > Convert.ToInt16(currentSoftwareInformation[1]))
                {
                    return true;
                }
                if (Convert.ToInt16(baseVersion[1]) == Convert.ToInt16(currentSoftwareInformation[1]) &&
                    Convert.ToInt16(baseVersion[3]) >= Convert.ToInt16(currentSoftwareInformation[3]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the archive and copies only the first entry whose name ends in "xml" into a new
        /// MemoryStream; with no such entry the stream comes back empty. The position is left after
        /// the extracted bytes, so a reader must seek to the start first.
        /// </summary>
        public static MemoryStream Open(string projectFilePath)
        {
            if (!(File.Exists(projectFilePath)))
            {
                throw new InvalidOperationException(string.Format("File:\n{0}\ndoesn't exist !", projectFilePath));
            }
            MemoryStream projectStream = new MemoryStream();
            // The ZipFile returned by Read is disposed once the loop ends, so the archive is closed
            // before returning.
            using (ZipFile archiveZip = ZipFile.Read(projectFilePath))
            {
                foreach (ZipEntry entry in archiveZip)
                {
                    if (entry.FileName.EndsWith("xml"))
                    {
                        entry.Extract(projectStream);
                        break;
                    }
                }
            }
            return projectStream;
        }


        public static bool IsDevelopmentVersion(string versionToBeTested)
        {
            if (versionToBeTested == null)
            {
                return false;
            }

            string[] checkedVersion = versionToBeTested.Split('.');
            if (checkedVersion.Count() != 4)
            {
                return false;
            }

            if (Convert.ToInt16(checkedVersion[2]) > 1)
            {
                return false;
            }
            if (Convert.ToInt16(checkedVersion[2]) == 1)
            {
                return true;
            }
            return false;
        }

        public static bool IsDevelopmentOrTestingVersion(string versionToBeTested)
        {

            if (versionToBeTested == null)
            {
                return false;
            }

            string[] checkedVersion = versionToBeTested.Split('.');
            if (checkedVersion.Count() != 4)
            {
                return false;
            }

            if (Convert.ToInt16(checkedVersion[2]) > 0)
            {
                return true;
            }
            return false;

        }

        public static bool VersionNewerThan(string versionToBeTested, string currentSoftwareVersion)
        {
            if (versionToBeTested == null)
            {
                return false;
            }
            if (currentSoftwareVersion == null)
            {
                return false;
            }
            string[] checkedVersion = versionToBeTested.Split('.');
            if (Convert.ToInt16(checkedVersion[2]) > 1)
            {
                return false;
            }

            string[] currentSoftwareInformation = currentSoftwareVersion.Split('.');

            //Новая версия старшая
            if (Convert.ToInt16(checkedVersion[0]) > Convert.ToInt16(currentSoftwareInformation[0]))
            {
                return true;
            }            
            //Новая версия равна старшей
            if (Convert.ToInt16(checkedVersion[0]) == Convert.ToInt16(currentSoftwareInformation[0]))
            {
                //Новая версия младшая больше
                
                if (Convert.ToInt16(checkedVersion[1]) > Convert.ToInt16(currentSoftwareInformation[1]))
                {
                    return true;
                }                
                //Новая версия равна но ревизия больше
                if (Convert.ToInt16(checkedVersion[1]) == Convert.ToInt16(currentSoftwareInformation[1]) &&
                    Convert.ToInt16(checkedVersion[3]) > Convert.ToInt16(currentSoftwareInformation[3]))
                {
                    return true;
                }
            }
            return false;
        }   
     
        /// <summary>
        /// Builds a fresh archive holding only the project XML; it is disposed only after
        /// AddXmlToZip has saved it to zipSavingPath.
        /// </summary>
        public static void CreateNew(string zipSavingPath, MemoryStream projectXmlStream, ProjectContainer project)
        {
            using (ZipFile archiveZip = new ZipFile())
            {
                AddXmlToZip(zipSavingPath, projectXmlStream, project, archiveZip);
            }
        }   
     
        private static void AddXmlToZip(string zipSavingPath, MemoryStream projectXmlStream, ProjectContainer project, ZipFile archiveZip)
        {
            // The entry reads the stream from its current position when the archive is saved, so
            // rewinding here puts the whole XML in, including a stream just returned by Open.
            projectXmlStream.Seek(0, SeekOrigin.Begin);             
            archiveZip.AddEntry(string.Format("{0}.xml", project.ProjectName), projectXmlStream);

            archiveZip.Save(zipSavingPath);
        }

        /// <summary>
        /// Returns at most 10 paths; an absent list file gives an empty list and is not created.
        /// </summary>
        public List<string> GetRecentDbsFiles()
        {

            string recentProjectsFile = _fileSystem.GetRecentProjectsFilePath();
            //Проверка наличия файла
            if (!(_fileSystem.FileExists(recentProjectsFile)))
            {
                return new List<string>();
            }

            //Считывание данных с файла и удаление несуществующих файлов проектов из списка
            List<string> wholeRecentProjects = _fileSystem.ReadAllLines(recentProjectsFile).ToList();
            // Every listed path is checked on disk, and the pruned list is saved so stale entries
            // do not come back.
            wholeRecentProjects.RemoveAll(x => !_fileSystem.FileExists(x));
            _fileSystem.WriteAllLines(recentProjectsFile, wholeRecentProjects);
            // The list is newest first because WritePathToRecentProjectsFile inserts at index 0,
            // so Take(10) keeps the most recent.
            return wholeRecentProjects.Take(10).ToList();
        }

        /// <summary>
        /// Does the same pruning and rewrite as GetRecentDbsFiles, but returns every remaining path
        /// instead of the first 10.
        /// </summary>
        public List<string> GetDbsFiles()
        {

            string recentProjectsFile = _fileSystem.GetRecentProjectsFilePath();
            //Проверка наличия файла
            if (!(_fileSystem.FileExists(recentProjectsFile)))
            {
                return new List<string>();
            }

            //Считывание данных с файла и удаление несуществующих файлов проектов из списка
            List<string> wholeRecentProjects = _fileSystem.ReadAllLines(recentProjectsFile).ToList();
            wholeRecentProjects.RemoveAll(x => !_fileSystem.FileExists(x));
            _fileSystem.WriteAllLines(recentProjectsFile, wholeRecentProjects);
            return wholeRecentProjects.ToList();
        }
             

        /// <summary>
        /// Moves or adds newFilePath to the top and keeps at most 1000 lines, oldest dropped from
        /// the end, creating the list file first if absent.
        /// </summary>
        public void WritePathToRecentProjectsFile(string newFilePath)
        {
            string recentProjectsFile = _fileSystem.GetRecentProjectsFilePath();
            //Создание файла если его не существует
            if (!(_fileSystem.FileExists(recentProjectsFile)))
            {
                // The returned handle is closed at once so the new file is not held open while it
                // is read and rewritten below.
                _fileSystem.FileCreate(recentProjectsFile).Close();
            }

            //Добавление в начало файла указанного пути к проекту
            List<string> wholeRecentProjects = _fileSystem.ReadAllLines(recentProjectsFile).ToList();
            //Сначала избавились от того же пути если такой есть а потом вставили
            wholeRecentProjects.RemoveAll(x => x == newFilePath);
            // Duplicates match by exact string, so the same path in other casing stays as a second
            // entry. Example: list [B, A, C] with A gives [A, B, C].
            wholeRecentProjects.Insert(0, newFilePath);
            wholeRecentProjects = wholeRecentProjects.Take(1000).ToList();
            _fileSystem.WriteAllLines(recentProjectsFile, wholeRecentProjects);
        }          
    }
}
