/*
 * Code-behind for a page that edits a regeneration assay's properties. The constructor syncs the
 * selection, the Next button moves the project to the autosampler step, and the status check box
 * handler recomputes the total time and records an undo entry. All state is read from and written
 * to the shared project selection on the main view model.
 */
using System.Windows;
using System.Windows.Controls;
using Build.Common.PropertyClasses.Project.Regeneration;

namespace Build.Pages.Properties
{
    /// <summary>
    /// Interaction logic for Regeneration.xaml
    /// </summary>
    public partial class Regeneration : UserControl
    {
        public Regeneration()
        {
            // The page edits the selected assay: the typed selection that its binding and handler
            // use follows it, since loading or pasting an assay is all that sets it otherwise.
            var regenerationAssay = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay as RegenerationAssay;
            if (regenerationAssay != null)
            {
                ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedRegenerationAssay = regenerationAssay;
            }
            // Setting the selection first means the XAML is built with it already in place.
            InitializeComponent();
        }

        private void Next_Button_Clicked(object sender, RoutedEventArgs e)
        {
            // Only runs from the Properties tab and for an assay that is not of the blank file
            // type.
            if (ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedMainTab == "Properties" && ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type != Common.Enums.FileType.Blank)
            {
                if (ViewModel.MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection))
                {
                    ViewModel.MainViewModel.VMProject.CmdGoToAutosampler.Execute(ViewModel.MainViewModel.VMProject.ProjectSelection.AssayCollection);
                }
                // ShouldSaveScript is read after the command attempt, including when CanExecute
                // declined. A false value is reported as too few autosampler positions.
                if (!ViewModel.MainViewModel.VMProject.ProjectSelection.ShouldSaveScript)
                {
                    string text = "Not enough available autosampler positions. Please reduce number of samples.";
                    string caption = "Info";
                    string buttons = "OK";

                    FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(text, caption, buttons);
                }
            }
        }

        private void WithStatusCheckBox(object sender, RoutedEventArgs e)
        {
            // Toggles while the control is hidden change no time total and add no undo entry.
            if (this.IsVisible == false)
            {
                return;
            }
            var assay = ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedAssay;
            if (assay != null && assay.Type == Common.Enums.FileType.RegenerationFile)
            {

                ViewModel.MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
                // Records a bool change of "WithStatus" on the typed selection, passing its
                // current value and the negation as text, e.g. "True" and "False". This relies on
                // that selection matching SelectedAssay, which the type check above only verifies
                // for SelectedAssay.
                ViewModel.MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(ViewModel.MainViewModel.VMProject.ProjectSelection,
                    ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedRegenerationAssay,
                    "WithStatus", ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedRegenerationAssay.WithStatus.ToString(),
                    "bool", (!ViewModel.MainViewModel.VMProject.ProjectSelection.SelectedRegenerationAssay.WithStatus).ToString());
            }
        }
    }
}
