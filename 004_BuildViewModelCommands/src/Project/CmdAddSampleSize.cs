/*
 * Adds one default sample to a sizing assay. It finds the size assay whose name matches the passed
 * assay, raises that assay's sample counter and appends a SampleSize row whose ligand and nM
 * concentration depend on the selected chip and kit. It then adds the row's vial and appends a
 * matching AssaySample to the passed assay's SampleList. The chip, kit, autosampler flag and size
 * assay collection all come from MainViewModel.VMProject.ProjectSelection. The row must be added
 * first, because the AssaySample reads it back as the last entry of SamplesInSize.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.ViewModel.Commands.Project
{
    public class CmdAddSampleSize : ICommand
    {
        #region Methods

        #region ICommand Members

        /// <summary>
        /// A null parameter returns false, and so does one that is not an Assay, since the as cast
        /// gives null; any assay whose Type is not SizingFile also returns false. Execute repeats
        /// none of these checks.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            Assay assay = parameter as Assay;
            if (assay == null) { return false; }
            if (assay.Type != FileType.SizingFile) { return false; }
            return true;
        }

        public void Execute(object parameter)
        {
            Assay selectedAssay = parameter as Assay;

            // Execute needs an Assay whose name matches a size assay in the project; with no
            // match, First throws InvalidOperationException.
            SizeAssay sizeassy = MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.First(x => x.Name == selectedAssay.Name);
            // The counter goes up before the chip check, so the new row takes the new number.
            sizeassy.SelectedSampleNumber++;

            // The kit is matched as the exact string "Capture: His-tag", so any other kit text, a
            // null kit included, takes the non-His branches. Example: PlateLNTA16 with the His-tag
            // kit gives "His-tagged protein" at 100 nM with the ligand tooltip off, while the same
            // chip with another kit gives the chip's DefaultLigand at 500 nM.
            if ((MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCoupling16Plus ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateLNTA16 ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCoupling4Plus) &&
                (sizeassy.SelectedKit == "Capture: His-tag"))
            {
                sizeassy.SamplesInSize.Add(new SampleSize { Sample = "His-tagged protein", ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "100 nM" }, Concentration = 100, SampleNr = sizeassy.SelectedSampleNumber, ShowLigandTooltip = false });

            }
            else if ((MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCoupling16Plus ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateLNTA16 ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCoupling4Plus) &&
                (sizeassy.SelectedKit != "Capture: His-tag"))
            {
                sizeassy.SamplesInSize.Add(new SampleSize { Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand, ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM" }, Concentration = 500, SampleNr = sizeassy.SelectedSampleNumber, ShowLigandTooltip = true });

            }
            else if ((MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.LNTA4Plus ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCoupling48 ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateLNTA48) &&
                (sizeassy.SelectedKit == "Capture: His-tag"))
            {
                sizeassy.SamplesInSize.Add(new SampleSize { Sample = "His-tagged protein", ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "100 nM" }, Concentration = 100, SampleNr = sizeassy.SelectedSampleNumber, ShowLigandTooltip = false });

            }
            else if ((MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.LNTA4Plus ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCoupling48 ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateLNTA48) &&
                (sizeassy.SelectedKit != "Capture: His-tag"))
            {
                // Each branch sets Concentration and the ConcentrationWithUnit text to the same
                // number; for example, PlateCoupling48 with a non-His kit gives 50 and "50 nM".
                sizeassy.SamplesInSize.Add(new SampleSize { Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand, ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "50 nM" }, Concentration = 50, SampleNr = sizeassy.SelectedSampleNumber, ShowLigandTooltip = true });

            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCapture88)
            {
                // PlateCapture88 and SA4Plus ignore the kit and always take the chip's
                // DefaultLigand with the tooltip shown.
                sizeassy.SamplesInSize.Add(new SampleSize { Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand, ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "200 nM" }, Concentration = 200, SampleNr = sizeassy.SelectedSampleNumber, ShowLigandTooltip = true });

            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.SA4Plus)
            {
                sizeassy.SamplesInSize.Add(new SampleSize { Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand, ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM" }, Concentration = 500, SampleNr = sizeassy.SelectedSampleNumber, ShowLigandTooltip = true });

            }
            else
            {
                // The instrument's MPC and ENZ chips take the sample that the general information
                // page adds: a His-tag sample 100 on every chip, else 500 on the 48 chips and 50 on
                // the others.
                bool isHisTag = sizeassy.SelectedKit == "Capture: His-tag";
                ChipName chipName = MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName;
                // The conditional operator groups to the right and || binds tighter, so this reads
                // isHisTag ? 100 : (MPC chip ? 500 : 50). For example, MPC2482 with another kit
                // gives 500 and the text "500 nM".
                double concentration = isHisTag ? 100 : chipName == ChipName.MPC481 || chipName == ChipName.MPC482 || chipName == ChipName.MPC2482 ? 500 : 50;
                sizeassy.SamplesInSize.Add(new SampleSize { Sample = isHisTag ? "His-tagged protein" : "Conjugate cNL", ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = concentration + " nM" }, Concentration = concentration, SampleNr = sizeassy.SelectedSampleNumber, ShowLigandTooltip = !isHisTag });
            }

            // The sample's ligand vial goes into the assay's vial list, as on the general
            // information page.
            Build.Common.HelperForFillVialsSize.AddSampleVial(selectedAssay, sizeassy, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);

            // Uses the last row of SamplesInSize, the one just added.
            ObservableCollection<AssaySample> SampleCollection = selectedAssay.SampleList;
            // The ingredient takes ConcentrationEdit.Concentration in nM and multiplies it by 1E-9
            // to get molar, so a 100 nM row gives 1E-7. The molecular weight is fixed at 20.0, and
            // the sample type index is 7 for the His-tag kit and 3 otherwise.
            AssaySample sampleToInsert = new AssaySample()
            {
                Name = sizeassy.SamplesInSize.Last().Sample,
                Sample = new List<Ingredient>() { new Ingredient() { Concentration = sizeassy.SamplesInSize.Last().ConcentrationEdit.Concentration * 1E-9 /*Assay Concentration, not final Sample Concentration (1:1 coupling)*/, MolecularWeight = 20.0 } },
                Solution = GlobalParameters.RunningBuffer,
                SourceAssay = selectedAssay,
                Type = sizeassy.SelectedKit == "Capture: His-tag" ? DefinedParameters.SampleTypeList[7] : DefinedParameters.SampleTypeList[3]
            };
            // The entry is appended at the end of SampleList, after the vial for the same new row
            // has been added.
            SampleCollection.Add(sampleToInsert);
        }

        public event EventHandler CanExecuteChanged;

        #endregion

        #endregion
    }
}
