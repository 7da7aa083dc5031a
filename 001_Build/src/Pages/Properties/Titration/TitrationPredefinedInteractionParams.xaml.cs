/*
 * Turns a choice of interaction in the protein combo box into kinetic parameters for the selected
 * titration assay. Each known label sets a preset dissociation constant and on-rate, and
 * "Custom..." copies the assay's own custom values. After either, it recalculates the ligand
 * concentration plots and refills the titration vials. In auto mode it also recomputes the
 * incubation time, then records an undo entry. The undo entry uses _oldValue, which GetOldValue
 * captures on a mouse event that comes before the selection change.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.Titration;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Pages.Properties.Titration
{
    public partial class TitrationPredefinedInteractionParams
    {
        /// <summary>
        /// The SelectedProtein text from before the change, set by GetOldValue and passed to the
        /// undo entry as the prior value. It stays null if no mouse event has fired before the
        /// first change.
        /// </summary>
        private string _oldValue;

        public TitrationPredefinedInteractionParams()
		{
			InitializeComponent();
        }

        private void ProteinComboBox_OnSelectionChanged(object sender, EventArgs eventArgs)
        {
		    // Ignores changes raised while the control is hidden, so they set no parameters, run
		    // no recalculation and add no undo entry.
		    if (!IsVisible) return;

	        var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

		    // A label that matches no case leaves the kinetic parameters as they are and runs no
		    // recalculation, but the incubation update and undo entry below still run.
		    switch (titrationAssay.SelectedProtein)
		    {
		        case "Kd =   5 nM | Polymerase 1 <–> DNA":
                    titrationAssay.AssayKineticsParameters.DissociationConstant = 5.08E-9;
                    titrationAssay.AssayKineticsParameters.OnRate = 1.200e7;
                    // In every case the plots are recalculated before the vials are filled, and
                    // both read the parameters just set on the assay.
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationAssay);
                    MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationAssay);
                    break;
		        case "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2":
                    titrationAssay.AssayKineticsParameters.DissociationConstant = 2.63e-8;
                    titrationAssay.AssayKineticsParameters.OnRate = 3.0e6;
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationAssay);
                    MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationAssay);
                    break;
		        case "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2":
		            titrationAssay.AssayKineticsParameters.DissociationConstant = 9.68e-7;
		            titrationAssay.AssayKineticsParameters.OnRate = 0.063e6;
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationAssay);
                    MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationAssay);
                    break;
		        case "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2":
		            titrationAssay.AssayKineticsParameters.DissociationConstant = 4.75e-5;
		            titrationAssay.AssayKineticsParameters.OnRate = 0.008e6;
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationAssay);
                    MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationAssay);
                    break;
                case "Custom...":
                    // Uses the assay's own KdCustom and KonCustom in place of a preset, then
                    // follows the same recalculation steps as the presets.
                    titrationAssay.AssayKineticsParameters.DissociationConstant = titrationAssay.KdCustom;
                    titrationAssay.AssayKineticsParameters.OnRate = titrationAssay.KonCustom;
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationAssay);
                    MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationAssay);
                    break;
		    }

		    if (titrationAssay.IsAuto)
		    {
		        // Three times 1/(kon·c + koff), from seconds to minutes. Example: kon 1.2e7, c
		        // 1e-9, koff 0.06 gives 3/(0.012+0.06)/60 ≈ 0.69 min. Runs after the switch so it
		        // uses the new on-rate; a zero denominator yields infinity. A fast binding is held
		        // at the assay's 10 s floor, below which it throws.
		        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IncubationTime = Math.Max(TitrationAssay.TEN_SECONDS_IN_MINUTES, 3 / (MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayKineticsParameters.OnRate * MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayConcentrationParameters.ConcentrationLowest + MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.AssayKineticsParameters.OffRate) / 60);
            }

            // Records the assay, cast to Assay, with the property name, the new label, the type
            // tag "string" and the captured old value. This runs for every visible change,
            // including labels that match no case.
            MainViewModel.VMProject.UnDoObject.InsertInUnDoRedoForChangeValue(MainViewModel.VMProject.ProjectSelection, (Assay) MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay, "SelectedProtein", MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.SelectedProtein, "string", _oldValue);
		}

        /// <summary>
        /// Shows a fixed help dialog with an OK button and changes no assay state.
        /// </summary>
        private void ShowInfoTextDefaultParameters(object sender, RoutedEventArgs e)
        {
            const string text = "Give here an estimate of the expected interaction \nparameters.\n\nYou can also use one of the examples from the drop\ndown menu for a typical set of interaction parameters.";
            const string caption = "Info";
            const string ok = "OK";

            ModernDialog.ShowMessage(text, caption, ok);
        }

		/// <summary>
		/// The helper takes the value from the mouse event's sender and arguments, so this must
		/// fire before the selection changes for undo to hold the earlier label.
		/// </summary>
		private void GetOldValue(object sender, MouseEventArgs e)
		{
			_oldValue = HelperForUndoRedo.GetOldValue(sender, e);
		}
	}
}
