using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Regeneration;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;
using Build.Common.PropertyClasses.Settings;
using Build.ZipWorker;

namespace Build.XMLWorker.Writer
{
    /// <summary>
    /// Writes a project, with its settings, every assay in order and the vials of both trays, as
    /// XML into the project's .dbb. Each assay is an element named after its class, so that the
    /// reader makes the same class again.
    /// </summary>
    public class XMLWriter
    {
        private DbsWorker _dbsWorker;

        public XMLWriter(DbsWorker dbsWorker)
        {
            _dbsWorker = dbsWorker;
        }

        /// <summary>
        /// The .dbb is ProjectName.dbb in the project path, or in the saving folder while the
        /// project has no path yet; a file already there is replaced. The file goes first in the
        /// recent projects.
        /// </summary>
        public void OverwriteExistingProject(FileSaveOptions fileSaveOptions, ProjectContainer project)
        {
            string folder = string.IsNullOrEmpty(fileSaveOptions.ProjectPath) ? fileSaveOptions.SavingFolder : fileSaveOptions.ProjectPath;
            var projectXmlStream = new MemoryStream();
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), GetProjectAsXElement(project)).Save(projectXmlStream);
            string path = Path.Combine(folder, project.ProjectName + ".dbb");
            DbsWorker.CreateNew(path, projectXmlStream, project);
            _dbsWorker.WritePathToRecentProjectsFile(path);
        }

        public static XElement GetProjectAsXElement(ProjectContainer project)
        {
            XElement element = XmlProperties.Write(XmlConstants.Project, project, XmlProperties.Project.Concat(XmlProperties.ProjectChoices));
            element.Add(new XElement(XmlConstants.AssayCollection, project.AssayCollection.Select(GetAssayAsXElement)));
            element.Add(GetVialsAsXElement(XmlConstants.AutoSampler, project.VialsData));
            element.Add(GetVialsAsXElement(XmlConstants.AutoSampler96, project.VialsData96));
            return element;
        }

        /// <summary>
        /// A secondary kinetic assay is written inside its primary one, in a project and in a saved
        /// single assay alike, so that a capture kit's assay loaded from either has it; the
        /// secondary itself (isSecondaryAssay) is written without one.
        /// </summary>
        public static XElement GetKineticAssayAsXElement(KineticAssay assay, bool isSecondaryAssay)
        {
            XElement element = GetAssayAsXElement(assay, XmlProperties.KineticAssay);
            if (!isSecondaryAssay && assay.SecondaryKineticAssay != null)
            {
                element.Add(new XElement(XmlConstants.SecondaryKinetic, GetKineticAssayAsXElement(assay.SecondaryKineticAssay, true)));
            }
            return element;
        }

        public static XElement GetKineticSizingAssayAsXElement(KineticSizingAssay assay, bool isSecondaryAssay)
        {
            XElement element = GetAssayAsXElement(assay, XmlProperties.KineticSizingAssay);
            if (!isSecondaryAssay && assay.SecondaryKineticAssay != null)
            {
                element.Add(new XElement(XmlConstants.SecondaryKinetic, GetKineticSizingAssayAsXElement(assay.SecondaryKineticAssay, true)));
            }
            return element;
        }

        public static XElement GetPassivationAssayAsXElement(PassivationAssay assay)
        {
            return GetAssayAsXElement(assay, XmlProperties.PassivationAssay);
        }

        public static XElement GetSizeAssayAsXElement(SizeAssay assay)
        {
            XElement element = GetAssayAsXElement(assay, XmlProperties.SizeAssay);
            element.Add(new XElement(XmlConstants.SizeSamples,
                assay.SamplesInSize.Select(x => XmlProperties.Write(XmlConstants.SampleInSize, x, XmlProperties.SampleSize))));
            return element;
        }

        public static XElement GetTemperatureAssayAsXElement(TemperatureAssay assay)
        {
            XElement element = GetAssayAsXElement(assay, XmlProperties.TemperatureAssay);
            element.Add(new XElement(XmlConstants.MeltingSamples,
                assay.SamplesInTemperature.Select(x => XmlProperties.Write(XmlConstants.SampleInMelting, x, XmlProperties.SampleSize))));
            return element;
        }

        public static XElement GetTitrationAssayAsXElement(TitrationAssay assay)
        {
            return GetAssayAsXElement(assay, XmlProperties.TitrationAssay);
        }

        public static XElement GetVentAssayAsXElement(VentAssay assay)
        {
            return GetAssayAsXElement(assay, XmlProperties.VentAssay);
        }

        public static XElement GetWashAssayAsXElement(WashAssay assay)
        {
            return GetAssayAsXElement(assay, XmlProperties.WashAssay);
        }

        /// <summary>
        /// Channel assays and the project's own items (the setup assay, the new-assay button) hold
        /// only what every assay has.
        /// </summary>
        private static XElement GetAssayAsXElement(Assay assay)
        {
            if (assay is KineticAssay)
            {
                return GetKineticAssayAsXElement((KineticAssay)assay, false);
            }
            if (assay is KineticSizingAssay)
            {
                return GetKineticSizingAssayAsXElement((KineticSizingAssay)assay, false);
            }
            if (assay is SizeAssay)
            {
                return GetSizeAssayAsXElement((SizeAssay)assay);
            }
            if (assay is TemperatureAssay)
            {
                return GetTemperatureAssayAsXElement((TemperatureAssay)assay);
            }
            if (assay is TitrationAssay)
            {
                return GetTitrationAssayAsXElement((TitrationAssay)assay);
            }
            if (assay is PassivationAssay)
            {
                return GetPassivationAssayAsXElement((PassivationAssay)assay);
            }
            if (assay is VentAssay)
            {
                return GetVentAssayAsXElement((VentAssay)assay);
            }
            if (assay is WashAssay)
            {
                return GetWashAssayAsXElement((WashAssay)assay);
            }
            if (assay is RegenerationAssay)
            {
                return GetAssayAsXElement(assay, XmlProperties.RegenerationAssay);
            }
            return GetAssayAsXElement(assay, new string[0]);
        }

        private static XElement GetAssayAsXElement(Assay assay, IEnumerable<string> names)
        {
            XElement element = XmlProperties.Write(assay.GetType().Name, assay, XmlProperties.Assay.Concat(names));
            element.Add(new XElement(XmlConstants.VialParameters,
                assay.VialParameters.Select(x => XmlProperties.Write(XmlConstants.VialParametersItem, x, XmlProperties.VialParametersItem))));
            return element;
        }

        /// <summary>
        /// One Vial element per tray place, named by its position, with its colours as text such
        /// as "#FFFFFFFF".
        /// </summary>
        private static XElement GetVialsAsXElement(string elementName, Dictionary<string, VialData> vials)
        {
            return new XElement(elementName, vials.Select(x =>
            {
                XElement vial = XmlProperties.Write(XmlConstants.Vial, x.Value, XmlProperties.VialData);
                vial.Add(new XElement(XmlConstants.Name, x.Key),
                    new XElement(XmlConstants.Color, x.Value.Color),
                    new XElement(XmlConstants.BorderColor, x.Value.BorderColor),
                    XmlProperties.Write(XmlConstants.ParametersList, x.Value.ParametersList, XmlProperties.VialParametersItem));
                return vial;
            }));
        }
    }
}
