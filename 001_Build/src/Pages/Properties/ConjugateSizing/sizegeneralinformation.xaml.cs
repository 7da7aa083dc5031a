/*
 * Code-behind for the sizing general-information panel: it maps each vial type to a fixed display
 * colour and handles the panel's UI events. Kit changes and sample additions go through
 * HelperForFillVialsSize and then rerun the project's total-time command. Both act on the project
 * held in MainViewModel.VMProject.ProjectSelection. Two info buttons show fixed modal messages,
 * and the measurement list is kept without a selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.ConjugateSizing
{
    /// <summary>
    ///     Interaction logic for SizeGeneralInformation.xaml
    /// </summary>
    public partial class SizeGeneralInformation : UserControl
    {
        public SizeGeneralInformation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the RGB colour for a vial type through a switch. Any value without a case keeps
        /// the white default set first. For example, Residual gives (0, 159, 227) and Table gives
        /// black (0, 0, 0).
        /// </summary>
        public Color TypeToColor(VialType vialType)
        {
            Color color = Color.FromRgb(255, 255, 255);
            switch (vialType)
            {
                case VialType.Regular:
                    color = Color.FromRgb(243, 117, 3);
                    break;
                case VialType.Biomolecule:
                    color = Color.FromRgb(215, 55, 60);
                    break;
                case VialType.Residual:
                    color = Color.FromRgb(0, 159, 227);
                    break;
                case VialType.Clean:
                    color = Color.FromRgb(112, 173, 71);
                    break;
                case VialType.Table:
                    color = Color.FromRgb(0, 0, 0);
                    break;
                case VialType.HSBuffer:
                    color = Color.FromRgb(0, 83, 138);
                    break;
                case VialType.Regeneration:
                    color = Color.FromRgb(255, 255, 0);
                    break;
                case VialType.Biomolecule2:
                    color = Color.FromRgb(128, 62, 117);
                    break;
            }
            return color;
        }

        #region changed events

        private void KitComboBox_OnDropDownClosed(object sender, EventArgs e)
        {
            // While the panel is not visible, closing the drop-down changes nothing, so vials,
            // samples and total time are left as they are.
            if (!IsVisible)
                return;
            ProjectContainer project = MainViewModel.VMProject.ProjectSelection;
            // Vials are refilled first, from the current assay, the sizing assay and the
            // IsAutosampler48 flag. The sample list and the time are rebuilt after that.
            HelperForFillVialsSize.UpdateVialsAfterSelectedKitChanged(project.SelectedAssay, project.SelectedSizeAssay, project.IsAutosampler48, project);
            // The script picks its samples by the kit's type, so they are made again for the new kit.
            HelperForFillVialsSize.UpdateSampleList(project.SelectedSizeAssay);
            // As on the summary, the total time follows the kit, which also renews the kit's samples
            // that the rack is filled from.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// Shows the cNL concentration advice in a modal dialog with a single OK button.
        /// </summary>
        private void ShowInfoConcentrationLigand(object sender, RoutedEventArgs e)
        {
            const string text = "It is recommended to use a cNL concentration of 500 nM.\nWhen working with lower cNL concentrations, the hybridization time \nis automatically increased to guarantee a completely functionalized surface.\n\nIf you're not sure about your cNL concentration or if your cNL is an RNA, select 100 nM.";
            const string caption = "Info";
            const string okBtn = "OK";
            var md = ModernDialog.ShowMessage(text, caption, okBtn);
        }

        private void AddSample(object sender, RoutedEventArgs e)
        {
            // Kept in a local because the same sizing assay is passed to AddSampleSize and also
            // has its TabsCollection renewed at the end.
            var selectedSizeResource = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            HelperForFillVialsSize.AddSampleSize(MainViewModel.VMProject.ProjectSelection.SelectedAssay,
                selectedSizeResource,
                MainViewModel.VMProject.ProjectSelection.IsAutosampler48,
                MainViewModel.VMProject.ProjectSelection);
            // The run time is recomputed after the sample is added, so it already counts the new
            // sample. As the summary's Add does, through the project's total time, which also
            // renews the project's samples that the rack is filled from.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
            // The autosampler is cleared for the selected assay only when the command allows it
            // for that assay. Otherwise this step is skipped and the added sample still stands.
            if (MainViewModel.VMProject.CmdClearAutosamplerForAssay.CanExecute(MainViewModel.VMProject.ProjectSelection.SelectedAssay))
                MainViewModel.VMProject.CmdClearAutosamplerForAssay.Execute(MainViewModel.VMProject.ProjectSelection.SelectedAssay);

            // Replaces TabsCollection with a new collection holding the same items in the same
            // order. Only the instance changes, so anything watching the property sees a new
            // object.
            selectedSizeResource.TabsCollection = new ObservableCollection<string>(selectedSizeResource.TabsCollection);
        }

        private void ListOfSelectedMeas_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection right away keeps the list display-only. Setting null raises
            // SelectionChanged once more, but that second call sets null again, which changes
            // nothing, so it does not loop.
            ListOfSelectedMeas.SelectedItem = null;
        }

        private void ShowInfoTextCapture(object sender, RoutedEventArgs e)
        {
            // Same single-button info dialog as above, here explaining when to choose Covalent,
            // NTA or Sandwich capture.
            const string text = "Select \"Covalent\" if your ligand is a nucleic acid (e.g. DNA or RNA) or covalently attached to a cNL.\n\nSelect \"NTA\" if your ligand is a His-tagged protein.\n\nSelect \"Sandwich\"  if you would like to build a sandwich assay and your ligand is already immobilized on the surface.";
            const string caption = "Info";
            const string okBtn = "OK";
            var md = ModernDialog.ShowMessage(text, caption, okBtn);
        }

        #endregion
    }
}
