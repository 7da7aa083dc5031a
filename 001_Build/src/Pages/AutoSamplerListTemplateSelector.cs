/*
 * Picks the data template for each autosampler list entry by its runtime type: containers get the
 * vial template, volume consumption items get the child template, and anything else gets null so
 * WPF uses its default presentation.
 */
using System.Windows;
using System.Windows.Controls;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Pages
{
    public class AutoSamplerListTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is AutosamplerContainer)
            {
                return VialDataTemplate;
      
            }

            else if (item is VolumeConsumptionItem)
            {
                return ChildDataTemplate;
            }

            return null;
        }

        public DataTemplate ChildDataTemplate { get; set; }

        public DataTemplate VialDataTemplate { get; set; }
    }


}
