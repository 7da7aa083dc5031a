// Stand-in for Telerik's RadCartesianChart, which is not served by a package registry. Only the
// members that the program uses are here: the two axes that the XAML sets, the annotations, and
// the zoom, pan and vertical zoom range that the code resets or copies between charts. The
// stand-in draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Keeps the two axes, the zoom, the pan offset and the vertical zoom range as dependency
    /// properties with defaults of null, 1 by 1, (0, 0), 0 and 1. Every change of Zoom raises
    /// ZoomChanged with empty event arguments. Annotations is a fixed list that the chart itself
    /// never reads.
    /// </summary>
    public class RadCartesianChart : Control
    {
        public static readonly DependencyProperty HorizontalAxisProperty = DependencyProperty.Register(
            nameof(HorizontalAxis), typeof(CartesianAxis), typeof(RadCartesianChart), new PropertyMetadata(null));

        public static readonly DependencyProperty VerticalAxisProperty = DependencyProperty.Register(
            nameof(VerticalAxis), typeof(CartesianAxis), typeof(RadCartesianChart), new PropertyMetadata(null));

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            nameof(Zoom), typeof(Size), typeof(RadCartesianChart), new PropertyMetadata(new Size(1, 1), OnZoomChanged));

        public static readonly DependencyProperty PanOffsetProperty = DependencyProperty.Register(
            nameof(PanOffset), typeof(Point), typeof(RadCartesianChart), new PropertyMetadata(new Point(0, 0)));

        public static readonly DependencyProperty VerticalZoomRangeStartProperty = DependencyProperty.Register(
            nameof(VerticalZoomRangeStart), typeof(double), typeof(RadCartesianChart), new PropertyMetadata(0.0));

        public static readonly DependencyProperty VerticalZoomRangeEndProperty = DependencyProperty.Register(
            nameof(VerticalZoomRangeEnd), typeof(double), typeof(RadCartesianChart), new PropertyMetadata(1.0));

        private readonly Collection<CartesianGridLineAnnotation> _annotations = new Collection<CartesianGridLineAnnotation>();

        public event EventHandler<ChartZoomChangedEventArgs> ZoomChanged;

        public CartesianAxis HorizontalAxis
        {
            get { return (CartesianAxis)GetValue(HorizontalAxisProperty); }
            set { SetValue(HorizontalAxisProperty, value); }
        }

        public CartesianAxis VerticalAxis
        {
            get { return (CartesianAxis)GetValue(VerticalAxisProperty); }
            set { SetValue(VerticalAxisProperty, value); }
        }

        public Size Zoom
        {
            get { return (Size)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public Point PanOffset
        {
            get { return (Point)GetValue(PanOffsetProperty); }
            set { SetValue(PanOffsetProperty, value); }
        }

        public double VerticalZoomRangeStart
        {
            get { return (double)GetValue(VerticalZoomRangeStartProperty); }
            set { SetValue(VerticalZoomRangeStartProperty, value); }
        }

        public double VerticalZoomRangeEnd
        {
            get { return (double)GetValue(VerticalZoomRangeEndProperty); }
            set { SetValue(VerticalZoomRangeEndProperty, value); }
        }

        public Collection<CartesianGridLineAnnotation> Annotations
        {
            get { return _annotations; }
        }

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (RadCartesianChart)d;
            chart.ZoomChanged?.Invoke(chart, new ChartZoomChangedEventArgs());
        }
    }
}
