/*
 * Lazily fills one tree node's children the first time it is expanded. Execute acts only while the
 * node's sole child is the "Loading..." placeholder. It clears that child, then adds one child for
 * each subdirectory that holds an .xml file at any depth, and one for each .xml file directly in
 * the node's folder. IFileSystem supplies the listings, and ITreeFill builds each child from its
 * path.
 */
using System;
using System.Windows.Input;
using System.IO;
using System.Linq;
using Build.Common.FileAccess;
using Build.ViewModel;
using Build.ZipWorker.Interfaces;
using Build.Common.PropertyClasses;
using Build.Common.Enums;

namespace Analyzer.ViewModel.Commands
{
    public class CmdFillTreeFolder : ICommand
    {
        private readonly ITreeFill _treeFill;
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// treeFill is checked for null, while fileSystem is stored as given.
        /// </summary>
        public CmdFillTreeFolder(ITreeFill treeFill, IFileSystem fileSystem)
        {
            if (treeFill == null)
                throw new ArgumentNullException("treeFill");

            _treeFill = treeFill;
            _fileSystem = fileSystem;
        }

        #region Implementation of ICommand

        public void Execute(object parameter)
        {
            string[] directories;
            string[] files;
            Assay treeItem;

            Assay dataObject = parameter as Assay;

            // The placeholder test makes expansion happen once: after the first run the single
            // "Loading..." child is gone, so later calls change nothing.
            if (dataObject.SubItems.Count == 1 && dataObject.SubItems[0].Name == "Loading...")
            {
                dataObject.SubItems.Clear();

                if (dataObject.Type == FileType.Directory)
                {
                    directories = _fileSystem.DirectoryGetDirectories(dataObject.Path);

                    foreach (var fileDir in directories)
                    {
                        // A subdirectory is listed only if some file name anywhere beneath it ends
                        // with ".xml", and this EndsWith comparison is case-sensitive.
                        if (_fileSystem.DirectoryGetFiles(fileDir, "*.*", SearchOption.AllDirectories)
                            .Count(file => file.EndsWith(".xml")) > 0)
                        {
                            treeItem = _treeFill.GetTeeItemInfoFromDirectory(fileDir);

                            dataObject.SubItems.Add(treeItem);
                        }
                    }

                    files = _fileSystem.DirectoryGetFiles(dataObject.Path, "*.xml", SearchOption.TopDirectoryOnly);

                    foreach (var file in files)
                    {
                        treeItem = _treeFill.GetTreeItemInfoFromXmlFile(file);

                        dataObject.SubItems.Add(treeItem);
                    }
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            Assay dataObject = parameter as Assay;

            return dataObject != null;
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion
    }
}
