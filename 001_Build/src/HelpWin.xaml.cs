using System;
using System.IO;
using System.Windows;
using Build.ViewModel;

namespace Build
{
    /// <summary>
    /// Shows the help page of the screen the user is on (ProjectViewModel.HelpWindow), from the
    /// Help folder beside the program. One help window is open at a time.
    /// </summary>
    public partial class HelpWin : Window
    {
        public HelpWin()
        {
            InitializeComponent();
        }

        private void HelpWin_OnLoaded(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMHelp.IsHelpWindowOpen = true;
            var helpPage = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", MainViewModel.VMProject.HelpWindow);
            if (File.Exists(helpPage))
            {
                HelpBrowser.Navigate(new Uri(helpPage));
            }
        }

        private void HelpWin_OnClosed(object sender, EventArgs e)
        {
            MainViewModel.VMHelp.IsHelpWindowOpen = false;
        }
    }
}
