/*
 * Duplicates the selected assay by running the project's copy command and then its paste command,
 * which receives the selected assay's index in the assay collection.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;

namespace Build.ViewModel.Commands.Assays
{
    public class CmdDuplicateAssay : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Forwards subscriptions to WPF's CommandManager.RequerySuggested, so bound controls
        /// recheck CanExecute, which always returns true.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        public void Execute(object parameter)
        {
            MainViewModel.VMProject.CmdCopyAssay.Execute(null);
            MainViewModel.VMProject.CmdPasteAssay.Execute(MainViewModel.VMProject.ProjectSelection.AssayCollection.IndexOf(MainViewModel.VMProject.ProjectSelection.SelectedAssay));
        }
    }
}
