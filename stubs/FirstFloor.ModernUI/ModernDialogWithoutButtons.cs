// Stand-in for FirstFloor.ModernUI's ModernDialogWithoutButtons, which is not served by a package
// registry. The program's popups derive from it and use only what Window has.
using System.Windows;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernDialogWithoutButtons : Window
    {
    }
}
