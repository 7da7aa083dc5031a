using System;
using System.Windows.Input;
using Build.Common.Messaging;
using Build.Common.PropertyClasses.Project;
using Build.XMLWorker.Writer;

namespace Build.ViewModel.Commands.Project
{
    /// <summary>
    /// Saves the project when closing is requested and then shuts the application down.
    /// </summary>
    public class CmdSaveAndClose : ICommand
    {
        private readonly ProjectContainer _projectSelection;
        private XMLWriter _xmlWriter;

        public CmdSaveAndClose(ProjectContainer projectSelection, XMLWriter xmlWriter)
        {
            if (projectSelection == null)
                throw new ArgumentNullException("projectSelection");
            _projectSelection = projectSelection;
            _xmlWriter = xmlWriter;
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
                // A named project is saved in place as Save does, vials placed on the autosampler
                // first. An unnamed one goes through Save As, which may show a dialog.
                if (project.ProjectName != "")
                {
                    if (MainViewModel.VMProject.CmdSaveProject.CanExecute(project))
                    {
                        MainViewModel.VMProject.CmdSaveProject.Execute(project);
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
                }
            }
            catch (Exception exception)
            {
                // On failure the message is shown and shutdown is skipped, so no unsaved work is
                // dropped.
                MessageHandling.SystemMessage = exception.Message;
                return;
            }
            // Shutdown also runs if the Save As dialog was cancelled.
            System.Windows.Application.Current.Shutdown();
        }

        public event EventHandler CanExecuteChanged;
    }
}
