/*
 * Gives a range slider control its bindable bounds, lower and upper values and one command per
 * value, all as dependency properties so that XAML can bind to them. The layout comes from the
 * markup that InitializeComponent loads, and the setters store values as given, so any limits
 * between the values come from what binds to them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace Build.UserControls
{
    public partial class RangeSlider : UserControl
    {

        /// <summary>
        /// Defaults are Minimum 0 and Maximum 1 with both values at 0, so an unbound slider spans 0
        /// to 1 with both ends at the bottom.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register("UpperValue", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(1.0));
        /// <summary>
        /// Both commands default to null until something is bound to them.
        /// </summary>
        public static readonly DependencyProperty LowerValueCommandProperty = DependencyProperty.Register("LowerValueCommand", typeof(System.Windows.Input.ICommand), typeof(RangeSlider), new PropertyMetadata(null));
        public static readonly DependencyProperty UpperValueCommandProperty = DependencyProperty.Register("UpperValueCommand", typeof(System.Windows.Input.ICommand), typeof(RangeSlider), new PropertyMetadata(null));

        /// <summary>
        /// InitializeComponent must run first so the elements declared in the markup exist.
        /// </summary>
        public RangeSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings and styles reach the dependency property directly rather than through these
        /// wrappers, so logic added to a getter or setter would be skipped for them.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        [Description("Will be called by changing the lower value of the range slider. The lower value will be the parameter for the command")]
        [Category("Commands")]
        public System.Windows.Input.ICommand LowerValueCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(LowerValueCommandProperty); }
            set { SetValue(LowerValueCommandProperty, value); }
        }

        [Description("Will be called by changing the upper value of the range slider. The upper value will be the parameter for the command")]
        [Category("Commands")]
        public System.Windows.Input.ICommand UpperValueCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(UpperValueCommandProperty); }
            set { SetValue(UpperValueCommandProperty, value); }
        }

    }
}
