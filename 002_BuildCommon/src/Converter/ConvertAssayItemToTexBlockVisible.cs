/*
 * Turns four bound values into a Visibility for a WPF multi-binding: a visible flag, an
 * assay-file-valid flag, a FileType and a show-in-sizing-result flag, in that order. A null array,
 * or any element that is null or of the wrong type, gives Collapsed before the rule is tested.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Build.Common.Enums;

namespace Build.Common.Converter
{
    public class ConvertAssayItemToTexBlockVisible : IMultiValueConverter
    {
        //value = visible, value1 = isAssayFilevalid, value2 = FileType
        //                      ,value3 = ShowTextBlockInSizingResult
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (values == null)
            {
                return Visibility.Collapsed;
            }

            if (!(values[0] is bool))
            {
                return Visibility.Collapsed;
            }

            if (!(values[1] is bool))
            {
                return Visibility.Collapsed;
            }

            if (!(values[2] is FileType))
            {
                return Visibility.Collapsed;
            }

            if (!(values[3] is bool))
            {
                return Visibility.Collapsed;
            }

            bool visible = (bool) values[0];
            bool isValidFile = (bool) values[1];
            FileType fileType = (FileType) values[2];
            bool showInSizingPage = (bool) values[3];
            bool sizing = fileType == FileType.ChannelFile;
            // This reduces to (!visible || !showInSizingPage || (sizing && isValidFile)) &&
            // (isValidFile || !sizing). A ChannelFile needs a valid file, and when both flags are
            // true only a valid ChannelFile shows. Example: true, true, ChannelFile, true gives
            // Visible, while the same values with another file type give Collapsed.
            if ((!visible || (visible && !showInSizingPage) || (visible && showInSizingPage && sizing && isValidFile)) && (isValidFile || !sizing))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }


        // ReSharper disable once RedundantNameQualifier
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
