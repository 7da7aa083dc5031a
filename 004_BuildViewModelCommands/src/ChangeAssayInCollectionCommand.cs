using System;
using System.Collections.Generic;
using System.Linq;

namespace Build.ViewModel.Commands
{
    //========================S ChangeAssayInCollectionCommand S====
    /// <summary>
    /// DeleteAssay or AddAssay.
    /// </summary>
    class ChangeAssayInCollectionCommand : ICommandRedoUndo
    {
        #region Private fields
        Build.Common.PropertyClasses.Project.ProjectContainer _project;
        /// <summary>
        /// An assay with FileType.ChannelFile is identified by Key, any other by Name, both when
        /// checking for presence and when deleting.
        /// </summary>
        Build.Common.PropertyClasses.Assay _value;
        Build.Common.PropertyClasses.Assay _oldvalue;
        string _property;
        string _valueType;
        int _index;
        #endregion

        #region Constructor
        public ChangeAssayInCollectionCommand(Build.Common.PropertyClasses.Project.ProjectContainer project, string property, Build.Common.PropertyClasses.Assay value, string valueType, int index, Build.Common.PropertyClasses.Assay oldValue)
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
        /// <summary>
        /// DeleteAssay with null, or AddAssay with null, removes the assay; a non-null value loads
        /// it. Every path checks for presence first, so repeating a step has no effect.
        /// </summary>
        private void GetValue(Build.Common.PropertyClasses.Assay value)
        {
            if (this._property == "DeleteAssay" && (value == null))
            {
                if (this._oldvalue.Type != Common.Enums.FileType.ChannelFile)
                {
                    // The project's own assay of that name is removed: after an undo or redo it is a
                    // copy loaded again, not the recorded one.
                    Common.PropertyClasses.Assay current = this._project.AssayCollection.FirstOrDefault(x => x.Name == _oldvalue.Name);
                    if (current != null)
                    {
                        if (MainViewModel.VMProject.CmdDeleteLoadedAssay.CanExecute(current))
                            MainViewModel.VMProject.CmdDeleteLoadedAssay.Execute(current);
                    }
                }
                else
                {
                    // The project's own assay of that key is removed: after an undo or redo it is a
                    // copy loaded again, not the recorded one.
                    Common.PropertyClasses.Assay current = this._project.AssayCollection.FirstOrDefault(x => x.Key == _oldvalue.Key);
                    if (current != null)
                    {
                        if (MainViewModel.VMProject.CmdDeleteLoadedAssay.CanExecute(current))
                            MainViewModel.VMProject.CmdDeleteLoadedAssay.Execute(current);
                    }
                }
            }
            else if (this._property == "DeleteAssay" && (value != null))
            {
                if (value.Type != Common.Enums.FileType.ChannelFile)
                {
                    if (this._project.AssayCollection.All(x => x.Name != value.Name))
                    {
                        MainViewModel.VMProject.CmdLoadAssay.Execute(value);
                        // The load appends at the end, so the assay is moved back to _index. With
                        // five items and _index 1, it moves from 4 to 1; _index must be below
                        // Count.
                        this._project.AssayCollection.Move(this._project.AssayCollection.Count - 1, this._index);
                        // The load may have named it anew, so redo removes the assay put back here.
                        this._oldvalue = this._project.AssayCollection[this._index];
                    }
                }
                else
                {
                    if (this._project.AssayCollection.All(x => x.Key != value.Key))
                    {
                        MainViewModel.VMProject.CmdLoadAssay.Execute(value);
                        this._project.AssayCollection.Move(this._project.AssayCollection.Count - 1, this._index);
                        // The load gives a channel a new key, so redo removes the channel put back here.
                        this._oldvalue = this._project.AssayCollection[this._index];
                    }
                }
            }
            else if (this._property == "AddAssay" && (value != null))
            {
                if (value.Type != Common.Enums.FileType.ChannelFile)
                {
                    if (this._project.AssayCollection.All(x => x.Name != value.Name))
                    {
                        MainViewModel.VMProject.CmdLoadAssay.Execute(value);
                        this._project.AssayCollection.Move(this._project.AssayCollection.Count - 1, this._index);
                        // The load may have named it anew, so undo removes the assay put back here.
                        this._value = this._project.AssayCollection[this._index];
                    }
                }
                else
                {
                    if (this._project.AssayCollection.All(x => x.Key != value.Key))
                    {
                        MainViewModel.VMProject.CmdLoadAssay.Execute(value);
                        this._project.AssayCollection.Move(this._project.AssayCollection.Count - 1, this._index);
                        // The load gives a channel a new key, so undo removes the channel put back here.
                        this._value = this._project.AssayCollection[this._index];
                    }
                }
            }
            else if (this._property == "AddAssay" && value == null)
            {
                // The assay to remove is read from _value, the one this step added.
                if (_value.Type != Common.Enums.FileType.ChannelFile)
                {
                    // The project's own assay of that name is removed: after an undo or redo it is a
                    // copy loaded again, not the recorded one.
                    Common.PropertyClasses.Assay current = this._project.AssayCollection.FirstOrDefault(x => x.Name == _value.Name);
                    if (current != null)
                    {
                        if (MainViewModel.VMProject.CmdDeleteLoadedAssay.CanExecute(current))
                            MainViewModel.VMProject.CmdDeleteLoadedAssay.Execute(current);
                    }
                }
                else
                {
                    // The project's own assay of that key is removed: after an undo or redo it is a
                    // copy loaded again, not the recorded one.
                    Common.PropertyClasses.Assay current = this._project.AssayCollection.FirstOrDefault(x => x.Key == _value.Key);
                    if (current != null)
                    {
                        if (MainViewModel.VMProject.CmdDeleteLoadedAssay.CanExecute(current))
                            MainViewModel.VMProject.CmdDeleteLoadedAssay.Execute(current);
                    }
                }
            }
        }
        #endregion Private methods
    }   
}
