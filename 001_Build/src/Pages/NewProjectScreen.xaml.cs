using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.ViewModel;

namespace Build.Pages
{
    /// <summary>
    /// The project screen: the assay trees, the assays of the selected project and the page of
    /// the selected assay.
    /// </summary>
    public partial class NewProjectScreen : UserControl
    {
        public NewProjectScreen()
        {
            InitializeComponent();
            ShowAssayPage(MainViewModel.VMProject.ProjectSelection?.SelectedAssay);
        }

        private void NewAssayButton_OnClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// A double click on an item of the trees adds that assay (or tool) to the project as the
        /// new-assay menu does.
        /// </summary>
        private void AssaysTree_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var assay = (e.OriginalSource as FrameworkElement)?.DataContext as Assay;
            if (assay != null && MainViewModel.VMProject.CmdAddAssay.CanExecute(assay))
            {
                MainViewModel.VMProject.CmdAddAssay.Execute(assay);
            }
        }

        /// <summary>
        /// Deletes the selected assay and, once it is gone, records the deletion for undo as Cut
        /// does.
        /// </summary>
        private void DeleteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var project = MainViewModel.VMProject.ProjectSelection;
            var assay = project.SelectedAssay;
            int index = project.AssayCollection.IndexOf(assay);
            if (!MainViewModel.VMProject.CmdDeleteLoadedAssay.CanExecute(assay))
                return;
            MainViewModel.VMProject.CmdDeleteLoadedAssay.Execute(assay);
            if (!project.AssayCollection.Contains(assay))
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeAssayInCollection(project, "DeleteAssay", null, "Assay", assay, index);
        }

        private void LoadedAssaysListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowAssayPage(MainViewModel.VMProject.ProjectSelection?.SelectedAssay);
        }

        /// <summary>
        /// Ctrl+Z undoes and Ctrl+Y redoes the last change recorded in the project's history.
        /// </summary>
        private void NewProjectScreen_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers != ModifierKeys.Control)
                return;
            if (e.Key == Key.Z)
            {
                MainViewModel.VMProject.UnDoObject.Undo(1);
                e.Handled = true;
            }
            else if (e.Key == Key.Y)
            {
                MainViewModel.VMProject.UnDoObject.Redo(1);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shows the page that edits the selected assay, chosen by its type.
        /// </summary>
        private void ShowAssayPage(Assay assay)
        {
            AssayPageContent.Content = assay == null ? null : GetAssayPage(assay);
        }

        private static UserControl GetAssayPage(Assay assay)
        {
            switch (assay.Type)
            {
                case FileType.ChannelFile:
                    return new Properties.Channel();
                case FileType.PassivationFile:
                    return new Properties.Passivation();
                case FileType.RegenerationFile:
                    return new Properties.Regeneration();
                case FileType.WashFile:
                    return new Properties.Wash();
                case FileType.VentFile:
                    return new Properties.Vent();

                case FileType.KineticFile:
                    // The page edits SelectedKineticAssay, so it follows the selected assay.
                    if (assay is KineticAssay kineticAssay)
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay = kineticAssay;
                    return new Properties.Kinetic.KineticSummary();

                case FileType.KineticSizingFile:
                    // The pages edit SelectedKineticSizingAssay, so it follows the selected assay.
                    if (assay is KineticSizingAssay kineticSizingAssay)
                        MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay = kineticSizingAssay;
                    return new Properties.KineticSizing.KineticSizingView();

                case FileType.SizingFile:
                    // The size pages edit the project's selected size assay.
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay = (SizeAssay)assay;
                    return new Properties.ConjugateSizing.SizeView();

                case FileType.ThermalMeltingFile:
                    // The pages edit SelectedTemperatureAssay, so it follows the selected assay.
                    if (assay is TemperatureAssay temperatureAssay)
                        MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay = temperatureAssay;
                    return new Properties.ThermalMelting.TemperatureView();

                case FileType.TitrationFile:
                    // The pages edit SelectedTitrationAssay, so it follows the selected assay.
                    if (assay is TitrationAssay titrationAssay)
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay = titrationAssay;
                    return new Properties.Titration.TitrationView();

                default:
                    return null;
            }
        }
    }
}
