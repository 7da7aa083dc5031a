/*
 * Recomputes the project's NewTotalTime. It passes AssayGetNewTotalTime a list copy of every assay
 * in AssayCollection together with the project itself. The fill and update commands call it last
 * so the total follows their changes.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Build.Common;
using Build.XMLWorker.Writer;

namespace Build.ViewModel.Commands.Project
{
    public class CmdGetTotalTime : ICommand
    {
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            MainViewModel.VMProject.ProjectSelection.NewTotalTime = 
                AssayXmlWriter.GetNewTotalTime(
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.ToList(),
                    MainViewModel.VMProject.ProjectSelection);
        }
    }
}
