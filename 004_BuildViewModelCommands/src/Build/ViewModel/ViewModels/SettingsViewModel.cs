/*
 * Holds the settings screen's state: file save options and visual settings, each passed to a save
 * command and a get command in the constructor. The commands are created only once, so the
 * FileSaveOptions and VisualSettings setters replace just this view model's field and never pass
 * the new object to the existing commands.
 */
namespace Build.ViewModel.ViewModels
{
    using System.Windows.Input;
    using Build.Common.PropertyClasses.Settings;
    using Commands.Settings;

    public class SettingsViewModel
    {
        private readonly ICommand _cmdGetSavingFolder;
        private readonly ICommand _cmdGetVisualSettings;
        private readonly ICommand _cmdSaveVisualSettings;
        private readonly ICommand _cmdSetSavingFolder;
        private FileSaveOptions _fileSaveOptions = new FileSaveOptions();
        private VisualSettings _visualSettings = new VisualSettings();

        public SettingsViewModel()
        {
            // Each save/get pair receives the same field value, so the two commands in a pair
            // start from the same settings object.
            _cmdSetSavingFolder = new CmdSaveOptionsFolder(_fileSaveOptions);
            _cmdGetSavingFolder = new CmdGetSaveFolderPath(_fileSaveOptions);
            _cmdSaveVisualSettings = new CmdSaveVisualSettings(_visualSettings);
            _cmdGetVisualSettings = new CmdGetVisualSettings(_visualSettings);
        }

        public ICommand CmdGetSavingFolder => _cmdGetSavingFolder;

        public ICommand CmdSetSavingFolder => _cmdSetSavingFolder;

        public ICommand CmdSaveVisualSettings => _cmdSaveVisualSettings;

        public ICommand CmdGetVisualSettings => _cmdGetVisualSettings;

        /// <summary>
        /// Assigning here does not rebuild or update the save and get folder commands.
        /// </summary>
        public FileSaveOptions FileSaveOptions
        {
            get { return _fileSaveOptions; }
            set { _fileSaveOptions = value; }
        }

        public VisualSettings VisualSettings
        {
            get { return _visualSettings; }
            set { _visualSettings = value; }
        }

        /// <summary>
        /// True while a software update is being downloaded.
        /// </summary>
        public bool DownloadInProgress { get; set; }
    }
}
