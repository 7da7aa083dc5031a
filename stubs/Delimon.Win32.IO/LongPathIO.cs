// Stand-in for the Delimon.Win32.IO long-path file library, which is not served by a package
// registry. It hands each call on to System.IO; only the members that the program calls are here.
namespace Delimon.Win32.IO
{
    public static class Directory
    {
        public static string[] GetFiles(string path, string searchPattern)
        {
            return System.IO.Directory.GetFiles(path, searchPattern);
        }

        public static string[] GetFiles(string path)
        {
            return System.IO.Directory.GetFiles(path);
        }

        public static string[] GetDirectories(string path)
        {
            return System.IO.Directory.GetDirectories(path);
        }
    }

    public static class Path
    {
        public static string GetFileName(string path)
        {
            return System.IO.Path.GetFileName(path);
        }
    }
}
