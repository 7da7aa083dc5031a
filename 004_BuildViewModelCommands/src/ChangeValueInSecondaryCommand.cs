using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Kinetics;
using PropertyClasses = Build.Common.PropertyClasses;

namespace Build.ViewModel.Commands
{
    /// <summary>
    /// Undoable edit of one property on the secondary kinetic assay of a kinetic sizing or kinetics assay,
    /// addressed by property name and applied through reflection.
    /// </summary>
    class ChangeValueInSecondaryCommand : ICommandRedoUndo
    {
        #region Members

        private PropertyClasses.Project.ProjectContainer _project;
        private PropertyClasses.Assay _assay;
        private string _value;
        private string _oldvalue;
        private string _property;
        private string _valueType;

        #endregion

        #region Constructor

        /// <summary>
        /// Values travel as strings and are parsed on apply according to valueType, which must be
        /// "string", "double", "int" or "bool"; any other type name makes apply skip the property
        /// write.
        /// </summary>
        public ChangeValueInSecondaryCommand(PropertyClasses.Project.ProjectContainer project, PropertyClasses.Assay assay, string property, string value, string valueType, string oldValue)
        {
            _project = project;
            _assay = assay;
            _value = value;
            _property = property;
            _valueType = valueType;
            _oldvalue = oldValue;
        }

        #endregion

        #region Methods

        public void Execute(object parameter)
        {
            GetValue(_value);
        }

        public void UnExecute(object parameter)
        {
            GetValue(_oldvalue);
        }

        /// <summary>
        /// The triple of assay name, property and new value is what UnDoRedo compares to drop a
        /// repeated edit; a null assay gives a null name.
        /// </summary>
        public List<string> GetValues(object parameter)
        {
            return new List<string>() { _assay?.Name, _property, _value };
        }

        /// <summary>
        /// Shared by Execute and UnExecute, which differ only in the string they pass. Nothing
        /// happens unless the assay is exactly a KineticSizingAssay or KineticAssay (not a
        /// subclass) and an assay with the same name is still in the project.
        /// </summary>
        private void GetValue(string value)
        {

            if (_assay != null && _assay.GetType() == typeof(PropertyClasses.Project.KineticSizing.KineticSizingAssay) && _project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name))
            {
                // The secondary assay is looked up again by name on each apply, so the edit lands
                // on whichever assay holds that name now, not on the instance captured at
                // construction.
                var assay = _project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name).SecondaryKineticAssay;
                if (assay != null)
                {
                    // An unknown or read-only property name skips only the write; the plot refresh
                    // and reselection below still run.
                    SetProperty(assay, value);

                    // ConcNumber mirrors ConcentrationSpacing as text and has to be refreshed by
                    // hand whenever the spacing is set through reflection.
                    if (_property == "ConcentrationSpacing")
                    {
                        assay.ConcNumber = assay.ConcentrationSpacing.ToString();
                    }

                    MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerKinetics.Execute(assay);

                    if (_project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name))
                    {
                        // Selects the owning assay and switches to the secondary interaction on
                        // the Properties tab, so the user sees the value that was just undone or
                        // redone.
                        _project.SelectedAssay = _project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name);
                        _project.SelectedAssay.SelectedMainTab = "Properties";
                        ((KineticSizingAssay)_project.SelectedAssay).IsPrimaryInteraction = false;

                        // Replacing the list with a copy of itself raises a change notification
                        // for the whole collection, which makes bound plots redraw.
                        assay.LigantsTimePlotList = new System.Collections.ObjectModel.ObservableCollection<LigandsTimePlot>(assay.LigantsTimePlotList);
                    }
                }

            }
            else if (_assay != null && _assay.GetType() == typeof(KineticAssay) && _project.KineticAssayCollection.Any(x => x.Name == _assay.Name))
            {
                // The kinetics assay keeps its secondary interaction as the kinetic sizing assay
                // does; its plots and vials are made again as the kinetics page makes them.
                var kineticAssay = _project.KineticAssayCollection.First(x => x.Name == _assay.Name);
                if (kineticAssay.SecondaryKineticAssay != null)
                {
                    SetProperty(kineticAssay.SecondaryKineticAssay, value);
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(kineticAssay.SecondaryKineticAssay);
                    MainViewModel.VMProject.CmdFillVialsKinetic.Execute(kineticAssay);

                    _project.SelectedAssay = kineticAssay;
                    _project.SelectedAssay.SelectedMainTab = "Properties";
                    kineticAssay.IsPrimaryInteraction = false;
                }
            }

        }

        /// <summary>
        /// Sets the property named _property on the secondary assay; a name with a dot names a
        /// property of a part of it, as the page binds it (AssayConcentrationParameters.ConcentrationsCount).
        /// </summary>
        private void SetProperty(object assay, string value)
        {
            object owner = _property.Contains(".") ? assay.GetType().GetProperty(_property.Split('.')[0])?.GetValue(assay, null) : assay;
            var field = owner?.GetType().GetProperty(_property.Split('.').Last(), BindingFlags.Public | BindingFlags.Instance);
            if (null != field && field.CanWrite)
            {
                if (_valueType == "string")
                {
                    field.SetValue(owner, value, null);
                }
                else if (_valueType == "double")
                {
                    field.SetValue(owner, Convert.ToDouble(value), null);
                }
                else if (_valueType == "int")
                {
                    field.SetValue(owner, Convert.ToInt32(value), null);
                }
                else if (_valueType == "bool")
                {
                    // Any text other than "true" in any casing becomes false; a null value
                    // throws here.
                    field.SetValue(owner, value.ToLower() == "true" ? true : false, null);
                }
            }
        }
        #endregion
    }
}
