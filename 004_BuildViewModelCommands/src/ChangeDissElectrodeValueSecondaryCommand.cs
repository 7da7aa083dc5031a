/*
 * Sets the list of dissociation electrodes on the secondary kinetic assay of a kinetic sizing
 * assay, and undoes that by setting the earlier list. Execute and UnExecute both call GetValue,
 * with the new list or the old one. GetValue finds the assay again by name and acts only for the
 * property "ElectrodeDiss" on a KineticSizingAssay that has a secondary assay. It stores the list,
 * clears the six electrode slots and fills them from the list's entries. Then it selects the
 * primary assay on its Properties tab, clears IsPrimaryInteraction and gives the primary assay a
 * new time-plot collection holding the same items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Kinetics;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common;

namespace Build.ViewModel.Commands
{
    /// <summary>
    /// Raised to change the value of a property
    /// </summary>
    internal class ChangeDissElectrodeValueSecondaryCommand : ICommandRedoUndo
    {
        #region Properties

        private ProjectContainer _project;
        private Assay _assay;
        /// <summary>
        /// Electrode entries applied by Execute; each entry is an int pair read by GetValue.
        /// </summary>
        private List<int[]> _value;
        /// <summary>
        /// Electrode entries applied by UnExecute.
        /// </summary>
        private List<int[]> _oldvalue;
        private String _property;
        private String _valueType;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public ChangeDissElectrodeValueSecondaryCommand(ProjectContainer project, Assay assay, String property, List<int[]> value, String valueType, List<int[]> oldValue)
        {
            _project = project;
            _assay = assay;
            _value = value;
            _property = property;
            _valueType = valueType;
            _oldvalue = oldValue;
        }

        /// <summary>
        /// Execute the CommandRedoUndo
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(Object parameter)
        {
            GetValue(_value);
        }

        /// <summary>
        /// Undo the CommandRedoUndo
        /// </summary>
        /// <param name="parameter"></param>
        public void UnExecute(Object parameter)
        {
            GetValue(_oldvalue);
        }

        /// <summary>
        /// return a list of object which have changed
        /// </summary>
        public List<String> GetValues(Object parameter)
        {
            // This command gives no list of changed values, so callers get null.
            return null;
        }

        /// <summary>
        /// Change the value
        /// </summary>
        private void GetValue(List<int[]> value)
        {
            if (_assay != null)
            {
                // The assay is looked up again by name and the field keeps the result. If no assay
                // has that name, the field becomes null and every later Execute or UnExecute stops
                // at the null check above.
                _assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);
                // The type test is exact, so a subclass of KineticSizingAssay does not match. The
                // name check makes the First call below find an assay.
                if (_assay != null && _property == "ElectrodeDiss" && _assay.GetType() == typeof(KineticSizingAssay) && _project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name))
                {
                    //search for secondary kinetics assay
                    KineticSizingAssay assaySecondKin = _project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name).SecondaryKineticAssay;
                    // Without a secondary assay nothing changes, not even the selection.
                    if (assaySecondKin != null)
                    {
                        assaySecondKin.ElectrodeNrDiss = value;
                        // All six slots are set back to {0,0} first, so an electrode missing from
                        // the list ends up empty rather than keeping an earlier entry.
                        assaySecondKin.Electrode1Diss = new[] { 0, 0 };
                        assaySecondKin.Electrode2Diss = new[] { 0, 0 };
                        assaySecondKin.Electrode3Diss = new[] { 0, 0 };
                        assaySecondKin.Electrode4Diss = new[] { 0, 0 };
                        assaySecondKin.Electrode5Diss = new[] { 0, 0 };
                        assaySecondKin.Electrode6Diss = new[] { 0, 0 };
                        // Each entry goes to one slot. A first element from 1 to 6 picks the slot;
                        // otherwise a first element of 0 lets the second element pick it. For
                        // example {0,3} fills Electrode3Diss, while {2,5} fills Electrode2Diss
                        // because the first element is checked first. Entries matching none of
                        // these cases are skipped. When two entries pick the same slot, the later
                        // one wins. The slot holds the entry array itself. An entry whose first
                        // element is not 1 to 6 must have at least two elements.
                        foreach (int[] electrodeDiss in assaySecondKin.ElectrodeNrDiss)
                        {
                            if (electrodeDiss[0] == 1)
                            {
                                assaySecondKin.Electrode1Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 2)
                            {
                                assaySecondKin.Electrode2Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 3)
                            {
                                assaySecondKin.Electrode3Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 4)
                            {
                                assaySecondKin.Electrode4Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 5)
                            {
                                assaySecondKin.Electrode5Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 6)
                            {
                                assaySecondKin.Electrode6Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 0 && electrodeDiss[1] == 1)
                            {
                                assaySecondKin.Electrode1Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 0 && electrodeDiss[1] == 2)
                            {
                                assaySecondKin.Electrode2Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 0 && electrodeDiss[1] == 3)
                            {
                                assaySecondKin.Electrode3Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 0 && electrodeDiss[1] == 4)
                            {
                                assaySecondKin.Electrode4Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 0 && electrodeDiss[1] == 5)
                            {
                                assaySecondKin.Electrode5Diss = electrodeDiss;
                            }
                            else if (electrodeDiss[0] == 0 && electrodeDiss[1] == 6)
                            {
                                assaySecondKin.Electrode6Diss = electrodeDiss;
                            }
                        }


                        // Update the assay
                        if (_project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name))
                        {
                            // The primary assay with this name is selected, not the secondary one
                            // whose electrodes changed.
                            _project.SelectedAssay = _project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name); // Update the detail view
                            // The detail view opens on the Properties tab.
                            _project.SelectedAssay.SelectedMainTab = "Properties";
                            // Update the changed value

                            ((KineticSizingAssay)_project.SelectedAssay).IsPrimaryInteraction = false;
                            ((KineticSizingAssay)_project.SelectedAssay).LigantsTimePlotList = new System.Collections.ObjectModel.ObservableCollection<LigandsTimePlot>(((KineticSizingAssay)_project.SelectedAssay).LigantsTimePlotList);
                        }
                    }
                }
            }
        }
    }
}
