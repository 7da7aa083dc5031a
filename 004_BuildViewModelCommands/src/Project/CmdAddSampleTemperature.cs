/*
 * Adds one default sample to a temperature assay. It finds the temperature assay whose name
 * matches the passed assay, raises its counter and appends a SampleSize row with a chip-dependent
 * ligand and concentration. It then builds the row's analyte vial through GetSampleVial and
 * appends an AssaySample to the passed assay's SampleList. Unlike in the sizing command, the kit
 * plays no part. GetSampleVial is static but still reads the autosampler flag from
 * MainViewModel.VMProject.ProjectSelection, the same shared selection from which Execute reads the
 * chip and the assay collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.SampleClasses;


namespace Build.ViewModel.Commands.Project
{
    /// <summary>
    /// Adds a sample and its vial to a temperature assay with a chip-dependent default concentration
    /// in nM. On a 48-position autosampler it also resizes the entry of type Id 8.
    /// </summary>
    public class CmdAddSampleTemperature : ICommand
    {

        #region Methods

        #region ICommand Members

        /// <summary>
        /// Null, non-Assay and non-ThermalMeltingFile parameters give false; Execute does not check
        /// these itself.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            Assay assay = parameter as Assay;
            if (assay == null) { return false; }
            if (assay.Type != FileType.ThermalMeltingFile) { return false; }
            return true;
        }

        public void Execute(object parameter)
        {
            Assay selectedAssay = parameter as Assay;

            // Execute needs a temperature assay of the same name in the project, or First throws
            // InvalidOperationException. The counter goes up before the row is built, so the new
            // row's SampleNr is the raised value.
            TemperatureAssay tempassay = MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.First(x => x.Name == selectedAssay.Name);
            tempassay.SelectedSampleNumber++;

            // The chip groups are: the 16-position and Coupling4Plus plates give 500 nM, LNTA4Plus
            // and the 48 plates give 50 nM, PlateCapture88 gives 200 nM and SA4Plus gives 100 nM.
            // Each takes the chip's DefaultLigand, and none sets a tooltip flag.
            if ((MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCoupling16Plus ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateLNTA16 ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCoupling4Plus))
            {
                tempassay.SamplesInTemperature.Add(new SampleSize { Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand, ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM" }, Concentration = 500, SampleNr = tempassay.SelectedSampleNumber });
            }
            else if ((MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.LNTA4Plus ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCoupling48 ||
                MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateLNTA48))
            {
                tempassay.SamplesInTemperature.Add(new SampleSize { Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand, ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "50 nM" }, Concentration = 50, SampleNr = tempassay.SelectedSampleNumber });
            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.PlateCapture88)
            {
                tempassay.SamplesInTemperature.Add(new SampleSize { Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand, ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "200 nM" }, Concentration = 200, SampleNr = tempassay.SelectedSampleNumber });
            }
            else if (MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.SA4Plus)
            {
                tempassay.SamplesInTemperature.Add(new SampleSize { Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand, ConcentrationEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "100 nM" }, Concentration = 100, SampleNr = tempassay.SelectedSampleNumber });
            }
            else
            {
                // Every other chip takes the sample's own default, 500 nM; a chip without a
                // default ligand names it as a new assay's first sample.
                tempassay.SamplesInTemperature.Add(new SampleSize { Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand ?? "Conjugate cNL", SampleNr = tempassay.SelectedSampleNumber });
            }

            // The sample's vial, as a loaded assay's samples get theirs.
            selectedAssay.VialParameters.Add(GetSampleVial(tempassay, tempassay.SamplesInTemperature.Last()));

            ObservableCollection<AssaySample> SampleCollection = selectedAssay.SampleList;
            // The ingredient uses the row's Concentration field times 1E-9, whereas the vial uses
            // ConcentrationEdit. For a row from the last branch, which sets neither, both come
            // from SampleSize's own defaults. The type index is always 3 here.
            AssaySample sampleToInsert = new AssaySample()
            {
                Name = tempassay.SamplesInTemperature.Last().Sample,
                Sample = new List<Ingredient>() { new Ingredient() { Concentration = tempassay.SamplesInTemperature.Last().Concentration * 1E-9, MolecularWeight = 20.0 } },
                Solution = GlobalParameters.RunningBuffer,
                SourceAssay = selectedAssay,
                Type = DefinedParameters.SampleTypeList[3]
            };
            SampleCollection.Add(sampleToInsert);

            // On the 48-position autosampler, the type Id 8 entry is sized from the counter at 150
            // per sample. Eight samples give 1200, which is at most 1265, so Volume is 1215 with
            // dead volume 15. Nine samples give 1350, so Volume is 2850 with dead volume 1500. The
            // jump therefore comes at the ninth sample.
            if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
            {
                int vol = tempassay.SelectedSampleNumber * 150;
                int actualvol = vol;
                int DeadVolume = 15;
                if (vol <= 1265)
                {
                    actualvol = vol + 15;
                    DeadVolume = 15;
                }
                else if (vol > 1265)
                {
                    actualvol = vol + 1500;
                    DeadVolume = 1500;
                }
                // The melting buffer's entry (type Id 8) goes first, as the concentration
                // collections build it, when the list has none yet.
                if (selectedAssay.SampleList.All(x => x.Type.Id != 8))
                    selectedAssay.SampleList.Insert(0, AssaySample.CreateAssaySample(tempassay.MeltingBuffer, 0, 0, 8, selectedAssay));
                // The Insert above guarantees an Id 8 entry, so First cannot fail here. Volume
                // holds the total including dead volume, and InjectionVolume holds the part
                // without it.
                selectedAssay.SampleList.First(x => x.Type.Id == 8).Volume = actualvol;
                selectedAssay.SampleList.First(x => x.Type.Id == 8).InjectionVolume = vol;
                selectedAssay.SampleList.First(x => x.Type.Id == 8).DeadVolume = DeadVolume;
            }
        }

        public event EventHandler CanExecuteChanged;

        #endregion

        #endregion

        /// <summary>
        /// The analyte vial of a melting sample, for the samples of a loaded assay, an added one and
        /// one put back by undo, at the concentration that the script draws (ConcentrationEdit).
        /// </summary>
        internal static VialParametersItem GetSampleVial(TemperatureAssay tempAssay, SampleSize sample)
        {
            // The concentration is turned from nM to molar and written with two decimals in
            // exponent form, so 500 nM gives "5.00E-07". Volume 40 is VolumeWithoutDeadVolume 25
            // plus DeadVolume 15. Vial and Inset read "small" only on the 48-position autosampler
            // and are empty otherwise.
            return new VialParametersItem(tempAssay)
            {
                Concentration = (sample.ConcentrationEdit.Concentration * 1e-09).ToString("0.00E+00"),
                SelectedType = VialType.Analyte,
                Sample = sample.Sample,
                Aos = "0.0E+00",
                Volume = "40",
                VolumeWithoutDeadVolume = "25",
                DeadVolume = "15",
                DeleteActive = false,
                Mass = "0.0E+00",
                Time = "0",
                Vial = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "",
                Inset = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "",
                SampleNr = sample.SampleNr
            };
        }
    }

}
