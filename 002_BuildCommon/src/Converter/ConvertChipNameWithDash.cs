using System;
using System.Globalization;
using System.Windows.Data;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;

namespace Build.Common.Converter
{
    /// <summary>
    /// String with format "MPC-xy-z"
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class ConvertChipNameWithDash : IValueConverter
    {
        /// <summary>Converts a value.</summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">value</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only null throws here. Any other non-Chip value falls back to an MPC481 chip below,
            // so it shows "MPC-48-1".
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The fallback chip only feeds the switch, so its DefaultcNL never affects the result.
            var chip = value is Chip ? (Chip)value : new Chip
            {
                SelectedChipName = ChipName.MPC481,
                DefaultcNL = "cNL-B-48"
            };
            // Each enum member maps to a label of the form prefix-wells-version. Members not
            // listed here fall to the default label.
            switch (chip.SelectedChipName)
            {
                case ChipName.MPC481:
                    return "MPC-48-1";
                case ChipName.MPC482:
                    return "MPC-48-2";
                case ChipName.MPC2482:
                    return "MPC2-48-2";
                case ChipName.MPC961:
                    return "MPC-96-1";
                case ChipName.MPC962:
                    return "MPC-96-2";
                case ChipName.MPC2962:
                    return "MPC2-96-2";
                case ChipName.ENZ541:
                    return "ENZ-54-1";
                case ChipName.ENZ801:
                    return "ENZ-80-1";
                // This is the same label as MPC481, so an unlisted chip name looks the same on
                // screen as MPC481.
                default:
                    return "MPC-48-1";
            }
        }

        /// <summary>Converts a value.</summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
