/*
 * Writes the selected project's assay sequence as a script file and, when the project archive
 * exists, stores that script inside it as a tempscript entry. CanExecute resolves each entry of
 * AssayCollection to its typed assay by name and caches the result in _assays. Execute writes that
 * cached list, so CanExecute must have run first, as WPF command sources do before invoking.
 * Execute's bool parameter chooses between a user-picked file (true) and taskflow.flw in the
 * saving folder (false). CopyFlwFileInDbbZipFile then moves the script into the project's .dbb
 * zip.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.IO;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.XMLWorker.Writer;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;
using Ionic.Zip;
using System.Collections.Generic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;
using System.Xml.Linq;
using System.Linq;


namespace Build.ViewModel.Commands.Assays
{
	public class CmdCreateNewAssay : ICommand
	{
		/// <summary>
		/// Rebuilt from scratch on every CanExecute call, so it reflects the sequence as of the
		/// last query.
		/// </summary>
		List<Assay> _assays;

		public bool CanExecute(object parameter)
		{
			_assays = new List<Assay>();

			// Each sequence entry is matched to the first assay of its kind with an equal Name.
			// Entries with no match, or with a Type that has no case, are left out. As a side
			// effect of this query, the matched assay receives the entry's VialParameters.
			foreach (var sequenceItem in MainViewModel.VMProject.ProjectSelection.AssayCollection)
			{
                Build.Common.Enums.FileType asstype = sequenceItem.Type;
				switch (asstype)
				{
					case Build.Common.Enums.FileType.ChannelFile:
						foreach (var channelAssay in MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection)
						{
							if (sequenceItem.Name == channelAssay.Name)
							{
								channelAssay.VialParameters = sequenceItem.VialParameters;
								_assays.Add(channelAssay);
								break;
							}
						}
						break;
					case Build.Common.Enums.FileType.KineticFile:
						foreach (var kineticAssay in MainViewModel.VMProject.ProjectSelection.KineticAssayCollection)
						{
							if (sequenceItem.Name == kineticAssay.Name)
							{
								kineticAssay.VialParameters = sequenceItem.VialParameters;
								_assays.Add(kineticAssay);
								break;
							}
						}
						break;
                    case Build.Common.Enums.FileType.KineticSizingFile:
						foreach (var kineticAssay in MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection)
						{
							if (sequenceItem.Name == kineticAssay.Name)
							{
								kineticAssay.VialParameters = sequenceItem.VialParameters;
								_assays.Add(kineticAssay);
								break;
							}
						}
						break;
					case Build.Common.Enums.FileType.TitrationFile:
						foreach (var titrationAssay in MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection)
						{
							if (sequenceItem.Name == titrationAssay.Name)
							{
								titrationAssay.VialParameters = sequenceItem.VialParameters;
								_assays.Add(titrationAssay);
								break;
							}
						}
						break;
					case Build.Common.Enums.FileType.ThermalMeltingFile:
						foreach (var temperatureAssay in MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection)
						{
							if (sequenceItem.Name == temperatureAssay.Name)
							{
								temperatureAssay.VialParameters = sequenceItem.VialParameters;
								_assays.Add(temperatureAssay);
								break;
							}
						}
						break;
					case Build.Common.Enums.FileType.PassivationFile:
						foreach (var passivationAssay in MainViewModel.VMProject.ProjectSelection.PassivationAssayCollection)
						{
							if (sequenceItem.Name == passivationAssay.Name)
							{
								passivationAssay.VialParameters = sequenceItem.VialParameters;
								_assays.Add(passivationAssay);
								break;
							}
						}
						break;
					case Build.Common.Enums.FileType.SizingFile:
						foreach (var sizeAssay in MainViewModel.VMProject.ProjectSelection.SizeAssayCollection)
						{
							if (sequenceItem.Name == sizeAssay.Name)
							{
								sizeAssay.VialParameters = sequenceItem.VialParameters;
								_assays.Add(sizeAssay);
								break;
							}
						}
						break;
					case Build.Common.Enums.FileType.VentFile:
						foreach (var ventAssay in MainViewModel.VMProject.ProjectSelection.VentAssayCollection)
						{
							if (sequenceItem.Name == ventAssay.Name)
							{
								ventAssay.VialParameters = sequenceItem.VialParameters;
								_assays.Add(ventAssay);
								break;
							}
						}
						break;
					case Build.Common.Enums.FileType.WashFile:
						foreach (var washAssay in MainViewModel.VMProject.ProjectSelection.WashAssayCollection)
						{
							if (sequenceItem.Name == washAssay.Name)
							{
								washAssay.VialParameters = sequenceItem.VialParameters;
								_assays.Add(washAssay);
								break;
							}
						}
						break;
					case Build.Common.Enums.FileType.RegenerationFile:
						// A regeneration assay has no collection of its own, so the sequence entry
						// itself is written.
						_assays.Add(sequenceItem);
						break;
				}
			}

			if (_assays == null)
				return false;

			// No matching assay disables the command. For example, two sequence entries whose
			// names match nothing give Count 0 and therefore false.
			if (_assays.Count == 0)
				return false;
			return true;
		}

		public void Execute(object parameter)
		{
			// This is the default target when the parameter is false, and it is the same path that
			// CopyFlwFileInDbbZipFile later reads and deletes.
			string folder = MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\taskflow.flw";
			// A leftover tempscript is removed first because CopyFlwFileInDbbZipFile extracts the
			// script archive into this folder, and DotNetZip's ExtractAll refuses by default to
			// overwrite an existing file.
			if (File.Exists(MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\tempscript"))
			{
				File.Delete(MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\tempscript");
			}

			string defaultFileName = string.Format("{0}.flw", MainViewModel.VMProject.ProjectSelection.ProjectName);
			// The cast requires a boxed bool; any other value, including null, throws here.
			if ((bool)parameter)
			{
				string directory = "";
				// An empty AssayPath setting falls back to C:\ as the dialog's starting folder.
				directory = HelperForConfigFile.GetParamFromConfig("AssayPath");
				if (directory == "") directory = @"C:\";
				folder = GetFilePathFromSaveDialog(".flw", "EvteVik Assay FLW File|*.flw",
													   directory,
													   "Choose Directory",
													   defaultFileName);
				// A cancelled dialog ends the command before the configuration is touched or any
				// script is written.
				if (folder == string.Empty) return;
				XDocument doc = File.Exists(HelperForConfigFile.GetConfigFilePath())
					? XDocument.Load(HelperForConfigFile.GetConfigFilePath())
					: new XDocument(new XElement("ConfigurationParameters"));
				List<XElement> root = doc.Elements().ToList();
				// The chosen folder is stored as AssayPath. An existing element is updated;
				// otherwise a new one is appended, but only if the configuration file exists under
				// LocalApplicationData. For D:\Runs\p.flw the value stored is D:\Runs, whereas a
				// bare file name with no directory part keeps the previous directory.
				if (doc.Descendants("AssayPath").FirstOrDefault() != null)
				{
					root[0].SetElementValue("AssayPath", Path.GetDirectoryName(folder) != "" ? Path.GetDirectoryName(folder) : directory);
					doc.Save(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\EvteVik\switchBUILD" + @"\ConfigurationFileBuilder.xml");
				}
				else if (File.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\EvteVik\switchBUILD" + @"\ConfigurationFileBuilder.xml"))
				{
					doc.Element("ConfigurationParameters").Add(new XElement("AssayPath", Path.GetDirectoryName(folder) != "" ? Path.GetDirectoryName(folder) : directory));
					doc.Save(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\EvteVik\switchBUILD" + @"\ConfigurationFileBuilder.xml");
				}
			}

			// Nothing is written when the path has no file name part, for example a path that is
			// only .flw.
			if (Path.GetFileNameWithoutExtension(folder) != string.Empty)
			{
				// A script that could not be written is reported, and nothing is marked as created or
				// copied into the project archive.
				try
				{
					AssayXmlWriter.CreateScriptForSwitchControl(_assays, MainViewModel.VMProject.ProjectSelection, folder);
				}
				catch (Exception ex)
				{
					ModernDialog.ShowMessage(ex.Message, "Info", "OK");
					return;
				}
				MainViewModel.VMProject.ProjectSelection.NewAssayCreated = true;
				// Archiving needs a non-empty project name and an existing file; for a project
				// named Demo that file is ProjectPath\Demo.dbb. Otherwise the script stays only
				// where it was written.
				if (MainViewModel.VMProject.ProjectSelection.ProjectName != "")
				{
					string projectname = MainViewModel.VMSettings.FileSaveOptions.ProjectPath + "\\" + MainViewModel.VMProject.ProjectSelection.ProjectName + ".dbb";
					if(File.Exists(projectname))
						CopyFlwFileInDbbZipFile(projectname, folder,(bool)parameter);
				}
			}
		}

		/// <summary>
		/// Returns the dialog's FileName when the user confirms, and an empty string when the
		/// dialog is cancelled.
		/// </summary>
		public string GetFilePathFromSaveDialog(string defaultExt, string filter, string initialDirectory, string title, string defaultFileName)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();

			saveFileDialog.DefaultExt = defaultExt;
			saveFileDialog.Filter = filter;
			saveFileDialog.InitialDirectory = initialDirectory;
			saveFileDialog.Title = title;
			saveFileDialog.FileName = defaultFileName;
			// ShowDialog returns a nullable bool, so both false and null count as a cancel.
			if (saveFileDialog.ShowDialog() != true)
				return string.Empty;

            string path = saveFileDialog.FileName;

            return path;
		}

		#region ICommand Members

		event EventHandler ICommand.CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		#endregion

		private void CopyFlwFileInDbbZipFile(string projectName, string assayFilePath,bool mode)
		{
			try
			{
				string folder = MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\taskflow.flw";
				// When the user picked the path, the script is first copied to taskflow.flw so
				// that the rest of this method always reads the same file. In default mode the
				// script was already written there.
				if(mode)
				{
					if(File.Exists(folder))
					{
						File.Delete(folder);
					}
					File.Copy(assayFilePath, folder);

				}
				// The script is opened as a zip and unpacked into the saving folder, where the
				// tempscript added below is expected to appear.
				ZipFile flwZipFile = ZipFile.Read(folder);
				flwZipFile.ExtractAll(MainViewModel.VMSettings.FileSaveOptions.SavingFolder);
				flwZipFile.Dispose();

				ZipFile dbbZipFile = ZipFile.Read(projectName);
				// Any existing tempscript entry is removed first, because DotNetZip rejects adding
				// an entry whose name is already in the archive.
				if (dbbZipFile.Any(x => x.FileName.Contains("tempscript")))
				{
					dbbZipFile.RemoveEntry("tempscript");
				}

				dbbZipFile.AddFile(MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\tempscript", "");
				dbbZipFile.Save();
				// Both temporary files are deleted after saving, so in default mode the written
				// taskflow.flw does not remain in the saving folder.
				if (File.Exists(MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\tempscript"))
				{
					File.Delete(MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\tempscript");
				}

				if(File.Exists(folder))
				{
					File.Delete(folder);
				}
			}
			catch
			{
				// Every failure here, such as tempscript missing after extraction, only reaches
				// the console. By this point Execute has already set NewAssayCreated.
				Console.WriteLine("Cannot copy tempscript in zip file");
			}
		}
	}
}
