// Stand-in for the Modern UI for WPF library (FirstFloor.ModernUI), which is not served by a
// package registry. The XAML reaches its controls through the library's XML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]
