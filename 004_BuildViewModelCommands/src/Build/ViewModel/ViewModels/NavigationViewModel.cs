/*
 * Exposes a navigation command together with the NavigationProperties it is built from, with the
 * navigation URI set to the relative home page path in the constructor.
 */
namespace Build.ViewModel.ViewModels
{
    using System;
    using System.Windows.Input;
    using Build.Common.PropertyClasses;
    using Commands;

    public class NavigationViewModel
    {
        private readonly ICommand _cmdNavigate;
        private readonly NavigationProperties _navigation = new NavigationProperties();

        public NavigationViewModel()
        {
            Navigation.NavigationUri = new Uri("/Pages/Home.xaml", UriKind.Relative);
            // Created after the URI is assigned, so the command is constructed with the home page
            // already in place.
            _cmdNavigate = new CmdNavigate(Navigation);
        }

        public ICommand CmdNavigate => _cmdNavigate;

        public NavigationProperties Navigation => _navigation;
    }
}
