// Stand-in for Telerik's RadRoutedEventArgs, which is not served by a package registry. The
// program's ValueChanged handlers take it and read nothing from it.
using System.Windows;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
    }
}
