/*
 * Undoable change of a project's manual autosampler container positions. The constructor keeps
 * both the new and the old lists. Execute applies the new list and UnExecute restores the old one,
 * and both go through GetValue, so redo and undo rebuild the containers the same way.
 */
using System.Collections.Generic;
using System.Linq;
using Build.Common.PropertyClasses.Project;

namespace Build.ViewModel.Commands
{
    internal class ChangeManualContainerPositions : ICommandRedoUndo
    {
        ProjectContainer _project;
        List<List<string>> _value;
        List<List<string>> _oldvalue;
        string _valueType;

        /// <summary>
        /// The lists are stored as references, not copied, so later changes the caller makes to
        /// them also change what Execute and UnExecute apply.
        /// </summary>
        public ChangeManualContainerPositions(ProjectContainer project, List<List<string>> value, string valueType, List<List<string>> oldValue)
        {
            _project = project;
            _value = value;
            _valueType = valueType;

            _oldvalue = oldValue;
        }

        public void Execute(object parameter)
        {
            GetValue(_value);
        }

        public void UnExecute(object parameter)
        {
            GetValue(_oldvalue);
        }

        public System.Collections.Generic.List<string> GetValues(object parameter)
        {
            return null;
        }

        /// <summary>
        /// After assigning the positions, sets the wellplate flag to the opposite of
        /// IsAutosampler48. It then refills the containers from all samples, keeping the fill
        /// result in ShouldSaveScript, and finally sorts the containers against the assay
        /// collection.
        /// </summary>
        private void GetValue(List<List<string>> value)
        {
            _project.AutosamplerInProject.ManualContainerPositions = value;
            _project.AutosamplerInProject.IsWithWellplate = !_project.IsAutosampler48;
            _project.ShouldSaveScript = _project.AutosamplerInProject.FillAutosamplerContainersWithAssaySamples(_project.AllSamples);
            _project.AutosamplerInProject.SortAutosamplerContainers(_project.AssayCollection.ToList());
        }
    }
}
