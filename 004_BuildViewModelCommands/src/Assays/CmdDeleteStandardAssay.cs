/*
 * Deletes a custom assay's XML definition file after a Yes/No confirmation. Only that file in the
 * custom items folder is removed; no in-memory collection is touched.
 */
using System;
using System.Windows.Input;
using System.Windows;
using Build.Common;
using Build.Common.PropertyClasses;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.ViewModel.Commands.Assays
{
	public class CmdDeleteStandardAssay : ICommand
	{
		#region ICommand Members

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
			string button = "YesNo";
			MessageBoxResult result =ModernDialog.ShowMessage("Do you really want to delete the Assay?", "Delete Assay", button);
			switch (result)
			{
				case MessageBoxResult.Yes: break;
				// Any answer other than Yes, including closing the dialog, ends the command
				// without deleting.
				case MessageBoxResult.No: return;
				default: return;
			}

			RemoveAssay(parameter as Assay);

		}

		private void RemoveAssay(Assay assay)
		{
			string customAssayFolder = HelperForPaths.GetCustomItemsFolder();
			// For an assay named Wash1, the file checked and deleted is
			// CustomItemsFolder//Wash1.xml. A missing file is silently skipped.
			if (System.IO.File.Exists(customAssayFolder + @"//" + assay.Name + ".xml"))
			{
				System.IO.File.Delete(customAssayFolder + @"//" + assay.Name + ".xml");
			}

		}

		public event EventHandler CanExecuteChanged;

		#endregion
	}
}
