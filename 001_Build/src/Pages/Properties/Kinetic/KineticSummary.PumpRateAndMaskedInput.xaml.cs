/*
 * Responds to kinetic summary UI events: it adjusts the pump rate options to the selected
 * temperature when the combo box opens, records undo entries for the four volume inputs on focus
 * loss or Enter, and records the dissociation mode toggle before refreshing the plot. Every
 * handler returns at once while the control is not visible. The pump rate and checkbox handlers
 * locate the kinetic assay whose name matches the selected assay, and may switch to its secondary
 * assay. Previous volume values come from the shared _oldValues dictionary, keyed by element name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Build.ViewModel;
using Build.ViewModel.Commands;
using Telerik.Windows.Controls;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using FirstFloor.ModernUI.Presentation;
using Telerik.Windows.Controls.ChartView;
using Binding = System.Windows.Data.Binding;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MessageBox = System.Windows.MessageBox;
using MenuItem = System.Windows.Controls.MenuItem;
using Point = System.Drawing.Point;
using TextBox = System.Windows.Controls.TextBox;

namespace Build.Pages.Properties.Kinetic
{
    /// <summary>
    /// Interaction logic for KineticSummary.xaml
    /// </summary>
    public partial class KineticSummary : UserControl
    {
        private void PumpRateComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            if (!IsVisible)
                return;
            // First throws if no kinetic assay has the selected assay's name, so a matching assay
            // must exist when the drop-down opens.
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);
            // The flag is set on the matched assay before any switch to the secondary one, so the
            // matched assay always carries it.
            kineticAssay.IsDissRateOpened = true;

            // For a non-primary interaction the rate list of the secondary assay is adjusted
            // instead, and that may be null.
            if (!kineticAssay.IsPrimaryInteraction)
                kineticAssay = kineticAssay.SecondaryKineticAssay;

            if (kineticAssay == null)
                return;
            // This is an exact comparison, so any other temperature, for example 30.0, takes this
            // branch and drops the rates 500, 1000, 2000 and 4000.
            if (kineticAssay.SelectedTemperature.Temperature != 25.0)
            {
                kineticAssay.PumpRateCollection.Remove(500);
                kineticAssay.PumpRateCollection.Remove(1000);
                kineticAssay.PumpRateCollection.Remove(2000);
                kineticAssay.PumpRateCollection.Remove(4000);

                // The association flow is capped at 200, and the fluidic parameters get the same
                // value so both stay equal; for example, a flow of 500 becomes 200 in both.
                if (kineticAssay.AssociationFlow > 200.0)
                {
                    kineticAssay.AssociationFlow = 200.0;

                    kineticAssay.AssociationFluidicParameters.Flow = 200.0;
                }
            }
            else
            {
                // Each check adds a rate only when it is missing, so opening the list again at 25
                // °C creates no duplicates.
                if (kineticAssay.PumpRateCollection.All(x => x != 500))
                    kineticAssay.PumpRateCollection.Add(500);

                if (kineticAssay.PumpRateCollection.All(x => x != 1000))
                    kineticAssay.PumpRateCollection.Add(1000);

                if (kineticAssay.PumpRateCollection.All(x => x != 2000))
                    kineticAssay.PumpRateCollection.Add(2000);

                if (kineticAssay.PumpRateCollection.All(x => x != 4000))
                    kineticAssay.PumpRateCollection.Add(4000);
            }
        }

        private void RadMaskedTextInput_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            // An entry is recorded only when an old value exists. The new value is the input's
            // current text, tagged as a "string".
            if (((FrameworkElement)e.Source).Name == "PrimaryAssociationVolume" && _oldValues.ContainsKey(((FrameworkElement)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, nameof(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssVolume), ((RadMaskedInputBase)e.Source).Text, "string", _oldValues[((FrameworkElement)e.Source).Name]);
            }

            if (((FrameworkElement)e.Source).Name == "PrimaryDissociationVolume" && _oldValues.ContainsKey(((FrameworkElement)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, nameof(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.DisVolume), ((RadMaskedInputBase)e.Source).Text, "string", _oldValues[((FrameworkElement)e.Source).Name]);
            }

            if (((FrameworkElement)e.Source).Name == "SecondaryAssociationVolume" && _oldValues.ContainsKey(((FrameworkElement)sender).Name))
            {
                // For the secondary volumes the change is recorded against the selected assay's
                // SecondaryKineticAssay through the secondary-specific undo call; nameof only
                // supplies the property name as a string.
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay, nameof(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.AssVolume), ((RadMaskedInputBase)e.Source).Text, "string", _oldValues[((FrameworkElement)e.Source).Name]);
            }

            if (((FrameworkElement)e.Source).Name == "SecondaryDissociationVolume" && _oldValues.ContainsKey(((FrameworkElement)sender).Name))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay, nameof(MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.DisVolume), ((RadMaskedInputBase)e.Source).Text, "string", _oldValues[((FrameworkElement)e.Source).Name]);
            }
        }

        private void RadMaskedTextInput_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible)
                return;
            // On Enter, focus moves to FocusTextBox and the lost-focus handler is then called
            // directly. This works because KeyEventArgs is a RoutedEventArgs, so the same undo
            // logic runs.
            if (e.Key == Key.Return)
            {
                FocusTextBox.Focus();
                RadMaskedTextInput_OnLostFocus(sender, e);
            }
        }

        private void DissociationModeCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;
            var kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection.First(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            // The kit name is matched case-insensitively, so any kit containing "capture" routes
            // to the secondary assay.
            if (kineticAssay.SelectedKit.ToLower().Contains("capture"))
            {
                kineticAssay = kineticAssay.SecondaryKineticAssay;
            }

            if (kineticAssay == null)
                return;

            // This test reads the kit of the assay chosen above. The old value is the negated
            // checkbox state, so checking the box records "True" as new and "False" as old.
            if (kineticAssay.SelectedKit.ToLower().Contains("capture"))
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SecondaryKineticAssay, "IsIndividualDissociations", (sender as CheckBox).IsChecked.ToString(), "bool", (!(sender as CheckBox).IsChecked).ToString());
            }
            else
            {
                MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, "IsIndividualDissociations", (sender as CheckBox).IsChecked.ToString(), "bool", (!(sender as CheckBox).IsChecked).ToString());
            }

            // The plot and autosampler are refreshed with the resolved assay, after the undo entry
            // has been recorded.
            UpdatePlotAndAutosampler(kineticAssay, true);
        }
    }
}
