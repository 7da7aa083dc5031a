using Build.DataAccessLayer.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Build.DataAccessLayer
{
  public static   class VisualSettingsWorker
    {

      public static bool IsDataGridActive()
        {
            bool isDataGridActive = false;
            
            StreamReader fileReader = new StreamReader(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                + @"\EvteVik\ConfigurationFileBuilder.xml");

            XmlTextReader installationXmlReader = new XmlTextReader(fileReader);
            // No external entities or DTDs are resolved while reading the file.
            installationXmlReader.XmlResolver = null;
            int headerFoundItr = 0;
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
          //Loading XML File.
          XDocument doc = XDocument.Load(
                      Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                      + @"\EvteVik\ConfigurationFileBuilder.xml");
          List<XElement> list = doc.Elements().ToList();

          if (isActive)
          {
              // SetElementValue creates the child under the root if it is missing. Otherwise it
              // replaces the value. The strings must match what IsDataGridActive compares against.
              list[0].SetElementValue("DataVisualization", "datagrid");
          }
          else
          {
              list[0].SetElementValue("DataVisualization", "listbox");
          }


          //Saving XML File.
          doc.Save(
              Environment.GetFolderPath(Environment.SpecialFolder.Personal)
              + @"\EvteVik\ConfigurationFileBuilder.xml");


      }












    }
}
