// Stand-in for FirstFloor.ModernUI's AppearanceManager, which is not served by a package registry.
// Only the members that the program uses are here; the accent color and the theme are only
// remembered, no theme resources are loaded.
using System;
using System.Windows.Media;

namespace FirstFloor.ModernUI.Presentation
{
    public class AppearanceManager
    {
        public static readonly Uri DarkThemeSource = new Uri("/FirstFloor.ModernUI;component/Dark.xaml", UriKind.Relative);
        public static readonly Uri LightThemeSource = new Uri("/FirstFloor.ModernUI;component/Light.xaml", UriKind.Relative);

        private static readonly AppearanceManager _current = new AppearanceManager();

        public static AppearanceManager Current
        {
            get { return _current; }
        }

        public Color AccentColor { get; set; }

        public Uri ThemeSource { get; set; }
    }
}
