/*
 * Code-behind for the sizing page's three-step tab flow: general information, measurement spots
 * and summary. Each handler sets the selected sizing assay's SelectedTab to a view name and marks
 * that step in TabsIsClickedCollection (indexes 0, 1 and 2 in that order). It also picks the grid
 * row sizing. All state is written to MainViewModel.VMProject.ProjectSelection, and Next and Back
 * decide their move by reading SelectedTab back from it.
 */
using System.Windows;
using System.Windows.Controls;
using Build.ViewModel;

namespace Build.Pages.Properties.ConjugateSizing
{
    /// <summary>
    ///     Interaction logic for SizeView.xaml
    /// </summary>
    public partial class SizeView : UserControl
    {
        public SizeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tab Views
        /// </summary>
        private void GeneralInformationButton_OnClick(object sender, RoutedEventArgs e)
        {
            // SelectedTab is matched as plain text by the Next and Back switches, so these names
            // must stay exactly as written.
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTab = "SizeGeneralInformationView";
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.TabsIsClickedCollection[0] = true;
            // Auto sizes the grid row to its content; only the summary step uses Star.
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.GridHeight = GridUnitType.Auto;
        }

        private void MeasurementSpotsButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTab = "SizeMeasurementSpotsView";
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.TabsIsClickedCollection[1] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.GridHeight = GridUnitType.Auto;
        }

        private void SummaryButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Reaching the summary marks the assay as saveable. This handler, Next from
            // measurement spots, and Back from the summary all set it.
            MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;

            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTab = "SizeSummaryView";
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.TabsIsClickedCollection[2] = true;
            // Star makes the summary fill the remaining height instead of sizing to its content.
            MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.GridHeight = GridUnitType.Star;
        }

        /// <summary>
        /// Navigate to next Tabs
        /// </summary>
        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            // Moves one step forward. On the summary, or on any tab name not listed, no case
            // matches and nothing changes.
            switch (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTab)
            {
                case "SizeGeneralInformationView":
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTab = "SizeMeasurementSpotsView";
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.TabsIsClickedCollection[1] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.GridHeight = GridUnitType.Auto;
                    break;

                case "SizeMeasurementSpotsView":
                    // Going to the summary through Next makes the assay saveable, just as the
                    // Summary button does.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTab = "SizeSummaryView";
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.TabsIsClickedCollection[2] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.GridHeight = GridUnitType.Star;
                    break;
            }
        }

        private void Back_Button_Clicked(object sender, RoutedEventArgs e)
        {
            // Moves one step back. On general information, the first step, no case matches and the
            // tab stays where it is.
            switch (MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTab)
            {
                case "SizeMeasurementSpotsView":
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTab = "SizeGeneralInformationView";
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.TabsIsClickedCollection[2] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.GridHeight = GridUnitType.Auto;
                    break;

                case "SizeSummaryView":
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
                    // Returning from the summary to measurement spots marks index 1 and restores
                    // Auto height in place of Star.
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.SelectedTab = "SizeMeasurementSpotsView";
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.TabsIsClickedCollection[1] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay.GridHeight = GridUnitType.Auto;
                    break;
            }
        }
    }
}
