using System.Windows.Controls;
using System.Windows;
using Build.Common.PropertyClasses;
using Build.Common.Enums;

namespace Build.Resources
{
    public class LoadedAssayTemplateSelector : DataTemplateSelector
    {
        public HierarchicalDataTemplate LoadedAssayTemplateNewAssay { get; set; }
        public HierarchicalDataTemplate LoadedAssayTemplateAssays { get; set; }

        /// <summary>
        /// Only the AddAssayFile placeholder gets the new-assay template. Every other assay
        /// type shares one template, and a non-Assay item returns null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            Assay assay = item as Assay;
            if (assay == null)
                return null;

            if (assay.Type == FileType.AddAssayFile)
                return this.LoadedAssayTemplateNewAssay;

            return this.LoadedAssayTemplateAssays;
        }
    }
}
