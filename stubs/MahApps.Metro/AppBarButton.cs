// Stand-in for MahApps.Metro's AppBarButton, which is not served by a package registry. The
// program uses only what Button has (Click, MouseEnter, ToolTip, Focus, DataContext).
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class AppBarButton : Button
    {
    }
}
