namespace Build.ViewModel.Commands.Project
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Build.Common.PropertyClasses.Project;

    /// <summary>
    /// Shows the vials of the selected assay in full on the active rack and dims all others, as
    /// the delete and clear commands dim the vials they release. With no assay selected, every
    /// vial is dimmed.
    /// </summary>
    public class CmdUpdateAutosamplerOpacities : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var project = MainViewModel.VMProject.ProjectSelection;
            var vialsData = project.IsAutosampler48 ? project.VialsData : project.VialsData96;
            var selectedAssay = project.SelectedAssay;
            foreach (KeyValuePair<string, VialData> pair in vialsData)
            {
                pair.Value.ParametersList.Opacity =
                    selectedAssay != null && pair.Value.ParametersList.AssaysList.Contains(selectedAssay.Name) ? 1 : 0.6;
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
