using System.IO;
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses
{
    /// <summary>
    /// The parts of a measurement script that belong to the whole project rather than to one
    /// channel or assay.
    /// </summary>
    public static class XmlAssayProvider
    {
        /// <summary>
        /// Written after the tree. The script name is the file name of savePath without its
        /// extension, and totalTime is the run time in seconds as text, e.g. "5400".
        /// </summary>
        public static XElement GeneralParametersAsXElement(ProjectContainer project, string savePath, string totalTime)
        {
            return new XElement("general_parameters",
                new XElement("script_name", Path.GetFileNameWithoutExtension(savePath)),
                new XElement("project_name", project.ProjectName),
                new XElement("chip_type", project.SelectedChip.SelectedChipName),
                new XElement("buffer", project.SelectedBuffer.Name),
                new XElement("green_LED_mode", project.SelectGreenLedMode),
                new XElement("red_LED_mode", project.SelectRedLedMode),
                new XElement("DRX2", project.IsDRX2),
                new XElement("autosampler_48", project.IsAutosampler48),
                new XElement("total_time_s", totalTime));
        }
    }
}
