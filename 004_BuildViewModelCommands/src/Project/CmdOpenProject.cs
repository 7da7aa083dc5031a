using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Build.Common.Messaging;
using Build.Common.PropertyClasses.Project;
using Build.XMLWorker.Reader;
using Build.ZipWorker;
using Microsoft.Win32;

namespace Build.ViewModel.Commands.Project
{
    /// <summary>
    /// Opens a project (.dbb): the path given, or the one picked in a file dialog when none is
    /// given. The project is read from the archive's XML, added to the loaded projects, selected,
    /// written to the recent projects and shown on the project screen.
    /// </summary>
    public class CmdOpenProject : ICommand
    {
        private readonly ProjectContainer _projectSelection;
        private readonly DbsWorker _dbsWorker;

        public CmdOpenProject(ProjectContainer projectSelection, DbsWorker dbsWorker)
        {
            _projectSelection = projectSelection;
            _dbsWorker = dbsWorker;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var path = parameter as string;
            if (string.IsNullOrEmpty(path))
            {
                var dlg = new OpenFileDialog
                {
                    DefaultExt = ".dbb",
                    Filter = "Projects|*.dbb",
                    InitialDirectory = MainViewModel.VMSettings.FileSaveOptions.SavingFolder
                };
                // Cancelling the dialog opens nothing.
                if (dlg.ShowDialog() != true)
                    return;
                path = dlg.FileName;
            }

            ProjectContainer project;
            try
            {
                // Open leaves the stream at its end, so it is rewound before reading.
                using (MemoryStream projectStream = DbsWorker.Open(path))
                {
                    projectStream.Seek(0, SeekOrigin.Begin);
                    project = XMLReader.GetProjectFromXElement(XElement.Load(projectStream));
                }
            }
            catch (Exception exception)
            {
                // A missing or unreadable file is reported and the loaded projects stay as they
                // are.
                MessageHandling.SystemMessage = exception.Message;
                return;
            }

            project.ProjectName = Path.GetFileNameWithoutExtension(path);
            project.IsProjectSaved = true;
            MainViewModel.VMSettings.FileSaveOptions.ProjectPath = Path.GetDirectoryName(path);
            MainViewModel.VMProject.UnDoObject.Clear();
            MainViewModel.VMProject.LoadedProjects.Add(project);
            MainViewModel.VMProject.ProjectSelection = project;
            if (project.AssayCollection.Any())
            {
                project.SelectedAssay = project.AssayCollection.First();
            }
            // An automatic kinetic sizing's plots are computed, not saved, and Save and Next fill
            // its vials from them: they are made again as CmdLoadAssay makes them. A manual one
            // fills its vials without them, and its update would reset its excitation powers.
            foreach (var kineticSizingAssay in project.KineticSizingAssayCollection.Where(x => x.IsAuto))
            {
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kineticSizingAssay);
            }
            // The opened project shows its total time, computed as after a change of its assays.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            _dbsWorker.WritePathToRecentProjectsFile(path);
            MainViewModel.VMNavigation.CmdNavigate.Execute("/Pages/NewProjectScreen.xaml");
        }

        public event EventHandler CanExecuteChanged;
    }
}
