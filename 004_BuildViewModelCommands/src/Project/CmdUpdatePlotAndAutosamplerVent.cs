using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.Vent;
using Build.ViewModel.Commands.Assays;

namespace Build.ViewModel.Commands.Project
{
    /// <summary>
    /// Sets the vent step's run time and, for a surface reset, makes sure the size assay carries a
    /// regeneration vial.
    /// </summary>
    public class CmdUpdatePlotAndAutosamplerVent : ICommand
    {
        #region Implementation of ICommand

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Fails on a non-Assay parameter; an unknown name returns before anything is changed.
            VentAssay assay = MainViewModel.VMProject.ProjectSelection.VentAssayCollection.FirstOrDefault(x => x.Name == (parameter as Assay).Name);
            if (assay == null) return;
            // A surface reset takes ten minutes, otherwise two.
            MainViewModel.VMProject.ProjectSelection.SelectedAssay.RunTime = assay.IsResetSurface ? "0:10" : "0:02";
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMProject.ProjectSelection.SelectedAssay.SampleList.Clear();
            if (assay.IsResetSurface)
            {
                AssaySample regenerationSolution = GetRegenerationVialItem(
                MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common));
                // Sample type id 1 marks a regeneration vial, so the vial is added only when none
                // is there yet, keeping one at most. Like the other shared vials it belongs to the
                // project's Common assay.
                if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).SampleList.All(x => x.Type.Id != 1))
                {
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).SampleList.Add(regenerationSolution);

                }

                // The solution is drawn from Common's Regeneration vial, which a delete took away
                // while the box was clear, so a Vent that regenerates takes it back as when loaded.
                if (HelperForDeleteAssay.UsesRegeneration(assay))
                {
                    CmdLoadAssay.AddRegenerationVial(assay);
                }
            }
        }

        /// <summary>
        /// Builds a regeneration vial that points back to the given assay.
        /// </summary>
        private static AssaySample GetRegenerationVialItem(Assay commonAssay)
        {
            AssaySample assaySample = new AssaySample() { Type = DefinedParameters.SampleTypeList[1], Name = "Regeneration solution", SourceAssay = commonAssay };
           
                return assaySample;
           
        }

        #endregion
    }
}
