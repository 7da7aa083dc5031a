/*
 * Holds the help window's state for binding: whether it is open, whether the build counts as a
 * development version, and a single AboutProperties object. Both flags raise PropertyChanged only
 * when the assigned value differs, so setting the same value twice notifies once.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Build.Common.PropertyClasses;

namespace Build.ViewModel.ViewModels
{
    /// <summary>
    /// Viewmodel of the help window
    /// </summary>
    public class HelpViewModel : INotifyPropertyChanged
    {
        private bool _isHelpWindowOpen;

        private bool _isDevelopmentVersion;
        //Contains all information about the development version
        private readonly AboutProperties _aboutProperties = new AboutProperties();

        /// <summary>
        /// Get-only over a readonly field, so bindings always get the one AboutProperties object
        /// created with this view model.
        /// </summary>
        public AboutProperties AboutProperties
        {
            get { return _aboutProperties; }
        }

        /// <summary>
        /// Starts with the window closed and the development flag on. These lines write the fields
        /// directly, so no PropertyChanged is raised during construction.
        /// </summary>
        public HelpViewModel()
        {
            _isHelpWindowOpen = false;
            _isDevelopmentVersion = true;
        }

        public bool IsDevelopmentVersion
        {
            get { return _isDevelopmentVersion; }
            set
            {
                if (_isDevelopmentVersion != value)
                {
                    _isDevelopmentVersion = value;
                    OnPropertyChanged("IsDevelopmentVersion");
                }
            }
        }
        
        public bool IsHelpWindowOpen
        {
            get { return _isHelpWindowOpen; }
            set
            {
                if(value != _isHelpWindowOpen)
                {
                    _isHelpWindowOpen = value;
                    OnPropertyChanged("IsHelpWindowOpen");
                }
            }
        }

        #region Implase PropertyChangedEventHandle for the MVVM-Pattern

        // Implements property changed event to keep data and UI synchronized
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual so a derived view model can change how notifications are raised. The handler is
        /// copied to a local first so that a subscriber leaving between the check and the call
        /// cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
