using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Xml.Linq;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Regeneration;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;

namespace Build.XMLWorker.Reader
{
    /// <summary>
    /// Reads back what XMLWriter and AssayXmlWriter write: a project from its XML or .dbb, and a
    /// saved single assay. An element that is missing leaves the default of the new object.
    /// </summary>
    public static class XMLReader
    {
        /// <summary>
        /// The assay classes by element name, each with the properties it holds beyond those of
        /// every assay.
        /// </summary>
        private static readonly Dictionary<string, Tuple<Func<ProjectContainer, Assay>, string[]>> AssayClasses =
            new Dictionary<string, Tuple<Func<ProjectContainer, Assay>, string[]>>
            {
                { "KineticAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new KineticAssay(p), XmlProperties.KineticAssay) },
                { "KineticSizingAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new KineticSizingAssay(p), XmlProperties.KineticSizingAssay) },
                { "SizeAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new SizeAssay(p), XmlProperties.SizeAssay) },
                { "TemperatureAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new TemperatureAssay(p), XmlProperties.TemperatureAssay) },
                { "TitrationAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new TitrationAssay(p), XmlProperties.TitrationAssay) },
                { "PassivationAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new PassivationAssay(p), XmlProperties.PassivationAssay) },
                { "VentAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new VentAssay(p), XmlProperties.VentAssay) },
                { "WashAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new WashAssay { Project = p }, XmlProperties.WashAssay) },
                { "RegenerationAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new RegenerationAssay(p), XmlProperties.RegenerationAssay) },
                { "ChannelAssay", Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new ChannelAssay { Project = p }, new string[0]) },
                { XmlConstants.Assay, Tuple.Create<Func<ProjectContainer, Assay>, string[]>(p => new Assay { Project = p }, new string[0]) }
            };

        /// <summary>
        /// A new project from GetProjectContainer with the written settings; the chip is chosen
        /// from its list by name, the buffer by type, and the buffer keeps its written name (the
        /// custom ones carry the name the user gave). AssayCollection gets every assay in order, and
        /// each typed collection the assays of its class.
        /// </summary>
        public static ProjectContainer GetProjectFromXElement(XElement element)
        {
            ProjectContainer project = ProjectContainer.GetProjectContainer();
            XmlProperties.Read(element, project, XmlProperties.Project);
            project.SelectedChip = project.ChipCollection.FirstOrDefault(x => x.SelectedChipName.ToString() == (string)element.Element(XmlConstants.SelectedChip)) ?? project.SelectedChip;
            project.SelectedBuffer = project.BufferCollection.FirstOrDefault(x => x.Type == (string)element.Element(XmlConstants.SelectedBufferType)) ?? project.SelectedBuffer;
            project.SelectedBuffer.Name = (string)element.Element(XmlConstants.SelectedBufferName) ?? project.SelectedBuffer.Name;
            project.SelectedChipOld = project.SelectedChip;
            project.SelectedBufferOld = project.SelectedBuffer;

            project.AssayCollection.Clear();
            project.KineticAssayCollection.Clear();
            project.KineticSizingAssayCollection.Clear();
            project.SizeAssayCollection.Clear();
            project.TitrationAssayCollection.Clear();
            project.TemperatureAssayCollection.Clear();
            project.VentAssayCollection.Clear();
            project.PassivationAssayCollection.Clear();
            project.ChannelAssayCollection.Clear();
            project.WashAssayCollection.Clear();
            foreach (Assay assay in element.Element(XmlConstants.AssayCollection).Elements().Select(x => GetAssayFromXElement(x, project)))
            {
                project.AssayCollection.Add(assay);
                AddToTypedCollection(project, assay);
            }
            ReadVials(element.Element(XmlConstants.AutoSampler), project.VialsData);
            ReadVials(element.Element(XmlConstants.AutoSampler96), project.VialsData96);
            // The simulations and the samples that the script reads follow from the saved values,
            // once every assay (and so every channel) is read; a titration's series, which its
            // vials are filled from, is made first, as loading an assay makes it, and a kinetic
            // sizing assay's ligand concentrations are listed from the chip (a named capture kit's
            // own, as choosing the kit lists them). The list's floor and the updates set the ligand
            // concentration and the measurement mode's exposure, so the saved ones are read again
            // after them.
            List<XElement> assayElements = element.Element(XmlConstants.AssayCollection).Elements().ToList();
            foreach (Assay assay in project.AssayCollection)
            {
                if (assay is KineticAssay) ((KineticAssay)assay).UpdateEverything();
                else if (assay is KineticSizingAssay)
                {
                    HelperForConcentrationCollections.UpdateConcentrationCollections(project, assay);
                    ((KineticSizingAssay)assay).ConcentrationLigandCollection = ((KineticSizingAssay)assay).GetCaptureKitConcentrations() ?? ((KineticSizingAssay)assay).ConcentrationLigandCollection;
                    XmlProperties.Read(assayElements[project.AssayCollection.IndexOf(assay)], assay, XmlProperties.LigandConcentration);
                    ((KineticSizingAssay)assay).UpdateEverything();
                }
                else if (assay is TitrationAssay)
                {
                    HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots((TitrationAssay)assay);
                    ((TitrationAssay)assay).UpdateEverything();
                }
                XmlProperties.Read(assayElements[project.AssayCollection.IndexOf(assay)], assay, XmlProperties.Exposure);
            }
            return project;
        }

        /// <summary>
        /// Reads an assay saved by AssayXmlWriter.CreateNewAssayElement; project may be null.
        /// </summary>
        public static Assay ReadAssay(string assayFilePath, ProjectContainer project)
        {
            return GetAssayFromXElement(XDocument.Load(assayFilePath).Root, project);
        }

        public static Assay GetAssayFromXElement(XElement element, ProjectContainer project)
        {
            Tuple<Func<ProjectContainer, Assay>, string[]> assayClass = AssayClasses[element.Name.LocalName];
            Assay assay = assayClass.Item1(project);
            XmlProperties.Read(element, assay, XmlProperties.Assay.Concat(assayClass.Item2));
            ReadAssayParts(element, assay, project);
            RebuildElectrodeLists(assay);
            ChooseSavedTemperatures(assay);
            // The saved kit is the one set up (the secondary assay is read with it), as the
            // project's chip is the one chosen before.
            assay.GetType().GetProperty("SelectedKitOld")?.SetValue(assay, assay.SelectedKit);
            return assay;
        }

        /// <summary>
        /// A saved temperature is read as a new object, which no drop-down lists; the item of the
        /// assay's list (TemperatureCollection, PrimaryTemperatureCollection) with the same
        /// temperature is chosen instead, where there is one.
        /// </summary>
        private static void ChooseSavedTemperatures(Assay assay)
        {
            foreach (string name in new[] { "Temperature", "PrimaryTemperature" })
            {
                PropertyInfo selected = assay.GetType().GetProperty("Selected" + name);
                var saved = selected?.GetValue(assay) as TemperatureData;
                var temperatures = assay.GetType().GetProperty(name + "Collection")?.GetValue(assay) as IEnumerable<TemperatureData>;
                if (saved != null && temperatures != null)
                {
                    selected.SetValue(assay, temperatures.FirstOrDefault(x => x.Temperature == saved.Temperature) ?? saved);
                }
            }
        }

        /// <summary>
        /// The lists of the spots in use (ElectrodeNr, and ElectrodeNrDiss, ElectrodeNrSize or
        /// ElectrodeNrSizing where the assay has them), which the scripts read, are made again
        /// from the saved spots Electrode1 to Electrode6 of the same suffix, leaving out {0, 0}.
        /// </summary>
        private static void RebuildElectrodeLists(Assay assay)
        {
            foreach (string suffix in new[] { "", "Diss", "Size", "Sizing" })
            {
                PropertyInfo list = assay.GetType().GetProperty("ElectrodeNr" + suffix);
                if (list != null)
                {
                    list.SetValue(assay, Enumerable.Range(1, 6)
                        .Select(i => (int[])assay.GetType().GetProperty("Electrode" + i + suffix).GetValue(assay))
                        .Where(x => x[0] != 0 || x[1] != 0).ToList());
                }
            }
        }

        /// <summary>
        /// The vials, the samples of sizing and melting (and the SampleList made from them), a
        /// wash's cleaning solution, named after its solution, and a secondary kinetic assay, which
        /// kinetic and kinetic sizing assays both name SecondaryKineticAssay.
        /// </summary>
        private static void ReadAssayParts(XElement element, Assay assay, ProjectContainer project)
        {
            assay.VialParameters.Clear();
            foreach (XElement vialElement in element.Element(XmlConstants.VialParameters).Elements())
            {
                var vial = new VialParametersItem(assay);
                XmlProperties.Read(vialElement, vial, XmlProperties.VialParametersItem);
                assay.VialParameters.Add(vial);
            }
            XElement samples = element.Element(XmlConstants.SizeSamples) ?? element.Element(XmlConstants.MeltingSamples);
            if (samples != null)
            {
                var sampleList = (IList<SampleSize>)assay.GetType()
                    .GetProperty(samples.Name == XmlConstants.SizeSamples ? "SamplesInSize" : "SamplesInTemperature").GetValue(assay);
                sampleList.Clear();
                foreach (XElement sampleElement in samples.Elements())
                {
                    var sample = new SampleSize();
                    XmlProperties.Read(sampleElement, sample, XmlProperties.SampleSize);
                    sampleList.Add(sample);
                }
                RebuildSampleList(assay, sampleList);
            }
            if (assay is WashAssay)
            {
                assay.SampleList.Add(AssaySample.CreateAssaySample(((WashAssay)assay).SolutionName, 0, 0, 1, assay));
            }
            XElement secondary = element.Element(XmlConstants.SecondaryKinetic);
            if (secondary != null)
            {
                assay.GetType().GetProperty("SecondaryKineticAssay").SetValue(assay, GetAssayFromXElement(secondary.Elements().First(), project));
            }
        }

        /// <summary>
        /// The samples that the script reads are made again from the saved ones, as the
        /// concentration lists' refresh makes them: a melting assay's buffer first, then each
        /// sample with its concentration in nM as molar.
        /// </summary>
        private static void RebuildSampleList(Assay assay, IList<SampleSize> samples)
        {
            assay.SampleList.Clear();
            if (assay is TemperatureAssay)
            {
                assay.SampleList.Add(AssaySample.CreateAssaySample(((TemperatureAssay)assay).MeltingBuffer, 0, 0, 8, assay));
            }
            foreach (SampleSize sample in samples)
            {
                AssaySample assaySample = AssaySample.CreateAssaySample(sample.Sample, sample.ConcentrationEdit.Concentration * 1E-9, sample.MolecularWeightSample,
                    (assay as SizeAssay)?.SelectedKit == "Capture: His-tag" ? 7 : 3, assay);
                assaySample.IsReference = sample.IsReference;
                assay.SampleList.Add(assaySample);
            }
        }

        private static void AddToTypedCollection(ProjectContainer project, Assay assay)
        {
            if (assay is KineticAssay) project.KineticAssayCollection.Add((KineticAssay)assay);
            else if (assay is KineticSizingAssay) project.KineticSizingAssayCollection.Add((KineticSizingAssay)assay);
            else if (assay is SizeAssay) project.SizeAssayCollection.Add((SizeAssay)assay);
            else if (assay is TitrationAssay) project.TitrationAssayCollection.Add((TitrationAssay)assay);
            else if (assay is TemperatureAssay) project.TemperatureAssayCollection.Add((TemperatureAssay)assay);
            else if (assay is VentAssay) project.VentAssayCollection.Add((VentAssay)assay);
            else if (assay is PassivationAssay) project.PassivationAssayCollection.Add((PassivationAssay)assay);
            else if (assay is ChannelAssay) project.ChannelAssayCollection.Add((ChannelAssay)assay);
            else if (assay is WashAssay) project.WashAssayCollection.Add((WashAssay)assay);
        }

        /// <summary>
        /// Fills the places that the new project already has; a place it lacks is left out.
        /// </summary>
        private static void ReadVials(XElement element, Dictionary<string, VialData> vials)
        {
            var brushConverter = new BrushConverter();
            foreach (XElement vialElement in element.Elements())
            {
                VialData vial;
                if (vials.TryGetValue((string)vialElement.Element(XmlConstants.Name), out vial))
                {
                    XmlProperties.Read(vialElement, vial, XmlProperties.VialData);
                    vial.Color = (Brush)brushConverter.ConvertFromString((string)vialElement.Element(XmlConstants.Color));
                    vial.BorderColor = (Brush)brushConverter.ConvertFromString((string)vialElement.Element(XmlConstants.BorderColor));
                    XmlProperties.Read(vialElement.Element(XmlConstants.ParametersList), vial.ParametersList, XmlProperties.VialParametersItem);
                }
            }
        }
    }
}
