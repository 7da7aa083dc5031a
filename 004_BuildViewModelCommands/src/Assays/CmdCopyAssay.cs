/*
 * Copies the selected assay of the current project into the project's copy slots. Execute first
 * stores the selected assay as CopiedAssay. Then, according to the assay's Type, it puts a clone
 * into the slot for that assay kind and renames the clone with
 * HelperForAssayName.GenerateNameNumberIfAlreadyExists applied to the source name. All state lives
 * on MainViewModel.VMProject.ProjectSelection, and the command itself holds none and is always
 * enabled.
 */
using System;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.ViewModel;

namespace Build.ViewModel.Commands.Assays
{
	public class CmdCopyAssay : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			// CopiedAssay is set to the selected assay as it stands. When nothing is selected, the
			// null check below skips all typed copies.
			MainViewModel.VMProject.ProjectSelection.CopiedAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;
			Build.Common.PropertyClasses.Project.ProjectContainer p = MainViewModel.VMProject.ProjectSelection;
			Assay a = p.CopiedAssay;
			if (a != null)
				switch (a.Type)
				{
					case Build.Common.Enums.FileType.ChannelFile:
						MainViewModel.VMProject.ProjectSelection.CopiedChannelAssay = (Build.Common.PropertyClasses.Project.Channel.ChannelAssay)((Build.Common.PropertyClasses.Project.Channel.ChannelAssay)a).Clone();
						// The name is computed from a.Name after cloning, so it overwrites
						// whatever name the clone carried over. The same clone-then-rename pattern
						// repeats in every case.
						MainViewModel.VMProject.ProjectSelection.CopiedChannelAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(a.Name);
						break;
					case Build.Common.Enums.FileType.KineticSizingFile:
						// KineticSizing and Titration assays are cloned with Clone(false), while
						// the other kinds use the parameterless Clone.
						MainViewModel.VMProject.ProjectSelection.CopiedKineticSizingAssay = (Build.Common.PropertyClasses.Project.KineticSizing.KineticSizingAssay)((Build.Common.PropertyClasses.Project.KineticSizing.KineticSizingAssay)a).Clone(false);
						MainViewModel.VMProject.ProjectSelection.CopiedKineticSizingAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(a.Name);
						break;
					case Build.Common.Enums.FileType.TitrationFile:
						MainViewModel.VMProject.ProjectSelection.CopiedTitrationAssay = (Build.Common.PropertyClasses.Project.Titration.TitrationAssay)((Build.Common.PropertyClasses.Project.Titration.TitrationAssay)a).Clone(false);
						MainViewModel.VMProject.ProjectSelection.CopiedTitrationAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(a.Name);
						break;
					case Build.Common.Enums.FileType.ThermalMeltingFile:
						MainViewModel.VMProject.ProjectSelection.CopiedTemperatureAssay = (Build.Common.PropertyClasses.Project.Temperature.TemperatureAssay)((Build.Common.PropertyClasses.Project.Temperature.TemperatureAssay)a).Clone();
						MainViewModel.VMProject.ProjectSelection.CopiedTemperatureAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(a.Name);
						break;
					case Build.Common.Enums.FileType.SizingFile:
						MainViewModel.VMProject.ProjectSelection.CopiedSizeAssay = (Build.Common.PropertyClasses.Project.Size.SizeAssay)((Build.Common.PropertyClasses.Project.Size.SizeAssay)a).Clone();
						MainViewModel.VMProject.ProjectSelection.CopiedSizeAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(a.Name);
						break;
					case Build.Common.Enums.FileType.PassivationFile:
						MainViewModel.VMProject.ProjectSelection.CopiedPassivationAssay = (Build.Common.PropertyClasses.Project.Passivation.PassivationAssay)((Build.Common.PropertyClasses.Project.Passivation.PassivationAssay)a).Clone();
						MainViewModel.VMProject.ProjectSelection.CopiedPassivationAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(a.Name);
						break;
					case Build.Common.Enums.FileType.VentFile:
						MainViewModel.VMProject.ProjectSelection.CopiedVentAssay = (Build.Common.PropertyClasses.Project.Vent.VentAssay)((Build.Common.PropertyClasses.Project.Vent.VentAssay)a).Clone();
						MainViewModel.VMProject.ProjectSelection.CopiedVentAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(a.Name);
						break;
					case Build.Common.Enums.FileType.WashFile:
						MainViewModel.VMProject.ProjectSelection.CopiedWashAssay = (Build.Common.PropertyClasses.Project.Wash.WashAssay)((Build.Common.PropertyClasses.Project.Wash.WashAssay)a).Clone();
						MainViewModel.VMProject.ProjectSelection.CopiedWashAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(a.Name);
						break;
				}
		}

		#region ICommand Members

		/// <summary>
		/// Forwarding to CommandManager.RequerySuggested lets WPF re-evaluate CanExecute whenever
		/// it requeries commands, so this class never has to raise the event itself.
		/// </summary>
		event EventHandler ICommand.CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		#endregion
	}
}
