/*
 * Works as a one-way WPF value converter that picks the fill brush for one named vial position
 * from an assay's whole vial list. The binding passes the ObservableCollection<VialParametersItem>
 * as value and the position name as the converter parameter. Convert checks both, matches the name
 * against its fixed set of positions, and hands the list and name to TypeToColor. TypeToColor
 * scans the list for vials at that position and maps their VialType to an RGB colour. The colour
 * is wrapped in a SolidColorBrush, and ConvertBack refuses to convert in the other direction.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;

namespace Build.Common.Converter
{
    public class ConvertTypeToBrush : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws instead of falling back to a white brush, so the bound source
            // must hold the vial list before the converter first runs.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The as-cast matches only this exact collection type. A List of the same items, or an
            // ObservableCollection of another element type, gives null and hits the
            // InvalidOperationException below.
            var vial = value as ObservableCollection<VialParametersItem>;

            if (vial == null)
            {
                throw new InvalidOperationException("Invalid value");
            }

             // White is the fallback for any parameter that matches no branch. A non-string
             // parameter becomes null through the as-cast and so also matches nothing.
             var color = Color.FromRgb(255, 255, 255);
            // Each listed position passes its own name to TypeToColor, which colours it by the
            // vials placed there. Positions A5, B5, C5 and rows D to F below column 6 are not
            // listed, so they always stay white.
            if (parameter as string == "A2")
            {
                // Example: with parameter "A2" and a list holding one vial whose VialName is "A2"
                // and whose type is Buffer, TypeToColor returns (243, 117, 3), so the brush is
                // orange.
                color = TypeToColor(vial, "A2");
            }
            else if (parameter as string == "A3")
            {
                color = TypeToColor(vial, "A3");
            }
            else if (parameter as string == "A4")
            {
                color = TypeToColor(vial, "A4");
            }
            else if (parameter as string == "A6")
            {
                color = TypeToColor(vial, "A6");
            }
            else if (parameter as string == "A7")
            {
                color = TypeToColor(vial, "A7");
            }
            else if (parameter as string == "A8")
            {
                color = TypeToColor(vial, "A8");
            }
            else if (parameter as string == "A9")
            {
                color = TypeToColor(vial, "A9");
            }
            else if (parameter as string == "A10")
            {
                color = TypeToColor(vial, "A10");
            }
            else if (parameter as string == "B2")
            {
                color = TypeToColor(vial, "B2");
            }
            else if (parameter as string == "B3")
            {
                color = TypeToColor(vial, "B3");
            }
            else if (parameter as string == "B4")
            {
                color = TypeToColor(vial, "B4");
            }
            else if (parameter as string == "B6")
            {
                color = TypeToColor(vial, "B6");
            }
            else if (parameter as string == "B7")
            {
                color = TypeToColor(vial, "B7");
            }
            else if (parameter as string == "B8")
            {
                color = TypeToColor(vial, "B8");
            }
            else if (parameter as string == "B9")
            {
                color = TypeToColor(vial, "B9");
            }
            else if (parameter as string == "B10")
            {
                color = TypeToColor(vial, "B10");
            }
            else if (parameter as string == "C2")
            {
                color = TypeToColor(vial, "C2");
            }
            else if (parameter as string == "C3")
            {
                color = TypeToColor(vial, "C3");
            }
            else if (parameter as string == "C4")
            {
                color = TypeToColor(vial, "C4");
            }
            else if (parameter as string == "C6")
            {
                color = TypeToColor(vial, "C6");
            }
            else if (parameter as string == "C7")
            {
                color = TypeToColor(vial, "C7");
            }
            else if (parameter as string == "C8")
            {
                color = TypeToColor(vial, "C8");
            }
            else if (parameter as string == "C9")
            {
                color = TypeToColor(vial, "C9");
            }
            else if (parameter as string == "C10")
            {
                color = TypeToColor(vial, "C10");
            }

            else if (parameter as string == "D6")
            {
                color = TypeToColor(vial, "D6");
            }
            else if (parameter as string == "D7")
            {
                color = TypeToColor(vial, "D7");
            }
            else if (parameter as string == "D8")
            {
                color = TypeToColor(vial, "D8");
            }
            else if (parameter as string == "D9")
            {
                color = TypeToColor(vial, "D9");
            }
            else if (parameter as string == "D10")
            {
                color = TypeToColor(vial, "D10");
            }
            else if (parameter as string == "E6")
            {
                color = TypeToColor(vial, "E6");
            }
            else if (parameter as string == "E7")
            {
                color = TypeToColor(vial, "E7");
            }
            else if (parameter as string == "E8")
            {
                color = TypeToColor(vial, "E8");
            }
            else if (parameter as string == "E9")
            {
                color = TypeToColor(vial, "E9");
            }
            else if (parameter as string == "E10")
            {
                color = TypeToColor(vial, "E10");
            }
            else if (parameter as string == "F6")
            {
                color = TypeToColor(vial, "F6");
            }
            else if (parameter as string == "F7")
            {
                color = TypeToColor(vial, "F7");
            }
            else if (parameter as string == "F8")
            {
                color = TypeToColor(vial, "F8");
            }
            else if (parameter as string == "F9")
            {
                color = TypeToColor(vial, "F9");
            }
            else if (parameter as string == "F10")
            {
                color = TypeToColor(vial, "F10");
            }
            // A fresh brush is built on every call, including for white, so callers never share
            // one brush instance between positions.
            return new SolidColorBrush(color);
        }


        /// <summary>
        /// Any binding using this converter must not write back to its source, because the reverse
        /// direction always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Returns the colour for the last entry in the list placed at the position named by item
        /// (its VialName) whose type is one of the eight known VialTypes, because each match
        /// overwrites the one before. A position with no such entry gives white.
        /// </summary>
        public Color TypeToColor(ObservableCollection<VialParametersItem> vialParameters,string item)
        {
            // White is the result when no vial carries this name, and also when the list is empty.
            var color = Color.FromRgb(255, 255, 255);

            // The loop never exits early, so every entry is visited and a later match overrides an
            // earlier one.
            for (var i = 0; i < vialParameters.Count; i++)
            {
                // The test is exact, case-sensitive string equality, so "a2" does not match "A2"
                // and a vial with a null VialName never matches.
                if (vialParameters[i].VialName != item)
                {
                    continue;
                }
                var type = vialParameters[i].SelectedType;
                // A SelectedType outside the eight listed cases hits no case and leaves color as
                // it was. For example, a Buffer vial followed by an unlisted type at the same name
                // still gives orange rather than white.
                switch (type)
                {
                    case VialType.Buffer:
                        color = Color.FromRgb(243, 117, 3);
                        break;
                    case VialType.Analyte:
                        color = Color.FromRgb(215, 55, 60);
                        break;
                    case VialType.Ligand:
                        color = Color.FromRgb(0, 159, 227);
                        break;
                    case VialType.Regeneration:
                        color = Color.FromRgb(112, 173, 71);
                        break;
                    case VialType.Waste:
                        // Waste maps to pure black (0, 0, 0), the only colour here with all three
                        // channels at zero.
                        color = Color.FromRgb(0, 0, 0);
                        break;
                    case VialType.H2O:
                        color = Color.FromRgb(0, 83, 138);
                        break;
                    case VialType.Passivation:
                        // Passivation maps to yellow, with full red and green and no blue.
                        color = Color.FromRgb(255, 255, 0);
                        break;
                    case VialType.Other:
                        color = Color.FromRgb(128, 62, 117);
                        break;
                }
            }
            // The result is a plain Color, not a brush; Convert does the wrapping, so this method
            // can also be called directly to get the raw colour.
            return color;
        }
    }
}
