using System.ComponentModel;
using System.Reflection;

namespace Build.Common.PropertyClasses
{
    /// <summary>
    /// What the about page and the software update show of this program: its version, taken from
    /// the started assembly (four parts, as the update compares them).
    /// </summary>
    public class AboutProperties : INotifyPropertyChanged
    {
        private string _version;

        public AboutProperties()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            _version = assembly.GetName().Version.ToString();
        }

        public string Version
        {
            get { return _version; }
            set
            {
                if (value != _version)
                {
                    _version = value;
                    OnPropertyChanged("Version");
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
