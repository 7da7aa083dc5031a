/*
 * Each run refreshes IsDataGridActive on the VisualSettings instance given to the constructor,
 * using the value VisualSettingsWorker reports; the command is always enabled.
 */
using System;
using System.Windows.Input;
using Build.Common.PropertyClasses.Settings;
using Build.DataAccessLayer;

namespace Build.ViewModel.Commands.Settings
{
  public class CmdGetVisualSettings : ICommand
  {
    #region members

    private readonly VisualSettings _visualSettings;

    #endregion

    #region constructor

    public CmdGetVisualSettings(VisualSettings visualSettings)
    {
      _visualSettings = visualSettings;
    }

    #endregion

    #region implementation of ICommand

    public void Execute(object parameter)
    {
      _visualSettings.IsDataGridActive = VisualSettingsWorker.IsDataGridActive();
    }

    public bool CanExecute(object parameter)
    {
      return true;
    }

    /// <summary>
    /// Subscribers are forwarded to CommandManager.RequerySuggested, so WPF requeries CanExecute on
    /// its own schedule.
    /// </summary>
    event EventHandler ICommand.CanExecuteChanged
    {
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    #endregion
  }
}
