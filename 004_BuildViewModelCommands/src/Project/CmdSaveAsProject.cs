/*
 * Lets the user choose a .dbb target and saves the current project there through CmdSaveProject,
 * after repairing folder settings that no longer exist. A missing saving folder falls back to C:\.
 * A missing project path falls back to the saving folder: OverwriteExistingProject is called
 * there, and isProjectPathBad marks that file for deletion after a copy or a cancel. When a file
 * for the current name already exists elsewhere, it is copied to the chosen path before the save.
 * Any exception is shown through MessageHandling.SystemMessage.
 */
using System;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses.Project;
using Build.XMLWorker.Writer;
using Microsoft.Win32;
using System.IO;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.Messaging;

namespace Build.ViewModel.Commands.Project
{
    public class CmdSaveAsProject : ICommand
    {
        private readonly ProjectContainer _projectSelection;
        private readonly XMLWriter _xmlWriter;

        public CmdSaveAsProject(ProjectContainer projectSelection, XMLWriter xmlWriter)
        {
            if (projectSelection == null)
                throw new ArgumentNullException("projectSelection");
            _projectSelection = projectSelection;
            _xmlWriter = xmlWriter;
        }

        public void Execute(object parameter)
        {
            try
            {
                if (Directory.Exists(MainViewModel.VMSettings.FileSaveOptions.SavingFolder) == false)
                {
                    MainViewModel.VMSettings.FileSaveOptions.SavingFolder = @"C:\";
                }
                bool isProjectPathBad = false;
                // A null ProjectPath skips this repair; only a set path whose directory is gone is
                // redirected.
                if (MainViewModel.VMSettings.FileSaveOptions.ProjectPath != null &&
                    Directory.Exists(MainViewModel.VMSettings.FileSaveOptions.ProjectPath) == false)
                {
                    MainViewModel.VMSettings.FileSaveOptions.ProjectPath =
                        MainViewModel.VMSettings.FileSaveOptions.SavingFolder;
                    // ProjectPath already points at the saving folder when
                    // OverwriteExistingProject receives the options.
                    _xmlWriter.OverwriteExistingProject(MainViewModel.VMSettings.FileSaveOptions,
                        MainViewModel.VMProject.ProjectSelection);
                    isProjectPathBad = true;
                }
                string folder;
                // A ProjectPath that is empty or holds only "\r\n" counts as unset, and the dialog
                // opens in the saving folder.
                if (!string.IsNullOrEmpty(MainViewModel.VMSettings.FileSaveOptions.ProjectPath) && 
                    MainViewModel.VMSettings.FileSaveOptions.ProjectPath != "\r\n")
                    folder = MainViewModel.VMSettings.FileSaveOptions.ProjectPath;
                else
                    folder = MainViewModel.VMSettings.FileSaveOptions.SavingFolder;
                // OverwritePrompt is off, so choosing an existing file raises no question; that
                // file is deleted before the copy below.
                var dlg = new SaveFileDialog
                {
                    DefaultExt = ".dbb",
                    Filter = "Contoso projects|*.dbb",
                    Title = "Choose Directory",
                    InitialDirectory = folder,
                    OverwritePrompt = false,
                    FileName = MainViewModel.VMProject.ProjectSelection.ProjectName,
                };
                var result = dlg.ShowDialog();
                var projectSelection = MainViewModel.VMProject.ProjectSelection;
                if (result == true)
                {
                    if (projectSelection.ProjectName != "")
                    {
                        string path;
                        // The existing file is looked up in the saving folder first, then in the
                        // project path. For example, saving folder C:\Data and name P1 give
                        // C:\Data\P1.dbb.
                        if(File.Exists(MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\" + projectSelection.ProjectName + ".dbb"))
                            path = MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\" + projectSelection.ProjectName + ".dbb";
                        else
                            path = MainViewModel.VMSettings.FileSaveOptions.ProjectPath + "\\" + projectSelection.ProjectName + ".dbb";
                        // With no file on disk, the project is saved straight to the chosen
                        // location, and the method returns before the common save below.
                        if (!File.Exists(path))
                        {
                            HelperForConfigFile.SaveParamInConfigFile("SavingPath",
                                Path.GetDirectoryName(dlg.FileName));
                            projectSelection.ProjectName = Path.GetFileNameWithoutExtension(dlg.FileName);
                            MainViewModel.VMSettings.FileSaveOptions.ProjectPath = Path.GetDirectoryName(dlg.FileName);
                            MainViewModel.VMProject.CmdSaveProject.Execute(MainViewModel.VMProject.ProjectSelection);
                            MainViewModel.VMProject.ProjectSelection.IsProjectSaved = true;
                            return;
                        }
                        else if(path != dlg.FileName)
                        {
                            if (File.Exists(dlg.FileName))
                            {
                                try
                                {
                                    // Delete failures are ignored. File.Copy then throws if the
                                    // target still exists, and the outer catch reports it.
                                    File.Delete(dlg.FileName);
                                }
                                catch
                                {

                                }
                            }
                            File.Copy(path, dlg.FileName);
                            // After the copy, the file written into the saving folder during the
                            // path repair is removed; delete failures are ignored.
                            if (isProjectPathBad && File.Exists(path))
                            {
                                try
                                {
                                    File.Delete(path);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    // Name and folder come from the chosen file, so D:\Runs\Test.dbb gives
                    // ProjectName Test and ProjectPath D:\Runs, and SavingPath is stored in the
                    // config file.
                    HelperForConfigFile.SaveParamInConfigFile("SavingPath",
                        Path.GetDirectoryName(dlg.FileName));
                    projectSelection.ProjectName = Path.GetFileNameWithoutExtension(dlg.FileName);
                    MainViewModel.VMSettings.FileSaveOptions.ProjectPath = Path.GetDirectoryName(dlg.FileName);
                    MainViewModel.VMProject.CmdSaveProject.Execute(MainViewModel.VMProject.ProjectSelection);
                    MainViewModel.VMProject.ProjectSelection.IsProjectSaved = true;
                }
                else if (isProjectPathBad)
                {
                    string path;
                    if (File.Exists(MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\" + projectSelection.ProjectName + ".dbb"))
                        path = MainViewModel.VMSettings.FileSaveOptions.SavingFolder + "\\" + projectSelection.ProjectName + ".dbb";
                    else
                        path = MainViewModel.VMSettings.FileSaveOptions.ProjectPath + "\\" + projectSelection.ProjectName + ".dbb";
                    if (File.Exists(path))
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageHandling.SystemMessage = ex.Message;
            }
        }

        public bool CanExecute(object parameter)
        {
            // Saving needs a selection with at least one assay.
            if (MainViewModel.VMProject.ProjectSelection == null)
                return false;
            if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Count == 0)
                return false;
            return true;
        }

        /// <summary>
        /// The event is forwarded to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// whenever it suggests a requery, e.g. after input.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
