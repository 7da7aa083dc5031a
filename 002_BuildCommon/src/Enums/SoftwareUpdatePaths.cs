/*
 * Builds the SoftwareUpdateSource that the update library uses for a given deployment status.
 * Every source gets the same application name, the version passed in and a fixed local download
 * folder, and the status then decides which local share is searched and whether a remote location
 * is added. Development and Stable use only a local path, QualityControlled gets both a local and
 * a remote path, and any other status is rejected.
 */
using DbsSoftwareUpdate;

namespace Build.Common.Enums
{
    public static class SoftwareUpdatePaths
    {
        private const string APPLICATION_NAME = "switchBUILD";

        private const string APPLICATION_REMOTE_UPDATE_PATH = "http://updates.northwind-labs.example/switchBUILD/";

        private const string APPLICATION_LOCAL_DEVELOPMENT_UPDATE_PATH =
            "L:\\_switchSOFTWARE\\01_development\\switchBUILD";
        private const string APPLICATION_LOCAL_STABLE_UPDATE_PATH =
            "L:\\_switchSOFTWARE\\02_stable\\switchBUILD";
        private const string APPLICATION_LOCAL_QUALITYCONTROLLED_UPDATE_PATH =
            "L:\\_switchSOFTWARE\\00_QC stable\\switchBUILD";

        /// <summary>
        /// The trailing backslash is kept so that the folder can have file names appended to it
        /// directly.
        /// </summary>
        private const string DOWNLOADS_PATH = @"C:\Temp\";

        public static SoftwareUpdateSource SoftwareUpdateSource(DeploymentStatus deploymentStatus,
            string version)
        {
            var source = new SoftwareUpdateSource
            {
                SoftwareName = APPLICATION_NAME,
                SoftwareVersion = version,
                DownloadPath = DOWNLOADS_PATH,
            };

            // The version string is passed through unchecked, so null or empty values reach the
            // update library as given.
            switch (deploymentStatus)
            {
                case DeploymentStatus.Development:
                    source.LocalPath = APPLICATION_LOCAL_DEVELOPMENT_UPDATE_PATH;
                    // Setting RemotePath to null leaves these builds with the local share as their
                    // only update location.
                    source.RemotePath = null;
                    return source;
                case DeploymentStatus.Stable:
                    source.LocalPath = APPLICATION_LOCAL_STABLE_UPDATE_PATH;
                    source.RemotePath = null;
                    return source;
                case DeploymentStatus.QualityControlled:
                    source.LocalPath = APPLICATION_LOCAL_QUALITYCONTROLLED_UPDATE_PATH;
                    // Only quality-controlled builds get a remote location as well as the local
                    // one.
                    source.RemotePath = APPLICATION_REMOTE_UPDATE_PATH;
                    return source;
                default:
                    // Enum values outside the three handled cases throw here, so a newly added
                    // DeploymentStatus must be given its own case.
                    throw new System.ArgumentOutOfRangeException(nameof(deploymentStatus), deploymentStatus, null);
            }
        }
    }
}
