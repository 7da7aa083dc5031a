/*
 * Applies or restores a recorded set of automatic-value settings on the secondary kinetic assay
 * held by a kinetic sizing assay, as an undoable step. Execute passes the new list and UnExecute
 * the old one to the same GetValue. GetValue looks the assay up again by name, writes eight
 * positional strings onto the secondary assay and rebuilds its plot and autosampler data. It then
 * selects the kinetic sizing assay on its Properties tab with its primary interaction flag
 * cleared. An assay of any other type is left untouched and unselected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Kinetics;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Size;

namespace Build.ViewModel.Commands
{
    //========================S ChangeToAutoValueSecondaryCommand S====
    /// <summary>
    /// Sets the auto values of a secondary kinetic assay.
    /// </summary>
    class ChangeToAutoValueSecondaryCommand : ICommandRedoUndo
    {
        #region Private fields
        Build.Common.PropertyClasses.Project.ProjectContainer _project;
        Build.Common.PropertyClasses.Assay _assay;
        List<string> _value;
        List<string> _oldvalue;
        string _property;
        string _valueType;
        #endregion

        #region Constructor
        public ChangeToAutoValueSecondaryCommand(Build.Common.PropertyClasses.Project.ProjectContainer project, Build.Common.PropertyClasses.Assay assay, string property, List<string> value, string valueType, List<string> oldValue)
        {
            this._project = project;
            this._assay = assay;
            this._value = value;
            this._property = property;            
            this._valueType = valueType;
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
        private void GetValue(List<string> value)
        {
            if (_assay != null)
            {
                // The stored reference is replaced by the project's assay of the same name, so a
                // replay after a reload acts on the current instance. With no match the method
                // does nothing.
                _assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);
                if (_assay != null)
                {
                    if (_assay.GetType() == typeof(KineticSizingAssay))
                    {
                        if (this._project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name))
                        {
                            var kineticSizingAssay = this._project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name);
                            if (kineticSizingAssay != null)
                            {
                                // The settings go to this nested secondary assay, not to the
                                // kinetic sizing assay itself. When it is null, nothing is changed
                                // or selected.
                                var list = kineticSizingAssay.SecondaryKineticAssay;
                                if (list != null)
                                {
                                    // There is no shorter form here: entries 0 to 7 must all be
                                    // present, in the order auto flag, Chigh, manual volume,
                                    // association time, dissociation volume, dissociation time,
                                    // concentration count, concentration factor.
                                    list.IsAuto = value[0].ToLower() == "true";
                                    list.Chigh = value[1];
                                    list.ManualVolumeWithoutDeadVolume = value[2];
                                    list.TimeAssociation = value[3];
                                    list.DissociationVolume = value[4];
                                    list.TimeDissociation = value[5];
                                    list.ConcNumber = value[6];
                                    list.ConcFactor = value[7];
                                    MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerKinetics.Execute(list);
                                    if (this._project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name))
                                    {
                                        // Selection goes to the kinetic sizing assay that holds
                                        // the secondary one; its Properties tab is opened and its
                                        // primary interaction flag is cleared.
                                        _project.SelectedAssay = this._project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name);
                                        _project.SelectedAssay.SelectedMainTab = "Properties";
                                        ((KineticSizingAssay)_project.SelectedAssay).IsPrimaryInteraction = false;
                                        // The ligand time plot list is replaced by a new
                                        // collection holding the same items in the same order, so
                                        // the property gets a new instance.
                                        list.LigantsTimePlotList = new ObservableCollection<LigandsTimePlot>(list.LigantsTimePlotList);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion Private methods
    }
    // EndOf-- ChangeToAutoValueSecondaryCommand S========
}
