using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Build.Common;
using Build.Common.Enums;
using Build.Common.FileAccess;
using Build.Common.Messaging;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.DataAccessLayer;
using Build.ViewModel;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using Telerik.Windows.Controls;

namespace Build
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public MainWindow()
        {
            // The Telerik theme is set before InitializeComponent so the controls created from the
            // XAML already pick it up.
            StyleManager.ApplicationTheme = new Windows8Theme();

            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            //set the Accent color
            string color = HelperForConfigFile.GetParamFromConfig("Color");
            AppearanceManager.Current.AccentColor = Color.FromRgb(96, 169, 23);

            // set the theme
            switch (HelperForConfigFile.GetParamFromConfig("Theme"))
            {
                // Only the exact, case-sensitive value "dark" selects the dark theme. Any other
                // value, or a missing one, falls through to the light theme.
                case "dark":
                    AppearanceManager.Current.ThemeSource = AppearanceManager.DarkThemeSource;
                    break;
                default:
                    AppearanceManager.Current.ThemeSource = AppearanceManager.LightThemeSource;
                    break;
            }

            // The saving folder kept in the config is where new projects are saved and the open
            // dialog starts.
            MainViewModel.VMSettings.CmdGetSavingFolder.Execute(null);

            // From here on each system message (open, save, the recent projects, the settings
            // folder, the software update) is shown to the user. The reads above find no config
            // file on the first start; the saving folder's read has made it by now.
            MessageHandling.SystemMessageChanged += e => Dispatcher.Invoke(() => ModernDialog.ShowMessage(e.SystemMessage, "Message", MessageBoxButton.OK));

            // A project file given on the command line is opened; "new" with the settings that
            // CmdNewProject passes starts a new project.
            var args = App.Arguments;
            if (args != null && args.Length == 4 && args[0] == "new")
            {
                GoToNewProjectScreen(args[1], args[2], args[3]);
            }
            else if (args != null && args.Length > 0)
            {
                var fileInfo = new FileInfo(args[0]);
                var exists = fileInfo.Exists;
                if (exists && MainViewModel.VMProject.CmdOpenProject.CanExecute(fileInfo.FullName))
                {
                    MainViewModel.VMProject.CmdOpenProject.Execute(fileInfo.FullName);
                }
            }
        }

        /// <summary>
        /// The flags arrive as strings and only the exact text "True" counts as true.
        /// Selected96Plate keeps the container's default unless the text is "PcrPlate" or
        /// "DeepwellPlate".
        /// </summary>
        public void GoToNewProjectScreen(string isAutosampler48, string selected96Plate, string isDrx2)
        {
            MainViewModel.VMSettings.FileSaveOptions.SavingFolder = FileSaveFolder.FolderPath();
            // The configured folder may not exist, so fall back to C:\ to give GetNewProjectName
            // an existing directory to search.
            if (!Directory.Exists(MainViewModel.VMSettings.FileSaveOptions.SavingFolder))
            {
                MainViewModel.VMSettings.FileSaveOptions.SavingFolder = @"C:\";
            }
            string newProjectName = HelperForOpenSave.GetNewProjectName(new FileSystem(), MainViewModel.VMSettings.FileSaveOptions.SavingFolder);

            ProjectContainer container = GetEmptyProject(newProjectName);
            container.IsAutosampler48 = isAutosampler48 == "True" ? true : false;
            container.IsDRX2 = isDrx2 == "True" ? true : false;
            if (selected96Plate == "PcrPlate")
            {
                container.Selected96Plate = WellType.PcrPlate;
            }
            else if (selected96Plate == "DeepwellPlate")
            {
                container.Selected96Plate = WellType.DeepwellPlate;
            }

            // The assays loaded below are looked up afterwards through ProjectSelection, so the
            // container has to be selected before they are loaded.
            MainViewModel.VMProject.LoadedProjects.Add(container);
            MainViewModel.VMProject.ProjectSelection = container;


            // Empty every assay collection of the container from GetProjectContainer, so the new
            // project holds only the defaults added below.
            container.AssayCollection.Clear();
            container.KineticSizingAssayCollection.Clear();
            container.SizeAssayCollection.Clear();
            container.TitrationAssayCollection.Clear();
            container.TemperatureAssayCollection.Clear();
            container.VentAssayCollection.Clear();
            container.PassivationAssayCollection.Clear();
            container.ChannelAssayCollection.Clear();

            //add the setup assay and the passivation assay as an object
            Assay setupAssay = new Assay { Name = "Common", Type = FileType.Common, IsDeleteable = false };
            // The load order Common, Channel 1, Passivation is also the order the assays are
            // listed in.
            MainViewModel.VMProject.CmdLoadAssay.Execute(setupAssay);

            // Channel 1 is created with IsDeleteable false, so a new project always keeps this
            // channel assay.
            ChannelAssay channelAssay = new ChannelAssay() { Name = "Channel 1", Type = FileType.ChannelFile, ChannelNr = 1, IsChannel1 = true, IsChannel2 = false, IsChannel3 = false, IsChannel4 = false, IsDeleteable = false };
            MainViewModel.VMProject.CmdLoadAssay.Execute(channelAssay);

            PassivationAssay passivation = new PassivationAssay(container) { Name = "Passivation", Type = FileType.PassivationFile };
            MainViewModel.VMProject.CmdLoadAssay.Execute(passivation);

            // First throws InvalidOperationException if no ChannelAssay ended up in the
            // collection.
            MainViewModel.VMProject.ProjectSelection.SelectedAssay = MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.ChannelFile);
            // The placeholder with type AddAssayFile is added last and after the selection.
            // It stays the final entry, is never the selected assay, and
            // LoadedAssayTemplateSelector renders it with the new-assay template.
            MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(new Assay() {Name = "", Type = FileType.AddAssayFile, IsDeleteable = false});
            // The total time beside the new-assay button is that of the default assays.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            MainViewModel.VMNavigation.CmdNavigate.Execute("/Pages/NewProjectScreen.xaml");
        }

        public ProjectContainer GetEmptyProject(string parameter)
        {
            ProjectContainer container = ProjectContainer.GetProjectContainer();
            container.ProjectName = parameter;
            container.CreationDate = DateTime.Now;
            // The project starts unsaved, so answering Yes on close goes through save-as.
            container.IsProjectSaved = false;
            return container;
        }

        public void OpenProject(string fileName)
        {
            var viewModel = MainViewModel.VMProject;
            // If CanExecute returns false, the file is not opened and no message is shown.
            if (viewModel.CmdOpenProject.CanExecute(fileName))
                viewModel.CmdOpenProject.Execute(fileName);
        }

        private void MainWindow_OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // Windows titled "PassivationInfo" are closed first, even when the user later cancels
            // closing the main window.
            for (int i = 0; i < Application.Current.Windows.Count; i++)
            {
                var win = Application.Current.Windows[i];
                if (win != null && win.Title == "PassivationInfo")
                {
                    win.Close();
                }
            }
            // to ask the user before closing when there are some loaded projects
            if (MainViewModel.VMProject.ProjectSelection != null && !MainViewModel.VMVisualStates.VisualStates.IsBusy && !MainViewModel.VMProject.CloseRequested)
            {
                if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Count > 0)
                {
                    const string messageBoxText = "Do you want to save the assay before closing?";
                    const string caption = "Close Assay";
                    switch (ModernDialog.ShowMessage(messageBoxText, caption, MessageBoxButton.YesNoCancel))
                    {
                        case MessageBoxResult.Yes:
                            // When the project is already saved, this close is cancelled and
                            // CloseRequested is set; once this handler has returned, save-and-close
                            // overwrites the project and shuts down, and that close passes the
                            // check above without a prompt.
                            if (MainViewModel.VMProject.ProjectSelection.IsProjectSaved)
                            {
                                MainViewModel.VMProject.CloseRequested = true;
                                cancelEventArgs.Cancel = true;
                                var project = MainViewModel.VMProject.ProjectSelection;
                                Dispatcher.BeginInvoke(new Action(() => MainViewModel.VMProject.CmdSaveAndClose.Execute(project)));
                            }
                            else if (MainViewModel.VMProject.CmdSaveAsProject.CanExecute(
                                     MainViewModel.VMProject.ProjectSelection))
                            {
                                // When save-as runs, Cancel stays false, so the window closes
                                // after Execute returns.
                                MainViewModel.VMProject.CmdSaveAsProject.Execute(MainViewModel.VMProject.ProjectSelection);
                            }
                            break;
                        case MessageBoxResult.No:
                            //save wasn't clicked
                            break;
                        case MessageBoxResult.Cancel:
                            // Cancel keeps the window and the loaded projects open.
                            cancelEventArgs.Cancel = true;
                            break;
                    }
                }
            }
        }

        private void MainWindow_OnStateChanged(object sender, EventArgs e)
        {
            // While busy, the window is forced back to maximized whenever it is minimized or
            // restored.
            if (MainViewModel.VMVisualStates.VisualStates.IsBusy)
            {
                if (WindowState == WindowState.Minimized || WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
            }
        }
    }
}
