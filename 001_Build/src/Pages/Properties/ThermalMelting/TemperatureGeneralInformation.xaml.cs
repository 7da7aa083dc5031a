/*
 * Holds the general-information handlers for a thermal melting assay. Two toggle buttons pick the
 * measurement mode. Checking the first one sets SelectedFPS to "Yes" with static mode, and
 * unchecking it sets "No" with dynamic mode. Either way, SetExPoParametersForMelting then runs on
 * the assay whose name matches the selected assay. Preview mouse-down handlers keep a checked
 * toggle from being turned off by clicking it again. Other handlers add a sample through project
 * commands, keep a list from holding a selection, show fixed info dialogs, and copy the melting
 * buffer name into the buffer vial and sample.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.ThermalMelting
{
    /// <summary>
    /// Interaction logic for TemperatureGeneralInformation.xaml
    /// </summary>
    public partial class TemperatureGeneralInformation
    {
        public TemperatureGeneralInformation()
        {
            InitializeComponent();
        }

        private void ShowInfoTextFPS(object sender, RoutedEventArgs e)
        {
            const string Message = "Choose between Molecular Dynamics and Proximity Sensing Mode.\n\nMolecular Dynamics\nIncludes electrical switching of nanolevers and provides dynamic response data (measurement of hydrodynamic friction).\n\nProximity Sensing\nHolds nanolevers in upward position only and provides fluorescence proximity data (measurement of changes to the molecular environment of the fluorophore).";
            const string Title = "Info";
            const string OkButtonName = "OK";
            ModernDialog.ShowMessage(Message, Title, OkButtonName);
        }

        private void ShowInfoConcentrationLigand(object sender, RoutedEventArgs e)
        {
            const string Message = "It is recommended to use a cNL concentration of 500 nM.\nWhen working with lower cNL concentrations, the hybridization time \nis automatically increased to guarantee a completely functionalized surface.\n\nIf you're not sure about your cNL concentration or if your cNL is an RNA, select 100 nM.";
            const string Title = "Info";
            const string OkButtonName = "OK";
            ModernDialog.ShowMessage(Message, Title, OkButtonName);
        }

        /// <summary>
        /// Marking the mouse-down handled before the button sees it stops the click, so clicking an
        /// already checked toggle leaves it checked; an unchecked one still reacts normally.
        /// </summary>
        private void FpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as ToggleButton).IsChecked == true)
            {
                e.Handled = true;
            }
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            // Returns early while the page is hidden, so IsChecked changes made while the page is
            // not shown leave the assay unchanged.
            if (!IsVisible)
            {
                return;
            }

            // The assay is found by matching the selected assay's name. First throws
            // InvalidOperationException when no name matches, and with duplicate names only the
            // earliest match is changed.
            var temperatureAssay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            temperatureAssay.SelectedFPS = "Yes";
            // The script reads the mode: proximity sensing is the static mode.
            temperatureAssay.SelectedMeasurement = MeasurementMode.StaticMode;
            // Runs last, after both SelectedFPS and SelectedMeasurement hold their new values.
            temperatureAssay.SetExPoParametersForMelting();
        }


        /// <summary>
        /// Mirrors the checked handler with "No" and dynamic mode, using the same visibility guard
        /// and name lookup.
        /// </summary>
        private void FpsToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }

            var temperatureAssay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            temperatureAssay.SelectedFPS = "No";
            temperatureAssay.SelectedMeasurement = MeasurementMode.DynamicMode;
            temperatureAssay.SetExPoParametersForMelting();
        }

        /// <summary>
        /// Applies the same already-checked guard to the second toggle button.
        /// </summary>
        private void NoFpsToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as ToggleButton).IsChecked == true)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Order matters: the sample is added first, then the run time is recomputed with it (as the
        /// summary's Add does, through the project's total time, which also renews the samples that
        /// the rack is filled from), then the assay's autosampler layout is cleared.
        /// </summary>
        private void AddSample(object sender, RoutedEventArgs e)
        {
            // Captured before the commands run, so the TabsCollection reassignment below acts on
            // the assay that was selected when the click came in.
            var selectedTemperature = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;

            // Only the add step checks CanExecute first. The total-time command then runs
            // unconditionally with a null parameter.
            if (MainViewModel.VMProject.CmdAddSampleTemperature.CanExecute(MainViewModel.VMProject.ProjectSelection.SelectedAssay))
                MainViewModel.VMProject.CmdAddSampleTemperature.Execute(MainViewModel.VMProject.ProjectSelection.SelectedAssay);
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            if (MainViewModel.VMProject.CmdClearAutosamplerForAssay.CanExecute(MainViewModel.VMProject.ProjectSelection.SelectedAssay))
            {
                MainViewModel.VMProject.CmdClearAutosamplerForAssay.Execute(MainViewModel.VMProject.ProjectSelection.SelectedAssay);
            }

            // Assigns a new ObservableCollection with the same strings in the same order, so
            // TabsCollection gets a new reference while its contents stay unchanged.
            selectedTemperature.TabsCollection = new System.Collections.ObjectModel.ObservableCollection<string>(selectedTemperature.TabsCollection);

            return;
        }

        private void ListOfSelectedMeas_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection raises SelectionChanged once more. That second call sets null
            // again, which changes nothing, so the loop stops there.
            ListOfSelectedMeas.SelectedItem = null;
        }

       /// <summary>
       /// This runs on every key press as well as on LostFocus. An empty name falls back to
       /// "Melting Buffer". The melting buffer vial's sample label and the buffer sample that the
       /// script reads (type Id 8) are kept equal to the name, if they exist.
       /// </summary>
       private void MeltingBufferLostFocus(object sender, RoutedEventArgs e)
        {
            var temperature = MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay;
            if (temperature != null)
            {
                // A name of only spaces is not empty and is kept as it is.
                if (string.IsNullOrEmpty(temperature.MeltingBuffer))
                {
                    temperature.MeltingBuffer = "Melting Buffer";
                }

                // Only the first vial of type Buffer gets the new label; any later buffer vials
                // keep their old one.
                var vialParameterItem = temperature.VialParameters.FirstOrDefault(x => x.SelectedType == VialType.Buffer);
                if (vialParameterItem != null)
                {
                    vialParameterItem.Sample = temperature.MeltingBuffer;
                }

                // As with the vial, only the first matching sample is renamed, and nothing happens
                // when none exists.
                var bufferName = temperature.SampleList.FirstOrDefault(x => x.Type.Id == 8);
                if (bufferName != null)
                    bufferName.Name = temperature.MeltingBuffer;
            }
        }
    }
}
