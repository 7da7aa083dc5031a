/*
 * Refreshes size assays after an edit. If the passed assay's name is found in SizeAssayCollection,
 * it rebuilds the selected size assay's vials, updates the project's concentration collections
 * against the running buffer, and recomputes total time, in that order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Size;


namespace Build.ViewModel.Commands.Project
{
    public class CmdUpdatePlotAndAutosamplerSize : ICommand
    {
        #region Implementation of ICommand

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The parameter must be an Assay, otherwise the cast yields null and reading Name
            // throws. A name with no match in SizeAssayCollection returns before anything changes.
            var assay = MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.FirstOrDefault(x => x.Name == (parameter as Assay).Name);
            if (assay == null) return;
            ProjectContainer ps = MainViewModel.VMProject.ProjectSelection;
            MainViewModel.VMProject.CmdFillVialsSize.Execute(null);
            HelperForConcentrationCollections.UpdateConcentrationCollections(ps,
                Build.Common.PropertyClasses.Project.ScriptClasses.Parameters.GlobalParameters.RunningBuffer);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
        #endregion
    }
}
