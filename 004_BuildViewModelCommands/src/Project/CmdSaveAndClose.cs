using System;
using System.Windows.Input;
using Build.Common.Messaging;
using Build.Common.PropertyClasses.Project;

namespace Build.ViewModel.Commands.Project
{
    /// <summary>
    /// Saves the project when closing is requested and then shuts the application down.
    /// </summary>
    public class CmdSaveAndClose : ICommand
    {
        private readonly ProjectContainer _projectSelection;

        public CmdSaveAndClose(ProjectContainer projectSelection)
        {
            if (projectSelection == null)
                throw new ArgumentNullException("projectSelection");
            _projectSelection = projectSelection;
        }

        public bool CanExecute(object parameter)
        {
            return MainViewModel.VMProject.CloseRequested;
        }

        /// <summary>
        /// The parameter is expected to be a ProjectContainer. Any other value makes project null,
        /// and the resulting exception is caught and shown as a message.
        /// </summary>
        public void Execute(object parameter)
        {
            try
            {
                var project = parameter as ProjectContainer;
                // A named project is saved in place as Save does: the project's XML first, then
                // the vials are placed and the script follows them. An unnamed one goes through
                // Save As, which may show a dialog.
                if (project.ProjectName != "")
                {
                    if (MainViewModel.VMProject.CmdSaveProject.CanExecute(project) &&
                        !((CmdSaveProject)MainViewModel.VMProject.CmdSaveProject).Save(project))
                    {
                        // The save has shown its message; shutdown is skipped, so no unsaved
                        // work is dropped, and the next close asks again.
                        MainViewModel.VMProject.CloseRequested = false;
                        return;
                    }
                }
                else
                {
                    if (MainViewModel.VMProject.CmdSaveAsProject.CanExecute(
                    MainViewModel.VMProject.ProjectSelection))
                    {
                        MainViewModel.VMProject.CmdSaveAsProject.Execute(
                            MainViewModel.VMProject.ProjectSelection);
                    }
                    if (project.ProjectName == "")
                    {
                        MainViewModel.VMProject.CloseRequested = false;
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any other failure is shown the same way, and shutdown is skipped.
                MessageHandling.SystemMessage = exception.Message;
                MainViewModel.VMProject.CloseRequested = false;
                return;
            }
            // Shutdown is skipped if the Save As dialog was cancelled and the project stays unnamed;
            // the next close asks again.
            System.Windows.Application.Current.Shutdown();
        }

        public event EventHandler CanExecuteChanged;
    }
}
