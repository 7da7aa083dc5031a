/*
 * Recalculates a kinetic sizing assay after its concentration spacing slider is released. The
 * drag-completed and mouse-up handlers run the same steps. Each reads the assay currently selected
 * in the shared main view model and does nothing unless the page is visible and the assay is in
 * auto mode. For an auto assay it runs the ligand time-plot calculation, then the vial-filling
 * command if that command's CanExecute allows. A separate info handler shows a fixed modal
 * message.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// Interaction logic for KineticSizingSpeedAccuracy.xaml
    /// </summary>
    public partial class KineticSizingSpeedAccuracy
    {
        public KineticSizingSpeedAccuracy()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the slider thumb drag ends.
        /// </summary>
        private void ConcentrationSpacingSlider_OnDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // A hidden page still gets these events; the guard keeps slider changes made while the
            // page is not shown from starting a recalculation.
            if (!IsVisible)
            {
                return;
            }

            // The assay comes from the shared selection at event time, not from the sender. If no
            // kinetic sizing assay is selected, this is null and the IsAuto check throws.
            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (selectedKineticSizingAssay.IsAuto)
            {
                if (selectedKineticSizingAssay.IsAuto)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(selectedKineticSizingAssay);
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(selectedKineticSizingAssay);
                    // Vials are filled only after the time plots are calculated, and only when the
                    // command accepts this assay.
                    if (MainViewModel.VMProject.CmdFillVialsKineticSizing.CanExecute(selectedKineticSizingAssay))
                    {
                        MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(selectedKineticSizingAssay);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the drag handler's steps on every mouse release over the slider, including releases
        /// that did not come from a thumb drag.
        /// </summary>
        private void ConcentrationSpacingSlider_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }

            var selectedKineticSizingAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            if (selectedKineticSizingAssay.IsAuto)
            {
                if (selectedKineticSizingAssay.IsAuto)
                {
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(selectedKineticSizingAssay);
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(selectedKineticSizingAssay);
                    if (MainViewModel.VMProject.CmdFillVialsKineticSizing.CanExecute(selectedKineticSizingAssay))
                    {
                        MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(selectedKineticSizingAssay);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a modal dialog with a fixed text and one OK button; it changes no assay state.
        /// </summary>
        private void ShowInfoTextSpeedAccuracy(object sender, System.Windows.RoutedEventArgs e)
        {
            const string Message = "Move the slider towards speed, if you prefer a fast\nbut less accurate assay.\n\nMove the slider towards accuracy, if you prefer an\naccurate but more time consuming assay.";
            const string Title = "Info";
            const string OkButtonName = "OK";
            ModernDialog.ShowMessage(Message, Title, OkButtonName);
        }
    }
}
