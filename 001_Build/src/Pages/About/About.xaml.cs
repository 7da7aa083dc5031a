/*
 * Code-behind for the About page: its update button opens a SoftwareUpgrade dialog through
 * ShowDialog, and its back button runs the shared navigation command with the home page's path.
 */
using System.Windows;
using System.Windows.Controls;
using Build.ViewModel;

namespace Build.Pages.About
{
    /// <summary>
    /// The program's version and the software update.
    /// </summary>
    public partial class About : UserControl
    {
        public About()
        {
            InitializeComponent();
        }

        private void SoftwareUpdateButton_OnClick(object sender, RoutedEventArgs e)
        {
            new SoftwareUpgrade().ShowDialog();
        }

        private void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMNavigation.CmdNavigate.Execute("/Pages/Home.xaml");
        }
    }
}
