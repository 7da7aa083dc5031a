// Stand-in for the maker's custom-controls library T_S.WPF.CustomControls, which is not served by
// a package registry. The program uses only what CheckBox has (IsChecked, Name).
using System.Windows.Controls;

namespace T_S.WPF.CustomControls
{
    public class SwitchCheckBox : CheckBox
    {
    }
}
