using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;

namespace Build.Common.Converter
{
    /// <summary>
    /// Converts a <see cref="Chip"/> and a <see cref="ChipName"/> to a <see cref="Enum"/> to chose which circles should be <see cref="Visibility.Visible" />
    /// </summary>
    public class ConverterChipToCircles : IMultiValueConverter
    {
        #region --------------Implement IMultiValueConverter-----------------

        /// <summary>Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.</summary>
        /// <param name="value">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        /// <exception cref="System.ArgumentNullException">value</exception>
        /// <exception cref="ArgumentNullException">
        /// value
        /// or
        /// parameter
        /// </exception>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a null array throws. Wrongly typed items fall back to defaults below.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Indexing assumes the MultiBinding supplies at least two values. A non-Chip first
            // value is treated as an MPC481 chip.
            var chip = value[0] is Chip ? (Chip)value[0] : new Chip
            {
                SelectedChipName = ChipName.MPC481,
                DefaultcNL = "cNL-B-48"
            };

            var mainChip = chip.SelectedChipName;

            // A missing or non-ChipName selection is treated as DefaultChip.
            var selectedChip = value[1] is ChipName ? (ChipName)value[1] : ChipName.DefaultChip;

            var display = parameter as string;

            if (display == null)
            {
                throw new ArgumentNullException("parameter");
            }

            // The parameter chooses which circle element this binding drives. Within a chip
            // family, the Fill and NoFill variants are complementary, so exactly one of a pair
            // shows.
            if (display == "TwoColorsFill")
            {
                // Two-colour circles belong to MPC482 and MPC962. They are filled when the
                // selected chip is the main chip.
                if ((mainChip == ChipName.MPC482 && selectedChip == ChipName.MPC482) ||
                    (mainChip == ChipName.MPC962 && selectedChip == ChipName.MPC962))
                {
                    return Visibility.Visible;
                }
            }
            else if (display == "TwoColorsNoFill")
            {
                // An outline is shown when the main chip is two-colour but a different chip is
                // selected.
                if ((mainChip == ChipName.MPC482 && selectedChip != ChipName.MPC482) ||
                    (mainChip == ChipName.MPC962 && selectedChip != ChipName.MPC962))
                {
                    return Visibility.Visible;
                }
            }
            else if (display == "BlackColorFill")
            {
                // The remaining listed chip names use black circles, filled when selected.
                if ((mainChip == ChipName.MPC481 && selectedChip == ChipName.MPC481) ||
                    (mainChip == ChipName.MPC961 && selectedChip == ChipName.MPC961) ||
                    (mainChip == ChipName.MPC2482 && selectedChip == ChipName.MPC2482) ||
                    (mainChip == ChipName.MPC2962 && selectedChip == ChipName.MPC2962) ||
                    (mainChip == ChipName.ENZ541 && selectedChip == ChipName.ENZ541) ||
                    (mainChip == ChipName.ENZ801 && selectedChip == ChipName.ENZ801))
                {
                    return Visibility.Visible;
                }
            }
            else if (display == "BlackColorNoFill")
            {
                if ((mainChip == ChipName.MPC481 && selectedChip != ChipName.MPC481) ||
                    (mainChip == ChipName.MPC961 && selectedChip != ChipName.MPC961) ||
                    (mainChip == ChipName.MPC2482 && selectedChip != ChipName.MPC2482) ||
                    (mainChip == ChipName.MPC2962 && selectedChip != ChipName.MPC2962) ||
                    (mainChip == ChipName.ENZ541 && selectedChip != ChipName.ENZ541) ||
                    (mainChip == ChipName.ENZ801 && selectedChip != ChipName.ENZ801))
                {
                    return Visibility.Visible;
                }
            }
            // An unknown parameter or a non-matching chip hides the circle. A main chip absent
            // from every list shows no circle at all.
            return Visibility.Collapsed;
        }

        /// <summary>Converts a binding target value to the source binding values.</summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetType">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>An array of values that have been converted from the target value back to the source values.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
