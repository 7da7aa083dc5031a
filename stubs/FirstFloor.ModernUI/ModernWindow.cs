// Stand-in for FirstFloor.ModernUI's ModernWindow, which is not served by a package registry.
// The program's main window derives from it and uses only what Window has.
using System.Windows;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernWindow : Window
    {
    }
}
