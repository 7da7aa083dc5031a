// Stand-in for Telerik's drag and drop (Telerik.Windows.DragDrop) and the tree's drag options,
// which are not served by a package registry. Only what AssaysTree uses is here: a drag-over
// handler on a tree, and the TreeViewDragDropOptions read from the dragged data. The stand-in
// hands the handler on to WPF's DragOver event; the stand-in tree starts no drags of its own.
using System;
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public class DragEventArgs : EventArgs
    {
        public DragEventArgs(object data)
        {
            Data = data;
        }

        public object Data { get; }
    }

    public static class DragDropManager
    {
        public static void AddDragOverHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo)
        {
            ((UIElement)element).AddHandler(UIElement.DragOverEvent,
                new System.Windows.DragEventHandler((sender, e) => handler(sender, new DragEventArgs(e.Data))),
                handledEventsToo);
        }
    }

    public static class DragDropPayloadManager
    {
        public static object GetDataFromObject(object draggedItem, string format)
        {
            return (draggedItem as IDataObject)?.GetData(format);
        }
    }
}

namespace Telerik.Windows.Controls.TreeView
{
    public enum DropAction
    {
        None
    }

    public class TreeViewDragDropOptions
    {
        public static readonly string Key = "TreeViewDragDropOptions";

        public DropAction DropAction { get; set; }

        public void UpdateDragVisual()
        {
        }
    }
}
