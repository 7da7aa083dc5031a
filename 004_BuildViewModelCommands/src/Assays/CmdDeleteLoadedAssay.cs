/*
 * Removes a loaded assay from the selected project, then refreshes the project's completion flag
 * and total run time. The removal itself is handed to HelperForDeleteAssay.RemoveAssay. The
 * recalculation runs whether or not anything was deleted.
 */
using System;
using System.Windows.Input;
using Build.Common.PropertyClasses;
using System.Windows;
using Build.Common;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.Passivation;
using FirstFloor.ModernUI.Windows.Controls;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;
using System.Linq;

namespace Build.ViewModel.Commands.Assays
{
	public class CmdDeleteLoadedAssay : ICommand
	{
		#region ICommand Members

		/// <summary>
		/// The command is enabled only for a non-null Assay parameter; any other object gives
		/// false.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			if (parameter == null)
			{
				return false;
			}
			Assay assay = parameter as Assay;
			if (assay == null)
			{
				return false;
			}
			return true;
		}

		public void Execute(object parameter)
		{
			// This flag is set before any deletion and stays set even when the user declines.
			MainViewModel.VMProject.ProjectSelection.IsAddAssayMode = true;
			Assay assay = parameter as Assay;
            
            
			// Because && binds tighter than ||, each cast runs only after its Type test has
			// matched. A KineticSizing assay on KineticSizingSummaryView asks for confirmation
			// first. The same assay on another tab, and every other assay type, is removed at
			// once.
			if (assay.Type == Common.Enums.FileType.KineticSizingFile && ((KineticSizingAssay)assay).SelectedTab == "KineticSizingSummaryView" ||
				assay.Type == Common.Enums.FileType.TitrationFile && ((TitrationAssay)assay).SelectedTab == "TitrationSummaryView" ||
				assay.Type == Common.Enums.FileType.SizingFile && ((SizeAssay)assay).SelectedTab == "SizeSummaryView" ||
				assay.Type == Common.Enums.FileType.ThermalMeltingFile && ((TemperatureAssay)assay).SelectedTab == "TemperatureSummaryView")
			{
				string button = "YesNo";
				MessageBoxResult result = ModernDialog.ShowMessage("Do you really want to delete the assay element?", "Delete Assay Element", button);
				switch (result)
				{
					case MessageBoxResult.Yes:
						HelperForDeleteAssay.RemoveAssay(assay);
						break;

					case MessageBoxResult.No:
						break;
				}

			}
			else
			{
				HelperForDeleteAssay.RemoveAssay(assay);
			}

			
			// IsCompleted is true only when every KineticSizing, Titration, Temperature and Size
			// assay is saveable. Empty collections count as satisfied because All returns true for
			// them, and the other collections are not checked.
			if (MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.All(x => x.IsSaveable == true))
			{
				if (MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.All(x => x.IsSaveable == true))
				{
					if (MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.All(x => x.IsSaveable == true))
					{
						if (MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.All(x => x.IsSaveable == true))
						{
							MainViewModel.VMProject.ProjectSelection.IsCompleted = true;
						}
						else
							MainViewModel.VMProject.ProjectSelection.IsCompleted = false;
					}
					else
						MainViewModel.VMProject.ProjectSelection.IsCompleted = false;
				}
				else
					MainViewModel.VMProject.ProjectSelection.IsCompleted = false;
			}
			else
				MainViewModel.VMProject.ProjectSelection.IsCompleted = false;
			MainViewModel.VMProject.ProjectSelection.TotalTime = HelperForRunTime.GetTotalTime(MainViewModel.VMProject.ProjectSelection.AssayCollection);
		}
		/// <summary>
		/// This event is never raised in this class, so nothing prompts WPF to re-query CanExecute
		/// through it.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		#endregion
	}
}
