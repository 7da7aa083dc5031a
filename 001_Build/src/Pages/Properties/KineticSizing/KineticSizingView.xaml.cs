/*
 * Drives tab navigation for a kinetic sizing assay's property page. Each tab button and the Next
 * and Back buttons write three things to the selected kinetic sizing assay in the shared main view
 * model: the SelectedTab string naming the view to show, a true flag in TabsIsClickedCollection,
 * and GridHeight. Next and Back move through the fixed order general information, interaction
 * parameters, measurement spots, summary by switching on the current SelectedTab string. A value
 * that matches no case leaves everything unchanged. Reaching the summary also sets IsSaveable on
 * the selected assay.
 */
using System.Windows;
using System.Windows.Controls;
using Build.ViewModel;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// Interaction logic for KineticSizingView.xaml
    /// </summary>
    public partial class KineticSizingView
    {
        public KineticSizingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Index 0 of TabsIsClickedCollection goes with general information, and the tab buttons
        /// use 0 to 3 in tab order. The collection therefore needs at least four entries, or the
        /// summary button's write throws.
        /// </summary>
        private void GeneralInformationButton_OnClick(object sender, RoutedEventArgs e)
        {
            // These view-name strings must stay exactly equal to the case labels in Next and Back,
            // or those buttons stop moving from that tab.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingGeneralInformationView";
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[0] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Auto;
        }

        private void InteractionParametersButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingInteractionParametersView";
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[1] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Auto;
        }

        private void MeasurementSpotsButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingMeasurementSpotsView";
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[2] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Auto;
        }

        /// <summary>
        /// The saveable flag is written through SelectedAssay, while the tab state is written
        /// through SelectedKineticSizingAssay.
        /// </summary>
        private void SummaryButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingSummaryView";
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[3] = true;
            // Unlike the other tab buttons, the summary button uses Star height, so its row takes
            // the remaining space instead of sizing to its content.
            MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Star;
        }

        /// <summary>
        /// Steps one tab forward. For example, with SelectedTab
        /// "KineticSizingInteractionParametersView" it selects the measurement spots view and sets
        /// flag 2. When the summary is already shown, no case matches and nothing changes.
        /// </summary>
        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            switch (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab)
            {
                case "KineticSizingGeneralInformationView":
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingInteractionParametersView";
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[1] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Auto;
                    break;
                case "KineticSizingInteractionParametersView":
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingMeasurementSpotsView";
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[2] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Auto;
                    break;
                case "KineticSizingMeasurementSpotsView":
                    // Reaching the summary with Next marks the assay saveable, as the summary
                    // button does.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingSummaryView";
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[3] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Auto;
                    break;
            }
        }

        /// <summary>
        /// Steps one tab back. From the summary it returns to measurement spots. From general
        /// information, or from any unknown string, no case matches and the state stays as it is.
        /// </summary>
        private void Back_Button_Clicked(object sender, RoutedEventArgs e)
        {
            switch (MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab)
            {
                case "KineticSizingInteractionParametersView":
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingGeneralInformationView";
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[1] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Auto;
                    break;
                case "KineticSizingMeasurementSpotsView":
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingInteractionParametersView";
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[2] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Auto;
                    break;
                case "KineticSizingSummaryView":
                    // Leaving the summary keeps IsSaveable at true; nothing here sets it back to
                    // false.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedTab = "KineticSizingMeasurementSpotsView";
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.TabsIsClickedCollection[3] = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.GridHeight = GridUnitType.Auto;
                    break;
            }
        }
    }
}
