/*
 * Lets the user pick a new saving folder in a folder dialog. A cancelled or empty choice only
 * posts a system message and changes nothing. A chosen path is stored as SavingPath in the config
 * file and set on FileSaveOptions, then the project search is reset and run again.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using Build.Common;
using Build.Common.Messaging;
using Build.Common.PropertyClasses.Settings;

namespace Build.ViewModel.Commands.Settings
{
  public class CmdSaveOptionsFolder : ICommand
  {
    #region members

    private readonly FileSaveOptions _fileSaveOptions;

    #endregion

    #region constructor

    public CmdSaveOptionsFolder(FileSaveOptions fileSaveOptions)
    {
      _fileSaveOptions = fileSaveOptions;
    }

    #endregion

    #region implementation of ICommand

    public void Execute(object parameter)
    {
      string path = string.Empty;
      using (var dialog = new FolderBrowserDialog())
      {

        dialog.Description = @"Open a folder which contains the Measurement-ZIP-Files";
        dialog.ShowNewFolderButton = false;
        dialog.RootFolder = Environment.SpecialFolder.MyComputer;
        // Any result other than OK leaves path empty.
        if (dialog.ShowDialog() == DialogResult.OK)
        {
          path = dialog.SelectedPath;
        }
      }
      if (string.IsNullOrEmpty(path))
      {
        MessageHandling.SystemMessage = "You´ve not selected a path. Please define the path again to change the current settings.";
      }
      else
      {
        HelperForConfigFile.SaveParamInConfigFile("SavingPath", path);

        // The tree is marked unloaded and both search lists are cleared before the recent-project
        // search runs again, and that search runs only if it can execute.
        MainViewModel.VMProject.TreeHasBeenLoaded = false;
        _fileSaveOptions.SavingFolder = path;
        MainViewModel.VMProject.SearchRecentProjects.Clear();
        MainViewModel.VMProject.SearchProjects.Clear();
        if (MainViewModel.VMProject.CmdSearchRecentProject.CanExecute(""))
        {
          MainViewModel.VMProject.CmdSearchRecentProject.Execute("");
        }
      }
    }

    public bool CanExecute(object parameter)
    {
      return true;
    }

    event EventHandler ICommand.CanExecuteChanged
    {
      add
      {
        CommandManager.RequerySuggested += value;
      }
      remove
      {
        CommandManager.RequerySuggested -= value;
      }
    }

    #endregion
  }
}
