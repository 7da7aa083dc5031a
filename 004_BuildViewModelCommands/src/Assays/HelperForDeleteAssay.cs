using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;
using System.Linq;
using System.Windows.Media;

namespace Build.ViewModel.Commands.Assays
{
    public static class HelperForDeleteAssay
    {
        public static void RemoveAssay(Assay assay)
        {
            var project = MainViewModel.VMProject.ProjectSelection;

            // Vial usages are cleared before the assay leaves the collections.
            project.VialsData = HelperForAutosampler.DeleteUsagesOfAssayInAutoSampler48(assay, project.VialsData, projectContainer: project);
            project.VialsData96 = HelperForAutosampler.DeleteUsagesOfAssayInAutoSampler96(assay, project.VialsData96, projectContainer: project);

            try
            {
                // Remove on a collection returns false rather than throwing when the item is
                // absent, so a missing assay simply passes through here.
                project.AssayCollection.Remove(assay);
            }
            catch
            {
                //assay was not found in refractometric assay collection
            }

            if (assay.Type == FileType.KineticSizingFile)
            {
                // Typed collections are matched by name, not by reference; only the first match is
                // removed, and the loop stops before removal can shift later indexes.
                for (int i = 0; i < project.KineticSizingAssayCollection.Count; i++)
                {
                    KineticSizingAssay ksaTemp = project.KineticSizingAssayCollection[i];
                    if (ksaTemp.Name == assay.Name)
                    {
                        project.KineticSizingAssayCollection.Remove(ksaTemp);
                        break;
                    }
                }
            }
            else if (assay.Type == FileType.TitrationFile)
            {
                for (int i = 0; i < project.TitrationAssayCollection.Count; i++)
                {
                    TitrationAssay titrationTemp = project.TitrationAssayCollection[i];
                    if (titrationTemp.Name == assay.Name)
                    {
                        project.TitrationAssayCollection.Remove(titrationTemp);
                        break;
                    }
                }
            }
            else if (assay.Type == FileType.ThermalMeltingFile)
            {
                for (int i = 0; i < project.TemperatureAssayCollection.Count; i++)
                {
                    TemperatureAssay temperatureTemp = project.TemperatureAssayCollection[i];
                    if (temperatureTemp.Name == assay.Name)
                    {
                        project.TemperatureAssayCollection.Remove(temperatureTemp);
                        break;
                    }
                }
            }
            else if (assay.Type == FileType.SizingFile)
            {
                for (int i = 0; i < project.SizeAssayCollection.Count; i++)
                {
                    SizeAssay sizeTemp = project.SizeAssayCollection[i];
                    if (sizeTemp.Name == assay.Name)
                    {
                        project.SizeAssayCollection.Remove(sizeTemp);
                        break;
                    }
                }
            }
                else if (assay.Type == FileType.PassivationFile)
            {
                for (int i = 0; i < project.PassivationAssayCollection.Count; i++)
                {
                    PassivationAssay passivationTemp = project.PassivationAssayCollection[i];
                    if (passivationTemp.Name == assay.Name)
                    {
                        project.PassivationAssayCollection.Remove(passivationTemp);
                        break;
                    }
                }
            }
            else if (assay.Type == FileType.VentFile)
            {
                for (int i = 0; i < project.VentAssayCollection.Count; i++)
                {
                    VentAssay ventTemp = project.VentAssayCollection[i];
                    if (ventTemp.Name == assay.Name)
                    {
                        project.VentAssayCollection.Remove(ventTemp);
                        break;
                    }
                }
            }
            else if (assay.Type == FileType.ChannelFile)
            {
                // A channel is taken out by itself, as channels may share a name, so the script no
                // longer finds it by the name of a channel of the list.
                project.ChannelAssayCollection.Remove((ChannelAssay)assay);
            }
            else if (assay.Type == FileType.WashFile)
            {
                for (int i = 0; i < project.WashAssayCollection.Count; i++)
                {
                    WashAssay washTemp = project.WashAssayCollection[i];
                    if (washTemp.Name == assay.Name)
                    {
                        project.WashAssayCollection.Remove(washTemp);
                        break;
                    }
                }
            }

            // Vial "A5" on the 48 rack and "a15" on the 96 rack are read here as the regeneration
            // vial; both must exist as keys or the indexer throws.
            MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Remove(assay.Name);
            MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Remove(assay.Name);
            // The assays left in the project decide whether any still uses regeneration, not the
            // names in the lists, which miss a pasted assay, one renamed on the Channel page and
            // those of a project saved with only Common listed.
            if (!project.AssayCollection.Any(UsesRegeneration)) // no assay that regenerates is left
            {
                // First() is only reached when the collection still holds an assay.
                if (project.AssayCollection.Any() && project.AssayCollection.First().VialParameters.Where(x => x.Sample == "Regeneration").Any()) // if refrac assay has regeneration buffer added
                {
                    // Only the first "Regeneration" entry is removed from the first assay's vial
                    // parameters, then both racks' regeneration vials are reset.
                    project.AssayCollection.First().VialParameters.Remove(project.AssayCollection.First().VialParameters.Where(x => x.Sample == "Regeneration").First());
                    ClearRegenerationData(MainViewModel.VMProject.ProjectSelection.VialsData, "A5");
                    ClearRegenerationData(MainViewModel.VMProject.ProjectSelection.VialsData96, "a15");
                }
            }

            if (project.AssayCollection.Any())
            {
                // Selecting the last remaining assay is expected to refresh the autosampler view;
                // the opacity command runs only when nothing is left to select.
                project.SelectedAssay = project.AssayCollection.Last();
            }
            else if (MainViewModel.VMProject.CmdUpdateAutosamplerOpacities.CanExecute(null))
            {
                MainViewModel.VMProject.CmdUpdateAutosamplerOpacities.Execute(null);
            }

            if (MainViewModel.VMProject.CmdGoToAutosampler.CanExecute(null))
            {
                MainViewModel.VMProject.CmdGoToAutosampler.Execute(null);
            }

            // Selection is set again after the autosampler command runs, so the last assay ends up
            // selected; a Blank assay is opened on its Properties tab.
            if (project.AssayCollection.Any())
            {
                project.SelectedAssay = project.AssayCollection.Last();
                if (project.SelectedAssay.Type == FileType.AddAssayFile)
                {
                    project.SelectedAssay.SelectedMainTab = "Properties";
                }
            }

            // The total time beside the new-assay button is computed for the list as it now is,
            // after a cut as after a delete.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }

        /// <summary>
        /// An assay that CmdLoadAssay gives the shared regeneration slot (A5 / a15): a titration,
        /// a kinetic sizing, a sizing, a melting, a Reset, or a Vent with regeneration.
        /// </summary>
        internal static bool UsesRegeneration(Assay assay)
        {
            return assay.Type == FileType.TitrationFile || assay.Type == FileType.KineticSizingFile || assay.Type == FileType.SizingFile
                || assay.Type == FileType.ThermalMeltingFile || assay.Type == FileType.RegenerationFile
                || (assay is VentAssay && !assay.IsDefaultAssay && ((VentAssay)assay).IsRegeneration);
        }

        /// <summary>
        /// Resets a vial to its unused regeneration state; the key must exist in the dictionary.
        /// </summary>
        private static void ClearRegenerationData(System.Collections.Generic.Dictionary<string, Build.Common.PropertyClasses.Project.VialData> vialsData, string vialName)
        {
            vialsData[vialName].BorderColor = Brushes.Black;
            vialsData[vialName].ParametersList.Opacity = 0.6;
            vialsData[vialName].ParametersList.Volume = "0";
            vialsData[vialName].ParametersList.Sample = "";
            vialsData[vialName].ParametersList.Concentration = "";
            vialsData[vialName].ParametersList.SelectedType = VialType.Regeneration;
            vialsData[vialName].Tooltip = "";
            vialsData[vialName].Color = Brushes.White;
            vialsData[vialName].ParametersList.IsUsed = false;
            // Emptied, so that the next assay that regenerates places the vial here again.
            vialsData[vialName].ParametersList.AssaysList.Clear();
            vialsData[vialName].IsOnlyForSerialDilution = false;
        }
    }
}
