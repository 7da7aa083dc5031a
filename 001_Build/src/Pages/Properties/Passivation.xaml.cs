/*
 * Code-behind for the passivation properties page, working through the shared
 * MainViewModel.VMProject state. The constructor copies the selected assay into the typed
 * passivation selection before the visual tree is built, so the XAML bindings and the checkbox
 * handler read the same object. The Next button runs the autosampler command for the whole assay
 * collection and then reports when ShouldSaveScript is false. Toggling the status checkbox
 * recomputes the total time and records an undo entry for WithStatus.
 */
using System.Windows;
using MahApps.Metro.Controls;
using System;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Passivation;

namespace Build.Pages.Properties
{
	public partial class Passivation : System.Windows.Controls.UserControl
	{
        public Passivation()
		{
            // The page edits the selected assay: the typed selection that its binding and handler
            // use follows it, since loading or pasting an assay is all that sets it otherwise.
            var passivationAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay as PassivationAssay;
            if (passivationAssay != null)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedPassivationAssay = passivationAssay;
            }
			this.InitializeComponent();
		}

        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            // This runs only on the Properties tab and never for vent assays. Unlike the checkbox
            // handler below, it does not null-check SelectedAssay.
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedMainTab == "Properties" && MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type != FileType.VentFile)
            {
                if (MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(MainViewModel.VMProject.ProjectSelection.AssayCollection))
                {
                    MainViewModel.VMProject.CmdGoToAutosampler.Execute(MainViewModel.VMProject.ProjectSelection.AssayCollection);
                }

                // The flag is checked even when CanExecute returned false, so the message can
                // appear without the command having run.
                if (MainViewModel.VMProject.ProjectSelection.ShouldSaveScript == false)
                {
                    string message = "Not enough available autosampler positions. Please reduce number of samples.";
                    string caption = "Info";
                    string buttons = "OK";
                    ModernDialog.ShowMessage(message, caption, buttons);
                }
            }
        }

        /// <summary>
        /// Shows the passivation help window; the main window closes it when it closes.
        /// </summary>
        private void PassivationInfoButton_OnClick(object sender, RoutedEventArgs e)
        {
            new PassivationInfo().Show();
        }

        private void WithStatusCheckBox(object sender, RoutedEventArgs e)
        {
            // Events raised while the page is hidden are ignored, so they neither recalculate time
            // nor add undo entries.
            if (!IsVisible) return;

            var assay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;

            if (assay?.Type == FileType.PassivationFile)
            {
                MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                // The total time is recomputed first. The undo entry stores the current WithStatus
                // as the old value and its negation as the new value, both as strings typed
                // "bool".
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedPassivationAssay, "WithStatus", MainViewModel.VMProject.ProjectSelection.SelectedPassivationAssay.WithStatus.ToString(), "bool", (!MainViewModel.VMProject.ProjectSelection.SelectedPassivationAssay.WithStatus).ToString());
            }
        }
  
    }
}
