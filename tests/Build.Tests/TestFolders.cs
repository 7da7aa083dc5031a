using System;
using System.IO;

namespace Build.Tests
{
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
