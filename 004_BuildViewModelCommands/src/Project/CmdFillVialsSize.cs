/*
 * Rebuilds the vial list of the project's selected size assay from its SamplesInSize rows, with
 * the chosen kit deciding default concentrations, sample type and tooltip flag. Each row becomes
 * one AssaySample holding a single ingredient in the running buffer. The list is cleared first, so
 * repeated runs do not stack vials. CmdGetTotalTime runs at the end so the project total follows
 * the new vials.
 */
using System;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.XMLWorker.Writer;


namespace Build.ViewModel.Commands.Project
{
    public class CmdFillVialsSize : ICommand
    {
        #region Implementation of ICommand

        /// <summary>
        /// Subscriptions go to CommandManager.RequerySuggested, so WPF re-queries CanExecute when
        /// it suggests a requery; this class never raises the event itself.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var ps = MainViewModel.VMProject.ProjectSelection;
            var assay = MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay;
            // Clearing first means each run leaves exactly one AssaySample per SamplesInSize row,
            // or none when the kit matches neither branch.
            assay.SampleList.Clear();
            // Kit names are compared as exact strings. Any other value, null included, skips both
            // loops, but CmdGetTotalTime still runs at the end.
            if (assay.SelectedKit == "Conjugate Hybridization")
            {
                for (int i = 0; i < assay.SamplesInSize.Count; i++)
                {
                    // The three 48 chips get a default of 500, every other chip 50, applied to both
                    // the shown and the edited concentration.
                    if (ps.SelectedChip.SelectedChipName == ChipName.MPC481 ||
                        ps.SelectedChip.SelectedChipName == ChipName.MPC482 ||
                        ps.SelectedChip.SelectedChipName == ChipName.MPC2482)
                    {
                        assay.SamplesInSize[i].Concentration = 500;
                        assay.SamplesInSize[i].ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM" };
                    }

                    else
                    {
                        assay.SamplesInSize[i].Concentration = 50;
                        assay.SamplesInSize[i].ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "50 nM" };
                    }
                    // Swaps the His-tag label for the conjugate sample's name; the His-tag branch
                    // below does the reverse swap, so switching kits back and forth keeps the
                    // names paired.
                    if (assay.SamplesInSize[i].Sample == "His-tagged protein")
                    {
                        assay.SamplesInSize[i].Sample = "Conjugate cNL";
                    }

                    // Each row becomes a vial named after the row's sample, holding one ingredient
                    // in GlobalParameters.RunningBuffer and linked back through SourceAssay. The
                    // type is taken by position from DefinedParameters.SampleTypeList, 3 here and
                    // 7 in the His-tag branch, so reordering that list changes the vial type.
                    assay.SampleList.Add(new AssaySample
                    {
                        Name = assay.SamplesInSize[i].Sample,
                        Sample = new System.Collections.Generic.List<Ingredient>
                        {
                            new Ingredient
                            {
                                // The factor 1E-9 turns the nanomolar figure into molar: if
                                // ConcentrationEdit.Concentration reads back 500 from "500 nM",
                                // the ingredient gets 5E-7.
                                Concentration = assay.SamplesInSize[i].ConcentrationEdit.Concentration * 1E-9,
                                MolecularWeight = 20
                            }
                        },
                        Solution = GlobalParameters.RunningBuffer,

                        SourceAssay = assay,
                        Type = Build.Common.PropertyClasses.Project.SampleClasses.DefinedParameters.SampleTypeList[3]
                    });
                    // Only this kit turns the ligand tooltip on; the His-tag branch turns it off
                    // for every row.
                    assay.SamplesInSize[i].ShowLigandTooltip = true;
                }
            }
            else if (assay.SelectedKit == "Capture: His-tag")
            {
                for (int i = 0; i < assay.SamplesInSize.Count; i++)
                {
                    // Unlike the conjugate branch, the His-tag default of 100 nM does not depend
                    // on the chip.
                    assay.SamplesInSize[i].Concentration = 100;
                    assay.SamplesInSize[i].ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "100 nM" };
                    if (assay.SamplesInSize[i].Sample == "Conjugate cNL")
                    {
                        assay.SamplesInSize[i].Sample = "His-tagged protein";
                    }

                    assay.SampleList.Add(new AssaySample
                    {
                        Name = assay.SamplesInSize[i].Sample,
                        Sample = new System.Collections.Generic.List<Ingredient>
                        {
                            new Ingredient
                            {
                                Concentration = assay.SamplesInSize[i].ConcentrationEdit.Concentration * 1E-9,
                                MolecularWeight = 20
                            }
                        },
                        Solution = GlobalParameters.RunningBuffer,

                        SourceAssay = assay,
                        Type = Build.Common.PropertyClasses.Project.SampleClasses.DefinedParameters.SampleTypeList[7]
                    });
                    assay.SamplesInSize[i].ShowLigandTooltip = false;
                }
            }

            // Runs after either branch, because the vial list has just been rebuilt.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

        }
        #endregion
    }
}
