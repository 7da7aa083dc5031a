// Stand-in for the Telerik UI for WPF libraries, which are not served by a package registry. The
// XAML reaches the controls and the chart axes through Telerik's XML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ChartView")]
