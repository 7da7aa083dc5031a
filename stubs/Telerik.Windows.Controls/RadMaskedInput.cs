// Stand-in for Telerik's masked inputs, which are not served by a package registry. Only the
// members that the program uses are here: a masked input is a TextBox, and RadMaskedTextInput
// adds the Value that the XAML binds (kept equal to Text), the Mask, and ValueChanged.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadMaskedInputBase : TextBox
    {
    }

    public class RadMaskedNumericInput : RadMaskedInputBase
    {
    }

    public class RadMaskedTextInput : RadMaskedInputBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(string), typeof(RadMaskedTextInput), new PropertyMetadata(null, OnValueChanged));

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            nameof(Mask), typeof(string), typeof(RadMaskedTextInput), new PropertyMetadata(null));

        public event EventHandler<RadRoutedEventArgs> ValueChanged;

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (Value != Text)
                Value = Text;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (RadMaskedTextInput)d;
            string value = (string)e.NewValue ?? string.Empty;
            if (input.Text != value)
                input.Text = value;
            input.ValueChanged?.Invoke(input, new RadRoutedEventArgs());
        }
    }
}
