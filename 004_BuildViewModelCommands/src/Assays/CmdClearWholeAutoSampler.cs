/*
 * Clears the autosampler for every assay in the selected project. It calls
 * HelperForAutosampler.DeleteWholeUsagesOfAssayInAutoSampler once per entry of AssayCollection, in
 * collection order. The command is always enabled and ignores its parameter.
 */
using System;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses.Project;

namespace Build.ViewModel.Commands.Assays
{
	public class CmdClearWholeAutoSampler : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			ProjectContainer project = MainViewModel.VMProject.ProjectSelection;
			foreach (var item in project.AssayCollection)
			{
				Common.HelperForAutosampler.DeleteWholeUsagesOfAssayInAutoSampler(item, project);
			}
		}
		#region ICommand Members          

		event EventHandler ICommand.CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}
		#endregion
	}
}
