/*
 * Writes a project to disk through the XML writer and then recomputes autosampler state for the
 * project held in MainViewModel.VMProject.ProjectSelection. Save writes the project it is given,
 * but every step after the write reads and changes that shared selection. After writing, it
 * branches on whether every vial parameter is marked used. In both branches it recalculates the
 * passivation, regeneration and water vial volumes and the vial and calculator parameters, then
 * triggers the create-new-assay command. Any exception along the way becomes the text of
 * MessageHandling.SystemMessage, and Save returns false.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

using Build.Common;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.XMLWorker.Writer;
using Build.Common.Messaging;

namespace Build.ViewModel.Commands.Project
{
    public class CmdSaveProject : ICommand
    {
        private readonly ProjectContainer _projectSelection;
        private readonly XMLWriter _xmlWriter;

        public CmdSaveProject(ProjectContainer projectSelection, XMLWriter xmlWriter)
        {
            if (projectSelection == null)
            {
                throw new ArgumentNullException("projectSelection");
            }
            _projectSelection = projectSelection;
            _xmlWriter = xmlWriter;
        }

        /// <summary>
        /// The parameter is cast with as, so anything other than a ProjectContainer reaches Save as
        /// null. The first member access then throws inside Save's try, and the error ends up as a
        /// system message.
        /// </summary>
        public void Execute(object parameter)
        {
            Save(parameter as ProjectContainer);
        }

        /// <summary>
        /// Saves the project; false when the save failed, its message then shown.
        /// </summary>
        public bool Save(ProjectContainer project)
        {
            try
            {
                // Puts the same assay objects into a new ObservableCollection instance before the
                // project is written.
                project.AssayCollection =
                    new ObservableCollection<Assay>(project.AssayCollection);
               
                // All returns true on an empty collection. So a project with no kinetic sizing or
                // titration assay, including one with no assays at all, switches to the "list"
                // autosampler view.
                if (project.AssayCollection.All(x => x.Type != Common.Enums.FileType.KineticSizingFile && x.Type != Common.Enums.FileType.TitrationFile))
                {
                    project.SelectedAutosamplerView = "list";
                }
                // If the configured project folder does not exist, the default saving folder is
                // used instead. This happens before the write, so the writer always receives one
                // of the two paths.
                if (!Directory.Exists(MainViewModel.VMSettings.FileSaveOptions.ProjectPath))
                {
                    MainViewModel.VMSettings.FileSaveOptions.ProjectPath = MainViewModel.VMSettings.FileSaveOptions.SavingFolder;
                }

                // The file is written before the vial and volume recalculations below, so what is
                // saved is the state as it was before they run.
                _xmlWriter.OverwriteExistingProject(MainViewModel.VMSettings.FileSaveOptions, project);
               
                // This is true when every vial parameter of every assay is marked used. An assay
                // with no vial parameters, or an empty collection, also counts as fully used.
                if (MainViewModel.VMProject.ProjectSelection.AssayCollection.All(x => x.VialParameters.All(y => y.IsUsed)))
                {
                    if (
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.Any(
                            x => x.Type == Common.Enums.FileType.SizingFile && x.VialParameters.Count == 1))
                    {
                        // Each single-vial sizing assay is made the selected assay in turn and its
                        // autosampler is refilled. SelectedAssay is left pointing at the last one
                        // processed.
                        foreach (var item in MainViewModel.VMProject.ProjectSelection.AssayCollection.Where(
                            x => x.Type == Common.Enums.FileType.SizingFile && x.VialParameters.Count == 1))
                        {
                            MainViewModel.VMProject.ProjectSelection.SelectedAssay = item;
                            FillAutosampler(MainViewModel.VMProject.ProjectSelection.SelectedAssay);
                        }
                    }
                    CalculatePassivationWaterVolumes();
                    HelperForAutosampler.CalculateAllVialsParameters(MainViewModel.VMProject.ProjectSelection);
                    HelperForAutosampler.CalculateCalculatorParameters(MainViewModel.VMProject.ProjectSelection);
                    if (MainViewModel.VMProject.CmdCreateNewAssay.CanExecute(false))
                    {
                        MainViewModel.VMProject.CmdCreateNewAssay.Execute(false);
                    }
                }
                else
                {
                    // When some vial parameter is unused, the autosampler view is opened and its
                    // opacities are refreshed before the recalculation steps that both branches
                    // share.
                    if (MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(null))
                    {
                        MainViewModel.VMProject.CmdGoToAutosampler.Execute(null);
                    }
                    if (MainViewModel.VMProject.CmdUpdateAutosamplerOpacities.CanExecute(null))
                    {
                        MainViewModel.VMProject.CmdUpdateAutosamplerOpacities.Execute(null);
                    }

                    CalculatePassivationWaterVolumes();
                    HelperForAutosampler.CalculateAllVialsParameters(MainViewModel.VMProject.ProjectSelection);
                    HelperForAutosampler.CalculateCalculatorParameters(MainViewModel.VMProject.ProjectSelection);
                    if (MainViewModel.VMProject.CmdCreateNewAssay.CanExecute(false))
                    {
                        MainViewModel.VMProject.CmdCreateNewAssay.Execute(false);
                    }
                }
                return true;
            }
            catch(Exception ex)
            {
                MessageHandling.SystemMessage = ex.Message; 
                return false;
            }
        }

        /// <summary>
        /// Derives a block count from the assay mix and uses it to size the passivation and
        /// regeneration vials. The water vial is always set to a fixed 10000. Each value is written
        /// to the first assay's vial parameter and to both vial maps.
        /// </summary>
        private void CalculatePassivationWaterVolumes()
        {
            var nBlocks = 0;
            // Counts passivation assays separately. Each one adds 200 to the passivation volume
            // below.
            int nPassOld = MainViewModel.VMProject.ProjectSelection.AssayCollection.Count(x => x.Type == Common.Enums.FileType.PassivationFile);

            foreach (var assay in MainViewModel.VMProject.ProjectSelection.AssayCollection)
            {
                if (assay.Type == Common.Enums.FileType.SizingFile)
                {
                    nBlocks += ((SizeAssay) assay).SelectedSampleNumber + 1;
                }
                else if (assay.Type == Common.Enums.FileType.ThermalMeltingFile)
                {
                    nBlocks += ((TemperatureAssay) assay).SelectedSampleNumber + 1;
                }
                else if (assay.Type == Common.Enums.FileType.TitrationFile)
                {
                    nBlocks += 1;
                }
                else if (assay.Type == Common.Enums.FileType.KineticSizingFile)
                {
                    // Kinetic sizing blocks depend on two flags. Sizing with regeneration adds
                    // ConcNumber + 1, sizing alone adds 2, regeneration alone adds ConcNumber, and
                    // neither adds 1. A ConcNumber that cannot convert to a 16-bit integer throws,
                    // and Save catches it.
                    if (((KineticSizingAssay)assay).IsSizing && ((KineticSizingAssay)assay).IsRegenerate)
                    {
                        nBlocks += Convert.ToInt16(((KineticSizingAssay)assay).ConcNumber) + 1;
                    }
                    else if (((KineticSizingAssay)assay).IsSizing && !((KineticSizingAssay)assay).IsRegenerate)
                    {
                        nBlocks += 2;
                    }
                    else if (!((KineticSizingAssay)assay).IsSizing && ((KineticSizingAssay)assay).IsRegenerate)
                    {
                        nBlocks += Convert.ToInt16(((KineticSizingAssay)assay).ConcNumber);
                    }
                    else if (!((KineticSizingAssay)assay).IsSizing && !((KineticSizingAssay)assay).IsRegenerate)
                    {
                        nBlocks += 1;
                    }
                }
            }
            // Example: one sizing assay with SelectedSampleNumber 2 gives nBlocks 3. With one
            // passivation assay, 1250 + 540 + 200 = 1990.
            int defVolume = 1250 + 180*nBlocks + 200*nPassOld;
            // Rounds up to the next multiple of 1000, so 1990 becomes 2000. An exact multiple
            // stays unchanged.
            defVolume = (int)Math.Ceiling((double)defVolume / 1000) * 1000;
            // Only the first assay's vial parameters are searched. First throws on an empty assay
            // collection. The keys C1 and c13 must exist in the two vial maps, or the indexer
            // throws.
            if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.Any(x => x.Sample == "Passivation"))
            {
                MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.First(x => x.Sample == "Passivation").Volume = defVolume.ToString();
                MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.Volume = defVolume.ToString();
                MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.Volume = defVolume.ToString();
            }

            // Example: with nBlocks 3, 250 + 75 = 325, which the next line rounds up to 400.
            int defRegVolume = 250 + 25 * nBlocks;
            defRegVolume = (int)Math.Ceiling((double)defRegVolume / 100) * 100;
            if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.Any(x => x.Sample == "Regeneration"))
            {
                MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.First(x => x.Sample == "Regeneration").Volume = defRegVolume.ToString();
                MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.Volume = defRegVolume.ToString();
                MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.Volume = defRegVolume.ToString();
            }

            //water volume
            if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.Any(x => x.Sample == "Water"))
            {
                // The water vial gets a constant 10000, whatever the block count.
                MainViewModel.VMProject.ProjectSelection.AssayCollection.First().VialParameters.First(x => x.Sample == "Water").Volume = "10000";
                MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.Volume = "10000";
                MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.Volume = "10000";
            }
        }

        /// <summary>
        /// Clears the given assay's autosampler vials and refills them according to its type.
        /// Kinetic sizing and titration use the matching command when the config's IsAuto is set,
        /// and a manual helper otherwise. Then it auto-assigns samples and picks which main tab to
        /// show. Save calls it only for sizing assays, so neither switch case matches there, and
        /// only the clear, auto-assign and tab steps run.
        /// </summary>
        private void FillAutosampler(Assay selectedAssay)
        {
            // The per-type settings are found by matching the assay's name. A name with no match
            // gives null.
            var kinSizTemp = MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == selectedAssay.Name);
            var titrTemp = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x => x.Name == selectedAssay.Name);

            if (MainViewModel.VMProject.CmdClearAutosamplerForAssay.CanExecute(selectedAssay))
            {
                MainViewModel.VMProject.CmdClearAutosamplerForAssay.Execute(selectedAssay);
            }
            switch (selectedAssay.Type)
            {
                case Common.Enums.FileType.KineticSizingFile:
                    if (MainViewModel.VMProject.CmdFillVialsKineticSizing.CanExecute(selectedAssay))
                    {
                        // With no matching kinetic config the method returns at once and skips
                        // auto-assignment and the tab choice.
                        if (kinSizTemp == null)
                            return;
                        if (kinSizTemp.IsAuto)
                        {
                            MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(selectedAssay);
                        }
                        else
                        {
                            HelperForFillVialsKineticSizing.FillVialsManual(kinSizTemp.ManualVolume, selectedAssay, kinSizTemp,
                                                                            kinSizTemp.ManualVolumeWithoutDeadVolume,
                                                                            kinSizTemp.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                        }
                    }
                    break;
                case Common.Enums.FileType.TitrationFile:
                    if (MainViewModel.VMProject.CmdFillVialsTitration.CanExecute(selectedAssay))
                    {
                        if (titrTemp == null)
                            return;
                        if (titrTemp.IsAuto)
                        {
                            MainViewModel.VMProject.CmdFillVialsTitration.Execute(selectedAssay);
                        }
                        else
                        {
                            HelperForFillVialsTitration.FillVialsManual(titrTemp.ManualVolume, selectedAssay, titrTemp,
                                                                            titrTemp.ManualVolumeWithoutDeadVolume,
                                                                            titrTemp.DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                        }
                    }
                    break;
            }


            if (MainViewModel.VMProject.CmdAutoAssignSamples.CanExecute(selectedAssay))
            {
                MainViewModel.VMProject.CmdAutoAssignSamples.Execute(selectedAssay);
            }
            // The Autosampler tab is shown only when the samples fit and the 96-well plate is
            // large enough. Otherwise every assay in the project is set back to Properties.
            if (!MainViewModel.VMProject.ProjectSelection.IsTooManySamples && MainViewModel.VMProject.ProjectSelection.IsEnough96Well)
            {
                selectedAssay.SelectedMainTab = "Autosampler";
            }
            else
            {
                foreach (var assay in MainViewModel.VMProject.ProjectSelection.AssayCollection)
                {
                    assay.SelectedMainTab = "Properties";
                }

            }
        }

        /// <summary>
        /// Counts the characters after the first '.' up to and including the first non-zero digit.
        /// For example, "1.005" gives 3, "2.5" gives 1, "1.00" gives 2, and a string with no dot
        /// gives 0.
        /// </summary>
        private int ControlDecimalNumber(string numberString)
        {
            int result = 0;

            bool flagDot = false;

            for (int v = 0; v < numberString.Length; v++)
            {
                if (flagDot)
                {
                    result++;
                }
                if (flagDot && numberString[v] != '0')
                {
                    break;
                }
                if (numberString[v] == '.')
                {
                    flagDot = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Can't save empty project if there are no assays
        /// </summary>
        /// <param name="parameter">null</param>
        /// <returns>Project is not empty</returns>
        public bool CanExecute(object parameter)
        {
            if (MainViewModel.VMProject.ProjectSelection == null) return false;
            if (MainViewModel.VMProject.ProjectSelection.AssayCollection.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// Forwarded to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute during its
        /// own requery cycles.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
