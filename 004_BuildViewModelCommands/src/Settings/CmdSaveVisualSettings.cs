/*
 * Command that writes the IsDataGridActive flag of the VisualSettings it was given through
 * VisualSettingsWorker each time it runs, ignoring its parameter.
 */
namespace Build.ViewModel.Commands.Settings
{
    using System;
    using System.Windows.Input;
    using Build.Common.PropertyClasses.Settings;
    using Build.DataAccessLayer;

    public class CmdSaveVisualSettings : ICommand
    {
        private readonly VisualSettings _visualSettings;

        public CmdSaveVisualSettings(VisualSettings visualSettings)
        {
            _visualSettings = visualSettings;
        }

        public void Execute(object parameter)
        {
            // The flag is read when Execute runs, not when the command is built.
            VisualSettingsWorker.SetIsDataGridActive(_visualSettings.IsDataGridActive);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Forwards handlers to CommandManager.RequerySuggested, so WPF rechecks CanExecute
        /// whenever the command manager suggests a requery.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
