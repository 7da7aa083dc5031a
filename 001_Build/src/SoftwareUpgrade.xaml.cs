/*
 * When the window loads, it builds one update source from the deployment status and installed
 * version, clears old downloads, checks for an update and asks whether to install it. If the user
 * accepts, it flags DownloadInProgress and starts the updater, which reports download progress to
 * the progress bar. The window closes itself unless a download is running, and the updater's
 * ApplicationCanBeShutDown event ends the whole application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using Build.Common.Enums;
using Build.Common.Messaging;
using Build.ViewModel;
using DbsSoftwareUpdate;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build
{
    /// <summary>
    /// Interaction logic for SoftwareUpgrade.xaml
    /// </summary>
    public partial class SoftwareUpgrade
    {
        public SoftwareUpgrade()
        {
            InitializeComponent();
            // This handler ends the whole application, not just this window, when the updater
            // raises the event.
            Updater.ApplicationCanBeShutDown += OnApplicationCanBeShutDown;
        }

        private void OnApplicationCanBeShutDown(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void SoftwareUpgrade_OnLoaded(object sender, RoutedEventArgs e)
        {
            List<SoftwareUpdateSource> updTable = new List<SoftwareUpdateSource>()
            {
                SoftwareUpdatePaths.SoftwareUpdateSource(App.DeploymentStatus,MainViewModel.VMHelp.AboutProperties.Version)
            };
            Updater.CleanupDownloadFolder(updTable);
            Updater.CheckForUpdate(updTable);
            // The table has one entry, so this yields that entry or null.
            SoftwareUpdateSource source = updTable.FirstOrDefault(x => x.IsUpdateAvailable);
            if (source != null)
            {
                string message =
                    $"There is a newer version of {source.SoftwareName} available.\n" +
                    $"Do you want to update now ?\n\nInstalled version: {source.SoftwareVersion}\n" +
                    $"Available version: {source.UpdateVersion}";
                MessageBoxResult mbres = ModernDialog.ShowMessage(message, "Software Update", MessageBoxButton.YesNo);
                if (mbres == MessageBoxResult.Yes)
                {
                    try
                    {
                        // This is set before PerformUpdate so that, if the call returns without
                        // throwing, the check below keeps the window open to show progress.
                        MainViewModel.VMSettings.DownloadInProgress = true;
                        Updater.PerformUpdate(source, DownloadProgressChanged, true);
                    }
                    catch (Exception exception)
                    {
                        // The flag is cleared on failure so the window closes below, and the error
                        // text goes to the shared system message.
                        MainViewModel.VMSettings.DownloadInProgress = false;
                        MessageHandling.SystemMessage = exception.Message;
                    }
                }
            }
            // This is also true when no update was found or the user answered No.
            if (MainViewModel.VMSettings.DownloadInProgress == false)
                Close();
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgressBar.Value = e.ProgressPercentage;
        }
    }
}
