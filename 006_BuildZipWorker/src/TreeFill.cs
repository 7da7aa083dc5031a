using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Build.Common.Enums;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.ZipWorker.Interfaces;

namespace Build.ZipWorker
{
    public class TreeFill : ITreeFill
    {
        private readonly IFileSystem _fileSystem;
        private readonly Func<string, ProjectContainer, Assay> _readAssay;

        /// <summary>
        /// readAssay reads a whole saved assay file (the XML reader, which this project cannot
        /// reference); without it a tree item holds only the name and type read from the file.
        /// </summary>
        public TreeFill(IFileSystem fileSystem, Func<string, ProjectContainer, Assay> readAssay = null)
        {
            _fileSystem = fileSystem;
            _readAssay = readAssay;
        }

        public Assay GetTeeItemInfoFromDirectory(string path)
        {
            var treeItem = new Assay
            {
                Name = Path.GetFileName(path),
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

        /// <summary>
        /// Returns null for a file that is not a saved assay, so the tree leaves it out.
        /// </summary>
        public Assay GetTreeItemInfoFromXmlFile(string path, ProjectContainer project = null)
        {
            Assay treeItem;
            if (_readAssay != null)
            {
                // A file of another root element, or one that is no well-formed XML, holds no
                // saved assay.
                try
                {
                    treeItem = _readAssay(path, project);
                }
                catch (KeyNotFoundException)
                {
                    return null;
                }
                catch (XmlException)
                {
                    return null;
                }
            }
            else
            {
                var name = GetFileName(path);
                if (name == null)
                {
                    return null;
                }
                treeItem = new Assay
                {
                    Name = name,
                    Type = GetFileType(path),
                    Project = project,
                };
            }

            if (treeItem != null)
            {
                treeItem.Path = path;
            }
            return treeItem;
        }

        /// <summary>
        /// The type written in the file; UnknownFile when it is missing or not a FileType.
        /// </summary>
        public FileType GetFileType(string filePath)
        {
            FileType type;
            var typeElement = ReadAssayElement(filePath, "Type");
            if (typeElement != null && Enum.TryParse(typeElement, out type))
            {
                return type;
            }
            return FileType.UnknownFile;
        }

        /// <summary>
        /// The assay name written in the file; null when the file holds no assay.
        /// </summary>
        public string GetFileName(string filePath)
        {
            return ReadAssayElement(filePath, "Name");
        }

        private string ReadAssayElement(string filePath, string elementName)
        {
            // A saved assay file holds the assay element as its root, with the Name and Type
            // elements (XmlConstants.Name and XmlConstants.Type of the XML worker) beneath it.
            try
            {
                var element = XDocument.Load(filePath).Root.Element(elementName);
                return element == null ? null : element.Value;
            }
            catch (XmlException)
            {
                return null;
            }
        }


        private bool HasAnyXmlFiles(string path)
        {
            // This searches all subfolders, but Any() stops at the first match.
            var folderInfo = Directory.EnumerateFiles(path, "*.xml", SearchOption.AllDirectories);
            return folderInfo.Any();
        }

    }
}
