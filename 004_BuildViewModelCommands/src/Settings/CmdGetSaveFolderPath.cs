/*
 * Sets FileSaveOptions.SavingFolder from FileSaveFolder.FolderPath. When that path is null or
 * empty, it uses a fixed default folder instead, creating it if missing and storing it as
 * SavingPath in the config file.
 */
using System;
using System.IO;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses.Settings;
using Build.DataAccessLayer;

namespace Build.ViewModel.Commands.Settings
{
  public class CmdGetSaveFolderPath : ICommand
  {
    #region members

    private readonly FileSaveOptions _fileSaveOptions;

    #endregion

    #region constructor

    public CmdGetSaveFolderPath(FileSaveOptions fileSaveOptions)
    {
      _fileSaveOptions = fileSaveOptions;
    }

    #endregion

    #region implementation of ICommand

    public void Execute(object parameter)
    {
      var path = FileSaveFolder.FolderPath();
      // Only the default is written to the config file; a path that was found is used as it is.
      if (string.IsNullOrEmpty(path))
      {
        //creates C:/measurement data folder if it doesn't existed bevore
        if (!Directory.Exists(@"C:\measurement data"))
        {
          Directory.CreateDirectory(@"C:\measurement data");
        }
        _fileSaveOptions.SavingFolder = @"C:\measurement data";
        HelperForConfigFile.SaveParamInConfigFile("SavingPath", @"C:\measurement data");
      }
      else
      {
        _fileSaveOptions.SavingFolder = path;
      }
    }

    public bool CanExecute(object parameter)
    {
      return true;
    }

    /// <summary>
    /// Requery of CanExecute is left to CommandManager.RequerySuggested.
    /// </summary>
    event EventHandler ICommand.CanExecuteChanged
    {
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    #endregion
  }
}
