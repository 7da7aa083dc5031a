/*
 * Drives a four-step wizard for editing the selected titration assay: general information,
 * interaction parameters, measurement spots and summary. The current step is held as a view name
 * string in the assay's SelectedTab. Each step button or Next/Back click writes that string, sets
 * a step's flag in TabsIsClickedCollection and sets GridHeight. All of this state lives on
 * MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, so a recreated view keeps the
 * stored step unless none was stored. Reaching or leaving the summary step also marks the selected
 * assay as saveable.
 */
using System.Windows;
using Build.ViewModel;

namespace Build.Pages.Properties.Titration
{
    /// <summary>
    /// Interaction logic for TitrationView.xaml
    /// </summary>
    public partial class TitrationView
    {
        public TitrationView()
        {
            InitializeComponent();

            // An assay whose steps have not been opened yet starts on the general information step.
            var titrationAssay = MainViewModel.VMProject.ProjectSelection?.SelectedTitrationAssay;
            // The null-conditional lets the view be constructed with no project selection; an
            // assay that already has a SelectedTab keeps it.
            if (titrationAssay != null && string.IsNullOrEmpty(titrationAssay.SelectedTab))
            {
                // Reuses the button handler to select the first step; that handler does not read
                // its sender or event args, so null is passed for both.
                GeneralInformationButton_OnClick(this, null);
            }
        }

        /// <summary>
        /// Each step handler makes the same three writes: the step's view name, its visited flag at
        /// the index of its position (0 to 3), and the grid height.
        /// </summary>
        private void GeneralInformationButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab =
                "TitrationGeneralInformationView";
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[0] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight = GridUnitType.Auto;
        }

        private void InteractionParametersButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab =
                "TitrationInteractionParametersView";
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[1] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight = GridUnitType.Auto;
        }

        private void MeasurementSpotsButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab =
                "TitrationMeasurementSpotsView";
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[2] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight = GridUnitType.Auto;
        }

        private void SummaryButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Opening the summary directly also flags the assay as saveable, through SelectedAssay
            // rather than SelectedTitrationAssay.
            MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab = "TitrationSummaryView";
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[3] = true;
            // Only this handler selects Star rather than Auto for GridHeight; reaching the summary
            // through Next or Back uses Auto.
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight = GridUnitType.Star;
        }

        /// <summary>
        /// Advances one step based on the current SelectedTab string, so the strings here must
        /// match those written by the step handlers. On the summary step, or with an unrecognised
        /// value, nothing changes.
        /// </summary>
        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            switch (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab)
            {
                case "TitrationGeneralInformationView":
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab =
                            "TitrationInteractionParametersView";
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[1] =
                            true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight =
                            GridUnitType.Auto;
                    break;
                case "TitrationInteractionParametersView":
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab =
                            "TitrationMeasurementSpotsView";
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[2] =
                            true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight =
                            GridUnitType.Auto;
                    break;
                case "TitrationMeasurementSpotsView":
                    // Moving from measurement spots to the summary marks the assay saveable,
                    // matching the Summary button.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab =
                            "TitrationSummaryView";
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[3] =
                            true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight =
                            GridUnitType.Auto;
                    break;
            }
        }

        /// <summary>
        /// Goes back one step; on the general information step, or with an unrecognised value,
        /// nothing changes. The visited flag that gets set is the one at the index of the step
        /// being left, not the one entered.
        /// </summary>
        private void Back_Button_Clicked(object sender, RoutedEventArgs e)
        {
            switch (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab)
            {
                case "TitrationInteractionParametersView":
                    // For example, going back from interaction parameters selects general
                    // information and sets flag 1, leaving flag 0 untouched.
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab =
                            "TitrationGeneralInformationView";
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[1] =
                            true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight =
                            GridUnitType.Auto;
                    break;
                case "TitrationMeasurementSpotsView":
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab =
                            "TitrationInteractionParametersView";
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[2] =
                            true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight =
                            GridUnitType.Auto;
                    break;
                case "TitrationSummaryView":
                    // Leaving the summary still sets IsSaveable to true, so going back keeps the
                    // assay saveable.
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedTab =
                            "TitrationMeasurementSpotsView";
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.TabsIsClickedCollection[3] =
                            true;
                        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.GridHeight =
                            GridUnitType.Auto;
                    break;
            }
        }
    }
}
