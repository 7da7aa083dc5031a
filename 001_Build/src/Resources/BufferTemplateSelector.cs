/*
 * Chooses the tree template for a buffer item by comparing its Type with the text names of the
 * BufferType members, checked in a fixed order.
 */
using System.Windows;
using System.Windows.Controls;
using Build.Common.PropertyClasses.Project;

namespace Build.Resources
{
    public class BufferTemplateSelector : DataTemplateSelector
    {
        public HierarchicalDataTemplate X40BufferTemplate { get; set; }
        public HierarchicalDataTemplate X140BufferTemplate { get; set; }
        public HierarchicalDataTemplate CustomBufferTemplate { get; set; }
        public HierarchicalDataTemplate CustomThiolBufferTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Anything that is not a BufferClass, null included, gets no template.
            BufferClass buffer = item as BufferClass;
            if (buffer == null)
                return null;

            // The match is on the enum member's name, so X40 compares against the text "X40".
            if (buffer.Type == BufferType.X40.ToString())
                return this.X40BufferTemplate;

            if (buffer.Type == BufferType.X140.ToString())
                return this.X140BufferTemplate;

            if (buffer.Type == BufferType.Custom.ToString())
                return this.CustomBufferTemplate;

            if (buffer.Type == BufferType.ThiolBased.ToString())
                return this.CustomThiolBufferTemplate;

            // A Type that matches none of the four names falls back to the X40 template.
            return this.X40BufferTemplate;
        }
    }
}
