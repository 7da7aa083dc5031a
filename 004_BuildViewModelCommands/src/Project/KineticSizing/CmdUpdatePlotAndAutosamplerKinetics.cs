/*
 * Refreshes a kinetic sizing assay after an edit. It switches to the secondary interaction when
 * the assay is not the primary one, updates the project's concentrations, and recomputes total
 * time. For manual assays it then derives the stored volumes and association time, rebuilds the
 * ligand time plots, copies the secondary samples across when it switched, and fills the vials.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.ViewModel.Commands.Project.KineticSizing
{
    //Recalculate Concentration Plots and fill the XML for measurement
    public class CmdUpdatePlotAndAutosamplerKinetics : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            return true;
        }

        #region Implementation of ICommand

        

        public void Execute(object parameter)
        {
            // Both lookups use the same name, so primaryAssay and secondaryAssay start as the same
            // object; only secondaryAssay may be swapped below.
            var secondaryAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == (parameter as Assay).Name);
            var primaryAssay = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == (parameter as Assay).Name);
            if (primaryAssay == null) return;
            if (secondaryAssay == null) return;
            // This holds the negation of the assay's flag. It is true exactly when secondaryAssay
            // is replaced by SecondaryKineticAssay, and it later decides whether samples are
            // copied across.
            var isPrimaryInteraction = !secondaryAssay.IsPrimaryInteraction;
            if (!secondaryAssay.IsPrimaryInteraction)
            {
                secondaryAssay = secondaryAssay.SecondaryKineticAssay;
            }
            HelperForConcentrationCollections.UpdateConcentrationForKineticSizing(
                MainViewModel.VMProject.ProjectSelection,
                primaryAssay.SelectedConcentrationLigandEdit.Concentration, false
                );
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            // The exact text "0." skips this step, and so does any text that fails to parse.
            if (secondaryAssay.ManualVolumeWithoutDeadVolume != "0." && !secondaryAssay.IsAuto)
            {
                string manualVolume = secondaryAssay.ManualVolumeWithoutDeadVolume;
                double manualVolumeDoubled = 0;
                if (double.TryParse(manualVolume, out manualVolumeDoubled))
                {
                    // Entered volumes above 4155 are capped, and the cap is also written back to
                    // the field.
                    if (manualVolumeDoubled > 4155)
                    {
                        secondaryAssay.ManualVolumeWithoutDeadVolume = "4155";
                        manualVolumeDoubled = 4155;
                    }
                    // The total volume is the entered volume plus the dead volume plus 25. With
                    // IsAutosampler48 set, 1000 becomes "1040" with dead volume 15, while 2000
                    // passes the 1265 limit and becomes "3525" with dead volume 1500. Other
                    // autosamplers always use 15.
                    if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
                    {
                        if (manualVolumeDoubled <= 1265)
                        {
                            secondaryAssay.ManualVolume = (manualVolumeDoubled + 15 + 25).ToString();
                            secondaryAssay.ManualDeadVolume = "15";
                        }
                        else if (manualVolumeDoubled > 1265)
                        {
                            secondaryAssay.ManualVolume = (manualVolumeDoubled + 1500 + 25).ToString();
                            secondaryAssay.ManualDeadVolume = "1500";
                        }
                    }
                    else
                    {
                        secondaryAssay.ManualVolume = (manualVolumeDoubled + 15 + 25).ToString();
                        secondaryAssay.ManualDeadVolume = "15";
                    }
                    // Entered volume without dead volume, divided by the pump rate, at most two
                    // decimals in invariant culture: 1000 at rate 60 gives "16.67".
                    var associationTime = manualVolumeDoubled / Convert.ToDouble(secondaryAssay.SelectedPumpRate);
                    secondaryAssay.TimeAssociation = associationTime.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            if (secondaryAssay.IsAuto)
            {

                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(secondaryAssay);
                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(secondaryAssay);
                // Appends the secondary interaction's samples to the primary assay's SampleList
                // without clearing it first.
                if (isPrimaryInteraction)
                {
                    foreach (var item in primaryAssay.SecondaryKineticAssay.SampleList)
                    {
                        primaryAssay.SampleList.Add(item);
                    }
                }

                
            }
            else
            {
                HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(secondaryAssay,
                MainViewModel.VMProject.ProjectSelection.IsAutosampler48, Build.Common.PropertyClasses.Project.ScriptClasses.Parameters.GlobalParameters.RunningBuffer);
                if (isPrimaryInteraction)
                {
                    foreach (var item in primaryAssay.SecondaryKineticAssay.SampleList)
                    {
                        primaryAssay.SampleList.Add(item);
                    }
                }

            }

            // Vials are filled for the primary assay last, after its sample list has been
            // extended.
            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(primaryAssay);
            
            
        }

        #endregion
    }
}
