/*
 * WPF value converters for the assay properties page that turn bound data into brushes or tooltip
 * text. The Enable converters colour a buffer or chip entry white when it is the selected one.
 * They colour it gray when it sits past a fixed index in its list while any assay in the
 * collection is a sizing file, and black otherwise. The Tooltip converters return an explanation
 * when a buffer or chip choice cannot be combined with sizing, or null so that no tooltip shows.
 * The ListToColor converters map a two-number step array and an optional highlight list to fill
 * colours, and every ConvertBack throws NotSupportedException.
 */
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace Build.Pages.Properties
{
    /// <summary>
    /// The multi-binding must supply at least four values in this order: the row's buffer, the
    /// assay collection, the buffer list and the selected buffer. Fewer values throw on indexing.
    /// The result is a brush, not a bool.
    /// </summary>
    public class ConvertBufferToEnable : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            BufferClass c = value[0] as BufferClass; // Current container in XAML

            ObservableCollection<Common.PropertyClasses.Assay> assays = value[1] as ObservableCollection<Common.PropertyClasses.Assay>; // AssayCollection

            ObservableCollection<BufferClass> c_col = value[2] as ObservableCollection<BufferClass>; // ListCollection

            BufferClass selectedContainer = value[3] as BufferClass; // Selected container

            if (selectedContainer != null)
            {
                // This is a reference comparison, and the selected row stays white even when the
                // gray rule below would also match.
                if (selectedContainer == c) // Current container in XAML = Selected container.
                {
                    return Brushes.White; // White if current container is the selected one.
                }
            }


            // An IndexOf result of 1 or more excludes only the first list entry, and a buffer that
            // is not in the list gives -1 and so stays black. For example, the third buffer (index
            // 2) turns gray as soon as any assay has type SizingFile.
            if (((assays != null) && (c_col != null)) && (c_col.IndexOf(c) >= 1)) // Container other first are not selected
            {
                 if (assays.Any(x => x.Type == FileType.SizingFile))
                 {
                    return Brushes.Gray; // Grey if list is not the buffer and the assay holds a Sizing element
                 }
            }

            return Brushes.Black;
        }

        

    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

    public class ConvertBufferToTooltip : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            BufferClass selectedContainer = value[0] as BufferClass; // Current container in XAML

            ObservableCollection<Common.PropertyClasses.Assay> assays = value[1] as ObservableCollection<Common.PropertyClasses.Assay>; // AssayCollection

            if (selectedContainer != null)
            {
                // The buffer type is compared against enum names as strings, so Custom, ThiolBased
                // and Azide are the types barred from sizing. Any other type, a null buffer or a
                // missing assay collection yields null.
                if (selectedContainer.Type == BufferType.Custom.ToString() || selectedContainer.Type == BufferType.ThiolBased.ToString() || selectedContainer.Type == BufferType.Azide.ToString())
                {
                    if (assays != null)
                    {
                        if (assays.Any(x => x.Type == FileType.SizingFile))
                        {
                            // ThiolBased is shown to the user as Custom, so both types produce the
                            // same wording.
                            return "The assay contains Sizing elements. Sizing can not be performed with a " + selectedContainer.Type.Replace("ThiolBased", "Custom") + " running buffer. Remove all Sizing elements from your assay to use a " + selectedContainer.Type.Replace("ThiolBased", "Custom") + " buffer.";
                        }
                    }
                }
            }
            return null;
        }        

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

    }

    public class ConvertChipToEnable : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // A value that is not a ChipName falls back to the enum default. If both this value
            // and the selected value are missing, the two defaults compare equal and the row turns
            // white.
            ChipName c = value[0] is ChipName ? (ChipName)value[0] : default(ChipName); // Current container in XAML

            ObservableCollection<Common.PropertyClasses.Assay> assays = value[1] as ObservableCollection<Common.PropertyClasses.Assay>; // AssayCollection

            ObservableCollection<ChipName> c_col = value[2] as ObservableCollection<ChipName>; // ListCollection

            ChipName selectedContainer = value[3] is ChipName ? (ChipName)value[3] : default(ChipName); // Selected container

            
            if (selectedContainer == c) // Current container in XAML = Selected container.
            {
                return Brushes.White; // White if current container is the selected one.
            }
            
            // IndexOf >= 3 leaves the first three list entries selectable regardless of the
            // assays. A chip missing from the list gives -1 and stays black.
            if (((assays != null) && (c_col != null)) && (c_col.IndexOf(c) >= 3)) // Chip : ENZ_54_1 = 8, ENZ_80_1 = 9 and MPC_96_1 = 5, MPC_96_2 = 6, MPC2_96_2 = 7
            {
                if (assays.Any(x => x.Type == FileType.SizingFile))
                {
                    return Brushes.Gray; // Grey if list is not the buffer and the assay holds a Sizing element
                }
            }

            return Brushes.Black; // Black if there is no specific conditions required to be disabled
        }

       public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    public class ConvertChipToTooltip : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            Chip chip;
            // When value[0] is not a Chip, a new Chip set to MPC481 is used instead. MPC481 is not
            // in the barred set below, so this case always returns null.
            if(value[0] is Chip)
            {
                chip = (Chip) value[0];
            }
            else
            {
                chip = new Chip();
                chip.SelectedChipName = ChipName.MPC481 ; // Current container in XAML
                chip.DefaultcNL = "cNL-B-48";
            }
            
            ChipName selectedContainer = chip.SelectedChipName;

            ObservableCollection<Common.PropertyClasses.Assay> assays = value[1] as ObservableCollection<Common.PropertyClasses.Assay>; // AssayCollection

            // This is the display name used in the message. The switch always overwrites it, and
            // any enum value not listed maps to MPC-48-1.
            String chipName = "MPC-48-1";

            switch (selectedContainer)
            {
                case ChipName.MPC481:
                    chipName = "MPC-48-1";
                    break;
                case ChipName.MPC482:
                    chipName = "MPC-48-2";
                    break;
                case ChipName.MPC2482:
                    chipName = "MPC2-48-2";
                    break;
                case ChipName.MPC961:
                    chipName = "MPC-96-1";
                    break;
                case ChipName.MPC962:
                    chipName = "MPC-96-2";
                    break;
                case ChipName.MPC2962:
                    chipName = "MPC2-96-2";
                    break;
                case ChipName.ENZ541:
                    chipName = "ENZ-54-1";
                    break;
                case ChipName.ENZ801:
                    chipName = "ENZ-80-1";
                    break;
                default:
                    chipName = "MPC-48-1";
                    break;
            }

            // Only the ENZ chips and the 96 chips are barred from sizing. The 48 chips never get a
            // tooltip here, even when the assays contain sizing files.
            if (selectedContainer == ChipName.ENZ541 || selectedContainer ==  ChipName.ENZ801 || selectedContainer == ChipName.MPC961 || selectedContainer == ChipName.MPC962 || selectedContainer == ChipName.MPC2962)
            {
                if (assays != null)
                {
                    if (assays.Any(x => x.Type == FileType.SizingFile))
                    {
                        return "The assay contains Sizing elements. Sizing can not be performed with " + chipName + " chips. Remove all Sizing elements from your assay to use a " + chipName + " chip.";
                    }
                }
            }
                    
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }


    public class ConverterListToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // A value that is not an int[] gives white. If step[0] is zero the result is white;
            // otherwise step[1] decides, with 0 giving #70ad47, above 0 giving #009fe3 and a
            // negative value falling through to white. For example, {3, 0} gives #70ad47 and {3,
            // 2} gives #009fe3. A non-zero first entry requires a second entry to exist.
            int[] step = value as int[];
            if (step != null && step[0] == 0)
            {
                return Brushes.White;
            }
            if (step != null && step[0] != 0 && step[1] == 0)
            {
                return new BrushConverter().ConvertFromString("#70ad47");
            }
            if (step != null && step[0] != 0 && step[1] > 0)
            {
                return new BrushConverter().ConvertFromString("#009fe3");
            }
            return Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }




    public class ConverterListToColor2 : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // The values are [0] the step array and [1] the list of highlighted pairs, and the
            // converter parameter is the number this element is matched against.
            int[] step = value[0] as int[];
            List<int[]> highlighted = value[1] as List<int[]>;
            string n = parameter as string;


            if (highlighted != null)
            {
                // The highlight takes precedence over the step colours. Convert.ToInt16 parses the
                // parameter string, and a null parameter reads as 0. Each highlighted array needs
                // at least two entries. For example, parameter "4" together with an entry {1, 4}
                // gives #f37503.
                if (highlighted.Any(x => x[1] == System.Convert.ToInt16(n)))
                {
                    return new BrushConverter().ConvertFromString("#f37503");
                }
            }

            // The same step mapping as ConverterListToColor applies once no highlight matches.
            if (step != null && step[0] == 0)
            {
                return Brushes.White;
            }
            if (step != null && step[0] != 0 && step[1] == 0)
            {
                return new BrushConverter().ConvertFromString("#70ad47");
            }
            if (step != null && step[0] != 0 && step[1] > 0)
            {
                return new BrushConverter().ConvertFromString("#009fe3");
            }
            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ConverterListToColor3 : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
           
            // There are five values: the assay type string, the normal step and highlight list,
            // then the capture step and capture highlight list.
            string type = value[0] as string;
            int[] step = value[1] as int[];
            List<int[]> highlighted = value[2] as List<int[]>;
            int[] stepCapture = value[3] as int[];
            List<int[]> highlightedCapture = value[4] as List<int[]>;
            string n = parameter as string;

            if (type == null)
            {
                return Brushes.White;

            }
            else if (type.ToLower().Contains("capture"))
            {
                // A type that contains "capture" in any letter case selects the capture pair. If
                // either member of that pair is missing, the result is white even when the other
                // member is present.
                if (stepCapture ==null || highlightedCapture ==null)
                {
                    return Brushes.White;
                }
                if (highlightedCapture != null)
                {
                    if (highlightedCapture.Any(x => x[1] == System.Convert.ToInt16(n)))
                    {
                        return new BrushConverter().ConvertFromString("#f37503");
                    }
                }

                if (stepCapture != null && stepCapture[0] == 0)
                {
                    return Brushes.White;
                }
                if (stepCapture != null && stepCapture[0] != 0 && stepCapture[1] == 0)
                {
                    return new BrushConverter().ConvertFromString("#70ad47");
                }
                if (stepCapture != null && stepCapture[0] != 0 && stepCapture[1] > 0)
                {
                    return new BrushConverter().ConvertFromString("#009fe3");
                }
                return Brushes.White;
            }
            else
            {
                // Any other type uses the normal pair with the same rules as the capture branch: a
                // missing member gives white, the highlight is checked first, and then the step
                // mapping applies.
                if (step ==null || highlighted ==null)
                {
                    return Brushes.White;
                }
                if (highlighted != null)
                {
                    if (highlighted.Any(x => x[1] == System.Convert.ToInt16(n)))
                    {
                        return new BrushConverter().ConvertFromString("#f37503");
                    }
                }

                if (step != null && step[0] == 0)
                {
                    return Brushes.White;
                }
                if (step != null && step[0] != 0 && step[1] == 0)
                {
                    return new BrushConverter().ConvertFromString("#70ad47");
                }
                if (step != null && step[0] != 0 && step[1] > 0)
                {
                    return new BrushConverter().ConvertFromString("#009fe3");
                }
                return Brushes.White;
            }

        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }





    public class ConvertSizeToTooltip : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Unlike the buffer converters above, value[0] here is the buffer type as a string,
            // value[1] is the chip, and value[2] is the project container whose BufferOrList is
            // named as the buffer to switch to.
            string selectedContainer = value[0] as string; // Current container in XAML

            ChipName selectedChip = value[1] is ChipName ? (ChipName)value[1] : default(ChipName); // Current container in XAML

            ProjectContainer pContainer = value[2] as ProjectContainer;

            String chipName = "MPC-48-1";

            switch (selectedChip)
            {
                case ChipName.MPC481:
                    chipName = "MPC-48-1";
                    break;
                case ChipName.MPC482:
                    chipName = "MPC-48-2";
                    break;
                case ChipName.MPC2482:
                    chipName = "MPC2-48-2";
                    break;
                case ChipName.MPC961:
                    chipName = "MPC-96-1";
                    break;
                case ChipName.MPC962:
                    chipName = "MPC-96-2";
                    break;
                case ChipName.MPC2962:
                    chipName = "MPC2-96-2";
                    break;
                case ChipName.ENZ541:
                    chipName = "ENZ-54-1";
                    break;
                case ChipName.ENZ801:
                    chipName = "ENZ-80-1";
                    break;
                default:
                    chipName = "MPC-48-1";
                    break;
            }

            // The three checks run in order and the first match returns. Every mapped chip name
            // contains 48, 96 or ENZ, so once both inputs are present a Custom, ThiolBased or
            // Azide buffer always gets the buffer message. The first and third checks differ only
            // in which chip family they match.
            if (selectedContainer != null && pContainer !=null)
            {
                if (selectedContainer == BufferType.Custom.ToString() || selectedContainer == BufferType.ThiolBased.ToString() || selectedContainer == BufferType.Azide.ToString())
                {
                    if (chipName.Contains("48"))
                    {
                        return "Sizing can not be performed with a " + selectedContainer.Replace("ThiolBased", "Custom") + " running buffer. Use " + pContainer.BufferOrList + " as running buffer to perform a Sizing.";
                    }
                }
            }

            if (selectedContainer != null && pContainer !=null)
            {
                // An X40 buffer is flagged only with 96 and ENZ chips, and the message names the
                // chip rather than the buffer. For example, X40 with ENZ801 gives a message about
                // ENZ-80-1.
                if (selectedContainer == BufferType.X40.ToString())
                {
                    if (chipName.Contains("96") || chipName.Contains("ENZ"))
                    {
                        return "Sizing can not be performed with an " + chipName + "-biochip. Select a MPC-48-X-biochip to perform a Sizing.";
                    }
                }
            }

            if (selectedContainer != null && pContainer !=null)
            {
                if (selectedContainer == BufferType.Custom.ToString() || selectedContainer == BufferType.ThiolBased.ToString() || selectedContainer == BufferType.Azide.ToString())
                {
                    if (chipName.Contains("96") || chipName.Contains("ENZ"))
                    {
                        return "Sizing can not be performed with a " + selectedContainer.Replace("ThiolBased", "Custom") + " running buffer. Use " + pContainer.BufferOrList + " as running buffer to perform a Sizing.";
                    }
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }




    public class ConvertSizeToTooltip2 : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            string selectedContainer = value[0] as string; // Current container in XAML

            ChipName selectedChip = value[1] is ChipName ? (ChipName)value[1] : default(ChipName); // Current container in XAML

            ProjectContainer pContainer = value[2] as ProjectContainer;

            String chipName = "MPC-48-1";

            switch (selectedChip)
            {
                case ChipName.MPC481:
                    chipName = "MPC-48-1";
                    break;
                case ChipName.MPC482:
                    chipName = "MPC-48-2";
                    break;
                case ChipName.MPC2482:
                    chipName = "MPC2-48-2";
                    break;
                case ChipName.MPC961:
                    chipName = "MPC-96-1";
                    break;
                case ChipName.MPC962:
                    chipName = "MPC-96-2";
                    break;
                case ChipName.MPC2962:
                    chipName = "MPC2-96-2";
                    break;
                case ChipName.ENZ541:
                    chipName = "ENZ-54-1";
                    break;
                case ChipName.ENZ801:
                    chipName = "ENZ-80-1";
                    break;
                default:
                    chipName = "MPC-48-1";
                    break;
            }

            // The inputs are the same as in ConvertSizeToTooltip, but text is returned only for a
            // Custom, ThiolBased or Azide buffer with a 96 or ENZ chip, and that text names the
            // chip. The 48 chips and all other buffers give null.
            if (selectedContainer != null && pContainer != null)
            {
                if (selectedContainer == BufferType.Custom.ToString() || selectedContainer == BufferType.ThiolBased.ToString() || selectedContainer == BufferType.Azide.ToString())
                {
                    if (chipName.Contains("96") || chipName.Contains("ENZ"))
                    {
                        return "Sizing can not be performed with an " + chipName + "-biochip. Select a MPC-48-X-biochip to perform a Sizing.";
                    }
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }

}
