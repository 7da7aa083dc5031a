/*
 * Code-behind for a WPF panel that sets a secondary kinetic assay's interaction parameters from a
 * drop-down of preset binding pairs. When the selection changes, the handler finds the selected
 * assay and saves the current Kd, on-rate and off-rate as custom values. It then writes the preset
 * Kd and on-rate, reruns the time plots and vial filling, and records an undo entry. The field
 * _oldValue, filled by a mouse handler before the change, links the two handlers: it decides
 * whether the saved custom set is restored and supplies the old value for undo. A separate handler
 * shows a help dialog.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Build.Common;
using Build.ViewModel;


namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// Interaction logic for KineticSizingPredefinedInteractionParamsSecondary.xaml.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class KineticSizingPredefinedInteractionParamsSecondary
    {

        /// <summary>
        /// Old value for undo redo engine.
        /// </summary>
        private string _oldValue;

        public KineticSizingPredefinedInteractionParamsSecondary()
        {
            InitializeComponent();
        }

        // Set Default PRotein Parameters
        private void ProteinComboBox_OnSelectionChanged(object sender, EventArgs eventArgs)
        {
            // A selection change made while the panel is hidden is skipped entirely: no parameters
            // change and no undo entry is written.
            if (!IsVisible)
            {
                return;
            }

            // The target is the first assay in the collection whose Name equals the currently
            // selected assay's Name. The choice itself is read from its
            // SecondaryKineticAssay.SelectedProtein, not from the sender.
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            // Without an assay of that name there is nothing to update, so the handler returns
            // before any undo entry is written.
            if (kineticSizingAssay == null)
            {
                return;
            }

            // When the previous selection was a preset, the current parameters are preset numbers,
            // so the saved custom set is kept as it is.
            bool previousWasPreset = _oldValue != null && _oldValue.StartsWith("Kd =", StringComparison.Ordinal);
            // These copies must be taken before the switch overwrites the custom fields. Example:
            // with Kd 1e-9 and on-rate 1e5 active, picking the 1 pM preset stores 1e-9 and 1e5 as
            // custom and sets 1.33e-12 and 3e7. If _oldValue then holds the 1 pM text and the 5 nM
            // preset is picked, the switch copies 1.33e-12 into KdCustom, but the block after the
            // switch puts 1e-9 and 1e5 back. A later Custom... pick therefore returns to them.
            var kdCustomKept = kineticSizingAssay.SecondaryKineticAssay.KdCustom;
            var konCustomKept = kineticSizingAssay.SecondaryKineticAssay.KonCustom;
            var koffCustomKept = kineticSizingAssay.SecondaryKineticAssay.KoffCustom;

            // Case labels must match the drop-down text character for character, including the
            // padding spaces and the two kinds of arrow dash. A string that matches no case
            // changes nothing and triggers no recalculation, yet it still reaches the undo step
            // below. Every preset label begins with "Kd =" and "Custom..." does not, which is what
            // the prefix test above relies on.
            switch (kineticSizingAssay.SecondaryKineticAssay.SelectedProtein)
            {
            // Each preset first copies the current Kd, on-rate and off-rate into the custom
            // fields, then overwrites Kd and on-rate. Reversing that order would store the preset
            // values as the custom ones. The off-rate is never overwritten here. When the previous
            // pick was a preset, the earlier custom set is put back after the switch.
            case "Kd =  50 fM | Biotin <-> Streptavidin":
                kineticSizingAssay.SecondaryKineticAssay.KdCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                kineticSizingAssay.SecondaryKineticAssay.KonCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                kineticSizingAssay.SecondaryKineticAssay.KoffCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 7.14e-14;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 7e7;
                RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay.SecondaryKineticAssay);
                break;
            case "Kd =   1 pM | Adalimumab <–> Human TNF alpha":
                kineticSizingAssay.SecondaryKineticAssay.KdCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                kineticSizingAssay.SecondaryKineticAssay.KonCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                kineticSizingAssay.SecondaryKineticAssay.KoffCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 1.33e-12;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 3e7;
                RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay.SecondaryKineticAssay);
                break;
            case "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1":
                kineticSizingAssay.SecondaryKineticAssay.KdCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                kineticSizingAssay.SecondaryKineticAssay.KonCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                kineticSizingAssay.SecondaryKineticAssay.KoffCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 5e-10;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 6e6;
                RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay.SecondaryKineticAssay);
                break;
            case "Kd =   1 nM | Monoclonal antibody <–> Prostate specific antigen":
                kineticSizingAssay.SecondaryKineticAssay.KdCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                kineticSizingAssay.SecondaryKineticAssay.KonCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                kineticSizingAssay.SecondaryKineticAssay.KoffCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 1.25e-9;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 40000;
                RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay.SecondaryKineticAssay);
                break;
            case "Kd =   5 nM | Polymerase 1 <–> DNA":
                kineticSizingAssay.SecondaryKineticAssay.KdCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                kineticSizingAssay.SecondaryKineticAssay.KonCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                kineticSizingAssay.SecondaryKineticAssay.KoffCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 5.08e-9;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 1.2e7;
                RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay.SecondaryKineticAssay);
                break;
            case "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2":
                kineticSizingAssay.SecondaryKineticAssay.KdCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                kineticSizingAssay.SecondaryKineticAssay.KonCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                kineticSizingAssay.SecondaryKineticAssay.KoffCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 2.63e-8;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 3e6;
                RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay.SecondaryKineticAssay);
                break;
            case "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2":
                kineticSizingAssay.SecondaryKineticAssay.KdCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                kineticSizingAssay.SecondaryKineticAssay.KonCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                kineticSizingAssay.SecondaryKineticAssay.KoffCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 9.68e-7;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 63000;
                RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay.SecondaryKineticAssay);
                break;
            case "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2":
                kineticSizingAssay.SecondaryKineticAssay.KdCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                kineticSizingAssay.SecondaryKineticAssay.KonCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                kineticSizingAssay.SecondaryKineticAssay.KoffCustom = kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 4.75e-5;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 8000;
                RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay.SecondaryKineticAssay);
                break;
            case "Custom...":
                // Custom... restores only Kd and on-rate from the saved set. KoffCustom is not
                // read here, so the off-rate keeps whatever value it already has.
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = kineticSizingAssay.SecondaryKineticAssay.KdCustom;
                kineticSizingAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = kineticSizingAssay.SecondaryKineticAssay.KonCustom;
                RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay.SecondaryKineticAssay);
                break;
            }

            // When previousWasPreset is false, as on a first pick after Custom... or when
            // _oldValue is null, the values copied in the switch stay as the new custom set.
            if (previousWasPreset)
            {
                kineticSizingAssay.SecondaryKineticAssay.KdCustom = kdCustomKept;
                kineticSizingAssay.SecondaryKineticAssay.KonCustom = konCustomKept;
                kineticSizingAssay.SecondaryKineticAssay.KoffCustom = koffCustomKept;
            }
            // An undo entry is written for every visible change that found an assay, including
            // unmatched selections, and it pairs the new SelectedProtein with _oldValue. _oldValue
            // is not updated here, so it keeps its value until GetOldValue runs again.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection, kineticSizingAssay.SecondaryKineticAssay, "SelectedProtein", kineticSizingAssay.SecondaryKineticAssay.SelectedProtein, "string", _oldValue);

        }

        /// <summary>
        /// Runs the ligand time-plot calculation on the given assay, then vial filling on the first
        /// assay in KineticSizingAssayCollection with the same Name. That lookup yields null when
        /// no name matches, and the fill command then receives null.
        /// </summary>
        private static void RecalculatePlotsFillVialsAndSerialDilution(Common.PropertyClasses.Project.KineticSizing.KineticSizingAssay kineticSizingAssay)
        {
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kineticSizingAssay);
            var kineticSizingAssay1 = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == kineticSizingAssay.Name);
            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(kineticSizingAssay1);
        }

        /// <summary>
        /// Show information about the default interaction parameters tab for kinetics / Sizing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ShowInfoTextDefaultParameters(object sender, RoutedEventArgs e)
        {
            // The embedded \n breaks lay the message out as four text lines with a blank line
            // after the second.
            const string AssayInformation = "Give here an estimate of the expected interaction \n" +
                                            "parameters.\n\n" +
                                            "You can also use one of the examples from the drop\n" +
                                            "down menu for a typical set of interaction parameters.";
            var titleboxLines = "Info";
            const string OkCancel = "OK";
            // The dialog shows the fixed text under the title "Info", with "OK" passed as the
            // third argument.
            FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(AssayInformation, titleboxLines, OkCancel);
        }

        private void GetOldValue(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Stores whatever HelperForUndoRedo.GetOldValue returns for the sender. Because this
            // runs on a mouse event before the selection changes, the selection handler can test
            // the stored value for a preset prefix and pass it to undo as the old value.
            _oldValue = HelperForUndoRedo.GetOldValue(sender, e);
        }
    }
}
