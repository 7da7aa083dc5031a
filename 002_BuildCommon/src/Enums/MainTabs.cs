/*
 * Groups three tab names as string constants, which the compiler copies into each caller.
 */
namespace Build.Common.Enums
{
    public static class MainTabs
    {
        public const string Properties = "Properties";
        public const string Autosampler = "Autosampler";
        public const string Description = "Description";
    }
}
