/*
 * Code-behind for a panel where the user picks a predefined protein interaction or a custom set of
 * kinetics for the selected kinetic sizing assay. The mouse-enter handler stores the current
 * selection text in _oldValue. The selection-change handler then reads it to decide whether the
 * saved custom values must be preserved, and passes it on as the prior value for undo. Each
 * recognised choice writes the dissociation constant and on-rate into the assay's kinetics
 * parameters. It then runs the plot calculation followed by vial filling through the shared
 * project view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    ///     Interaction logic for KineticSizingPredefinedInteractionParams.xaml
    /// </summary>
    public partial class KineticSizingPredefinedInteractionParams
    {
        /// <summary>
        /// Selection text captured on mouse enter, before the choice changes. It stays null until
        /// the first capture, and null counts as a non-preset previous pick. It is also passed as
        /// the undo old value.
        /// </summary>
        private string _oldValue;

        public KineticSizingPredefinedInteractionParams()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles a new protein choice. It finds the assay, overwrites its kinetics from a preset
        /// or from the saved custom set, and recalculates. It keeps the custom set intact across
        /// preset-to-preset switches, then records an undo entry with the text captured in
        /// _oldValue.
        /// </summary>
        private void ProteinComboBox_OnSelectionChanged(object sender, EventArgs eventArgs)
        {
            // Returns with no change and no undo entry while the control is not visible.
            if (!IsVisible) return;
            
            // Matches by name, so if names are duplicated the first assay in the collection is
            // used.
            var kineticSizingAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == MainViewModel.VMProject.ProjectSelection.SelectedAssay.Name);

            // With no matching assay nothing changes and no undo entry is recorded.
            if (kineticSizingAssay == null) return;

            // Each case must match the list text exactly, including the spacing after "Kd =" and
            // the dash character used. Any other text matches no case and leaves the kinetics
            // unchanged, but still records an undo entry.
            // When the previous pick was a preset, the current parameters are preset numbers, so
            // the saved custom set is put back after the switch.
            bool previousWasPreset = _oldValue != null && _oldValue.StartsWith("Kd =", StringComparison.Ordinal);
            // Snapshot taken before the switch, because every preset case overwrites the three
            // custom fields with the current parameters.
            var kdCustomKept = kineticSizingAssay.KdCustom;
            var konCustomKept = kineticSizingAssay.KonCustom;
            var koffCustomKept = kineticSizingAssay.KoffCustom;

            switch (kineticSizingAssay.SelectedProtein)
            {
                // Each preset case follows the same order. It copies the current Kd, on-rate and
                // off-rate into the custom fields, then sets only Kd and on-rate, so the off-rate
                // keeps its prior value. It recalculates last so the plots see both new numbers.
                case "Kd =  50 fM | Biotin <-> Streptavidin":
                    //store custom kinetics (kd, kon, koff)
                    kineticSizingAssay.KdCustom = kineticSizingAssay.AssayKineticsParameters.DissociationConstant;
                    kineticSizingAssay.KonCustom = kineticSizingAssay.AssayKineticsParameters.OnRate;
                    kineticSizingAssay.KoffCustom = kineticSizingAssay.AssayKineticsParameters.OffRate;
                    //set new kinetics
                    kineticSizingAssay.AssayKineticsParameters.DissociationConstant = 7.14e-14;
                    kineticSizingAssay.AssayKineticsParameters.OnRate = 70000000;
                    // Called inside each case, so a text that matches no case triggers no
                    // recalculation.
                    RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay);
                    break;

                case "Kd =   1 pM | Adalimumab <–> Human TNF alpha":
                    //store custom kinetics (kd, kon, koff)
                    kineticSizingAssay.KdCustom = kineticSizingAssay.AssayKineticsParameters.DissociationConstant;
                    kineticSizingAssay.KonCustom = kineticSizingAssay.AssayKineticsParameters.OnRate;
                    kineticSizingAssay.KoffCustom = kineticSizingAssay.AssayKineticsParameters.OffRate;
                    //set new kinetics
                    kineticSizingAssay.AssayKineticsParameters.DissociationConstant = 1.33e-12;
                    kineticSizingAssay.AssayKineticsParameters.OnRate = 30000000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay);
                    break;

                case "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1":
                    //store custom kinetics (kd, kon, koff)
                    kineticSizingAssay.KdCustom = kineticSizingAssay.AssayKineticsParameters.DissociationConstant;
                    kineticSizingAssay.KonCustom = kineticSizingAssay.AssayKineticsParameters.OnRate;
                    kineticSizingAssay.KoffCustom = kineticSizingAssay.AssayKineticsParameters.OffRate;
                    //set new kinetics
                    kineticSizingAssay.AssayKineticsParameters.DissociationConstant = 5.00e-10;
                    kineticSizingAssay.AssayKineticsParameters.OnRate = 6000000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay);
                    break;

                case "Kd =   1 nM | Monoclonal antibody <–> Prostate specific antigen":
                    //store custom kinetics (kd, kon, koff)
                    kineticSizingAssay.KdCustom = kineticSizingAssay.AssayKineticsParameters.DissociationConstant;
                    kineticSizingAssay.KonCustom = kineticSizingAssay.AssayKineticsParameters.OnRate;
                    kineticSizingAssay.KoffCustom = kineticSizingAssay.AssayKineticsParameters.OffRate;
                    //set new kinetics
                    kineticSizingAssay.AssayKineticsParameters.DissociationConstant = 1.25e-9;
                    kineticSizingAssay.AssayKineticsParameters.OnRate = 40000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay);
                    break;

                case "Kd =   5 nM | Polymerase 1 <–> DNA":
                    //store custom kinetics (kd, kon, koff)
                    kineticSizingAssay.KdCustom = kineticSizingAssay.AssayKineticsParameters.DissociationConstant;
                    kineticSizingAssay.KonCustom = kineticSizingAssay.AssayKineticsParameters.OnRate;
                    kineticSizingAssay.KoffCustom = kineticSizingAssay.AssayKineticsParameters.OffRate;
                    //set new kinetics
                    kineticSizingAssay.AssayKineticsParameters.DissociationConstant = 5.08e-9;
                    kineticSizingAssay.AssayKineticsParameters.OnRate = 12000000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay);
                    break;

                case "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2":
                    //store custom kinetics (kd, kon, koff)
                    kineticSizingAssay.KdCustom = kineticSizingAssay.AssayKineticsParameters.DissociationConstant;
                    kineticSizingAssay.KonCustom = kineticSizingAssay.AssayKineticsParameters.OnRate;
                    kineticSizingAssay.KoffCustom = kineticSizingAssay.AssayKineticsParameters.OffRate;
                    //set new kinetics
                    kineticSizingAssay.AssayKineticsParameters.DissociationConstant = 2.63e-8;
                    kineticSizingAssay.AssayKineticsParameters.OnRate = 3000000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay);
                    break;

                case "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2":
                    //store custom kinetics (kd, kon, koff)
                    kineticSizingAssay.KdCustom = kineticSizingAssay.AssayKineticsParameters.DissociationConstant;
                    kineticSizingAssay.KonCustom = kineticSizingAssay.AssayKineticsParameters.OnRate;
                    kineticSizingAssay.KoffCustom = kineticSizingAssay.AssayKineticsParameters.OffRate;
                    //set new kinetics
                    kineticSizingAssay.AssayKineticsParameters.DissociationConstant = 9.68e-7;
                    kineticSizingAssay.AssayKineticsParameters.OnRate = 63000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay);
                    break;

                case "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2":
                    //store custom kinetics (kd, kon, koff)
                    kineticSizingAssay.KdCustom = kineticSizingAssay.AssayKineticsParameters.DissociationConstant;
                    kineticSizingAssay.KonCustom = kineticSizingAssay.AssayKineticsParameters.OnRate;
                    kineticSizingAssay.KoffCustom = kineticSizingAssay.AssayKineticsParameters.OffRate;
                    //set new kinetics
                    kineticSizingAssay.AssayKineticsParameters.DissociationConstant = 4.75e-5;
                    kineticSizingAssay.AssayKineticsParameters.OnRate = 8000;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay);
                    break;
                // Restores the dissociation constant and on-rate saved the last time a preset was
                // chosen in place of custom values.
                case "Custom...":
                    kineticSizingAssay.AssayKineticsParameters.DissociationConstant = kineticSizingAssay.KdCustom;
                    kineticSizingAssay.AssayKineticsParameters.OnRate = kineticSizingAssay.KonCustom;
                    RecalculatePlotsFillVialsAndSerialDilution(kineticSizingAssay);
                    break;
            }

            // Example: custom Kd 2e-9 is active and preset A is chosen; the old text is
            // "Custom...", so nothing is restored and KdCustom becomes 2e-9. Then preset B is
            // chosen: the switch copies A's Kd into KdCustom, and this block sets it back to 2e-9.
            // A later "Custom..." pick therefore returns to 2e-9.
            if (previousWasPreset)
            {
                kineticSizingAssay.KdCustom = kdCustomKept;
                kineticSizingAssay.KonCustom = konCustomKept;
                kineticSizingAssay.KoffCustom = koffCustomKept;
            }

            // The property owner and new text come from the project's SelectedKineticSizingAssay,
            // not from the assay found by name above.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection,
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay, "SelectedProtein",
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.SelectedProtein, "string",
                _oldValue);
        }

        /// <summary>
        /// Runs the plot calculation command on the given assay first, then the vial-filling
        /// command. Vials are filled from the collection's entry that has the same name.
        /// </summary>
        private static void RecalculatePlotsFillVialsAndSerialDilution(KineticSizingAssay kineticSizingAssay)
        {
            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kineticSizingAssay); // calculate plots
            var kineticSizingAssayCollection =
                MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(
                    x => x.Name == kineticSizingAssay.Name); //get assay from project collection to fill vials
            // If no assay in the collection has that name, FirstOrDefault yields null and null is
            // passed to the command.
            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(kineticSizingAssayCollection);
        }
        /// <summary>
        /// Shows a help dialog with a single OK button. The embedded line breaks fix where the text
        /// wraps.
        /// </summary>
        private void ShowInfoTextDefaultParameters(object sender, RoutedEventArgs e)
        {
            const string message = "Give here an estimate of the expected interaction \nparameters.\n\nYou can also use one of the examples from the drop\ndown menu for a typical set of interaction parameters.";
            const string title = "Info";
            const string button = "OK";
            ModernDialog.ShowMessage(message, title, button);
        }

        /// <summary>
        /// Captures the selection before it changes, since by the time the selection handler runs,
        /// SelectedProtein already holds the new choice.
        /// </summary>
        private void AppBarButton_MouseEnter(object sender, MouseEventArgs e)
        {
            GetOldValue(sender, e);
        }

        private void GetOldValue(object sender, MouseEventArgs e)
        {
            // Overwrites the previous capture on every call. The stored value is whatever
            // HelperForUndoRedo derives from the sender and event.
            _oldValue = HelperForUndoRedo.GetOldValue(sender, e);
        }
    }
}
