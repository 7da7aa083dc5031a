using System;
using System.ComponentModel;

namespace Build.Common.PropertyClasses
{
    /// <summary>
    /// The page the main window shows; CmdNavigate sets it and the window follows the change.
    /// </summary>
    public class NavigationProperties : INotifyPropertyChanged
    {
        private Uri _navigationUri;

        public Uri NavigationUri
        {
            get { return _navigationUri; }
            set
            {
                if (value != _navigationUri)
                {
                    _navigationUri = value;
                    OnPropertyChanged("NavigationUri");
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
