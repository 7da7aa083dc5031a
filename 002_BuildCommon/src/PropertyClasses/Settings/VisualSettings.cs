using System.ComponentModel;

namespace Build.Common.PropertyClasses.Settings
{
    /// <summary>
    /// How the pages are shown: whether the data grid view is active (kept in the settings file)
    /// and the height of the main window, which some pages lay their margins by.
    /// </summary>
    public class VisualSettings : INotifyPropertyChanged
    {
        private bool _isDataGridActive;
        private double _windowHeight;

        public bool IsDataGridActive
        {
            get { return _isDataGridActive; }
            set
            {
                if (value != _isDataGridActive)
                {
                    _isDataGridActive = value;
                    OnPropertyChanged("IsDataGridActive");
                }
            }
        }

        public double WindowHeight
        {
            get { return _windowHeight; }
            set
            {
                if (value != _windowHeight)
                {
                    _windowHeight = value;
                    OnPropertyChanged("WindowHeight");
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
