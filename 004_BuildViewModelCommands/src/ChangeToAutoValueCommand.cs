/*
 * Applies or restores a recorded set of automatic-value settings on a kinetic sizing or titration
 * assay as an undoable step. Execute hands the new list to GetValue and UnExecute hands it the old
 * one, so both directions run the same code. GetValue finds the project's assay of the recorded
 * name again and writes the list's strings onto it by position. It then runs the matching update
 * command to rebuild the plot and autosampler data, and selects the assay on its Properties tab.
 * An assay of any other type is only selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.KineticSizing;

namespace Build.ViewModel.Commands
{
    //========================S ChangeToAutoValueCommand S====
    /// <summary>
    /// Sets the auto values of a kinetic sizing or titration assay.
    /// </summary>
    class ChangeToAutoValueCommand : ICommandRedoUndo
    {
        #region Private fields
        Build.Common.PropertyClasses.Project.ProjectContainer _project;
        Build.Common.PropertyClasses.Assay _assay;
        /// <summary>
        /// Positional strings: entry 0 is the auto flag, and the order of the rest depends on the
        /// assay type, as read in GetValue.
        /// </summary>
        List<string> _value;
        List<string> _oldvalue;
        string _property;
        string _valueType;
        #endregion

        #region Constructor
        public ChangeToAutoValueCommand(Build.Common.PropertyClasses.Project.ProjectContainer project, Build.Common.PropertyClasses.Assay assay, string property, List<string> value, string valueType, List<string> oldValue)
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
                // The stored reference is swapped for the project's assay of the same name, so a
                // step replayed after that assay was reloaded edits the instance the project now
                // holds. When no assay has that name nothing is changed, not even the selection.
                _assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);
                if (_assay != null)
                {
                    if (_assay.GetType() == typeof(KineticSizingAssay))
                    {
                        KineticSizingAssay assay = null;
                        if (this._project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name))
                            assay = this._project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name);
                        if (assay != null)
                        {
                            var list = assay;
                            if (list != null)
                            {
                                // When every entry is filled, all eight kinetic fields are set in
                                // this order: auto flag, Chigh, manual volume, association time,
                                // dissociation volume, dissociation time, concentration count,
                                // concentration factor. If any entry is null or empty, only the
                                // first four are set, and entries 0 to 3 must still exist.
                                if (value.All(x => !string.IsNullOrEmpty(x)))
                                {
                                    // Case is ignored: "True" or "TRUE" give true, and any other
                                    // text gives false.
                                    list.IsAuto = value[0].ToLower() == "true";
                                    list.Chigh = value[1];
                                    list.ManualVolumeWithoutDeadVolume = value[2];
                                    list.TimeAssociation = value[3];
                                    list.DissociationVolume = value[4];
                                    list.TimeDissociation = value[5];
                                    list.ConcNumber = value[6];
                                    list.ConcFactor = value[7];
                                }
                                else
                                {
                                    list.IsAuto = value[0].ToLower() == "true";
                                    list.Chigh = value[1];
                                    list.ManualVolumeWithoutDeadVolume = value[2];
                                    list.TimeAssociation = value[3];
                                }
                                // The assay is put on its primary interaction before the kinetics
                                // plot and autosampler data are rebuilt from the new values.
                                list.IsPrimaryInteraction = true;                                
                                MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerKinetics.Execute(list);
                            }
                        }
                    }
                    else if (_assay.GetType() == typeof(TitrationAssay))
                    {

                        TitrationAssay assay = null;
                        if (this._project.TitrationAssayCollection.Any(x => x.Name == _assay.Name))
                            assay = this._project.TitrationAssayCollection.First(x => x.Name == _assay.Name);
                        if (assay != null)
                        {
                            var list = assay;
                            if (list != null)
                            {
                                list.IsAuto = value[0].ToLower() == "true";
                                list.Chigh = value[1];
                                list.ConcNumber = value[2];
                                list.ConcFactor = value[3];
                                list.IncubationTime = Convert.ToDouble(value[4]);
                                MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerTitration.Execute(list);
                            }
                        }
                    }                 
                    _project.SelectedAssay = _assay;
                    _project.SelectedAssay.SelectedMainTab = "Properties";
                }
            }
        }
        #endregion Private methods
    }
    // EndOf-- ChangeToAutoValueCommand S========
}
