/*
 * Applies or restores the Kd, Kon and Koff constants of an assay's primary interaction. Execute
 * passes the new list and UnExecute the old one to the same routine, so undo and redo take one
 * path. The routine finds the assay again by name and writes the constants into the matching
 * kinetic sizing, titration or kinetics assay taken from its typed collection. It then runs that
 * kind's protein check and plot commands and selects the assay on its Properties tab.
 */
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Titration;
using System.Collections.Generic;
using System.Linq;

namespace Build.ViewModel.Commands
{
    class ChangeAffinityValueCommand : ICommandRedoUndo
    {

        private ProjectContainer _project;
        /// <summary>
        /// Replaced on each run by the project's assay of the same name. Once no such assay exists
        /// it stays null, and later runs do nothing.
        /// </summary>
        private Assay _assay;
        /// <summary>
        /// Read as Kd, Kon and Koff from indexes 0 to 2. Fewer than three entries throws, and extra
        /// entries are ignored.
        /// </summary>
        private List<double> _value;
        private List<double> _oldvalue;
        private string _property;
        private string _valueType;

        public ChangeAffinityValueCommand(ProjectContainer project, Assay assay, string property, List<double> value, string valueType, List<double> oldValue)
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

        private void GetValue(List<double> value)
        {
            if (_assay != null)
            {
                _assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);

                if (_assay != null)
                {
                    // This is an exact type test. The name must also be present in
                    // KineticSizingAssayCollection, because First throws InvalidOperationException
                    // when nothing matches; the same holds for the other two branches.
                    if (_assay.GetType() == typeof(KineticSizingAssay))
                    {
                        KineticSizingAssay selectedKineticAssay = _project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name);
                        selectedKineticAssay.Kd = value[0];
                        selectedKineticAssay.Kon = value[1];
                        selectedKineticAssay.Koff = value[2];
                        Build.Common.HelperForUndoRedo.CheckIfDefinedProteinForKinetics(selectedKineticAssay);
                        // Set before the plot command here, whereas the kinetics branch sets it
                        // after its plots and vials are rebuilt; the titration branch does not
                        // touch it.
                        selectedKineticAssay.IsPrimaryInteraction = true;
                        MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerKinetics.Execute(selectedKineticAssay);
                    }
                    else if (_assay.GetType() == typeof(TitrationAssay))
                    {
                        TitrationAssay selectedKineticAssay = _project.TitrationAssayCollection.First(x => x.Name == _assay.Name);
                        selectedKineticAssay.Kd = value[0];
                        selectedKineticAssay.Kon = value[1];
                        selectedKineticAssay.Koff = value[2];
                        Build.Common.HelperForUndoRedo.CheckIfDefinedProteinForTitration(selectedKineticAssay);
                        MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerTitration.Execute(selectedKineticAssay);
                    }
                    else if (_assay.GetType() == typeof(KineticAssay))
                    {
                        // The kinetics assay holds the same constants in its kinetics parameters;
                        // its plots and vials are made again as the kinetics page makes them.
                        KineticAssay selectedKineticAssay = _project.KineticAssayCollection.First(x => x.Name == _assay.Name);
                        selectedKineticAssay.AssayKineticsParameters.DissociationConstant = value[0];
                        selectedKineticAssay.AssayKineticsParameters.OnRate = value[1];
                        selectedKineticAssay.AssayKineticsParameters.OffRate = value[2];
                        Build.Common.HelperForUndoRedo.CheckIfDefinedProteinForKinetics(selectedKineticAssay);
                        MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(selectedKineticAssay);
                        MainViewModel.VMProject.CmdFillVialsKinetic.Execute(selectedKineticAssay);
                        selectedKineticAssay.IsPrimaryInteraction = true;
                    }

                    // Reached for any assay found by name, even one no branch handles, so the
                    // selection can move with no constant changed. It selects the AssayCollection
                    // instance rather than the one taken from the typed collection.
                    _project.SelectedAssay = _assay;
                    _project.SelectedAssay.SelectedMainTab = "Properties";
                }
            }
        }

    }
}
