/*
 * Applies a preset or custom pair of dissociation constant and on-rate to the selected kinetic
 * assay when the protein drop-down changes, then recalculates plots and vial fills and records an
 * undo step. The handler finds the assay whose Name matches the selected assay, saves or keeps its
 * custom values, writes the new parameters, and runs the two project commands through a shared
 * helper. The prior drop-down text used for undo is captured by a mouse-enter handler into a
 * field, so it must be captured before the selection change to be correct.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Build.Common;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;

using Build.Common.PropertyClasses.Project.Kinetic;
using Build.ViewModel;
using MahApps.Metro.Controls;


namespace Build.Pages.Properties.Kinetic
{
    /// <summary>
    /// Interaction logic for KineticPredefinedInteractionParams.xaml
    /// </summary>
    public partial class KineticPredefinedInteractionParams
    {
        /// <summary>
        /// Prior SelectedProtein text passed to the undo stack as the old value; it is set only by
        /// GetOldValue, so it stays null until the pointer has entered the bound button once.
        /// </summary>
        private string _oldValue;

        /// <summary>
        /// Dissociation constants set by the presets below, used to tell preset values from custom ones.
        /// </summary>
        private static readonly double[] PresetDissociationConstants =
        {
            0.0000000000000714, 0.00000000000133, 0.0000000005, 0.00000000125,
            0.00000000508, 0.0000000263, 0.000000968, 0.0000475
        };
        public KineticPredefinedInteractionParams()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs all parameter changes for the primary assay; each preset case first saves the
        /// current values as the custom set, then writes its own values and recalculates.
        /// </summary>
        private void ProteinComboBox_OnSelectionChanged(object sender, EventArgs eventArgs)
        {
            // While the control is hidden, a selection change makes no parameter change,
            // recalculation or undo entry.
            if (IsVisible == false)
            {
                return;
            }

            // The assay is found by matching SelectedAssay's Name, not taken from
            // SelectedKineticAssay; if no entry has that Name, the method ends with nothing
            // changed and no undo step.
            KineticAssay kineticAssay = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection
                .FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            if (kineticAssay == null)
            {
                return;
            }

            // Each case label must match the combo box item text exactly, spacing and dash
            // characters included; any other text falls through with no parameter change, yet an
            // undo step is still recorded.
            // Values that already come from a preset are not custom, so the saved custom set is kept.
            bool keepCustom = PresetDissociationConstants.Contains(kineticAssay.AssayKineticsParameters.DissociationConstant);
            // Snapshot of the saved custom set before any case overwrites it. Example: the current
            // Kd is 0.0000000005, which is in the preset list, and the user picks the 5 nM entry;
            // the case stores 0.0000000005 as KdCustom, then the block after the switch writes
            // back these snapshots, so the older custom values survive.
            var kdCustom = kineticAssay.KdCustom;
            var konCustom = kineticAssay.KonCustom;
            var koffCustom = kineticAssay.KoffCustom;

            // Only Kd and OnRate are written by every case; OffRate is read into KoffCustom but
            // never assigned here.
            switch (kineticAssay.SelectedProtein)
            {
                case "Kd =  50 fM | Biotin <-> Streptavidin":
            // Stores the current values as the custom set before the preset overwrites them, so a
            // later "Custom..." pick brings them back. When the current values come from a preset,
            // the earlier custom set is put back after the switch.
            kineticAssay.KdCustom = kineticAssay.AssayKineticsParameters.DissociationConstant;
            kineticAssay.KonCustom = kineticAssay.AssayKineticsParameters.OnRate;
            kineticAssay.KoffCustom = kineticAssay.AssayKineticsParameters.OffRate;


            kineticAssay.AssayKineticsParameters.DissociationConstant = 0.0000000000000714;
            kineticAssay.AssayKineticsParameters.OnRate = 70000000;
            // Recalculation must follow both writes so plots and vials use the new pair, not a
            // half-updated one.
            RecalculatePlotsFillVialsAndSerialDilution(kineticAssay);
                    break;
                case "Kd =   1 pM | Adalimumab <–> Human TNF alpha":
            kineticAssay.KdCustom = kineticAssay.AssayKineticsParameters.DissociationConstant;
            kineticAssay.KonCustom = kineticAssay.AssayKineticsParameters.OnRate;
            kineticAssay.KoffCustom = kineticAssay.AssayKineticsParameters.OffRate;

            kineticAssay.AssayKineticsParameters.DissociationConstant = 0.00000000000133;
            kineticAssay.AssayKineticsParameters.OnRate = 30000000;
            RecalculatePlotsFillVialsAndSerialDilution(kineticAssay);
                    break;
                case "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1":
            kineticAssay.KdCustom = kineticAssay.AssayKineticsParameters.DissociationConstant;
            kineticAssay.KonCustom = kineticAssay.AssayKineticsParameters.OnRate;
            kineticAssay.KoffCustom = kineticAssay.AssayKineticsParameters.OffRate;


            kineticAssay.AssayKineticsParameters.DissociationConstant = 0.0000000005;
            kineticAssay.AssayKineticsParameters.OnRate = 6000000;
            RecalculatePlotsFillVialsAndSerialDilution(kineticAssay);
                    break;
                case "Kd =   1 nM | Monoclonal antibody <–> Prostate specific antigen":
            kineticAssay.KdCustom = kineticAssay.AssayKineticsParameters.DissociationConstant;
            kineticAssay.KonCustom = kineticAssay.AssayKineticsParameters.OnRate;
            kineticAssay.KoffCustom = kineticAssay.AssayKineticsParameters.OffRate;


            kineticAssay.AssayKineticsParameters.DissociationConstant = 0.00000000125;
            kineticAssay.AssayKineticsParameters.OnRate = 40000;
            RecalculatePlotsFillVialsAndSerialDilution(kineticAssay);
                    break;
                case "Kd =   5 nM | Polymerase 1 <–> DNA":
            kineticAssay.KdCustom = kineticAssay.AssayKineticsParameters.DissociationConstant;
            kineticAssay.KonCustom = kineticAssay.AssayKineticsParameters.OnRate;
            kineticAssay.KoffCustom = kineticAssay.AssayKineticsParameters.OffRate;


            kineticAssay.AssayKineticsParameters.DissociationConstant = 0.00000000508;
            kineticAssay.AssayKineticsParameters.OnRate = 12000000;
            RecalculatePlotsFillVialsAndSerialDilution(kineticAssay);
                    break;
                case "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2":
            kineticAssay.KdCustom = kineticAssay.AssayKineticsParameters.DissociationConstant;
            kineticAssay.KonCustom = kineticAssay.AssayKineticsParameters.OnRate;
            kineticAssay.KoffCustom = kineticAssay.AssayKineticsParameters.OffRate;


            kineticAssay.AssayKineticsParameters.DissociationConstant = 0.0000000263;
            kineticAssay.AssayKineticsParameters.OnRate = 3000000;
            RecalculatePlotsFillVialsAndSerialDilution(kineticAssay);
                    break;
                case "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2":
            kineticAssay.KdCustom = kineticAssay.AssayKineticsParameters.DissociationConstant;
            kineticAssay.KonCustom = kineticAssay.AssayKineticsParameters.OnRate;
            kineticAssay.KoffCustom = kineticAssay.AssayKineticsParameters.OffRate;


            kineticAssay.AssayKineticsParameters.DissociationConstant = 0.000000968;
            kineticAssay.AssayKineticsParameters.OnRate = 63000;
            RecalculatePlotsFillVialsAndSerialDilution(kineticAssay);
                    break;
                case "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2":
            kineticAssay.KdCustom = kineticAssay.AssayKineticsParameters.DissociationConstant;
            kineticAssay.KonCustom = kineticAssay.AssayKineticsParameters.OnRate;
            kineticAssay.KoffCustom = kineticAssay.AssayKineticsParameters.OffRate;


            kineticAssay.AssayKineticsParameters.DissociationConstant = 0.0000475;
            kineticAssay.AssayKineticsParameters.OnRate = 8000;

            RecalculatePlotsFillVialsAndSerialDilution(kineticAssay);
                    break;
                case "Custom...":
            // Restores Kd and on-rate from the saved custom set; the custom fields themselves are
            // left as they were, and KoffCustom is not written back to OffRate.
            kineticAssay.AssayKineticsParameters.DissociationConstant = kineticAssay.KdCustom;
            kineticAssay.AssayKineticsParameters.OnRate = kineticAssay.KonCustom;
            RecalculatePlotsFillVialsAndSerialDilution(kineticAssay);
                    break;
            }

            // The preset test uses exact double equality, so a Kd of 0.00000000126 counts as
            // custom even though it is close to a preset value.
            if (keepCustom)
            {
                kineticAssay.KdCustom = kdCustom;
                kineticAssay.KonCustom = konCustom;
                kineticAssay.KoffCustom = koffCustom;
            }

            // Old value is the captured text and new value is the current SelectedProtein, both
            // typed as "string", recorded against SelectedKineticAssay.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay, "SelectedProtein",
                MainViewModel.VMProject.ProjectSelection.SelectedKineticAssay.SelectedProtein,
                "string", _oldValue);
        }

        /// <summary>
        /// Runs the time-plot calculation on the given assay, then the vial fill on the collection
        /// entry that shares its Name; the order matters because the fill runs on the entry after
        /// the calculation has run.
        /// </summary>
        private static void RecalculatePlotsFillVialsAndSerialDilution(KineticAssay kineticAssay)
        {
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(kineticAssay);
            // FirstOrDefault yields null when no entry has this Name, and that value is passed to
            // the fill command as it is.
            var kineticAssayTmp = MainViewModel.VMProject.ProjectSelection.KineticAssayCollection
                .FirstOrDefault(x => x.Name == kineticAssay.Name);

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
        /// Captures the drop-down's current text before the user can change it, so the undo step
        /// gets the prior value.
        /// </summary>
        private void AppBarButton_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        private void GetOldValue(object sender, MouseEventArgs e)
        {
            _oldValue = HelperForUndoRedo.GetOldValue(sender, e);
        }
    }
}
