using System.Windows;
using Build.Common.Enums;

namespace Build
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The command-line arguments; the first one, when given, is a project file to open.
        /// </summary>
        public static string[] Arguments { get; private set; }

        /// <summary>
        /// The deployment channel of this build; it chooses where the software update looks.
        /// </summary>
        public static DeploymentStatus DeploymentStatus
        {
            get { return DeploymentStatus.Stable; }
        }

        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            Arguments = e.Args;
            new MainWindow().Show();
        }
    }
}
