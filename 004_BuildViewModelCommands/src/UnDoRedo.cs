/*
 * Keeps the edit history as two stacks of ICommandRedoUndo. Each InsertInUnDoRedo method builds a
 * command, drops it when nothing changed, pushes it on the undo stack and empties the redo stack,
 * so a new edit ends any redo path. Recording never calls Execute; a recorded command's Execute
 * first runs on Redo. Undo pops a command, calls UnExecute and moves it to the redo stack, and
 * Redo does the reverse. The three ChangeValue methods also compare against _Currentcommand to
 * drop a repeat of the last recorded edit, and every change to the stacks raises
 * EnableDisableUndoRedoFeature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses;
using PropertyClasses = Build.Common.PropertyClasses;

namespace Build.ViewModel.Commands
{
    public class UnDoRedo
    {
        #region Members

        // Stack of executed commands
        private Stack<ICommandRedoUndo> _Undocommands = new Stack<ICommandRedoUndo>();

        /// <summary>
        /// Holds commands that were undone and not yet redone, with the most recently undone on
        /// top; every recorded command clears it.
        /// </summary>
        private Stack<ICommandRedoUndo> _Redocommands = new Stack<ICommandRedoUndo>();

        /// <summary>
        /// Last recorded command, kept to merge repeated identical edits. Undo clears it, so the
        /// same edit made again after an undo is recorded; Redo leaves it unchanged.
        /// </summary>
        private ICommandRedoUndo _Currentcommand = null;

        /// <summary>
        /// Raised with a null sender and null arguments after Undo, Redo, Clear and each recorded
        /// command, but not when an Insert call returns early; handlers can then read
        /// IsUndoPossible and IsRedoPossible.
        /// </summary>
        public event EventHandler EnableDisableUndoRedoFeature;
        #endregion

        #region Methods

        #region IUnDoRedo Members

        /// <summary>
        /// Runs up to levels steps. Zero or a negative count runs none, and steps beyond what the
        /// stack holds do nothing. A stack holding only null entries counts as empty.
        /// </summary>
        public void Redo(int levels)
        {
            for (int i = 1; i <= levels; i++)
            {
                if (_Redocommands.Any(x => x != null))
                {
                    ICommandRedoUndo cmd = _Redocommands.Pop();
                    cmd.Execute(null);

                    _Undocommands.Push(cmd);
                }
            }
            // The steps restore assays through the load, which leaves the total time beside the
            // new-assay button behind, so it is computed for the list as it now is.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        /// <summary>
        /// Mirror of Redo. Each step takes the newest recorded command, so Undo(2) reverses the
        /// last two edits newest first. The redo stack then holds them so that Redo(2) replays them
        /// oldest first.
        /// </summary>
        public void Undo(int levels)
        {
            for (int i = 1; i <= levels; i++)
            {
                if (_Undocommands.Any(x => x != null))
                {
                    ICommandRedoUndo Cmd = _Undocommands.Pop();
                    Cmd.UnExecute(null);
                    _Redocommands.Push(Cmd);
                    _Currentcommand = null;
                }
            }
            // The total time beside the new-assay button is computed for the list as it now is.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        /// <summary>
        /// Empties both stacks when a project is made or opened, so no step of another project is
        /// undone or redone on it.
        /// </summary>
        public void Clear()
        {
            _Undocommands.Clear();
            _Redocommands.Clear();
            _Currentcommand = null;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        #region Sample Methods

        #region Add Sample

        /// <summary>
        /// The command is built before the checks and dropped if unused. Here == compares the two
        /// SampleSize references unless that type defines its own ==, so the record is skipped only
        /// when the same object is passed twice. There is no comparison with _Currentcommand, so
        /// repeated edits are all recorded.
        /// </summary>
        public void InsertInUnDoRedoForChangeSampleInCollection(PropertyClasses.Project.ProjectContainer project, string property, SampleSize value, Assay assay, SampleSize oldvalue, int index)
        {
            ICommandRedoUndo cmds = new ChangeSampleInCollectionCommand(project, property, value, assay, index, oldvalue);

            if (oldvalue == value)
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        /// <summary>
        /// List&lt;Assay&gt; has no == of its own, so this skips only when both arguments are the
        /// same list object; two separate lists with equal contents are still recorded.
        /// </summary>
        public void InsertInUnDoRedoForChangeTwoAssayInCollection(PropertyClasses.Project.ProjectContainer project, string property, List<Assay> value, string valueType, List<Assay> oldvalue, int index)
        {
            ICommandRedoUndo cmds = new ChangeTwoAssayInCollectionCommand(project, property, value, valueType, index, oldvalue);

            if (oldvalue == value)
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        /// <summary>
        /// Same pattern for a single assay. A null old assay is still recorded here, unlike in the
        /// value and list methods below, which return on a null old value.
        /// </summary>
        public void InsertInUnDoRedoForChangeAssayInCollection(PropertyClasses.Project.ProjectContainer project, string property, Assay value, string valueType, Assay oldvalue, int index)
        {
            ICommandRedoUndo cmds = new ChangeAssayInCollectionCommand(project, property, value, valueType, index, oldvalue);

            if (oldvalue == value)
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        #endregion

        #region Change Value

        /// <summary>
        /// String == compares text, so a null old value or unchanged text is not recorded. If the
        /// last recorded command returns three values matching the assay name, property and new
        /// value, the call is dropped. For example, with last recorded ["A1", "Volume", "30"], a
        /// new call for A1, Volume, "30" pushes nothing, so one undo still goes back to the first
        /// command's old value.
        /// </summary>
        public void InsertInUnDoRedoForChangeValue(PropertyClasses.Project.ProjectContainer project, Assay assay, string property, string value, string valueType, string oldvalue)
        {
            ICommandRedoUndo cmds = new ChangeValueCommand(project, assay, property, value, valueType, oldvalue);

            if (oldvalue == null)
                return;
            if (oldvalue == value)
            {
                return;
            }
            if (_Currentcommand != null && _Currentcommand.GetValues(null) != null)
            {
                if (assay != null)
                {
                    if ((_Currentcommand != null && _Currentcommand.GetValues(null).Count == 3) && (((assay != null) && (_Currentcommand.GetValues(null)[0] == assay.Name)) && ((_Currentcommand.GetValues(null)[1] == property) && (_Currentcommand.GetValues(null)[2] == value))))
                    {
                        return;
                    }
                }
                else
                {
                    // With no assay, only the property and the value are compared, so the last
                    // command's assay name plays no part in the match.
                    if ((_Currentcommand != null && _Currentcommand.GetValues(null).Count == 3) && (((_Currentcommand.GetValues(null)[1] == property) && (_Currentcommand.GetValues(null)[2] == value))))
                    {
                        return;
                    }
                }
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        /// <summary>
        /// With a null assay the merge check fails, so each such call is recorded.
        /// ChangeValueInSecondaryCommand.GetValues returns the name, property and new value in the
        /// order compared here.
        /// </summary>
        public void InsertInUnDoRedoForChangeValueInSecondary(PropertyClasses.Project.ProjectContainer project, Assay assay, string property, string value, string valueType, string oldvalue)
        {
            ICommandRedoUndo cmds = new ChangeValueInSecondaryCommand (project, assay, property, value, valueType, oldvalue);

            if (oldvalue == null)
                return;
            if (oldvalue == value)
            {
                return;
            }
            if (_Currentcommand != null && _Currentcommand.GetValues(null) != null && (_Currentcommand != null && _Currentcommand.GetValues(null).Count == 3) && (((assay != null) && (_Currentcommand.GetValues(null)[0] == assay.Name)) && ((_Currentcommand.GetValues(null)[1] == property) && (_Currentcommand.GetValues(null)[2] == value))))
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        /// <summary>
        /// The last recorded command must return four values, the fourth being the index as text.
        /// So an edit of the same property and value at index 2 merges only with a last entry whose
        /// fourth value is "2".
        /// </summary>
        public void InsertInUnDoRedoForChangeValueInCollection(PropertyClasses.Project.ProjectContainer project, Assay assay, string property, string value, string valueType, string oldvalue, int index)
        {
            ICommandRedoUndo cmds = new ChangeValueInCollectionCommand(project, assay, property, value, valueType, oldvalue, index);

            if (oldvalue == null)
                return;
            if (oldvalue == value)
            {
                return;
            }
            if (_Currentcommand != null && _Currentcommand.GetValues(null) != null && (_Currentcommand != null && _Currentcommand.GetValues(null).Count == 4) && (((assay != null) && (_Currentcommand.GetValues(null)[0] == assay.Name)) && ((_Currentcommand.GetValues(null)[1] == property) && (_Currentcommand.GetValues(null)[2] == value) && (_Currentcommand.GetValues(null)[3] == index.ToString()))))
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }
        #endregion

        #region Change Electrode

        /// <summary>
        /// The electrode, affinity and auto-value methods share one shape: return on a null old
        /// list, return when both arguments are the same list object, and otherwise record with no
        /// merge against _Currentcommand.
        /// </summary>
        public void InsertInUnDoRedoForChangeElectrodeValue(PropertyClasses.Project.ProjectContainer project, Assay assay, string property, List<int[]> value, string valueType, List<int[]> oldvalue)
        {
            ICommandRedoUndo cmds = new ChangeElectrodeValueCommand(project, assay, property, value, valueType, oldvalue);

            if (oldvalue == null)
            {
                return;
            }
            if (oldvalue == value)
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        /// <summary>
        /// The secondary electrode variant records a ChangeDissElectrodeValueSecondaryCommand under
        /// the same rules.
        /// </summary>
        public void InsertInUnDoRedoForChangeDissElectrodeSecondaryValue(PropertyClasses.Project.ProjectContainer project, Assay assay, string property, List<int[]> value, string valueType, List<int[]> oldvalue)
        {
            ICommandRedoUndo cmds = new ChangeDissElectrodeValueSecondaryCommand(project, assay, property, value, valueType, oldvalue);

            if (oldvalue == null)
            {
                return;
            }
            if (oldvalue == value)
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        #endregion Change Electrode

        #region Change Affinity Concentration

        /// <summary>
        /// List&lt;double&gt; is compared by reference as well, so an edit is recorded whenever a
        /// new list is passed, even if its numbers are unchanged.
        /// </summary>
        public void InsertInUnDoRedoForChangeAffinityValue(PropertyClasses.Project.ProjectContainer project, Assay assay, string property, List<double> value, string valueType, List<double> oldvalue)
        {
            ICommandRedoUndo cmds = new ChangeAffinityValueCommand(project, assay, property, value, valueType, oldvalue);

            if (oldvalue == null)
            {
                return;
            }
            if (oldvalue == value)
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        /// <summary>
        /// The secondary affinity variant follows the same rules with a
        /// ChangeAffinitySecondaryValueCommand.
        /// </summary>
        public void InsertInUnDoRedoForChangeAffinitySecondaryValue(PropertyClasses.Project.ProjectContainer project, Assay assay, string property, List<double> value, string valueType, List<double> oldvalue)
        {
            ICommandRedoUndo cmds = new ChangeAffinitySecondaryValueCommand(project, assay, property, value, valueType, oldvalue);

            if (oldvalue == null)
            {
                return;
            }
            if (oldvalue == value)
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        #endregion Change Affinity Concentration

        /// <summary>
        /// List&lt;string&gt; values follow the same reference rule, and the command built first is
        /// discarded on an early return.
        /// </summary>
        public void InsertInUnDoRedoForChangeToAutoValue(PropertyClasses.Project.ProjectContainer project, Assay assay, string property, List<string> value, string valueType, List<string> oldvalue)
        {
            ICommandRedoUndo cmds = new ChangeToAutoValueCommand (project, assay, property, value, valueType, oldvalue);

            if (oldvalue == null)
            {
                return;
            }
            if (oldvalue == value)
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }

        /// <summary>
        /// Secondary counterpart of the method above, with the same null and reference checks.
        /// </summary>
        public void InsertInUnDoRedoForChangeToAutoValueSecondary(PropertyClasses.Project.ProjectContainer project, Assay assay, string property, List<string> value, string valueType, List<string> oldvalue)
        {
            ICommandRedoUndo cmds = new ChangeToAutoValueSecondaryCommand (project, assay, property, value, valueType, oldvalue);

            if (oldvalue == null)
            {
                return;
            }
            if (oldvalue == value)
            {
                return;
            }
            _Undocommands.Push(cmds);
            _Redocommands.Clear();
            _Currentcommand = cmds;

            if (EnableDisableUndoRedoFeature != null)
            {
                EnableDisableUndoRedoFeature.Invoke(null, null);
            }
        }


        #endregion Sample Methods

        /// <summary>
        /// True when the undo stack holds at least one entry, null or not.
        /// </summary>
        public bool IsUndoPossible()
        {
            if (_Undocommands.Count != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the redo stack holds at least one entry, null or not.
        /// </summary>
        public bool IsRedoPossible()
        {
            if (_Redocommands.Count != 0)
            {
                return true;
            }

            return false;
        }

        #endregion Methods

        #endregion IUnDoRedo Members

    }
}
