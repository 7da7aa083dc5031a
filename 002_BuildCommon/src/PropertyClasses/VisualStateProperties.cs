using System.ComponentModel;

namespace Build.Common.PropertyClasses
{
    /// <summary>
    /// States of the main window; IsBusy is set while a project is made or the tree is loaded,
    /// and closing the window is held off meanwhile.
    /// </summary>
    public class VisualStateProperties : INotifyPropertyChanged
    {
        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (value != _isBusy)
                {
                    _isBusy = value;
                    OnPropertyChanged("IsBusy");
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
