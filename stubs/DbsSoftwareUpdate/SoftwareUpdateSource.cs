// Stand-in for the instrument maker's software updater, which is not served and whose update server
// cannot be reached. A small working replacement that opens no network connection: updates are
// looked for in the source's local update folder only. Only the members that the program uses are
// here.
namespace DbsSoftwareUpdate
{
    /// <summary>
    /// One program to keep up to date: its name and installed version, where updates are looked
    /// for, and where a chosen update is copied to. CheckForUpdate fills IsUpdateAvailable and
    /// UpdateVersion.
    /// </summary>
    public class SoftwareUpdateSource
    {
        public string SoftwareName { get; set; }

        /// <summary>
        /// The installed version, as System.Version reads it ("1.4.2.0").
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Folder that holds one subfolder per available version, each named by its version
        /// ("1.4.2.0").
        /// </summary>
        public string LocalPath { get; set; }

        /// <summary>
        /// Kept as data only; this updater never contacts it.
        /// </summary>
        public string RemotePath { get; set; }

        /// <summary>
        /// Downloads go to the subfolder SoftwareName of this folder, never to the folder itself,
        /// since it may be shared (a temp folder).
        /// </summary>
        public string DownloadPath { get; set; }

        public bool IsUpdateAvailable { get; internal set; }

        /// <summary>
        /// Name of the newest version folder found, or null when there is no update.
        /// </summary>
        public string UpdateVersion { get; internal set; }
    }
}
