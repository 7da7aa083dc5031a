/*
 * Applies or restores an assay's electrode assignments as an undoable step. Execute passes the new
 * list of int[] entries and UnExecute the old one to one routine. That routine finds the assay
 * again by name and stores the list in the group chosen by _property: the base electrodes, the
 * sizing electrodes of temperature, kinetic sizing or titration assays, or the dissociation
 * electrodes of kinetic sizing assays. It clears that group's six numbered slots and refills them
 * from the list. It then selects the assay on its Properties tab and, in some kinetic sizing
 * cases, sets IsPrimaryInteraction.
 */
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using System.Collections.Generic;
using System.Linq;

namespace Build.ViewModel.Commands
{
    /// <summary>
    /// Holds both lists for the life of the command, so Execute and UnExecute can run any number of
    /// times in turn, each rebuilding the group from scratch.
    /// </summary>
    class ChangeElectrodeValueCommand : ICommandRedoUndo
    {
        private ProjectContainer _project;
        /// <summary>
        /// Starts as the assay passed in and is replaced on each run by the project's assay with
        /// the same name. If none exists it becomes null, and every later Execute or UnExecute does
        /// nothing.
        /// </summary>
        private Assay _assay;
        /// <summary>
        /// Entries written by Execute. Each int[] names its slot by its first element, or by its
        /// second when the first is 0, as traced in GetValue.
        /// </summary>
        private List<int[]> _value;
        /// <summary>
        /// Entries written back by UnExecute under the same slot rule, so undo rebuilds every slot
        /// from this list rather than reverting single slots.
        /// </summary>
        private List<int[]> _oldvalue;
        /// <summary>
        /// Selects the group: "Electrode", "ElectrodeSizing" or "ElectrodeDiss". Any other text
        /// changes no electrode but still moves the selection.
        /// </summary>
        private string _property;
        private string _valueType;

