/*
 * Clears the autosampler usages of a single assay. Execute passes the command parameter, cast to
 * Assay, together with the currently selected project to
 * HelperForAutosampler.DeleteUsagesOfAssayInAutoSampler.
 */
using System;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;

namespace Build.ViewModel.Commands.Assays
{
	public class CmdClearAutosamplerForAssay : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			// A parameter that is not an Assay becomes null here and is passed on as null.
			Assay assay = parameter as Assay;
			ProjectContainer project = MainViewModel.VMProject.ProjectSelection;
			Common.HelperForAutosampler.DeleteUsagesOfAssayInAutoSampler(assay, project);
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
