using System.Windows;
using Build.Common.PropertyClasses.Project;

namespace Build.Common
{
    public static class HelperForPopup
    {
        public static void ShowPopup(ProjectContainer projectSelection)
        {
        }

        /// <summary>
        /// Turns every "don't show again" popup back on. Each flag is written to the in-memory
        /// project and also persisted, so both stay in step after a restart. Nothing happens when
        /// the project is null.
        /// </summary>
        public static void ResetPopup(ProjectContainer projectSelection)
        {
            if (projectSelection != null)
            {
                // DontShowMessage is inverted with respect to the visibility flags, so it is
                // stored as "false" under the key "DontShowPopUp". Any popup flag added later
                // needs both a property line and a matching config key here.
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
            }
        }
    }
}
