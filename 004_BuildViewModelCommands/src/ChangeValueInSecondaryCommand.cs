using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Kinetics;
using PropertyClasses = Build.Common.PropertyClasses;

namespace Build.ViewModel.Commands
{
    /// <summary>
    /// Undoable edit of one property on the secondary kinetic assay of a kinetic sizing assay,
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
        /// happens unless the assay is exactly a KineticSizingAssay (not a subclass) and an assay
        /// with the same name is still in the project.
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
                    var field = assay.GetType().GetProperty(_property, BindingFlags.Public | BindingFlags.Instance);
                    if (null != field && field.CanWrite)
                    {
                        if (_valueType == "string")
                        {
                            field.SetValue(assay, value, null);
                        }
                        else if (_valueType == "double")
                        {
                            field.SetValue(assay, Convert.ToDouble(value), null);
                        }
                        else if (_valueType == "int")
                        {
                            field.SetValue(assay, Convert.ToInt32(value), null);
                        }
                        else if (_valueType == "bool")
                        {
                            // Any text other than "true" in any casing becomes false; a null value
                            // throws here.
                            field.SetValue(assay, value.ToLower() == "true" ? true : false, null);
                        }
                    }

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

        }
        #endregion
    }
}
