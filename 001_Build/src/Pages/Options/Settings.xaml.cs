using System.Windows;
using System.Windows.Controls;
using Build.ViewModel;

namespace Build.Pages.Options
{
    /// <summary>
    /// The saving folder and the visual settings, read from the configuration when shown.
    /// </summary>
    public partial class Settings : UserControl
    {
        public Settings()
        {
            InitializeComponent();
        }

        private void Settings_OnLoaded(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMSettings.CmdGetSavingFolder.Execute(null);
            MainViewModel.VMSettings.CmdGetVisualSettings.Execute(null);
        }

        private void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMNavigation.CmdNavigate.Execute("/Pages/Home.xaml");
        }
    }
}