        /// <summary>
        /// Stores the arguments only. No lookup or indexing happens until Execute or UnExecute
        /// runs, so a short entry or a missing name surfaces then.
        /// </summary>
        public ChangeElectrodeValueCommand(ProjectContainer project, Assay assay, string property, List<int[]> value, string valueType, List<int[]> oldValue)
        {
            _project = project;
            _assay = assay;
            _value = value;
            _property = property;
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

        public List<string> GetValues(object parameter)
        {
            return null;
        }

        /// <summary>
        /// Every group follows the same steps: store the list, reset all six slots to {0,0}, then
        /// walk the list and fill the slot each entry names. Because slots are reset first, a slot
        /// absent from the list ends as {0,0} instead of keeping its previous entry. For example,
        /// undoing from a three-entry list back to a two-entry list empties the third slot.
        /// </summary>
        private void GetValue(List<int[]> value)
        {
            if (_assay != null)
            {
                // Lookup is by name, so the edit reaches the object the project currently holds
                // under that name rather than the instance captured when the command was built.
                _assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);

                // When no assay has that name, nothing changes, not even the selection.
                if (_assay != null)
                {
                    // This is the base group on Assay itself, so it applies to every assay type
                    // without a cast.
                    if (_property == "Electrode")
                    {
                        // The list is stored first, and the loop reads it back through ElectrodeNr
                        // rather than from value.
                        _assay.ElectrodeNr = value;
                        // Each slot gets its own fresh {0,0} array. With an empty list the loop
                        // below never runs, and all six slots end in this state.
                        _assay.Electrode1 = new int[]{0,0};
                        _assay.Electrode2 = new int[] { 0, 0 };
                        _assay.Electrode3 = new int[] { 0, 0 };
                        _assay.Electrode4 = new int[] { 0, 0 };
                        _assay.Electrode5 = new int[] { 0, 0 };
                        _assay.Electrode6 = new int[] { 0, 0 };
                        
                        // A later entry naming the same slot overwrites an earlier one. For
                        // example, [{2,5},{0,4},{2,1}] gives Electrode2 = {2,1}, because {2,5} is
                        // replaced by the last entry, and Electrode4 = {0,4}; the other four slots
                        // stay {0,0}.
                        foreach (int[] n in _assay.ElectrodeNr)
                        {
                                // The first element takes priority: {1,3} fills Electrode1, and
                                // its second element is never read. An entry needs at least one
                                // element, and two when the first is 0, or indexing throws
                                // IndexOutOfRangeException.
                                if (n[0] == 1)
                                {
                                    _assay.Electrode1 = n;
                                }
                                else if (n[0] == 2)
                                {
                                    _assay.Electrode2 = n;
                                }
                                else if (n[0] == 3)
                                {
                                    _assay.Electrode3 = n;
                                }
                                else if (n[0] == 4)
                                {
                                    _assay.Electrode4 = n;
                                }
                                else if (n[0] == 5)
                                {
                                    _assay.Electrode5 = n;
                                }
                                else if (n[0] == 6)
                                {
                                    _assay.Electrode6 = n;
                                }
                                else if (n[0] == 0 && n[1] == 1)
                                {
                                    // In the zero-first form, {0,3} fills Electrode3. Entries
                                    // matching neither form, such as {0,0}, {7,1} or {-1,2}, are
                                    // skipped.
                                    _assay.Electrode1 = n;
                                }
                                else if (n[0] == 0 && n[1] == 2)
                                {
                                    _assay.Electrode2 = n;
                                }
                                else if (n[0] == 0 && n[1] == 3)
                                {
                                    _assay.Electrode3 = n;
                                }
                                else if (n[0] == 0 && n[1] == 4)
                                {
                                    _assay.Electrode4 = n;
                                }
                                else if (n[0] == 0 && n[1] == 5)
                                {
                                    _assay.Electrode5 = n;
                                }
                                else if (n[0] == 0 && n[1] == 6)
                                {
                                    // This is slot 6 in the zero-first form; a second element
                                    // above 6 reaches no branch.
                                    _assay.Electrode6 = n;
                                }
                        }

                    }
                    else if (_property == "ElectrodeSizing")
                    {
                        // This is an exact type test. Temperature assays keep these slots under
                        // names ending in Sizing, while the kinetic sizing and titration branches
                        // use names ending in Size. Any other type leaves every sizing slot
                        // unchanged.
                        if (_assay.GetType() == typeof(TemperatureAssay))
                        {
                            ((TemperatureAssay)_assay).ElectrodeNrSizing = value;
                            ((TemperatureAssay)_assay).Electrode1Sizing = new int[]{0,0};
                            ((TemperatureAssay)_assay).Electrode2Sizing = new int[] { 0, 0 };
                            ((TemperatureAssay)_assay).Electrode3Sizing = new int[] { 0, 0 };
                            ((TemperatureAssay)_assay).Electrode4Sizing = new int[] { 0, 0 };
                            ((TemperatureAssay)_assay).Electrode5Sizing = new int[] { 0, 0 };
                            ((TemperatureAssay)_assay).Electrode6Sizing = new int[] { 0, 0 };
                            
                            // Same slot rule as the base group: first element 1 to 6, otherwise
                            // second element 1 to 6 when the first is 0, with the last match
                            // winning.
                            foreach (int[] n in ((TemperatureAssay)_assay).ElectrodeNrSizing)
                            {
                                // For example, [{0,2},{3,0}] puts {0,2} in Electrode2Sizing by its
                                // second element and {3,0} in Electrode3Sizing by its first. The
                                // other four Sizing slots stay {0,0}.
                                if (n[0] == 1)
                                {
                                    ((TemperatureAssay)_assay).Electrode1Sizing = n;
                                }
                                else if (n[0] == 2)
                                {
                                    ((TemperatureAssay)_assay).Electrode2Sizing = n;
                                }
                                else if (n[0] == 3)
                                {
                                    ((TemperatureAssay)_assay).Electrode3Sizing = n;
                                }
                                else if (n[0] == 4)
                                {
                                    ((TemperatureAssay)_assay).Electrode4Sizing = n;
                                }
                                else if (n[0] == 5)
                                {
                                    ((TemperatureAssay)_assay).Electrode5Sizing = n;
                                }
                                else if (n[0] == 6)
                                {
                                    ((TemperatureAssay)_assay).Electrode6Sizing = n;
                                }
                                else if (n[0] == 0 && n[1] == 1)
                                {
                                    ((TemperatureAssay)_assay).Electrode1Sizing = n;
                                }
                                else if (n[0] == 0 && n[1] == 2)
                                {
                                    ((TemperatureAssay)_assay).Electrode2Sizing = n;
                                }
                                else if (n[0] == 0 && n[1] == 3)
                                {
                                    ((TemperatureAssay)_assay).Electrode3Sizing = n;
                                }
                                else if (n[0] == 0 && n[1] == 4)
                                {
                                    ((TemperatureAssay)_assay).Electrode4Sizing = n;
                                }
                                else if (n[0] == 0 && n[1] == 5)
                                {
                                    ((TemperatureAssay)_assay).Electrode5Sizing = n;
                                }
                                else if (n[0] == 0 && n[1] == 6)
                                {
                                    ((TemperatureAssay)_assay).Electrode6Sizing = n;
                                }
                            }

                        }
                        else if (_assay.GetType() == typeof(KineticSizingAssay))
                        {
                            ((KineticSizingAssay)_assay).ElectrodeNrSize = value;
                            ((KineticSizingAssay)_assay).Electrode1Size = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode2Size = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode3Size = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode4Size = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode5Size = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode6Size = new int[] { 0, 0 };
                            
                            // Same slot rule. After the loop, IsPrimaryInteraction is set to true,
                            // which the titration branch below does not do.
                            foreach (int[] n in ((KineticSizingAssay)_assay).ElectrodeNrSize)
                            {
                                // For example, [{6,1},{0,6}] names slot 6 twice, so Electrode6Size
                                // ends as {0,6}, the later entry.
                                if (n[0] == 1)
                                {
                                    ((KineticSizingAssay)_assay).Electrode1Size = n;
                                }
                                else if (n[0] == 2)
                                {
                                    ((KineticSizingAssay)_assay).Electrode2Size = n;
                                }
                                else if (n[0] == 3)
                                {
                                    ((KineticSizingAssay)_assay).Electrode3Size = n;
                                }
                                else if (n[0] == 4)
                                {
                                    ((KineticSizingAssay)_assay).Electrode4Size = n;
                                }
                                else if (n[0] == 5)
                                {
                                    ((KineticSizingAssay)_assay).Electrode5Size = n;
                                }
                                else if (n[0] == 6)
                                {
                                    ((KineticSizingAssay)_assay).Electrode6Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 1)
                                {
                                    ((KineticSizingAssay)_assay).Electrode1Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 2)
                                {
                                    ((KineticSizingAssay)_assay).Electrode2Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 3)
                                {
                                    ((KineticSizingAssay)_assay).Electrode3Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 4)
                                {
                                    ((KineticSizingAssay)_assay).Electrode4Size = n;

                                }
                                else if (n[0] == 0 && n[1] == 5)
                                {
                                    ((KineticSizingAssay)_assay).Electrode5Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 6)
                                {
                                    ((KineticSizingAssay)_assay).Electrode6Size = n;
                                }
                            }
                            ((KineticSizingAssay)_assay).IsPrimaryInteraction = true;
                        }
                        else if (_assay.GetType() == typeof(TitrationAssay))
                        {
                            ((TitrationAssay)_assay).ElectrodeNrSize = value;
                            ((TitrationAssay)_assay).Electrode1Size = new int[] { 0, 0 };
                            ((TitrationAssay)_assay).Electrode2Size = new int[] { 0, 0 };
                            ((TitrationAssay)_assay).Electrode3Size = new int[] { 0, 0 };
                            ((TitrationAssay)_assay).Electrode4Size = new int[] { 0, 0 };
                            ((TitrationAssay)_assay).Electrode5Size = new int[] { 0, 0 };
                            ((TitrationAssay)_assay).Electrode6Size = new int[] { 0, 0 };
                            
                            // Titration Size slots follow the same rule, but no
                            // IsPrimaryInteraction flag is set afterward.
                            foreach (int[] n in ((TitrationAssay)_assay).ElectrodeNrSize)
                            {
                                if (n[0] == 1)
                                {
                                    ((TitrationAssay)_assay).Electrode1Size = n;
                                }
                                else if (n[0] == 2)
                                {
                                    ((TitrationAssay)_assay).Electrode2Size = n;
                                }
                                else if (n[0] == 3)
                                {
                                    ((TitrationAssay)_assay).Electrode3Size = n;
                                }
                                else if (n[0] == 4)
                                {
                                    ((TitrationAssay)_assay).Electrode4Size = n;
                                }
                                else if (n[0] == 5)
                                {
                                    ((TitrationAssay)_assay).Electrode5Size = n;
                                }
                                else if (n[0] == 6)
                                {
                                    ((TitrationAssay)_assay).Electrode6Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 1)
                                {
                                    ((TitrationAssay)_assay).Electrode1Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 2)
                                {
                                    ((TitrationAssay)_assay).Electrode2Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 3)
                                {
                                    ((TitrationAssay)_assay).Electrode3Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 4)
                                {
                                    ((TitrationAssay)_assay).Electrode4Size = n;

                                }
                                else if (n[0] == 0 && n[1] == 5)
                                {
                                    ((TitrationAssay)_assay).Electrode5Size = n;
                                }
                                else if (n[0] == 0 && n[1] == 6)
                                {
                                    ((TitrationAssay)_assay).Electrode6Size = n;
                                }
                            }
                        }
                    }
                    else if (_property == "ElectrodeDiss")
                    {
                        // Only kinetic sizing assays have dissociation electrodes here. For any
                        // other type this property changes nothing, though the selection below
                        // still moves.
                        if (_assay.GetType() == typeof(KineticSizingAssay))
                        {
                            ((KineticSizingAssay)_assay).ElectrodeNrDiss = value;
                            ((KineticSizingAssay)_assay).Electrode1Diss = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode2Diss = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode3Diss = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode4Diss = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode5Diss = new int[] { 0, 0 };
                            ((KineticSizingAssay)_assay).Electrode6Diss = new int[] { 0, 0 };

                            // Same slot rule on the Diss slots, followed by setting
                            // IsPrimaryInteraction to true.
                            foreach (int[] n in ((KineticSizingAssay)_assay).ElectrodeNrDiss)
                            {
                                // For example, [{0,1},{1,9}] names slot 1 twice, so Electrode1Diss
                                // keeps {1,9} because it comes last.
                                if (n[0] == 1)
                                {
                                    ((KineticSizingAssay)_assay).Electrode1Diss = n;
                                }
                                else if (n[0] == 2)
                                {
                                    ((KineticSizingAssay)_assay).Electrode2Diss = n;
                                }
                                else if (n[0] == 3)
                                {
                                    ((KineticSizingAssay)_assay).Electrode3Diss = n;
                                }
                                else if (n[0] == 4)
                                {
                                    ((KineticSizingAssay)_assay).Electrode4Diss = n;
                                }
                                else if (n[0] == 5)
                                {
                                    ((KineticSizingAssay)_assay).Electrode5Diss = n;
                                }
                                else if (n[0] == 6)
                                {
                                    ((KineticSizingAssay)_assay).Electrode6Diss = n;
                                }
                                else if (n[0] == 0 && n[1] == 1)
                                {
                                    ((KineticSizingAssay)_assay).Electrode1Diss = n;
                                }
                                else if (n[0] == 0 && n[1] == 2)
                                {
                                    ((KineticSizingAssay)_assay).Electrode2Diss = n;
                                }
                                else if (n[0] == 0 && n[1] == 3)
                                {
                                    ((KineticSizingAssay)_assay).Electrode3Diss = n;
                                }
                                else if (n[0] == 0 && n[1] == 4)
                                {
                                    ((KineticSizingAssay)_assay).Electrode4Diss = n;

                                }
                                else if (n[0] == 0 && n[1] == 5)
                                {
                                    ((KineticSizingAssay)_assay).Electrode5Diss = n;
                                }
                                else if (n[0] == 0 && n[1] == 6)
                                {
                                    ((KineticSizingAssay)_assay).Electrode6Diss = n;
                                }
                            }
                            ((KineticSizingAssay)_assay).IsPrimaryInteraction = true;
                        }
                    }
                    // Runs for every assay found by name whatever the property or type, so undo
                    // and redo both leave the edited assay selected on its Properties tab.
                    _project.SelectedAssay = _assay;
                    _project.SelectedAssay.SelectedMainTab = "Properties";
                    // Assumes an assay whose Type is FileType.KdOnOff is a KineticSizingAssay;
                    // otherwise the cast throws InvalidCastException after the selection has
                    // already changed. For the "Electrode" group this is the only place the flag
                    // is set.
                    if (_assay.Type == FileType.KdOnOff)
                    {
                        ((KineticSizingAssay)_assay).IsPrimaryInteraction = true;
                    }
                }
            }
        }
    }
}
