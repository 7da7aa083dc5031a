/*
 * Code-behind for a control with three trees, kept in step with the custom items folder on disk. A
 * FileSystemWatcher on that folder, switched to its UNC form when the folder sits on a mapped
 * network drive, reloads the trees on the UI thread when an XML file or a folder changes. The
 * trees also load when the control loads and when the mouse enters the assay elements tree. Mouse,
 * focus and key handlers remember the last selected assay in a field that the delete and rename
 * handlers share. Renaming takes two steps: the Rename menu records the old name, and the name
 * box's loss of focus moves and rewrites the XML file.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.ViewModel;
using Build.ViewModel.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;

namespace Build.UserControls
{
    /// <summary>
    /// Логика взаимодействия для AssaysTree.xaml
    /// </summary>
    public partial class AssaysTree : UserControl
    {
        /// <summary>
        /// Watches the custom items folder; its events arrive on a thread other than the UI thread.
        /// </summary>
        FileSystemWatcher _watcher;
        /// <summary>
        /// Last assay picked in any tree; the Delete key and menu handlers read it after the tree's
        /// selection has been cleared.
        /// </summary>
        Assay _selectedAssay;
        /// <summary>
        /// Name the assay had when Rename was chosen; the name box handler compares against it to
        /// find the file to move.
        /// </summary>
        string _assayName;

        public AssaysTree()
        {
            InitializeComponent();

            _selectedAssay = null;

            _watcher = new FileSystemWatcher
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes
                               | NotifyFilters.LastWrite | NotifyFilters.LastAccess
            };


            // The custom assays folder is made on first use, so the watcher has a path, the trees
            // load and a custom assay can be saved into it.
            Directory.CreateDirectory(HelperForPaths.GetCustomItemsFolder());

            //при работе по VPN запрещаем понимать локальный адрес для сетевого диска UNC путио
             if (Directory.Exists(HelperForPaths.GetCustomItemsFolder()))
             {
                 // Set only when the folder exists; otherwise Path stays empty and events are not
                 // enabled below.
                 _watcher.Path = HelperForPaths.GetCustomItemsFolder();

                 // Looks for the ready network drive whose letter matches the folder's first
                 // character; at most one drive is used before the loop stops.
                 foreach (DriveInfo drive in DriveInfo.GetDrives())
                 {
                     if ((_watcher.Path[0] == drive.Name[0]) && drive.IsReady && drive.DriveType == DriveType.Network)
                     {

                         DirectoryInfo driveRootDir = drive.RootDirectory;
                         // Skips the drive letter, colon and backslash, so Z:\Data\Custom gives
                         // Data\Custom, which is appended to the share's UNC root.
                         string pathWithoutDrive = _watcher.Path.Substring(3, _watcher.Path.Length - 3);

                         //дополнительная проверка тк анализ запускается из под учётки с правами на все ресурсы
                        if (!Directory.Exists(_watcher.Path))
                            break;

                        // GetUNCPath receives the two-character drive name, such as Z:, so the
                        // watcher path becomes the share's provider name plus the rest of the
                        // original path.
                        _watcher.Path = GetUNCPath(driveRootDir.FullName.Substring(0, 2)) + "\\" + pathWithoutDrive;
                        
                         break;
                     }
                 }
             }

            _watcher.Filter = "*.*";
           
            _watcher.Changed += OnFilesStructureChanged;
            _watcher.Created += OnFilesStructureChanged;
            _watcher.Deleted += OnFilesStructureChanged;
            _watcher.Renamed += OnFilesStructureChanged;

            _watcher.EnableRaisingEvents = !string.IsNullOrEmpty(_watcher.Path);

            // Each handler is added with handled events included, so it runs even after a tree has
            // handled the drag-over itself.
            DragDropManager.AddDragOverHandler(this.CustomElementsFilesTree, OnTreeDragOver, true);
            DragDropManager.AddDragOverHandler(this.AssayElementsTreeView, OnTreeDragOver, true);
            DragDropManager.AddDragOverHandler(this.ToolsFilesTree, OnTreeDragOver, true);

            // The trees are filled once the control is loaded, as a mouse entry fills them, so
            // they show their assays before anything is hovered.
            Loaded += (sender, e) => CallLoadTree();
        }

        /// <summary>
        /// Sets the drop action of a tree drag to None and refreshes the drag visual, so items
        /// cannot be dropped into these trees; drags without tree options are left alone.
        /// </summary>
        void OnTreeDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            if (options != null)
            {
                options.DropAction = DropAction.None;
                options.UpdateDragVisual();
            }
        }

        
 
        /// <summary>
        /// Starts a tree load for the custom items folder through the project view model's command,
        /// only when the command allows it for that path.
        /// </summary>
        private static void CallLoadTree()
        {
            ProjectViewModel projectVm = MainViewModel.VMProject;

            if (projectVm.CmdStartLoadTree.CanExecute(HelperForPaths.GetCustomItemsFolder()))
                       projectVm.CmdStartLoadTree.Execute(HelperForPaths.GetCustomItemsFolder());
        }

        /// <summary>
        /// Matches the extension exactly, so only a lower-case ".xml" passes and ".XML" does not.
        /// </summary>
        private static bool CheckExtension(string extension)
        {
            if (extension == ".xml")
                return true;

            return false;
        }

        /// <summary>
        /// Runs for created, changed, deleted and renamed entries; a deleted folder no longer
        /// exists, so it passes only if its name ends in .xml. The load is posted to the control's
        /// dispatcher because the event arrives off the UI thread.
        /// </summary>
        private void OnFilesStructureChanged(object sender, FileSystemEventArgs e)
        {
            if (CheckExtension(Path.GetExtension(e.FullPath)) || Directory.Exists(e.FullPath))
           {
               MainViewModel.VMProject.TreeHasBeenLoaded = false;
               //TreeHasBeenLoaded - устанавливается после полной загрузки дерева LoadTreeTask
               this.Dispatcher.BeginInvoke(new Action(CallLoadTree));
           }
        }

        /// <summary>
        /// Returns a UNC path as it is; otherwise it asks WMI for the Win32_LogicalDisk with that
        /// name, where DriveType 4 is a network drive and ProviderName holds its share path. Any
        /// other drive type returns the input unchanged.
        /// </summary>
        public string GetUNCPath(string path)
        {
            if (path.StartsWith(@"\\")) // Already is a UNC path
                return path;

           
            ManagementObject mo = new ManagementObject();
            mo.Path = new ManagementPath(string.Format("Win32_LogicalDisk='{0}'", path));

            if (Convert.ToUInt32(mo["DriveType"]) == 4) // Drive is mapped to UNC path
            {
                return Convert.ToString(mo["ProviderName"]);
            }
            else
            {
                return path; // Not a network drive
            }
        }
        #region Event Handlers

        private void MeasFilesTree_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainViewModel.VMProject.ProjectSelection.IsAddAssayMode = true;
        }

        private void MeasFilesTree_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes the remembered assay only when it is marked removable and the delete
            // command accepts it.
            if (e.Key == Key.Delete)
                if (_selectedAssay != null && _selectedAssay.CanBeRemoved &&
                    MainViewModel.VMProject.CmdDeleteStandardAssay.CanExecute(_selectedAssay))
                    MainViewModel.VMProject.CmdDeleteStandardAssay.Execute(_selectedAssay);
        }

        private void TreeView_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is RadTreeView)) return;

            // The selected item is saved before the selection is cleared, so a later Delete or
            // menu command still has it.
            _selectedAssay = ((RadTreeView)sender).SelectedItem as Assay;

            ((RadTreeView)sender).SelectedItem = null;
        }

        private void TreeView_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is RadTreeView)) return;

            _selectedAssay = ((RadTreeView)sender).SelectedItem as Assay;

            // The custom tree keeps its selection after a click; the other trees are cleared.
            if (((RadTreeView)sender).Name != "CustomElementsFilesTree")
            {
                ((RadTreeView)sender).SelectedItem = null;
            }
        }

        private void AssayElementsTreeView_OnMouseEnter(object sender, MouseEventArgs e)
        {
            ProjectViewModel projectVm = MainViewModel.VMProject;

            // Unlike CallLoadTree, this clears the loaded flag before asking the command to load.
            MainViewModel.VMProject.TreeHasBeenLoaded = false;

            if (projectVm.CmdStartLoadTree.CanExecute(HelperForPaths.GetCustomItemsFolder()))
                projectVm.CmdStartLoadTree.Execute(HelperForPaths.GetCustomItemsFolder());
        }

        private void CustomElementsFilesTree_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!(sender is RadTreeView)) return;

            _selectedAssay = ((RadTreeView) sender).SelectedItem as Assay;

            ((RadTreeView) sender).SelectedItem = null;
        }

        private void RenameMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The menu belongs to one item's template, so it acts on that item, whichever was
            // clicked last.
            _selectedAssay = (sender as FrameworkElement)?.DataContext as Assay ?? _selectedAssay;
            if (_selectedAssay == null) return;

            // Stored for the name box handler, which renames only while names are editable and its
            // item still has this name.
            _assayName = _selectedAssay.Name;
            MainViewModel.VMProject.ProjectSelection.IsCustomNameEditable = true;
        }

        private void DeleteMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The clicked item's assay wins; the remembered one is used only when the sender has
            // no Assay context.
            _selectedAssay = (sender as FrameworkElement)?.DataContext as Assay ?? _selectedAssay;
            if (_selectedAssay != null && MainViewModel.VMProject.CmdDeleteStandardAssay.CanExecute(_selectedAssay))

                MainViewModel.VMProject.CmdDeleteStandardAssay.Execute(_selectedAssay);
        }

        /// <summary>
        /// Renames the assay file when the name box of the item that Rename was chosen on loses
        /// focus, but only if the name changed, ignoring case.
        /// </summary>
        private void CustomAssayNameTextBox_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Any other focus change of a name box leaves the files alone. The box's item still
            // has its old name here: its binding writes the edit on LostFocus, after this event.
            if (!MainViewModel.VMProject.ProjectSelection.IsCustomNameEditable
                || ((sender as FrameworkElement)?.DataContext as Assay)?.Name != _assayName)
                return;
            // Editing ends here even when the name turns out to be unchanged below.
            MainViewModel.VMProject.ProjectSelection.IsCustomNameEditable = false;

            TextBox senderTextBox = sender as TextBox;

            if (senderTextBox != null)
            {
                string assayName = senderTextBox.Text;
                string assayFolder = HelperForPaths.GetCustomItemsFolder();

                // A change of case alone, such as Assay1 to assay1, leaves the file as it is.
                if (string.Equals(assayName, _assayName, StringComparison.OrdinalIgnoreCase))
                    return;

                // An existing file with the new name is deleted first, only when the old file
                // exists, because File.Move fails if its target exists.
                if (File.Exists(assayFolder + "//" + assayName + ".xml") &&
                    File.Exists(assayFolder + "//" + _assayName + ".xml"))
                    File.Delete(assayFolder + "//" + assayName + ".xml");

                if (File.Exists(assayFolder + "//" + _assayName + ".xml"))
                {
                    File.Move(assayFolder + "//" + _assayName + ".xml",
                        assayFolder + "//" + assayName + ".xml");

                    // Once moved, the file is loaded again; the new name then goes into the config
                    // file's Name parameter and into a Name child of the root element, which is
                    // created or replaced, before the file is saved.
                    var xdocument = XDocument.Load(assayFolder + "//" + assayName + ".xml");
                    var data = xdocument.Elements().ToList();

                    #region Сохраняем в конфиг файле параметр с правильным именем

                    HelperForConfigFile.SaveParamInConfigFile("Name", assayName);

                    #endregion

                    data[0].SetElementValue("Name", assayName);

                    xdocument.Save(assayFolder + "//" + assayName + ".xml");
                }
            }
        }
        #endregion

        /// <summary>
        /// Hovering over a StackPanel keeps its tooltip up for 100000 ms; leaving sets the duration
        /// to 0.
        /// </summary>
        private void UIElement_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
                ToolTipService.SetShowDuration(sender as StackPanel, 100000);
        }

        private void UIElement_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
                ToolTipService.SetShowDuration(sender as StackPanel, 0);
        }


        
    }
}
