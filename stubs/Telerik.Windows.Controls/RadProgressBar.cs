// Stand-in for Telerik's RadProgressBar, which is not served by a package registry. The program
// uses only what ProgressBar has (Value).
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadProgressBar : ProgressBar
    {
    }
}
