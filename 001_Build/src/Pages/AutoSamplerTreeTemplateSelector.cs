/*
 * Picks templates for the autosampler tree by runtime type. Assays get the assay template unless
 * they are water or the add-assay entry. Assay samples get the vial parameters template, and every
 * other item gets null and the default presentation.
 */
using System.Windows;
using System.Windows.Controls;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.SampleClasses;
using MahApps.Metro.Controls;

namespace Build.Pages
{
    public class AutoSamplerTreeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var assay = item as Assay;
            if (assay != null)
            {
                // Water assays and the new-assay button return null, so they show with the default presentation
                // instead of the assay template.
                if (assay.Type == FileType.Water || assay.Type == FileType.AddAssayFile)
                    return null;
                return AssayDataTemplate;
            }

            // Only non-Assay items get this far, since every Assay returns in the branch above.
            if (item as AssaySample != null)
            {
                return VialParametersItemDataTemplate;
            }

            return null;
        }

        public DataTemplate VialParametersItemDataTemplate { get; set; }
        public DataTemplate AssayDataTemplate { get; set; }
    }
}
