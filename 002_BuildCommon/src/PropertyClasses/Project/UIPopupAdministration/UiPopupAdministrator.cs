/*
 * Warns about combining temperatures far from room temperature with flow rates above 200 µl/min.
 * The dialog's checkbox result is recorded on the project and written to the config file so the
 * choice persists.
 */
namespace Build.Common.PropertyClasses.Project.UIPopupAdministration
{
    static public class UiPopupAdministrator
    {
        static public void CreatePopupForParameterCombinationInadvisable(ProjectContainer project)
        {
            bool isPopupVisible;
            FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessageWithCheckBox(
                "The combination of temperatures far from room temperature (25°C) with flow rates above \n200 µl/min is not recommended. Please be aware that temperatures recorded at flow rates above \n200 µl/min might not represent the exact sensor surface temperature. For more information please\ncontact " + project.EmailSupport + ".", "Parameter combination inadvisable",
                "OK",
                "Don't show again",
                out isPopupVisible);
            project.IsDissRatePopupVisible = isPopupVisible;
            // Saved as the lowercase strings true or false under the key IsDissRatePopupVisible.
            HelperForConfigFile.SaveParamInConfigFile("IsDissRatePopupVisible", project.IsDissRatePopupVisible ? "true" : "false");
        }
    }
}
