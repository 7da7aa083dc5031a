// Stand-in for the instrument maker's software updater, which is not served and whose update server
// cannot be reached. A small working replacement that opens no network connection: it looks for a
// newer version in the source's local update folder, copies it into the download folder with
// progress, and then says that the application may shut down. Only the members that the program
// uses are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace DbsSoftwareUpdate
{
    /// <summary>
    /// Update layout: LocalPath holds one subfolder per version, named by that version
    /// ("1.4.2.0"); other entries are ignored. A download is a copy of that subfolder into
    /// DownloadPath\SoftwareName\version.
    /// </summary>
    public static class Updater
    {
        private const int CopyBufferSize = 81920;

        /// <summary>
        /// Raised once a download by PerformUpdate has finished, when its caller asked for it.
        /// </summary>
        public static event EventHandler ApplicationCanBeShutDown;

        /// <summary>
        /// Empties each source's download folder (DownloadPath\SoftwareName) of earlier downloads.
        /// Sources without a DownloadPath or SoftwareName are left alone, so a shared folder is
        /// never emptied.
        /// </summary>
        public static void CleanupDownloadFolder(IEnumerable<SoftwareUpdateSource> sources)
        {
            if (sources == null)
                return;

            foreach (var source in sources)
            {
                var folder = DownloadFolder(source);
                if (folder == null || !Directory.Exists(folder))
                    continue;

                foreach (var file in Directory.GetFiles(folder))
                    TryDeleteFile(file);
                foreach (var directory in Directory.GetDirectories(folder))
                    TryDelete(directory);
            }
        }

        /// <summary>
        /// Looks in each source's LocalPath for a version folder newer than SoftwareVersion and
        /// sets IsUpdateAvailable and UpdateVersion. There is no update when the folder is
        /// missing or unreadable, holds nothing newer, or the installed version cannot be read.
        /// </summary>
        public static void CheckForUpdate(IEnumerable<SoftwareUpdateSource> sources)
        {
            if (sources == null)
                return;

            foreach (var source in sources)
            {
                if (source == null)
                    continue;

                source.IsUpdateAvailable = false;
                source.UpdateVersion = null;

                var installed = ReadVersion(source.SoftwareVersion);
                if (installed == null || string.IsNullOrEmpty(source.LocalPath))
                    continue;

                string[] folders;
                try
                {
                    if (!Directory.Exists(source.LocalPath))
                        continue;
                    folders = Directory.GetDirectories(source.LocalPath);
                }
                catch (IOException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }

                var newest = folders
                    .Select(folder => new { Name = Path.GetFileName(folder), Version = ReadVersion(Path.GetFileName(folder)) })
                    .Where(x => x.Version != null && x.Version > installed)
                    .OrderByDescending(x => x.Version)
                    .FirstOrDefault();

                if (newest != null)
                {
                    source.UpdateVersion = newest.Name;
                    source.IsUpdateAvailable = true;
                }
            }
        }

        /// <summary>
        /// Copies the update that CheckForUpdate found into DownloadPath\SoftwareName\UpdateVersion.
        /// What is wrong before the copy (no update, folders missing) is thrown here; the copy
        /// itself runs in the background and returns at once, reporting its progress to
        /// <paramref name="progressChanged"/> and, when <paramref name="shutDownWhenDone"/> is set,
        /// raising ApplicationCanBeShutDown at the end. Both are raised on the caller's
        /// synchronization context (the UI thread) when there is one.
        /// </summary>
        public static void PerformUpdate(SoftwareUpdateSource source,
            DownloadProgressChangedEventHandler progressChanged, bool shutDownWhenDone)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (!source.IsUpdateAvailable || string.IsNullOrEmpty(source.UpdateVersion))
                throw new InvalidOperationException($"There is no update of {source.SoftwareName} to download.");

            var updateFolder = Path.Combine(source.LocalPath ?? string.Empty, source.UpdateVersion);
            if (!Directory.Exists(updateFolder))
                throw new DirectoryNotFoundException($"The update folder {updateFolder} was not found.");

            var downloadFolder = DownloadFolder(source);
            if (downloadFolder == null)
                throw new InvalidOperationException($"No download folder is set for {source.SoftwareName}.");

            var target = Path.Combine(downloadFolder, source.UpdateVersion);
            var files = Directory.GetFiles(updateFolder, "*", SearchOption.AllDirectories);
            var totalBytes = files.Sum(file => new FileInfo(file).Length);
            Directory.CreateDirectory(downloadFolder);

            var context = SynchronizationContext.Current;
            Task.Run(() =>
            {
                try
                {
                    if (Directory.Exists(target))
                        Directory.Delete(target, true);
                    CopyFiles(updateFolder, files, target, totalBytes,
                        (done, percent) => OnContext(context, () => ReportProgress(progressChanged, percent, done, totalBytes)));
                }
                catch (Exception exception)
                {
                    TryDelete(target);
                    // Not swallowed: it surfaces where the caller's other errors do.
                    OnContext(context, () => throw new IOException($"The update of {source.SoftwareName} could not be copied.", exception));
                    return;
                }

                if (shutDownWhenDone)
                    OnContext(context, () => ApplicationCanBeShutDown?.Invoke(null, EventArgs.Empty));
            });
        }

        private static void CopyFiles(string updateFolder, string[] files, string target, long totalBytes,
            Action<long, int> progress)
        {
            var buffer = new byte[CopyBufferSize];
            long done = 0;
            var lastPercent = 0;

            progress(0, 0);

            foreach (var file in files)
            {
                var destination = Path.Combine(target, file.Substring(updateFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(destination));

                using (var input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var output = new FileStream(destination, FileMode.Create, FileAccess.Write))
                {
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        done += read;
                        var percent = totalBytes > 0 ? (int)(done * 100 / totalBytes) : 100;
                        if (percent != lastPercent)
                        {
                            progress(done, percent);
                            lastPercent = percent;
                        }
                    }
                }
            }

            if (lastPercent != 100)
                progress(done, 100);
        }

        private static string DownloadFolder(SoftwareUpdateSource source)
        {
            if (source == null || string.IsNullOrEmpty(source.DownloadPath) || string.IsNullOrEmpty(source.SoftwareName))
                return null;
            return Path.Combine(source.DownloadPath, source.SoftwareName);
        }

        /// <summary>
        /// Reads a version, counting missing parts as 0 so that "1.4" and "1.4.0.0" are equal.
        /// </summary>
        private static Version ReadVersion(string text)
        {
            if (!Version.TryParse(text?.Trim(), out var version))
                return null;
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        private static void OnContext(SynchronizationContext context, Action action)
        {
            if (context != null)
                context.Post(_ => action(), null);
            else
                action();
        }

        private static void ReportProgress(DownloadProgressChangedEventHandler progressChanged, int percent,
            long bytesReceived, long totalBytes)
        {
            if (progressChanged == null)
                return;
            var args = CreateProgressArgs(percent, bytesReceived, totalBytes);
            if (args != null)
                progressChanged(null, args);
        }

        /// <summary>
        /// DownloadProgressChangedEventArgs has no public constructor, so its own internal one is
        /// called, its parameters matched by name.
        /// </summary>
        private static DownloadProgressChangedEventArgs CreateProgressArgs(int percent, long bytesReceived, long totalBytes)
        {
            foreach (var constructor in typeof(DownloadProgressChangedEventArgs).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                var parameters = constructor.GetParameters();
                var values = new object[parameters.Length];
                var matched = true;
                for (var i = 0; i < parameters.Length && matched; i++)
                {
                    var name = parameters[i].Name.ToLowerInvariant();
                    var type = parameters[i].ParameterType;
                    if (type == typeof(int) && name.Contains("percent"))
                        values[i] = percent;
                    else if (type == typeof(long) && name.Contains("total"))
                        values[i] = totalBytes;
                    else if (type == typeof(long) && name.Contains("received"))
                        values[i] = bytesReceived;
                    else if (type == typeof(object))
                        values[i] = null;
                    else
                        matched = false;
                }
                if (matched)
                    return (DownloadProgressChangedEventArgs)constructor.Invoke(values);
            }
            return null;
        }

        /// <summary>
        /// A file still in use is left for the next cleanup.
        /// </summary>
        private static void TryDelete(string folder)
        {
            try
            {
                if (!Directory.Exists(folder))
                    return;
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    File.SetAttributes(file, FileAttributes.Normal);
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private static void TryDeleteFile(string file)
        {
            try
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
