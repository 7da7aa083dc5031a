/*
 * Chooses the tree template for a chip item from its SelectedChipName, with one template property
 * for each of the eight chip names handled.
 */
using System.Windows;
using System.Windows.Controls;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project;

namespace Build.Resources
{
    public class ChipTemplateSelector : DataTemplateSelector
    {
        public HierarchicalDataTemplate MPC481Template { get; set; }
        public HierarchicalDataTemplate MPC482Template { get; set; }
        public HierarchicalDataTemplate MPC2482Template { get; set; }
        public HierarchicalDataTemplate MPC961Template { get; set; }
        public HierarchicalDataTemplate MPC962Template { get; set; }
        public HierarchicalDataTemplate MPC2962Template { get; set; }
        public HierarchicalDataTemplate ENZ541Template { get; set; }
        public HierarchicalDataTemplate ENZ801Template { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any item that is not a Chip, null included, gets no template, so nothing is drawn
            // for it.
            Chip chip = item as Chip;
            if (chip == null) return null;

            // The checks are exclusive, so their order does not change the result; a new ChipName
            // member needs its own check and template property here.
            if ((chip.SelectedChipName) == ChipName.MPC481)
                return this.MPC481Template;

            if ((chip.SelectedChipName) == ChipName.MPC482)
                return this.MPC482Template;

            if ((chip.SelectedChipName) == ChipName.MPC2482)
                return this.MPC2482Template;

            if ((chip.SelectedChipName) == ChipName.MPC961)
                return this.MPC961Template;

            if ((chip.SelectedChipName) == ChipName.MPC962)
                return this.MPC962Template;

            if ((chip.SelectedChipName) == ChipName.MPC2962)
                return this.MPC2962Template;

            if ((chip.SelectedChipName) == ChipName.ENZ541)
                return this.ENZ541Template;

            if ((chip.SelectedChipName) == ChipName.ENZ801)
                return this.ENZ801Template;

            // Any ChipName not listed above falls back to the MPC481 template rather than to null.
            return this.MPC481Template;
        }
    }
}
