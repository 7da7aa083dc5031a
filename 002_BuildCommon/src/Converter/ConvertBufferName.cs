/*
 * Produces a buffer's display name from the first bound value. A value that is not a BufferClass
 * gives the fixed text "X40", and a ThiolBased buffer gets " Thiol" appended to its name.
 */
using System;
using System.Windows.Data;
using Build.Common.PropertyClasses.Project;

namespace Build.Common.Converter
{
    public class ConvertBufferName : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a null first element throws; a non-null value of another type reaches the
            // fallback below.
            if (value[0] == null)
            {
                throw new ArgumentNullException("value");
            }

            var buffer = value[0] as BufferClass;

            if (buffer == null)
            {
                return "X40";
            }


            // Type is a string compared with the enum member's name, so its casing must match
            // exactly.
            if (buffer.Type == BufferType.Custom.ToString())
            {
                return buffer.Name;
            }

            return buffer.Type == BufferType.ThiolBased.ToString() ? buffer.Name + " Thiol" : buffer.Name;
        }


        // ReSharper disable once RedundantNameQualifier
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
