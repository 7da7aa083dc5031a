/*
 * Creates a new project either inside this process or by starting another one. With no project
 * loaded, it resets a missing saving folder to C:\, then a background task gets a name from
 * HelperForOpenSave, builds an empty container, copies the autosampler, DRX2 and plate settings
 * from the current selection, makes it the selection and empties its assay collections. Two
 * continuations on the UI thread follow: on success they navigate and load the default assays; on
 * failure they clear IsBusy and show the error. With a project already loaded, Build.exe is
 * started with those settings as arguments instead.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using System.IO;
using System.Threading.Tasks;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.Enums;
using Build.Common.Messaging;

namespace Build.ViewModel.Commands.Project
{
    public class CmdNewProject : ICommand
    {
        private readonly IFileSystem _fileSystem;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public CmdNewProject(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void Execute(object parameter)
        {
            // The folder is repaired first because GetNewProjectName is given this folder to name
            // the project in.
            if (Directory.Exists(MainViewModel.VMSettings.FileSaveOptions.SavingFolder) == false)
            {
                MainViewModel.VMSettings.FileSaveOptions.SavingFolder = @"C:\";
            }
            // Only a process with no loaded project builds the project in place; otherwise the
            // else branch starts a new Build.exe.
            if (MainViewModel.VMProject.LoadedProjects.Count == 0)
            {
                MainViewModel.VMVisualStates.VisualStates.IsBusy = true;
                // The closure captures this variable, so the success continuation sees the
                // container assigned inside the task, not this placeholder.
                var project = new ProjectContainer();
                var task = Task.Factory.StartNew(() =>
                {
                    var newProjectName =
                        HelperForOpenSave.GetNewProjectName(_fileSystem, MainViewModel.VMSettings.FileSaveOptions.SavingFolder);
                    project = GetEmptyProject(newProjectName);
                    
                    // The settings are read from the current selection before ProjectSelection is
                    // replaced with the new container below.
                    project.IsAutosampler48 = MainViewModel.VMProject.ProjectSelection.IsAutosampler48;
                    project.IsDRX2 = MainViewModel.VMProject.ProjectSelection.IsDRX2;
                    project.Selected96Plate = MainViewModel.VMProject.ProjectSelection.Selected96Plate;
                    MainViewModel.VMProject.ProjectSelection = project;
                    MainViewModel.VMProject.LoadedProjects.Add(project);
                    // The collections are emptied so that the default assays loaded by the
                    // continuation are the only entries.
                    project.AssayCollection.Clear();
                    project.KineticSizingAssayCollection.Clear();
                    project.SizeAssayCollection.Clear();
                    project.TitrationAssayCollection.Clear();
                    project.TemperatureAssayCollection.Clear();
                    project.VentAssayCollection.Clear();
                    project.PassivationAssayCollection.Clear();
                    project.ChannelAssayCollection.Clear();
                    // IsBusy is cleared here only when the task runs to the end; the faulted
                    // continuation clears it otherwise.
                    MainViewModel.VMVisualStates.VisualStates.IsBusy = false;
                });
                // Navigation and loading of default assays must run on the UI thread, and only
                // after the task succeeds. If the task faults, IsBusy is reset and the error is shown.
                task.ContinueWith((antecedent) =>
                {
                    MainViewModel.VMNavigation.CmdNavigate.Execute("/Pages/NewProjectScreen.xaml");
                    MainViewModel.VMProject.UnDoObject.Clear();
                    // The defaults are a common entry and Channel 1, neither deletable, and Passivation.
                    MainViewModel.VMProject.CmdLoadAssay.Execute(new Assay { Name = "Common", Type = FileType.Common, IsDeleteable = false });
                    MainViewModel.VMProject.CmdLoadAssay.Execute(new ChannelAssay { Name = "Channel 1", Type = FileType.ChannelFile, ChannelNr = 1, IsChannel1 = true, IsChannel2 = false, IsChannel3 = false, IsChannel4 = false, IsDeleteable = false });
                    MainViewModel.VMProject.CmdLoadAssay.Execute(new PassivationAssay { Name = "Passivation", Type = FileType.PassivationFile });
                    project.SelectedAssay = MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.ChannelFile);
                    // The new-assay button stays the last entry.
                    project.AssayCollection.Add(new Assay { Name = "", Type = FileType.AddAssayFile, IsDeleteable = false });
                    // The total time beside the new-assay button is that of the default assays.
                    MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                task.ContinueWith((antecedent) =>
                {
                    MainViewModel.VMVisualStates.VisualStates.IsBusy = false;
                    MessageHandling.SystemMessage = antecedent.Exception.GetBaseException().Message;
                }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                Process newMyBuildDevice = new Process();
                ProcessStartInfo startNewMyBuildDevice = new ProcessStartInfo();
                startNewMyBuildDevice.WindowStyle = ProcessWindowStyle.Hidden;
                startNewMyBuildDevice.FileName = (AppDomain.CurrentDomain.BaseDirectory) + "Build.exe";
                // Each setting is one space-separated argument, and the plate value has its spaces
                // removed so it stays one token, e.g. "new True <plate> False" with the booleans'
                // ToString forms.
                startNewMyBuildDevice.Arguments = "new " + MainViewModel.VMProject.ProjectSelection.IsAutosampler48 + " " +
                    MainViewModel.VMProject.ProjectSelection.Selected96Plate.ToString().Replace(" ", "") + " " +
                    MainViewModel.VMProject.ProjectSelection.IsDRX2;
                newMyBuildDevice.StartInfo = startNewMyBuildDevice;
                newMyBuildDevice.Start();
            }
        }

        /// <summary>
        /// IsProjectSaved starts false, so the new project counts as unsaved until it is written.
        /// </summary>
        public ProjectContainer GetEmptyProject(string parameter)
        {
            // GetProjectContainer fills the chips, buffers and vial maps that the default assays
            // are placed on.
            var projectContainer = ProjectContainer.GetProjectContainer();
            projectContainer.ProjectName = parameter;
            projectContainer.CreationDate = DateTime.Now;
            projectContainer.IsProjectSaved = false;
            return projectContainer;
        }

        public event EventHandler CanExecuteChanged;
    }
}
