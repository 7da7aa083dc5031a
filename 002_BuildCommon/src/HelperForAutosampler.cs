using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common
{
    /// <summary>
    /// Places vial table entries on the autosampler racks and takes them off again. A1, B1, C1 and
    /// A5 on the 48 rack, and a13, b13, c13 and a15 on the 96 rack, hold the vials that all assays
    /// share (waste, water, passivation, regeneration).
    /// </summary>
    public static class HelperForAutosampler
    {
        private static readonly string[] SharedVials48 = { "A1", "B1", "C1", "A5" };
        private static readonly string[] SharedVials96 = { "a13", "b13", "c13", "a15" };

        /// <summary>
        /// A rack vial made from a vial table entry: the entry is copied, so the rack and the table
        /// do not share one object, and the vial is drawn used, in the color of its type.
        /// </summary>
        public static VialData GetVialDataFromTable(VialParametersItem vialItem)
        {
            var parameters = (VialParametersItem)vialItem.Clone();
            parameters.IsUsed = true;
            parameters.Opacity = 1;
            return new VialData
            {
                ParametersList = parameters,
                Color = new SolidColorBrush(TypeToColor(parameters.SelectedType)),
                BorderColor = Brushes.Black,
                Tooltip = GetTooltip(parameters)
            };
        }

        /// <summary>
        /// Takes the assay off the 48 rack; a vial that no assay uses afterwards is emptied. The
        /// shared vials only lose the name.
        /// </summary>
        public static Dictionary<string, VialData> DeleteUsagesOfAssayInAutoSampler48(Assay assay, Dictionary<string, VialData> vialsData, ProjectContainer projectContainer = null)
        {
            return DeleteUsages(assay, vialsData, SharedVials48);
        }

        public static Dictionary<string, VialData> DeleteUsagesOfAssayInAutoSampler96(Assay assay, Dictionary<string, VialData> vialsData, ProjectContainer projectContainer = null)
        {
            return DeleteUsages(assay, vialsData, SharedVials96);
        }

        /// <summary>
        /// Takes the assay off both racks of the project; a null assay changes nothing.
        /// </summary>
        public static void DeleteUsagesOfAssayInAutoSampler(Assay assay, ProjectContainer project)
        {
            if (assay == null)
            {
                return;
            }
            project.VialsData = DeleteUsagesOfAssayInAutoSampler48(assay, project.VialsData, project);
            project.VialsData96 = DeleteUsagesOfAssayInAutoSampler96(assay, project.VialsData96, project);
        }

        /// <summary>
        /// As DeleteUsagesOfAssayInAutoSampler, but the shared vials are emptied too once no assay
        /// uses them, so the whole rack can be filled again from the vial tables.
        /// </summary>
        public static void DeleteWholeUsagesOfAssayInAutoSampler(Assay assay, ProjectContainer project)
        {
            if (assay == null)
            {
                return;
            }
            project.VialsData = DeleteUsages(assay, project.VialsData, new string[0]);
            project.VialsData96 = DeleteUsages(assay, project.VialsData96, new string[0]);
        }

        /// <summary>
        /// The volume of a rack vial is the sum of what the assays placed there need; the vial is
        /// drawn used when an assay lists it, and its tooltip follows.
        /// </summary>
        public static void CalculateAllVialsParameters(ProjectContainer project)
        {
            CalculateVialsParameters(project, project.VialsData, x => x.VialName);
            CalculateVialsParameters(project, project.VialsData96, x => x.VialName96);
        }

        /// <summary>
        /// The pipetting calculator of each assay's vial table: a sample diluted from another vial
        /// of the same sample takes from the next higher concentration the volume that gives its
        /// own concentration, and buffer for the rest; the vial of the highest concentration is
        /// filled from the stock alone.
        /// </summary>
        public static void CalculateCalculatorParameters(ProjectContainer project)
        {
            foreach (Assay assay in project.AssayCollection)
            {
                foreach (var sample in assay.VialParameters.Where(x => ToDouble(x.Concentration) > 0).GroupBy(x => x.Sample))
                {
                    VialParametersItem higher = null;
                    foreach (VialParametersItem item in sample.OrderByDescending(x => ToDouble(x.Concentration)))
                    {
                        double volume = ToDouble(item.Volume);
                        double transfer = higher == null ? volume : volume * ToDouble(item.Concentration) / ToDouble(higher.Concentration);
                        item.TransferVolume = transfer.ToString(CultureInfo.InvariantCulture);
                        item.BufferVolume = (volume - transfer).ToString(CultureInfo.InvariantCulture);
                        higher = item;
                    }
                }
            }
        }

        /// <summary>
        /// Lists on each used vial of the active rack how much every assay takes from it.
        /// </summary>
        public static void FillVolumeConsumption(ProjectContainer project)
        {
            bool is48 = project.IsAutosampler48;
            foreach (KeyValuePair<string, VialData> pair in is48 ? project.VialsData : project.VialsData96)
            {
                var consumption = new System.Collections.ObjectModel.ObservableCollection<VolumeConsumptionItem>();
                foreach (Assay assay in project.AssayCollection.Where(x => pair.Value.ParametersList.AssaysList.Contains(x.Name)))
                {
                    foreach (VialParametersItem item in assay.VialParameters.Where(x => (is48 ? x.VialName : x.VialName96) == pair.Key))
                    {
                        consumption.Add(new VolumeConsumptionItem { AssayName = assay.Name, Volume = item.Volume });
                    }
                }
                pair.Value.ParametersList.VolumeConsumption = consumption;
            }
        }

        /// <summary>
        /// The rack's containers and the samples' positions follow the placed vials: each sample
        /// name is fixed at the vials that hold it, and the samples that no vial holds stay out.
        /// </summary>
        public static void FillAutosamplerInProject(ProjectContainer project)
        {
            // A new autosampler is filled and then handed to the project, so the Autosampler tab's
            // binding, which follows the project's AutosamplerInProject, shows its containers.
            var autosampler = new Autosampler { IsWithWellplate = !project.IsAutosampler48 };
            autosampler.ManualContainerPositions = project.AssayCollection.SelectMany(x => x.VialParameters)
                .Where(x => !string.IsNullOrEmpty(x.Sample) && !string.IsNullOrEmpty(project.IsAutosampler48 ? x.VialName : x.VialName96))
                .GroupBy(x => x.Sample)
                .Select(x => new List<string> { x.Key }.Concat(x.Select(y => project.IsAutosampler48 ? y.VialName : y.VialName96).Distinct()).ToList())
                .ToList();
            autosampler.FillAutosamplerContainersWithAssaySamples(
                project.AllSamples.Where(x => autosampler.ManualContainerPositions.Any(y => y[0] == x.Name)).ToList());
            // The samples of the shared vials carry no name: waste, water, passivation solution and
            // regeneration solution go to the vial that their solution names.
            foreach (AssaySample sample in project.AllSamples.Where(x => x.Name == ""))
            {
                AutosamplerContainer container = autosampler.Containers.FirstOrDefault(x => sample.Solution.Name == x.Name || sample.Solution.Name == x.Name + " solution");
                if (container != null)
                {
                    container.Content.Add(sample);
                    sample.Container = container;
                }
            }
            autosampler.SortAutosamplerContainers(project.AssayCollection.ToList());
            project.AutosamplerInProject = autosampler;
        }

        public static void ResetBorderColors(Dictionary<string, VialData> vialsData)
        {
            foreach (VialData vial in vialsData.Values)
            {
                vial.BorderColor = Brushes.Black;
                vial.BorderThickness = 1;
            }
        }

        public static void ResetBorderColors96(Dictionary<string, VialData> vialsData96)
        {
            ResetBorderColors(vialsData96);
        }

        private static Dictionary<string, VialData> DeleteUsages(Assay assay, Dictionary<string, VialData> vialsData, string[] sharedVials)
        {
            foreach (KeyValuePair<string, VialData> pair in vialsData)
            {
                if (!pair.Value.ParametersList.AssaysList.Remove(assay.Name))
                {
                    continue;
                }
                if (!pair.Value.ParametersList.AssaysList.Any() && !sharedVials.Contains(pair.Key))
                {
                    ClearVial(pair.Value);
                }
            }
            // A new dictionary, so that what is bound to the rack sees the change.
            return new Dictionary<string, VialData>(vialsData);
        }

        private static void CalculateVialsParameters(ProjectContainer project, Dictionary<string, VialData> vialsData, System.Func<VialParametersItem, string> position)
        {
            foreach (KeyValuePair<string, VialData> pair in vialsData)
            {
                List<VialParametersItem> items = project.AssayCollection
                    .Where(x => pair.Value.ParametersList.AssaysList.Contains(x.Name))
                    .SelectMany(x => x.VialParameters)
                    .Where(x => position(x) == pair.Key)
                    .ToList();
                pair.Value.ParametersList.IsUsed = pair.Value.ParametersList.AssaysList.Any();
                pair.Value.ParametersList.Opacity = pair.Value.ParametersList.IsUsed ? 1 : 0.6;
                if (items.Any())
                {
                    pair.Value.ParametersList.Volume = items.Sum(x => ToDouble(x.Volume)).ToString(CultureInfo.InvariantCulture);
                }
                pair.Value.Tooltip = pair.Value.ParametersList.IsUsed ? GetTooltip(pair.Value.ParametersList) : "";
            }
        }

        private static void ClearVial(VialData vial)
        {
            vial.BorderColor = Brushes.Black;
            vial.Color = Brushes.White;
            vial.Tooltip = "";
            vial.IsOnlyForSerialDilution = false;
            vial.ParametersList.Opacity = 0.6;
            vial.ParametersList.Volume = "0";
            vial.ParametersList.Sample = "";
            vial.ParametersList.Concentration = "";
            vial.ParametersList.SelectedType = VialType.None;
            vial.ParametersList.IsUsed = false;
        }

        private static string GetTooltip(VialParametersItem item)
        {
            return item.Concentration == "" ? item.Sample + "\n" + item.Volume + " µl" : item.Sample + "\n" + item.Concentration + " M\n" + item.Volume + " µl";
        }

        private static double ToDouble(string value)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        private static Color TypeToColor(VialType vialType)
        {
            switch (vialType)
            {
                case VialType.Buffer:
                    return Color.FromRgb(215, 55, 60);
                case VialType.Analyte:
                    return Color.FromRgb(0, 159, 227);
                case VialType.Regeneration:
                case VialType.DefaultRegeneration:
                    return Color.FromRgb(112, 173, 71);
                case VialType.Ligand:
                    return Color.FromRgb(0, 0, 0);
                case VialType.Passivation:
                    return Color.FromRgb(243, 117, 3);
                case VialType.H2O:
                    return Color.FromRgb(0, 83, 138);
                case VialType.Reagent:
                    return Color.FromRgb(128, 62, 117);
                default:
                    return Color.FromRgb(255, 255, 255);
            }
        }
    }
}
