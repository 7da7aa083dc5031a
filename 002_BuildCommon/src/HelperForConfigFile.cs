/*
 * Reads and writes single named values in an XML settings file under the user's local application
 * data folder. GetConfigFilePath gives the one path both sides use. GetParamFromConfig streams the
 * file for the first element with the given name and returns the text that follows its start tag.
 * SaveParamInConfigFile loads the whole document, sets one child of the root element and writes it
 * back.
 */
namespace Build.Common
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using MessageHandling = Build.Common.Messaging.MessageHandling;

    public static class HelperForConfigFile
    {
        #region Public Methods and Operators

        /// <summary>
        ///     Get Value of a Parameter form the Config File
        /// </summary>
        public static string GetParamFromConfig(string parameter)
        {
            // Stays "" when the file is missing or unreadable, or when no element has this name.
            var param = string.Empty;
            try
            {
                var configFile = new StreamReader(GetConfigFilePath());
                var myReader = new XmlTextReader(configFile);
                myReader.XmlResolver = null;
                var fileSection = 0;
                while (myReader.Read())
                {
                    // Only the node right after the matching start tag is taken, so
                    // <Timeout>30</Timeout> returns "30".
                    if (fileSection == 1)
                    {
                        param = myReader.Value;
                        break;
                    }

                    if (myReader.NodeType == XmlNodeType.Element && myReader.Name == parameter) fileSection = 1;
                }

                configFile.Close();
                myReader.Close();
            }
            catch (Exception ex)
            {
                // The error text goes to the shared message holder, and the caller gets "" rather
                // than an exception.
                MessageHandling.SystemMessage = ex.Message;
            }

            return param;
        }

        /// <summary>
        ///     Get getConfigFilePath
        /// </summary>
        public static string GetConfigFilePath()
        {
            var configFilePath = Environment.GetFolderPath(
                                     Environment.SpecialFolder.LocalApplicationData)
                                 + @"\EvteVik\switchBUILD\ConfigurationFileBuilder.xml";
            return configFilePath;
        }

        public static bool ConvertToBoolean(string text)
        {
            bool value;
            // A failed parse leaves false: "True" and "true" give true, while "yes", "1" or null
            // give false.
            bool.TryParse(text, out value);
            return value;
        }

        public static void SaveParamInConfigFile(string param, string value)
        {
            // A missing file is made with an empty root element, so the first saved parameter
            // starts it; a file that is not well-formed XML throws, and nothing here catches it.
            var configFilePath = GetConfigFilePath();
            var doc = File.Exists(configFilePath) ? XDocument.Load(configFilePath) : new XDocument(new XElement("Configuration"));
            // Save needs the folder to exist; CreateDirectory does nothing when it is already
            // there.
            Directory.CreateDirectory(Path.GetDirectoryName(configFilePath));

            // SetElementValue adds the child if it is absent and replaces its value if present.
            doc.Elements().ToList()[0].SetElementValue(param, value);
            doc.Save(configFilePath);
        }

        #endregion
    }
}
