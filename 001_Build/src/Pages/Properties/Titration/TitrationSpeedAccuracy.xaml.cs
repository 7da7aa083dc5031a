/*
 * Recomputes a titration assay's derived settings when the user releases the speed/accuracy
 * slider, and shows an info dialog about that slider. Both slider handlers read the selected
 * titration assay from the shared MainViewModel.VMProject selection. When that assay is in auto
 * mode, they run the concentration plot command and then, if allowed, the vial-filling command.
 * Each handler then sets the assay's IncubationTime from its Kon, Clow and Koff values, whether or
 * not auto mode is on.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Build.Common.PropertyClasses.Project.Titration;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.Titration
{
    /// <summary>
    /// Interaction logic for TitrationSpeedAccuracy.xaml
    /// </summary>
    public partial class TitrationSpeedAccuracy
    {

        #region Constructor

        public TitrationSpeedAccuracy()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs when a thumb drag ends. IncubationTime is 3 divided by (Kon*Clow + Koff), then
        /// divided by 60. The result is rounded to one decimal by formatting it with "0.#" and
        /// parsing it back, then raised to TEN_SECONDS_IN_MINUTES if it is lower. For example, Kon
        /// 100000, Clow 0.000001 and Koff 0.01 give a sum of 0.11; 3/0.11 is about 27.27, divided
        /// by 60 is about 0.4545, and the rounding yields 0.5.
        /// </summary>
        private void ConcentrationSpacingSlider_OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            #region if (!this.IsVisible) return;

            // Skips all recalculation while the page is not shown, so slider events from a hidden
            // view leave the assay untouched.
            if (!IsVisible) return;

            #endregion

            // This assay is the argument passed to every command below, and the incubation time is
            // written back onto it.
            var selectedTitrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            if (selectedTitrationAssay.IsAuto)
            {
                // update VC, ConcentrationData, Volume
                if (selectedTitrationAssay.IsAuto)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(selectedTitrationAssay);
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(selectedTitrationAssay);
                    // The vial-filling step runs only after the concentration plots are computed,
                    // and only if the command reports that it can execute for this assay.
                    if (MainViewModel.VMProject.CmdFillVialsTitration.CanExecute(selectedTitrationAssay))
                    {
                        MainViewModel.VMProject.CmdFillVialsTitration.Execute(selectedTitrationAssay);
                    }
                }
            }

            // update processing time, never less than the 10 s the assay accepts
            MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IncubationTime = Math.Max(TitrationAssay.TEN_SECONDS_IN_MINUTES,
                Convert.ToDouble((3/
                 ((Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kon)*
                   Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Clow)) +
                  Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Koff))/60).
                    ToString("0.#")));
        }

        /// <summary>
        /// Runs on any mouse button release over the slider, so a value change made without a thumb
        /// drag also triggers the recalculation. After a drag, both this handler and the drag
        /// handler may run, repeating the same work, including the incubation time formula and its
        /// lower bound.
        /// </summary>
        private void ConcentrationSpacingSlider_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            #region if (!this.IsVisible) return;

            if (!IsVisible) return;

            #endregion

            var selectedTitrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

            if (selectedTitrationAssay.IsAuto)
            {
                // update VC, ConcentrationData, Volume
                if (selectedTitrationAssay.IsAuto)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(selectedTitrationAssay);
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(selectedTitrationAssay);
                    // As in the drag handler, filling vials depends on CanExecute for the selected
                    // assay.
                    if (MainViewModel.VMProject.CmdFillVialsTitration.CanExecute(selectedTitrationAssay))
                    {
                        MainViewModel.VMProject.CmdFillVialsTitration.Execute(selectedTitrationAssay);
                    }
                }
            }

            // update processing time, never less than the 10 s the assay accepts
            MainViewModel.VMProject.
                ProjectSelection.SelectedTitrationAssay.IncubationTime = Math.Max(TitrationAssay.TEN_SECONDS_IN_MINUTES, Convert.ToDouble((3/
                                                                          ((Convert.ToDouble(
                                                                                MainViewModel.VMProject.
                                                                                    ProjectSelection.
                                                                                    SelectedTitrationAssay.Kon)*
                                                                            Convert.ToDouble(
                                                                                MainViewModel.VMProject.
                                                                                    ProjectSelection.
                                                                                    SelectedTitrationAssay.Clow)) +
                                                                           Convert.ToDouble(
                                                                               MainViewModel.VMProject.
                                                                                   ProjectSelection.
                                                                                   SelectedTitrationAssay.Koff))/60).
                    ToString("0.#")));
        }

        /// <summary>
        /// Click handler for the info control; it only opens a modal message dialog explaining
        /// which way to move the slider and changes no assay state.
        /// </summary>
        private void ShowInfoTextSpeedAccuracy(object sender, RoutedEventArgs e)
        {
            var message = "Move the slider towards speed, if you prefer a fast\nbut less accurate assay." + "\n\n" +
                          "Move the slider towards accuracy, if you prefer an\naccurate but more time consuming assay.";
            const string title = "Info";
            const string button = "OK";

            ModernDialog.ShowMessage(message, title, button);
        }

        #endregion
    }
}
