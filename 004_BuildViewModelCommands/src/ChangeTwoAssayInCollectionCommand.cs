/*
 * Adds or removes, as one undoable step, a pair of assays: a channel file at the recorded index
 * and its passivation file right behind it. Execute passes the new pair and UnExecute the old pair
 * to GetValue. Depending on the recorded property text and on whether the list is null, GetValue
 * either loads the missing members through the project's load command and moves them into place,
 * or removes them through its delete command. A channel is matched by Key and a passivation by
 * Name. A list that does not hold exactly two assays, a channel first and a passivation second,
 * changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Build.ViewModel.Commands
{
    //========================S ChangeTwoAssayInCollectionCommand S====
    /// <summary>
    /// DeleteAssay or AddAssay for a designer file together with its project file.
    /// </summary>
    class ChangeTwoAssayInCollectionCommand : ICommandRedoUndo
    {
        #region Private fields
        Build.Common.PropertyClasses.Project.ProjectContainer _project;
        List<Build.Common.PropertyClasses.Assay> _value;
        List<Build.Common.PropertyClasses.Assay> _oldvalue;
        string _property;
        string _valueType;
        /// <summary>
        /// Position of the channel in the project's assay collection; the passivation goes at the
        /// next position.
        /// </summary>
        int _index;
        #endregion

        #region Constructor
        public ChangeTwoAssayInCollectionCommand(Build.Common.PropertyClasses.Project.ProjectContainer project, string property, List<Build.Common.PropertyClasses.Assay> value, string valueType, int index, List<Build.Common.PropertyClasses.Assay> oldValue)
        {
            this._project = project;
            this._value = value;
            this._property = property;
            this._valueType = valueType;
            this._index = index;
            this._oldvalue = oldValue;
        }
        #endregion Constructor

        #region ICommandRedoUndo 

        public void Execute(object parameter)
        {
            GetValue(this._value);
        }

        public void UnExecute(object parameter)
        {
            GetValue(this._oldvalue);
        }

        public List<String> GetValues(object parameter)
        {
            return null;
        }
        #endregion ICommandRedoUndo

        #region Private methods
        private void GetValue(List<Build.Common.PropertyClasses.Assay> value)
        {
            // With "DeleteAssay", a null list removes the pair and a non-null list loads it back,
            // so a delete recorded with a null new value is undone by loading the old pair.
            if (this._property == "DeleteAssay" && (value == null))
            {
                // The recorded pair itself is handed to the delete command. Each member is removed
                // only while the project still holds an assay with the channel's key or the
                // passivation's name.
                if (_oldvalue != null && _oldvalue.Count == 2)
                {
                    if(_oldvalue[0].Type == Common.Enums.FileType.ChannelFile && _oldvalue[1].Type == Common.Enums.FileType.PassivationFile)
                    {                        
                        if (this._project.AssayCollection.Any(x => x.Key == _oldvalue[0].Key))
                        {
                            if (MainViewModel.VMProject.CmdDeleteLoadedAssay.CanExecute(_oldvalue[0]))
                                MainViewModel.VMProject.CmdDeleteLoadedAssay.Execute(_oldvalue[0]);
                        }
                        if (this._project.AssayCollection.Any(x => x.Name == _oldvalue[1].Name))
                        {
                            if (MainViewModel.VMProject.CmdDeleteLoadedAssay.CanExecute(_oldvalue[1]))
                                MainViewModel.VMProject.CmdDeleteLoadedAssay.Execute(_oldvalue[1]);
                        }
                    }
                }
            }
            else if (this._property == "DeleteAssay" && (value != null))
            {
                // Here the loaded copies are not written back into the list, as they are in the
                // add branch below.
                if (value.Count == 2)
                {
                    if (value[0].Type == Common.Enums.FileType.ChannelFile && value[1].Type == Common.Enums.FileType.PassivationFile)
                    {

                        // Each member is loaded only when missing; the load appends it, and Move
                        // takes it from the end to its slot. For example, with five assays and
                        // index 2, the channel is appended at position 5 and moved to 2, then the
                        // passivation is appended at 6 and moved to 3.
                        if (this._project.AssayCollection.All(x => x.Key != value[0].Key))
                        {
                            MainViewModel.VMProject.CmdLoadAssay.Execute(value[0]);
                            this._project.AssayCollection.Move(this._project.AssayCollection.Count - 1, this._index);
                        }
                        if (this._project.AssayCollection.All(x => x.Name != value[1].Name))
                        {
                            MainViewModel.VMProject.CmdLoadAssay.Execute(value[1]);
                            this._project.AssayCollection.Move(this._project.AssayCollection.Count - 1, this._index+1);
                        }
                    }
                }
            }            
            else if (this._property == "AddAssay" && (value != null))
            {
                if (value.Count == 2)
                {
                    if (value[0].Type == Common.Enums.FileType.ChannelFile && value[1].Type == Common.Enums.FileType.PassivationFile)
                    {
                        // The load gives the channel a new key and may name the passivation anew,
                        // so undo removes the pair put back here.
                        if (this._project.AssayCollection.All(x => x.Key != value[0].Key))
                        {
                            MainViewModel.VMProject.CmdLoadAssay.Execute(value[0]);
                            this._project.AssayCollection.Move(this._project.AssayCollection.Count - 1, this._index);
                            // When called from Execute, value is the _value list itself, so the
                            // reloaded instances replace the recorded ones there, and the removal
                            // branch below then searches by their new key and name.
                            value[0] = this._project.AssayCollection[this._index];
                        }
                        if (this._project.AssayCollection.All(x => x.Name != value[1].Name))
                        {
                            MainViewModel.VMProject.CmdLoadAssay.Execute(value[1]);
                            this._project.AssayCollection.Move(this._project.AssayCollection.Count - 1, this._index + 1);
                            value[1] = this._project.AssayCollection[this._index + 1];
                        }
                    }
                }
            }
            else if (this._property == "AddAssay" && value == null)
            {
                // This runs when the list passed in is null, as when an add is undone with a null
                // old pair. The pair is found through _value, whose entries Execute replaced with
                // the loaded copies whenever it loaded them.
                if ((_value != null) && _value.Count == 2)
                {
                    if (_value[0].Type == Common.Enums.FileType.ChannelFile && _value[1].Type == Common.Enums.FileType.PassivationFile)
                    {
                        // The project's own channel of that key and passivation of that name are
                        // removed: after an undo or redo they are copies loaded again, not the
                        // recorded ones.
                        Common.PropertyClasses.Assay channel = this._project.AssayCollection.FirstOrDefault(x => x.Key == _value[0].Key);
                        if (channel != null)
                        {
                            if (MainViewModel.VMProject.CmdDeleteLoadedAssay.CanExecute(channel))
                                MainViewModel.VMProject.CmdDeleteLoadedAssay.Execute(channel);
                        }
                        Common.PropertyClasses.Assay passivation = this._project.AssayCollection.FirstOrDefault(x => x.Name == _value[1].Name);
                        if (passivation != null)
                        {
                            if (MainViewModel.VMProject.CmdDeleteLoadedAssay.CanExecute(passivation))
                                MainViewModel.VMProject.CmdDeleteLoadedAssay.Execute(passivation);
                        }
                    }
                }
            }
        }
        #endregion Private methods
    }
    // EndOf-- ChangeTwoAssayInCollectionCommand S========
}
