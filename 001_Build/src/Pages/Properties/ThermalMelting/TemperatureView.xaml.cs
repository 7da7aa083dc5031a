/*
 * Code-behind for a four-step assay wizard whose current step is the string in SelectedTab on the
 * shared SelectedTemperatureAssay. Each step has a fixed index: general information 0, measurement
 * spots 1, temperature 2, summary 3. Every transition, whether from a step button or from Next and
 * Back, sets the same three values: the tab name, a true flag at that step's index in
 * TabsIsClickedCollection, and GridHeight. GridHeight is Auto for the first three steps and Star
 * for the summary. Next and Back move exactly one step along that order.
 */
using Build.ViewModel;

namespace Build.Pages.Properties.ThermalMelting {
    /// <summary>
    /// Interaction logic for TemperatureView.xaml
    /// </summary>
    public partial class TemperatureView {
        public TemperatureView() {
            InitializeComponent();

            // An assay whose steps have not been opened yet starts on the general information step.
            var temperatureAssay = MainViewModel.VMProject.ProjectSelection?.SelectedTemperatureAssay;
            // ProjectSelection is null-checked only here. The click handlers dereference
            // ProjectSelection and SelectedTemperatureAssay directly, so they require both to be
            // set by the time a button is pressed.
            if (temperatureAssay != null && string.IsNullOrEmpty(temperatureAssay.SelectedTab)) {
                // Calling the handler directly with a null argument works because the handler
                // reads neither sender nor e. Its three assignments run exactly as if the button
                // had been clicked, including setting flag 0.
                GeneralInformation_OnClick(this, null);
            }
        }

        /// <summary>
        /// The step handlers write the visited flags to true and never clear them. A flag therefore
        /// records that a step was opened at some point, not which step is current.
        /// </summary>
        private void GeneralInformation_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                "TemperatureGeneralInformationView";
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[0] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                System.Windows.GridUnitType.Auto;
        }

        private void MeasurementSpotsButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                "TemperatureMeasurementSpotsView";

            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[1] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                System.Windows.GridUnitType.Auto;
        }

        private void TemperatureButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                "TemperatureTemperatureView";

            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[2] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                System.Windows.GridUnitType.Auto;
        }

        /// <summary>
        /// This is the only step button that sets IsSaveable. That property is set on
        /// SelectedAssay, a different property from the SelectedTemperatureAssay that holds the tab
        /// state.
        /// </summary>
        private void SummaryButton_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                "TemperatureSummaryView";
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[3] = true;
            MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                System.Windows.GridUnitType.Star;
        }

        /// <summary>
        /// The switch matches the exact tab names used by the step handlers. On the summary step,
        /// or for any unrecognized or empty SelectedTab, no case matches and nothing changes. For
        /// example, from "TemperatureMeasurementSpotsView" the handler moves to
        /// "TemperatureTemperatureView", sets flag 2 to true and keeps Auto.
        /// </summary>
        private void Next_Button_Clicked(object sender, System.Windows.RoutedEventArgs e) {
            switch (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab) {
                // Each case repeats the assignments of the matching step button handler, so a
                // change to one step's values has to be made in both places.
                case "TemperatureGeneralInformationView": {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                        "TemperatureMeasurementSpotsView";

                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[1] =
                        true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                        System.Windows.GridUnitType.Auto;
                    break;
                }
                case "TemperatureMeasurementSpotsView": {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                        "TemperatureTemperatureView";

                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[2] =
                        true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                        System.Windows.GridUnitType.Auto;
                    break;
                }
                // Moving into the summary sets the same four values as SummaryButton_OnClick,
                // including IsSaveable and the Star height.
                case "TemperatureTemperatureView": {
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                        "TemperatureSummaryView";

                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[3] =
                        true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                        System.Windows.GridUnitType.Star;
                    break;
                }
            }
        }

        /// <summary>
        /// This mirrors Next_Button_Clicked in reverse order. On the general information step, or
        /// for an unrecognized SelectedTab, no case matches and the step stays where it is.
        /// </summary>
        private void Back_Button_Clicked(object sender, System.Windows.RoutedEventArgs e) {
            switch (MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab) {
                case "TemperatureMeasurementSpotsView": {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                        "TemperatureGeneralInformationView";

                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[0] =
                        true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                        System.Windows.GridUnitType.Auto;
                    break;
                }
                case "TemperatureTemperatureView": {
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                        "TemperatureMeasurementSpotsView";

                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[1] =
                        true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                        System.Windows.GridUnitType.Auto;
                    break;
                }
                // Leaving the summary sets GridHeight back to Auto, the value every non-summary
                // step uses. The target step's flag, index 2, is set to true even though that step
                // was normally visited already.
                case "TemperatureSummaryView": {
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay.IsSaveable = true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.SelectedTab =
                        "TemperatureTemperatureView";

                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.TabsIsClickedCollection[2] =
                        true;
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay.GridHeight =
                        System.Windows.GridUnitType.Auto;
                    break;
                }
            }
        }
    }
}
