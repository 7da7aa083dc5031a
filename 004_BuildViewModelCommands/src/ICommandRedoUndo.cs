/*
 * Declares commands that run, reverse, and report their values as strings.
 */
using System.Collections.Generic;

namespace Build.ViewModel.Commands
{
    public interface ICommandRedoUndo
    {
        void Execute(object parameter);

        void UnExecute(object parameter);

        List<string> GetValues(object parameter);
    }
}
