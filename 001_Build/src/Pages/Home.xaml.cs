/*
 * Code-behind for the start page, which turns clicks, typing and menu picks into commands on the
 * shared project, navigation and help view models. Most handlers call a command's CanExecute with
 * the same argument they would pass to Execute, and run the command only when that returns true.
 * The recent project list is filled when the page is built. Searching, opening and saving read or
 * update state held in MainViewModel.VMProject, chiefly SelectedRecentProject and
 * ProjectSelection.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.ViewModel;
using FirstFloor.ModernUI.Windows.Controls;
using MahApps.Metro.Controls;

namespace Build.Pages
{
    public partial class Home : UserControl
    {
        public Home()
        {
            InitializeComponent();

            // Runs the recent-project search with an empty filter as the page is built;
            // DeleteClicked passes the same empty string to reset the list.
            if (MainViewModel.VMProject.CmdSearchRecentProject.CanExecute(""))
            {
                MainViewModel.VMProject.CmdSearchRecentProject.Execute("");
            }

            // Loaded can fire again each time the page re-enters the visual tree, unlike the
            // constructor, so OnLoaded repeats its steps on every load.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Points help at the home page's help file whenever this page loads.
            MainViewModel.VMProject.HelpWindow = "Home.html";
            // Closes open windows whose title is exactly PassivationInfo; they are matched only by
            // title text.
            for (int i = 0; i < Application.Current.Windows.Count; i++)
            {
                Window win = Application.Current.Windows[i];
                if (null != win)
                {
                    if (win.Title == "PassivationInfo")
                    {
                        win.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Filters as the user types: every text change, including clearing the box, reruns the
        /// project search with the current text.
        /// </summary>
        private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (MainViewModel.VMProject.CmdSearchProject.CanExecute(SearchTextBox.Text))
            {
                MainViewModel.VMProject.CmdSearchProject.Execute(SearchTextBox.Text);
            }
        }

        private void RecentProjectsListBox_OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Opens the path currently held in SelectedRecentProject.
            if (MainViewModel.VMProject.CmdOpenProject.CanExecute(MainViewModel.VMProject.SelectedRecentProject))
            {
                MainViewModel.VMProject.CmdOpenProject.Execute(MainViewModel.VMProject.SelectedRecentProject);
            }
        }

        private void SaveProjectSelected(object sender, RoutedEventArgs routedEventArgs)
        {
            // A project that has a name and has been saved before gets an overwrite prompt; any
            // other project goes straight to Save As with no prompt.
            if (MainViewModel.VMProject.ProjectSelection.ProjectName != "" && MainViewModel.VMProject.ProjectSelection.IsProjectSaved)
            {
                string content = "Do you want to overwrite the assay?";
                const string title = "Save Assay";
                var buttons = MessageBoxButton.YesNoCancel;
                var result = ModernDialog.ShowMessage(content, title, buttons);

                // Yes overwrites through the save command, No falls back to Save As, and Cancel
                // does nothing; any other result leaves the switch without saving.
                switch (result)
                {
                    case MessageBoxResult.Cancel:
                        return;
                    case MessageBoxResult.Yes:
                        //Save
                        if (MainViewModel.VMProject.CmdSaveProject.CanExecute(MainViewModel.VMProject.ProjectSelection))
                        {
                            MainViewModel.VMProject.CmdSaveProject.Execute(MainViewModel.VMProject.ProjectSelection);
                        }
                        return;
                    case MessageBoxResult.No:
                        if (MainViewModel.VMProject.CmdSaveAsProject.CanExecute(MainViewModel.VMProject.ProjectSelection))
                        {
                            MainViewModel.VMProject.CmdSaveAsProject.Execute(MainViewModel.VMProject.ProjectSelection);
                        }
                        return;
                }
            }
            else
            {
                if (MainViewModel.VMProject.CmdSaveAsProject.CanExecute(MainViewModel.VMProject.ProjectSelection))
                {
                    MainViewModel.VMProject.CmdSaveAsProject.Execute(MainViewModel.VMProject.ProjectSelection);
                }
            }
           
        }

        private void SaveAsProjectSelected(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.VMProject.CmdSaveAsProject.CanExecute(MainViewModel.VMProject.ProjectSelection))
            {
                MainViewModel.VMProject.CmdSaveAsProject.Execute(MainViewModel.VMProject.ProjectSelection);
            }
        }

        private void AddNewProject(object sender, MouseButtonEventArgs e)
        {
            if (MainViewModel.VMProject.CmdNewProject.CanExecute(""))
            {
                MainViewModel.VMProject.CmdNewProject.Execute("");
            }
        }

        private void OpenProject(object sender, MouseButtonEventArgs e)
        {
            // Passes null instead of a path, unlike the double-click handler, so no recent project
            // is handed to the open command.
            if (MainViewModel.VMProject.CmdOpenProject.CanExecute(null))
            {
                MainViewModel.VMProject.CmdOpenProject.Execute(null);
            }
        }

   

        private void GoToOptions(object sender, MouseButtonEventArgs e)
        {
            if (MainViewModel.VMProject != null && MainViewModel.VMProject.ProjectSelection != null)
            { 
                // Replaces AssayCollection with a new ObservableCollection holding the same assays
                // in the same order, so the property refers to a fresh instance before the
                // settings page is shown; the Assay objects themselves are shared, not copied.
                MainViewModel.VMProject.ProjectSelection.AssayCollection = new System.Collections.ObjectModel.ObservableCollection<Assay>(MainViewModel.VMProject.ProjectSelection.AssayCollection);
            }
            if (MainViewModel.VMNavigation.CmdNavigate.CanExecute("/Pages/Options/Settings.xaml"))
            {
                MainViewModel.VMNavigation.CmdNavigate.Execute("/Pages/Options/Settings.xaml");
            }
        }

        private void ShowHelp(object sender, MouseButtonEventArgs e)
        {
            // The IsHelpWindowOpen flag keeps a second help window from opening; a new HelpWin is
            // created only while the flag is false.
            if (!MainViewModel.VMHelp.IsHelpWindowOpen)
            {
                var hw = new HelpWin();
                hw.Show();
            }
        }

        private void GoToAbout(object sender, MouseButtonEventArgs e)
        {
            if (MainViewModel.VMNavigation.CmdNavigate.CanExecute("/Pages/About/About.xaml"))
            {
                MainViewModel.VMNavigation.CmdNavigate.Execute("/Pages/About/About.xaml");
            }
        }

        private void SearchClicked(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.VMProject.CmdSearchProject.CanExecute(SearchTextBox.Text))
            {
                MainViewModel.VMProject.CmdSearchProject.Execute(SearchTextBox.Text);
            }
        }

        private void DeleteClicked(object sender, RoutedEventArgs e)
        {
            // If the box held text, clearing it raises TextChanged, which runs the project search
            // with an empty string before the recent list is reloaded below.
            SearchTextBox.Text = "";
            if (MainViewModel.VMProject.CmdSearchRecentProject.CanExecute(""))
            {
                MainViewModel.VMProject.CmdSearchRecentProject.Execute("");
            }
        }
        

        /// <summary>
        /// Shared handler for the recent list's context menu items, told apart by their Name; both
        /// act only when the selected project path has a directory part.
        /// </summary>
        private void ClickMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            //open containing folder and copy path here
            string selectedProjectFullPathNoFileName = "";
            if (!string.IsNullOrEmpty(MainViewModel.VMProject.SelectedRecentProject))
            {
                // For example, C:\Data\run1.prj gives C:\Data; a root path gives null, which the
                // check below treats as empty.
                selectedProjectFullPathNoFileName = Path.GetDirectoryName(MainViewModel.VMProject.SelectedRecentProject);
            }

            if (!string.IsNullOrEmpty(selectedProjectFullPathNoFileName) && sender is MenuItem)
            {
                if ((sender as MenuItem).Name == "OpenContainingFolderMenuItem")
                {
                    // Starting a directory path hands it to the shell, which opens the folder.
                    Process.Start(selectedProjectFullPathNoFileName);
                }
                else if ((sender as MenuItem).Name == "CopyPathMenuItem")
                {
                    if (!string.IsNullOrEmpty(MainViewModel.VMProject.SelectedRecentProject))
                    {
                        // Copies the full project file path, not the folder computed above.
                        Clipboard.SetText(MainViewModel.VMProject.SelectedRecentProject);
                    }
                }
            }
        }
    }

   
}
