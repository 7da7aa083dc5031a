using System.ComponentModel;

namespace Build.Common.PropertyClasses.Settings
{
    /// <summary>
    /// Where projects are saved: the saving folder from the settings, and the folder of the
    /// project last opened or saved, which a save writes the project's .dbb into.
    /// </summary>
    public class FileSaveOptions : INotifyPropertyChanged
    {
        private string _savingFolder;
        private string _projectPath;

        public FileSaveOptions()
        {
            _savingFolder = "";
        }

        public string SavingFolder
        {
            get { return _savingFolder; }
            set
            {
                if (value != _savingFolder)
                {
                    _savingFolder = value;
                    OnPropertyChanged("SavingFolder");
                }
            }
        }

        /// <summary>
        /// Null until a project is opened or saved somewhere.
        /// </summary>
        public string ProjectPath
        {
            get { return _projectPath; }
            set
            {
                if (value != _projectPath)
                {
                    _projectPath = value;
                    OnPropertyChanged("ProjectPath");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
