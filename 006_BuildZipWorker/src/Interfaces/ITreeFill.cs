/*
 * Declares building an Assay tree item from a directory or from an XML file.
 */
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;

namespace Build.ZipWorker.Interfaces
{
  public interface ITreeFill
  {
      Assay GetTeeItemInfoFromDirectory(string path);

      Assay GetTreeItemInfoFromXmlFile(string path, ProjectContainer project = null);
  }
}
