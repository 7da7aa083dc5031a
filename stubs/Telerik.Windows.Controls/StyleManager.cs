// Stand-in for Telerik's StyleManager and themes, which are not served by a package registry. The
// program only sets the application theme; the stand-in remembers it and loads no styles.
namespace Telerik.Windows.Controls
{
    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public abstract class Theme
    {
    }

    public class Windows8Theme : Theme
    {
    }
}
