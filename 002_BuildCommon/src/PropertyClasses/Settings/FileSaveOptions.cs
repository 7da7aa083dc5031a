using System.ComponentModel;

namespace Build.Common.PropertyClasses.Settings
{
    /// <summary>
    /// Where projects are kept: SavingFolder is the folder from the settings file, ProjectPath
    /// the folder the current project was last saved to or opened from.
    /// </summary>
    public class FileSaveOptions : INotifyPropertyChanged
    {
        private string _savingFolder;
        private string _projectPath;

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
