/*
 * Acts as a static locator that hands out one shared instance each of the navigation, settings,
 * project, visual-states and help view models. Each getter creates its instance on first read with
 * double-checked locking on one static lock object, so threads reading at the same time for the
 * first time get the same object. The setters replace an instance without taking the lock. The
 * PropertyChanged event and its raiser belong to instances and are separate from these static
 * properties, which raise nothing when replaced.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.ViewModel.Commands.Assays;
using Build.ViewModel.Commands.Project;
using ModernDialog = FirstFloor.ModernUI.Windows.Controls.ModernDialog;
using Build.ViewModel.ViewModels;

namespace Build.ViewModel
{
    public class MainViewModel
    {
        private static ViewModels.NavigationViewModel _vMNavigation;
        public static ViewModels.NavigationViewModel VMNavigation
        {
            get
            {
                // Fast path: once the instance exists, it is returned without taking the lock.
                if (_vMNavigation != null) return _vMNavigation;
                lock (locker)
                {
                    // Checked again inside the lock because another thread may have created the
                    // instance between the first check and getting the lock; without this, two
                    // threads could each build their own.
                    return _vMNavigation ?? (_vMNavigation = new NavigationViewModel());
                }
            }
            // Assigning null makes the next read create a fresh instance.
            set { _vMNavigation = value; }
        }

        private static ViewModels.SettingsViewModel _vMSettings;
        public static ViewModels.SettingsViewModel VMSettings
        {
            get
            {
                if (_vMSettings != null) return _vMSettings;
                lock (locker)
                {
                    return _vMSettings ?? (_vMSettings = new SettingsViewModel());
                }
            }
            set { _vMSettings = value; }
        }

        private static ViewModels.ProjectViewModel _vMProject;
        public static ViewModels.ProjectViewModel VMProject
        {
            get
            {
                if (_vMProject != null) return _vMProject;
                lock (locker)
                {
                    return _vMProject ?? (_vMProject = new ProjectViewModel());
                }
            }
            set { _vMProject = value; }
        }

        private static ViewModels.VisualStatesViewModel _vMVisualStates;
        public static Build.ViewModel.ViewModels.VisualStatesViewModel VMVisualStates
        {
            get
            {
                if (_vMVisualStates != null) return _vMVisualStates;
                lock (locker)
                {
                    return _vMVisualStates ?? (_vMVisualStates = new VisualStatesViewModel());
                }
            }
            set { _vMVisualStates = value; }
        }

        private static ViewModels.HelpViewModel _vMHelp;
        public static ViewModels.HelpViewModel VMHelp
        {
            get
            {
                if (_vMHelp != null) return _vMHelp;
                lock (locker)
                {
                    return _vMHelp ?? ( _vMHelp = new HelpViewModel());
                }
            }
            set { _vMHelp = value; }
        }

        #region PropertyChanged Event

        /// <summary>
        /// One lock is shared by all five getters, so first-time creation of any view model waits
        /// for creation of any other. As a static field initializer, it is set before any getter
        /// can use it.
        /// </summary>
        private static readonly object locker = new object();
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler to a local so that a subscriber detaching between the null check and
        /// the call cannot cause a null invocation. CallerMemberName supplies the calling member's
        /// name when no name is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
