/*
 * Exercises DbsWorker's project archives, recent-projects list and version comparisons, together
 * with the folder side of TreeFill. Projects are written to .dbb archives from an XML stream and
 * opened back as a stream; recent paths are kept in a file found under XDG_DATA_HOME; version
 * strings are compared part by part. The class belongs to the LocalApplicationData collection, so
 * xUnit never runs it alongside other classes in that collection, which matters because one test
 * swaps an environment variable for the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using Build.Common.Enums;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses.Project;
using Build.ZipWorker;
using Xunit;

namespace Build.Tests
{
    [Collection("LocalApplicationData")]
    public class ZipWorkerTests
    {
        // ProjectContainer's constructor makes collections of assay types whose fields are WPF types,
        // which Mono cannot load; the zip worker and the tree read nothing but the name.
        private static ProjectContainer ProjectWithoutCollections()
        {
            // GetUninitializedObject allocates the object without running any constructor, so
            // every field starts at its default and callers set only ProjectName.
            return (ProjectContainer)FormatterServices.GetUninitializedObject(typeof(ProjectContainer));
        }

        [Fact]
        public void ProjectWrittenToDbbOpensWithTheSameXml()
        {
            var folder = TestFolders.NewEmptyFolder();
            var projectPath = Path.Combine(folder, "first.dbb");
            var project = ProjectWithoutCollections();
            project.ProjectName = "first";
            // The note holds non-ASCII characters, so the test also proves the bytes come back as
            // unchanged UTF-8; the XML declaration must come back too.
            var xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project><ProjectName>first</ProjectName><Note>µl ä</Note></Project>";
            var written = new MemoryStream();
            var bytes = Encoding.UTF8.GetBytes(xml);
            // The stream is not rewound after writing; its position is at the end when CreateNew
            // receives it.
            written.Write(bytes, 0, bytes.Length);

            DbsWorker.CreateNew(projectPath, written, project);
            var opened = DbsWorker.Open(projectPath);

            // Rewound before reading, so the test does not depend on where Open leaves the
            // stream's position.
            opened.Seek(0, SeekOrigin.Begin);
            Assert.Equal(xml, new StreamReader(opened, Encoding.UTF8).ReadToEnd());
            // Opening a path that does not exist throws InvalidOperationException instead of
            // returning a stream.
            Assert.Throws<InvalidOperationException>(() => DbsWorker.Open(Path.Combine(folder, "missing.dbb")));
        }

        [Fact]
        public void OpeningAProjectLeavesItsDbbFreeForTheNextSave()
        {
            var folder = TestFolders.NewEmptyFolder();
            var projectPath = Path.Combine(folder, "open.dbb");
            var project = ProjectWithoutCollections();
            project.ProjectName = "open";
            var bytes = Encoding.UTF8.GetBytes("<Project><ProjectName>open</ProjectName></Project>");
            // Unlike the first test, this stream starts at position 0.
            DbsWorker.CreateNew(projectPath, new MemoryStream(bytes), project);

            // The returned stream is never disposed, so the check below passes only if Open has
            // already released the archive itself.
            DbsWorker.Open(projectPath);

            // Nothing may still hold the archive once the project is read.
            using (new FileStream(projectPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        [Fact]
        public void RecentProjectsDropMissingPathsAndListAtMostTen()
        {
            var dataFolder = TestFolders.NewEmptyFolder();
            var projectFolder = TestFolders.NewEmptyFolder();
            // Kept so the finally block can restore it, even when it was unset and is null.
            var oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // The recent projects file is looked up under XDG_DATA_HOME, so pointing it at an
            // empty folder makes the list start empty.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
            try
            {
                var dbsWorker = new DbsWorker(new FileSystem());
                Assert.Empty(dbsWorker.GetRecentDbsFiles());

                var paths = Enumerable.Range(1, 12).Select(i => Path.Combine(projectFolder, "p" + i + ".dbb")).ToList();
                foreach (var path in paths)
                {
                    // Each project file must exist, because paths that no longer exist are dropped
                    // from the recent list.
                    File.WriteAllText(path, "");
                    dbsWorker.WritePathToRecentProjectsFile(path);
                }
                // Writing a listed path again moves it to the front instead of listing it twice.
                dbsWorker.WritePathToRecentProjectsFile(paths[0]);
                // Newest first, the list now reads p1, p12, p11 … p2; deleting p12 leaves eleven
                // live paths.
                File.Delete(paths[11]);

                var recent = dbsWorker.GetRecentDbsFiles();
                // Of the eleven live paths only the first ten are listed: p1, then p11 (paths[10])
                // down to p3.
                Assert.Equal(10, recent.Count);
                Assert.Equal(paths[0], recent[0]);
                Assert.Equal(paths[10], recent[1]);
                Assert.DoesNotContain(paths[11], recent);

                // GetDbsFiles returns all eleven live paths, so the cap of ten applies only to the
                // recent list.
                var all = dbsWorker.GetDbsFiles();
                Assert.Equal(11, all.Count);
                // The file itself ends with eleven lines: p1 appears once, and the deleted p12 no
                // longer stays in it.
                Assert.Equal(11, File.ReadAllLines(new FileSystem().GetRecentProjectsFilePath()).Length);
            }
            finally
            {
                // Restored even when an assertion fails, since environment variables are shared by
                // the whole process.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            }
        }

        [Theory]
        [InlineData(null, "1.2.0.5", false)]
        [InlineData("2.0.0.0", "1.9.0.9", true)]
        [InlineData("1.3.0.0", "1.2.0.9", true)]
        [InlineData("1.2.0.5", "1.2.0.5", true)]
        [InlineData("1.2.0.4", "1.2.0.5", false)]
        public void VersionNewerOrEqualToComparesMajorMinorThenRevision(string tested, string current, bool expected)
        {
            Assert.Equal(expected, DbsWorker.VersionNewerOrEqualTo(tested, current));
        }

        [Fact]
        public void VersionNewerOrEqualToRefusesAThirdPartAboveThree()
        {
            // The third part is checked even though the major parts, 1 against 2, would settle the
            // comparison alone.
            Assert.Throws<InvalidOperationException>(() => DbsWorker.VersionNewerOrEqualTo("1.0.4.0", "2.0.0.0"));
        }

        [Theory]
        [InlineData(null, "1.2.0.5", false)]
        [InlineData("1.2.0.5", null, false)]
        [InlineData("9.0.2.0", "1.0.0.0", false)]
        [InlineData("2.0.0.0", "1.9.0.9", true)]
        [InlineData("1.3.0.0", "1.2.0.9", true)]
        [InlineData("1.2.1.6", "1.2.0.5", true)]
        [InlineData("1.2.0.5", "1.2.0.5", false)]
        public void VersionNewerThanIsStrictAndSkipsTestingVersions(string tested, string current, bool expected)
        {
            Assert.Equal(expected, DbsWorker.VersionNewerThan(tested, current));
        }

        /// <summary>
        /// Only a four-part version whose third part is 1 counts; null, three parts, or a third
        /// part of 0 or 2 give false.
        /// </summary>
        [Theory]
        [InlineData(null, false)]
        [InlineData("1.2.1", false)]
        [InlineData("1.2.0.3", false)]
        [InlineData("1.2.1.3", true)]
        [InlineData("1.2.2.3", false)]
        public void IsDevelopmentVersionWhenTheThirdPartIsOne(string version, bool expected)
        {
            Assert.Equal(expected, DbsWorker.IsDevelopmentVersion(version));
        }

        [Fact]
        public void FolderWithoutAssayFilesGivesAnEmptyTreeItem()
        {
            var folder = TestFolders.NewEmptyFolder();
            var fileSystem = new FileSystem();
            // Built here with only the file system and no reader delegate.
            var treeFill = new TreeFill(fileSystem);

            var folderItem = treeFill.GetTeeItemInfoFromDirectory(folder);

            // The folder item takes its name from the folder's last path segment.
            Assert.Equal(Path.GetFileName(folder), folderItem.Name);
            Assert.Equal(FileType.Folder, folderItem.Type);
            Assert.Empty(folderItem.SubItems);
        }

        [Fact]
        public void SavedAssayFileShowsInTheTreeUnderItsName()
        {
            var folder = TestFolders.NewEmptyFolder();
            var assayFile = Path.Combine(folder, "saved.xml");
            // Laid out as the assay writer saves a single assay: the assay element as root.
            new XDocument(new XElement("KineticSizingAssay",
                new XElement("Name", "My kinetics"),
                new XElement("Type", FileType.KineticSizingFile))).Save(assayFile);
            File.WriteAllText(Path.Combine(folder, "settings.xml"), "<Settings><Value>1</Value></Settings>");
            // settings.xml is valid XML that is not an assay; broken.xml is a lone opening tag
            // that cannot be parsed.
            File.WriteAllText(Path.Combine(folder, "broken.xml"), "<Name>");
            var project = ProjectWithoutCollections();
            var fileSystem = new FileSystem();

            var folderItem = new TreeFill(fileSystem).GetTeeItemInfoFromDirectory(folder);
            // With files present, the folder item holds one placeholder child named "Loading..."
            // rather than its files; an empty folder gets no children at all.
            Assert.Equal("Loading...", folderItem.SubItems.Single().Name);

            // As the folder command fills the custom assays tree: files that are no assay are left out.
            var treeItems = fileSystem.DirectoryGetFiles(folder, "*.xml", SearchOption.TopDirectoryOnly)
                .Select(file => new TreeFill(fileSystem).GetTreeItemInfoFromXmlFile(file, project))
                .Where(assay => assay != null).ToList();
            var treeItem = Assert.Single(treeItems);
            Assert.Equal("My kinetics", treeItem.Name);
            Assert.Equal(FileType.KineticSizingFile, treeItem.Type);
            Assert.Equal(assayFile, treeItem.Path);
            // Same rather than Equal: the item keeps the very project object it was given, not a
            // copy.
            Assert.Same(project, treeItem.Project);
        }
    }
}
