/*
 * Applies a preset or custom dissociation constant and on-rate to the secondary kinetic assay
 * attached to the selected assay whenever the protein drop-down changes. The handler locates the
 * primary assay by the selected assay's Name and then works only on its SecondaryKineticAssay. It
 * saves the current values as a custom set, writes the chosen pair, reruns the plot and vial
 * commands, and records an undo entry through the secondary-specific undo call. The prior
 * drop-down text captured by the mouse handler serves both as the undo old value and as the test
 * for whether the custom set should be kept.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using MahApps.Metro.Controls;

namespace Build.Pages.Properties.Kinetic
{
    /// <summary>
    /// Interaction logic for KineticPredefinedInteractionParamsSecondary.xaml
    /// </summary>
    public partial class KineticPredefinedInteractionParamsSecondary
    {
        /// <summary>
        /// Prior SelectedProtein text of the secondary assay, set only by GetOldValue; it feeds
        /// both the preset test below and the undo entry, and stays null until first captured.
        /// </summary>
        private string _oldValue;

        public KineticPredefinedInteractionParamsSecondary()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Same flow as the primary control, but every read and write goes through
        /// kineticAssay.SecondaryKineticAssay.
        /// </summary>
        private void ProteinComboBox_OnSelectionChanged(object sender, EventArgs eventArgs)
        {
            // While the control is hidden, a selection change makes no parameter change,
            // recalculation or undo entry.
            if (IsVisible == false)
            {
                return;
            }


            // The primary assay is matched by SelectedAssay's Name only to reach its
            // SecondaryKineticAssay; with no match the method ends without changes or an undo
            // step.
            KineticAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection
                .FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (kineticAssay == null)
            {
                return;
            }

            // When the previous selection was a preset, the current parameters are preset numbers,
            // so the saved custom set is kept as it is.
            bool previousWasPreset = _oldValue != null && _oldValue.StartsWith("Kd =", StringComparison.Ordinal);
            // Snapshot of the secondary custom set taken before any case overwrites it. Example:
            // _oldValue is "Kd =   5 nM | Polymerase 1 <–> DNA" and the user picks the 25 nM
            // entry; the case stores the 5 nM preset values as custom, then the block after the
            // switch puts these snapshots back.
            var kdCustomKept = kineticAssay.SecondaryKineticAssay.KdCustom;
            var konCustomKept = kineticAssay.SecondaryKineticAssay.KonCustom;
            var koffCustomKept = kineticAssay.SecondaryKineticAssay.KoffCustom;

            // Unlike the primary control, the decision to keep the custom set comes from the prior
            // drop-down text, not from comparing the current Kd with preset numbers.
            switch (kineticAssay.SecondaryKineticAssay.SelectedProtein)
            {
                case "Kd =  50 fM | Biotin <-> Streptavidin":
                    // Saves the secondary assay's current values as its custom set before the
                    // preset replaces them. When the previous pick was a preset, the earlier
                    // custom set is put back after the switch.
                    kineticAssay.SecondaryKineticAssay.KdCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                    kineticAssay.SecondaryKineticAssay.KonCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                    kineticAssay.SecondaryKineticAssay.KoffCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;


                    // Only Kd and OnRate are written by every case; OffRate is read into
                    // KoffCustom but not assigned here.
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 0.0000000000000714;
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 70000000;
                    // The secondary assay itself is passed, so the time-plot calculation runs on
                    // it.
                    RecalculatePlotsFillVialsAndSerialDilution(kineticAssay.SecondaryKineticAssay);
                    break;
                case "Kd =   1 pM | Adalimumab <–> Human TNF alpha":
                    kineticAssay.SecondaryKineticAssay.KdCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                    kineticAssay.SecondaryKineticAssay.KonCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                    kineticAssay.SecondaryKineticAssay.KoffCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;


                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 0.00000000000133;
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 30000000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticAssay.SecondaryKineticAssay);
                    break;
                case "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1":
                    kineticAssay.SecondaryKineticAssay.KdCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                    kineticAssay.SecondaryKineticAssay.KonCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                    kineticAssay.SecondaryKineticAssay.KoffCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;


                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 0.0000000005;
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 6000000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticAssay.SecondaryKineticAssay);
                    break;
                case "Kd =   1 nM | Monoclonal antibody <–> Prostate specific antigen":
                    kineticAssay.SecondaryKineticAssay.KdCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                    kineticAssay.SecondaryKineticAssay.KonCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                    kineticAssay.SecondaryKineticAssay.KoffCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;


                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 0.00000000125;
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 40000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticAssay.SecondaryKineticAssay);
                    break;
                case "Kd =   5 nM | Polymerase 1 <–> DNA":
                    kineticAssay.SecondaryKineticAssay.KdCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                    kineticAssay.SecondaryKineticAssay.KonCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                    kineticAssay.SecondaryKineticAssay.KoffCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;


                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 0.00000000508;
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 12000000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticAssay.SecondaryKineticAssay);
                    break;
                case "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2":
                    kineticAssay.SecondaryKineticAssay.KdCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                    kineticAssay.SecondaryKineticAssay.KonCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                    kineticAssay.SecondaryKineticAssay.KoffCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;


                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 0.0000000263;
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 3000000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticAssay.SecondaryKineticAssay);
                    break;
                case "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2":
                    kineticAssay.SecondaryKineticAssay.KdCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                    kineticAssay.SecondaryKineticAssay.KonCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                    kineticAssay.SecondaryKineticAssay.KoffCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;


                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 0.000000968;
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 63000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticAssay.SecondaryKineticAssay);
                    break;
                case "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2":
                    kineticAssay.SecondaryKineticAssay.KdCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant;
                    kineticAssay.SecondaryKineticAssay.KonCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate;
                    kineticAssay.SecondaryKineticAssay.KoffCustom = kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate;


                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = 0.0000475;
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = 8000;

                    RecalculatePlotsFillVialsAndSerialDilution(kineticAssay.SecondaryKineticAssay);
                    break;
                case "Custom...":
                    // Restores Kd and on-rate from the secondary's saved custom set; KoffCustom is
                    // not written back, and the custom fields stay unchanged.
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = kineticAssay.SecondaryKineticAssay.KdCustom;
                    kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = kineticAssay.SecondaryKineticAssay.KonCustom;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticAssay.SecondaryKineticAssay);
                    break;
            }

            // False when _oldValue is null or is "Custom...", since neither starts with "Kd ="; in
            // that case the values just saved by a preset case remain the new custom set. Example:
            // with no prior capture, picking 1 nM stores the current secondary values as custom.
            if (previousWasPreset)
            {
                kineticAssay.SecondaryKineticAssay.KdCustom = kdCustomKept;
                kineticAssay.SecondaryKineticAssay.KonCustom = konCustomKept;
                kineticAssay.SecondaryKineticAssay.KoffCustom = koffCustomKept;
            }

            // Records the change against the secondary assay, with the captured text as old value
            // and its current SelectedProtein as new value.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValueInSecondary(MainViewModel.VMProject.ProjectSelection,
                kineticAssay.SecondaryKineticAssay, "SelectedProtein", kineticAssay.SecondaryKineticAssay.SelectedProtein,
                "string", _oldValue);
        }

        /// <summary>
        /// Runs the calculation on the given assay, then looks up the primary collection by that
        /// assay's Name and passes the match, or null when none matches, to the vial-fill command.
        /// </summary>
        private static void RecalculatePlotsFillVialsAndSerialDilution(KineticAssay KineticAssay)
        {
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(KineticAssay);
            var kineticAssayTmp = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection
                .FirstOrDefault(x => x.Name == KineticAssay.Name);
            MainViewModel.VMProject.CmdFillVialsKinetic.Execute(kineticAssayTmp);
        }

        /// <summary>
        /// Shows a modal help dialog with fixed text; it changes no assay data.
        /// </summary>
        private void ShowInfoTextDefaultParameters(object sender, System.Windows.RoutedEventArgs e)
        {
            string text = "Give here an estimate of the expected interaction \nparameters.\n\nYou can also use one of the examples from the drop\ndown menu for a typical set of interaction parameters.";
            string caption = "Info";
            string buttonText = "OK";

            ModernDialog.ShowMessage(text, caption, buttonText);
        }

        /// <summary>
        /// Stores the drop-down text from the helper so the next selection change can use it as the
        /// old value and as the preset test.
        /// </summary>
        private void GetOldValue(object sender, MouseEventArgs e)
        {
            _oldValue = HelperForUndoRedo.GetOldValue(sender, e);
        }
    }
}
