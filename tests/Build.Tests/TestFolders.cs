using System;
using System.IO;
using Xunit;

namespace Build.Tests
{
    // Tests that point the local application data folder elsewhere, or write the settings file
    // in it, do it for the whole process, so they run one after another.
    [CollectionDefinition("LocalApplicationData", DisableParallelization = true)]
    public class LocalApplicationDataCollection
    {
    }

    internal static class TestFolders
    {
        public static string NewEmptyFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "BuildTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
