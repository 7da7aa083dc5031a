// Stand-in for Telerik's RadComboBox and RadComboBoxItem, which are not served by a package
// registry. The program uses only what ComboBox and ComboBoxItem have.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadComboBox : ComboBox
    {
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }
}
