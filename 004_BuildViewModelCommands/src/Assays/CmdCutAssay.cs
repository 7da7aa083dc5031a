/*
 * Cuts the project's selected assay by copying it through the copy command, recording a delete
 * step for undo, then removing it through the delete helper. Common assays and channel assays not
 * marked deleteable are left alone.
 */
using Build.Common.Enums;
using System;
using System.Linq;
using System.Windows.Input;

namespace Build.ViewModel.Commands.Assays
{
    public class CmdCutAssay : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Handlers go to CommandManager.RequerySuggested, so WPF raises them whenever it
        /// re-queries commands.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        // Copys and Deletes the assay from the project.
        public void Execute(object parameter)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null || MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.Common || (MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.ChannelFile && !MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsDeleteable))
            {
                return;
            }
            else
            {
                // Copy assay
                if (MainViewModel.VMProject.CmdCopyAssay.CanExecute(null))
                {
                    // If the copy command refuses, the assay is still removed without being
                    // copied.
                    MainViewModel.VMProject.CmdCopyAssay.Execute(null);
                }

                // Remove assay
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeAssayInCollection(MainViewModel.VMProject.ProjectSelection, "DeleteAssay", null, "Assay", MainViewModel.VMProject.ProjectSelection.SelectedAssay, MainViewModel.VMProject.ProjectSelection.AssayCollection.IndexOf(MainViewModel.VMProject.ProjectSelection.SelectedAssay));
                // The undo step is recorded first because it needs the assay's index, which no
                // longer exists after removal.
                HelperForDeleteAssay.RemoveAssay(MainViewModel.VMProject.ProjectSelection.SelectedAssay);
            }
        }
    }
} 
