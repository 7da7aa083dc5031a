/*
 * Navigates by turning the command parameter's text into a relative URI and assigning it to
 * NavigationUri on the navigation object given to the constructor. The command is always enabled.
 */
namespace Build.ViewModel.Commands
{
    using System;
    using System.Windows.Input;
    using Build.Common.PropertyClasses;

    public class CmdNavigate : ICommand
    {
        private readonly NavigationProperties _navigation;

        public CmdNavigate(NavigationProperties navigation)
        {
            _navigation = navigation;
        }

        public void Execute(object parameter)
        {
            var destination = parameter.ToString();
            // UriKind.Relative makes the Uri constructor reject a string that is an absolute
            // address.
            _navigation.NavigationUri = new Uri(destination, UriKind.Relative);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }
    }
}
