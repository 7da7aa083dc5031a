/*
 * Moves the project's popup visibility flags to and from the config file. ShowPopup reads one
 * config key per flag and sets the matching ProjectContainer property. ResetPopup turns every flag
 * back on and writes the same keys, so the next ShowPopup reads every popup as shown. Both methods
 * go through HelperForConfigFile, and their key strings must stay identical, or a reset would not
 * reach the key that ShowPopup reads.
 */
using System.IO;
using System.Windows;
using Build.Common.PropertyClasses.Project;

namespace Build.Common
{
    public static class HelperForPopup
    {
        /// <summary>
        /// Sets every "don't show again" popup of a new or opened project as the config file keeps
        /// it: a popup is shown unless its key says "false"; DontShowMessage, inverted, is set only
        /// by "true".
        /// </summary>
        public static void ShowPopup(ProjectContainer projectSelection)
        {
            // The comparisons are exact and case-sensitive. A value such as "False" or "TRUE"
            // matches neither test, so that popup is shown and DontShowMessage stays false.
            projectSelection.DontShowMessage = GetPopupParam("DontShowPopUp") == "true";
            projectSelection.IsPassivationPopupVisible = GetPopupParam("IsPassivationPopupVisible") != "false";
            projectSelection.IsExpertPopupVisible = GetPopupParam("IsExpertPopupVisible") != "false";
            projectSelection.IsConcLimitPopupVisible = GetPopupParam("IsConcLimitPopupVisible") != "false";
            projectSelection.IsHighConcVisible = GetPopupParam("IsHighConcVisible") != "false";
            projectSelection.IsFuncTempVisible = GetPopupParam("IsFuncTempVisible") != "false";
            projectSelection.IsAnalyteConcentrationLimitationMessageVisible = GetPopupParam("IsAnalyteConcentrationLimitationMessageVisible") != "false";
            projectSelection.IsAnalyteConcentrationLimitationBlankMessageVisible = GetPopupParam("IsAnalyteConcentrationLimitationBlankMessageVisible") != "false";
            projectSelection.IsDeleteAssayPopupVisible = GetPopupParam("IsDeleteAssayPopupVisible") != "false";
            projectSelection.IsAssociationBlankMessageVisible = GetPopupParam("IsAssociationBlankMessageVisible") != "false";
            projectSelection.IsReferenceMeltingPopupVisible = GetPopupParam("IsReferenceMeltingPopupVisible") != "false";
            projectSelection.IsDissRatePopupVisible = GetPopupParam("IsDissRatePopupVisible") != "false";
        }

        /// <summary>
        /// Until the first setting is saved there is no config file, and every popup is shown.
        /// </summary>
        private static string GetPopupParam(string parameter)
        {
            // The file's existence is checked again on each of the twelve calls from ShowPopup.
            // With no file, the empty string makes every popup visible and leaves DontShowMessage
            // false.
            return File.Exists(HelperForConfigFile.GetConfigFilePath()) ? HelperForConfigFile.GetParamFromConfig(parameter) : string.Empty;
        }

        /// <summary>
        /// A null container is ignored, and the config file is left unchanged.
        /// </summary>
        public static void ResetPopup(ProjectContainer projectSelection)
        {
            if (projectSelection != null)
            {
                // Each property is set and its key saved right away, one write per flag.
                // DontShowPopUp is saved as "false" because it is the inverse of a visibility
                // flag.
                projectSelection.DontShowMessage = false;
                HelperForConfigFile.SaveParamInConfigFile("DontShowPopUp", "false");
                projectSelection.IsPassivationPopupVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsPassivationPopupVisible", "true");
                projectSelection.IsExpertPopupVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsExpertPopupVisible", "true");
                projectSelection.IsConcLimitPopupVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsConcLimitPopupVisible", "true");
                projectSelection.IsHighConcVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsHighConcVisible", "true");
                projectSelection.IsFuncTempVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsFuncTempVisible", "true");
                projectSelection.IsAnalyteConcentrationLimitationMessageVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsAnalyteConcentrationLimitationMessageVisible", "true");
                projectSelection.IsAnalyteConcentrationLimitationBlankMessageVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsAnalyteConcentrationLimitationBlankMessageVisible", "true");
                projectSelection.IsDeleteAssayPopupVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsDeleteAssayPopupVisible", "true");
                projectSelection.IsAssociationBlankMessageVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsAssociationBlankMessageVisible", "true");
                projectSelection.IsReferenceMeltingPopupVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsReferenceMeltingPopupVisible", "true");
                // This last pair completes the same twelve keys that ShowPopup reads.
                projectSelection.IsDissRatePopupVisible = true;
                HelperForConfigFile.SaveParamInConfigFile("IsDissRatePopupVisible", "true");
            }
        }
    }
}
