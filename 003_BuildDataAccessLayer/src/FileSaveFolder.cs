using System.Data.Odbc;

using Build.Common;

namespace Build.DataAccessLayer
{
    /// <summary>
    /// This class is used to access the Savng Folder Path
    /// </summary>
    public static class FileSaveFolder
    {
        #region Methods

        /// <summary>
        /// To get the Folder Path where the files needs to be stored
        /// </summary>
        public static string FolderPath()
        {
            string path = "";
            // Whatever HelperForConfigFile returns for the "SavingPath" key is passed through
            // unchanged, so any empty or null handling happens in that helper.
            path = HelperForConfigFile.GetParamFromConfig("SavingPath");
            return path;
        }
    }
    #endregion methods
}
