// Stand-in for the chart parts of Telerik's ChartView, which are not served by a package registry.
// Only what the program uses is here: the two axis kinds that the XAML sets on RadCartesianChart,
// the grid line annotation that TitrationSummary adds, and the event arguments of ZoomChanged.
using System;

namespace Telerik.Windows.Controls.ChartView
{
    public abstract class CartesianAxis
    {
    }

    public class LinearAxis : CartesianAxis
    {
    }

    public class LogarithmicAxis : CartesianAxis
    {
    }

    public class CartesianGridLineAnnotation
    {
        public CartesianAxis Axis { get; set; }

        public object Value { get; set; }
    }

    public class ChartZoomChangedEventArgs : EventArgs
    {
    }
}
