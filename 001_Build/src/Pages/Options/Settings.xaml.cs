using System.Windows;
using System.Windows.Controls;
using Build.Common;
using Build.ViewModel;
using FirstFloor.ModernUI.Presentation;

namespace Build.Pages.Options
{
    /// <summary>
    /// The saving folder, the visual settings and the theme, read from the configuration when
    /// shown, and the notices the user chose not to see again.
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
            // MainWindow takes "dark" for the dark theme and anything else for the light one.
            ThemeComboBox.SelectedIndex = HelperForConfigFile.GetParamFromConfig("Theme") == "dark" ? 1 : 0;
        }

        private void ThemeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var theme = (string)((ComboBoxItem)ThemeComboBox.SelectedItem).Content;
            HelperForConfigFile.SaveParamInConfigFile("Theme", theme);
            AppearanceManager.Current.ThemeSource = theme == "dark" ? AppearanceManager.DarkThemeSource : AppearanceManager.LightThemeSource;
        }

        private void ResetPopupButton_OnClick(object sender, RoutedEventArgs e)
        {
            HelperForPopup.ResetPopup(MainViewModel.VMProject.ProjectSelection);
        }

        private void BackButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMNavigation.CmdNavigate.Execute("/Pages/Home.xaml");
        }
    }
}
