// Stand-in for Telerik's RadTreeView, which is not served by a package registry. Only the members
// that the program uses are here: the tree is a WPF TreeView whose SelectedItem can also be set
// (the program sets it to null to clear the selection), and IsDragDropEnabled, which the XAML sets.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadTreeView : System.Windows.Controls.TreeView
    {
        public static readonly DependencyProperty IsDragDropEnabledProperty = DependencyProperty.Register(
            nameof(IsDragDropEnabled), typeof(bool), typeof(RadTreeView), new PropertyMetadata(false));

        public bool IsDragDropEnabled
        {
            get { return (bool)GetValue(IsDragDropEnabledProperty); }
            set { SetValue(IsDragDropEnabledProperty, value); }
        }

        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set { Select(this, value); }
        }

        private static void Select(ItemsControl parent, object item)
        {
            foreach (object child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem container)
                {
                    container.IsSelected = item != null && Equals(child, item);
                    Select(container, item);
                }
            }
        }
    }
}
