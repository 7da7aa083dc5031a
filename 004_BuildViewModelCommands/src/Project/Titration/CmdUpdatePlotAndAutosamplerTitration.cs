/*
 * Refreshes a titration assay after an edit. It looks up the passed assay's name in
 * TitrationAssayCollection, recomputes its ligand concentration plots, then fills its vials and
 * recomputes the project's total time.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Titration;

namespace Build.ViewModel.Commands.Project.Titration
{
    public class CmdUpdatePlotAndAutosamplerTitration : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            return true;
        }

        #region Implementation of ICommand

        public void Execute(object parameter)
        {
            TitrationAssay assay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x => x.Name == (parameter as Assay).Name);
            if (assay == null) return;
            // IsAuto chooses between the CmdCalculateLigandsConcentrationPlots command and a
            // direct helper call that also takes the running buffer.
            if (assay.IsAuto)
            {
                MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(assay);
            }
            else
            {
                HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(assay,
                Build.Common.PropertyClasses.Project.ScriptClasses.Parameters.GlobalParameters.RunningBuffer);
            }

            MainViewModel.VMProject.CmdFillVialsTitration.Execute(assay);
            // Total time is recomputed after the plots and vials have been updated.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        #endregion
    }
}
