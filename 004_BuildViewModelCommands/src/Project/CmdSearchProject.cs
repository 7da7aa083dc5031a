/*
 * Fills the recent-project list shown to the user from the DBS file names returned by DbsWorker.
 * An empty query shows every name, and any other query keeps only the names that contain it,
 * ignoring case. Each run first clears the SearchProjects collection.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Build.ZipWorker;

namespace Build.ViewModel.Commands.Project
{
    public class CmdSearchProject : ICommand
    {
        private readonly DbsWorker _dbsWorker;

        public CmdSearchProject(DbsWorker dbsWorker)
        {
            _dbsWorker = dbsWorker;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            MainViewModel.VMProject.SearchProjects.Clear();
            var recentProjects = _dbsWorker.GetDbsFiles();
            if ((string)parameter == "")
            {
                MainViewModel.VMProject.SearchRecentProjects = new ObservableCollection<string>(recentProjects);
                return;
            }
            // Both sides are lower-cased, so "abc" matches "MyABCProject".
            var result = recentProjects.Where(x => x.ToLower().Contains(parameter.ToString().ToLower())).ToList();
            MainViewModel.VMProject.SearchRecentProjects = new ObservableCollection<string>(result);
        }

        public event EventHandler CanExecuteChanged;
    }
}
