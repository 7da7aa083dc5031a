using Build.DataAccessLayer.Properties;
using System.IO;
using System.IO.Ports;
using System.Xml;

namespace Build.DataAccessLayer
{
  public static   class VisualSettingsWorker
    {

      public static bool IsDataGridActive()
        {
            bool isDataGridActive = false;
            // The setting is kept in the program's config file, which exists once a first setting
            // has been saved; until then the list box is shown.
            if (!File.Exists(Build.Common.HelperForConfigFile.GetConfigFilePath()))
            {
                return false;
            }

            StreamReader fileReader = new StreamReader(Build.Common.HelperForConfigFile.GetConfigFilePath());

            XmlTextReader installationXmlReader = new XmlTextReader(fileReader);
            // No external entities or DTDs are resolved while reading the file.
            installationXmlReader.XmlResolver = null;
            int headerFoundItr = 0;
            using (fileReader)
            using (installationXmlReader)
            while (installationXmlReader.Read())
            {

                // This is the node right after the DataVisualization start tag. Any value other
                // than "listbox", including empty or whitespace, counts as grid. If the element is
                // missing, the result is false.
                if (headerFoundItr == 1)
                {
                    if (installationXmlReader.Value == "listbox")
                    {
                        isDataGridActive = false;
                    }
                    else
                    {
                        isDataGridActive = true;
                    }

                    fileReader.Close();
                    installationXmlReader.Close();
                    break;

                }
                else if (installationXmlReader.NodeType == XmlNodeType.Element && installationXmlReader.Name == "DataVisualization")
                {
                    headerFoundItr = 1;

                }


            }
            return isDataGridActive;
        }

      public static void SetIsDataGridActive(bool  isActive=false)
      {
          // The config file's helper makes the file when it is missing. The strings must match
          // what IsDataGridActive compares against.
          Build.Common.HelperForConfigFile.SaveParamInConfigFile("DataVisualization", isActive ? "datagrid" : "listbox");
      }












    }
}
