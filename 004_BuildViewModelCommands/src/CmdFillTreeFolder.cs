/*
 * Turns the XML files of one folder into assays for a tree view. Execute takes the folder path as
 * its parameter and lists the folder's files through the injected file-system abstraction. It
 * converts each file, together with the project, through the tree-fill service. Every non-null
 * result is appended to the collection the caller supplied, so views bound to that collection see
 * the additions.
 */
namespace Build.ViewModel.Commands
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows.Input;
    using Build.Common.FileAccess;
    using Build.Common.PropertyClasses;
    using Build.Common.PropertyClasses.Project;
    using Build.ZipWorker.Interfaces;

    public class CmdFillTreeFolder : ICommand
    {
        private readonly ITreeFill _treeFill;
        private readonly IFileSystem _fileSystem;
        private readonly ObservableCollection<Assay> _treeSource3;
        private readonly ProjectContainer _project;

        public CmdFillTreeFolder(ITreeFill treeFill, IFileSystem fileSystem, ObservableCollection<Assay> treeSource3, ProjectContainer project)
        {
            if (treeFill == null)
            {
                throw new ArgumentNullException("treeFill");
            }
            _treeFill = treeFill;
            _fileSystem = fileSystem;
            _treeSource3 = treeSource3;
            _project = project;
        }

        public void Execute(object parameter)
        {
            var path = parameter as string;
            // Top directory only, so XML files in subfolders are not loaded.
            var projectFiles = _fileSystem.DirectoryGetFiles(path, "*.xml", SearchOption.TopDirectoryOnly);
            foreach (var file in projectFiles)
            {
                var assay = _treeFill.GetTreeItemInfoFromXmlFile(file, _project);

                // A null result means the file gave no assay, so it is skipped and the loop goes
                // on to the next file.
                if (assay != null)
                {
                    _treeSource3.Add(assay);
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            // Any parameter that is not a string, including null, disables the command.
            var path = parameter as string;
            return path != null;
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }
    }
}
