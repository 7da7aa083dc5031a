// Stand-in for the MahApps.Metro library, which is not served by a package registry. The XAML
// reaches its controls through the library's XML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
