using System;
using System.Globalization;
using System.Windows.Data;

namespace Build.Common.Converter
{
    /// <summary>
    /// WPF converter from an electrode pair {electrode, reference} to its check box: checked when
    /// the electrode is measured (slot 0 set). One-way; the click handlers write the pair.
    /// </summary>
    public class ConvertElectrodeToIsChecked : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var electrode = value as int[];
            return electrode != null && electrode.Length > 0 && electrode[0] != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
