using System.IO;
using System.Linq;
using Build.Common.Enums;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses;
using Build.Common.Trace;
using Build.Common.Xml;
using Build.ZipWorker.Interfaces;

namespace Build.ZipWorker
{
    public class TreeFill : ITreeFill
    {
        private readonly IFileSystem _fileSystem;

        public TreeFill(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public Assay GetTeeItemInfoFromDirectory(string path)
        {
            var treeItem = new Assay
            {
                Name = path.Substring(path.LastIndexOf(@"\")).TrimStart(new[] { '\\' }),
                Type = FileType.Folder,
                Path = path,
            };

            // The "Loading..." child is only a placeholder that makes the folder expandable. It is
            // added only when XML files exist somewhere below.
            if(HasAnyXmlFiles(path))
            {
                treeItem.SubItems.Add(new Assay{Name = "Loading..."});
            }

            return treeItem;
        }

        public Assay GetTreeItemInfoFromXmlFile(string path)
        {
            var treeItem = new Assay();

            return treeItem;
        }

        public FileType GetFileType(string filePath)
        {
            return FileType.Other;
        }

        public string GetFileName(string filePath)
        {
            return "test";
        }


        private bool HasAnyXmlFiles(string path)
        {
            // This searches all subfolders, but Any() stops at the first match.
            var folderInfo = Directory.EnumerateFiles(path, "*.xml", SearchOption.AllDirectories);
            return folderInfo.Any();
        }

    }
}
