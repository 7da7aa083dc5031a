/*
 * Execute fetches the list before touching the collection, so a failing lookup only shows its
 * message and leaves the previous entries in place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Build.Common.Messaging;
using Build.ZipWorker;


namespace Build.ViewModel.Commands.Project
{
    /// <summary>
    /// Refreshes SearchRecentProjects with the recent project files returned by DbsWorker.
    /// </summary>
    public class CmdSearchRecentProject : ICommand
    {
        private readonly DbsWorker _dbsWorker;

        public CmdSearchRecentProject(DbsWorker dbsWorker)
        {
            _dbsWorker = dbsWorker;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            List<string> fileList;
            try
            {
                fileList = _dbsWorker.GetRecentDbsFiles();
            }
            catch(Exception exception)
            {
                MessageHandling.SystemMessage = exception.Message;
                return;
            }
            // The existing collection is refilled in place, keeping the returned order and any
            // duplicates, so the same SearchRecentProjects instance stays bound.
            MainViewModel.VMProject.SearchRecentProjects.Clear();
            foreach (var fileName in fileList)
            {
                MainViewModel.VMProject.SearchRecentProjects.Add(fileName);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
