/*
 * Applies or restores the Kd, Kon and Koff constants of an assay's secondary interaction. Execute
 * passes the new list and UnExecute the old one to the same routine, so undo and redo take one
 * path. That routine finds the assay again by name and picks the matching kinetic sizing or
 * kinetics assay from its typed collection. It writes the constants into that assay's secondary
 * assay and runs the protein check and the plot commands, plus the vial command for kinetics. It
 * then selects the assay on its Properties tab with IsPrimaryInteraction cleared.
 */
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Kinetics;
using Build.Common.PropertyClasses.Project.Titration;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Build.ViewModel.Commands
{
    /// <summary>
    /// Undoable edit of the binding constants of a kinetic sizing or kinetics assay's secondary
    /// interaction. Other assay kinds are matched by name but left unchanged.
    /// </summary>
    class ChangeAffinitySecondaryValueCommand : ICommandRedoUndo
    {

        private ProjectContainer _project;
        /// <summary>
        /// Replaced on each run by the project's assay of the same name. If none is found it stays
        /// null, and every later Execute or UnExecute does nothing.
        /// </summary>
        private Assay _assay;
        /// <summary>
        /// Written by Execute as Kd, Kon and Koff from indexes 0, 1 and 2. A list shorter than
        /// three throws when the constants are written.
        /// </summary>
        private List<double> _value;
        private List<double> _oldvalue;
        private string _property;
        private string _valueType;

        public ChangeAffinitySecondaryValueCommand(ProjectContainer project, Assay assay, string property, List<double> value, string valueType, List<double> oldValue)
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
        /// An assay of any other exact type, or one missing from its typed collection, leaves the
        /// project and the selection untouched.
        /// </summary>
        private void GetValue(List<double> value)
        {
            if (_assay != null)
            {
                _assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);

                if (_assay != null)
                {

                    // This is a GetType equality test, so a subclass of KineticSizingAssay does
                    // not match.
                    if (_assay.GetType() == typeof(KineticSizingAssay) && _project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name))
                    {
                        var assaySecondaryAssay = _project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name).SecondaryKineticAssay;

                        if(assaySecondaryAssay != null)
                        {
                            assaySecondaryAssay.Kd = value[0];
                            assaySecondaryAssay.Kon = value[1];
                            assaySecondaryAssay.Koff = value[2];

                            // Runs once all three constants are set, so the check and the plot
                            // update both see the new values.
                            Build.Common.HelperForUndoRedo.CheckIfDefinedProteinForKinetics(assaySecondaryAssay);
                            MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerKinetics.Execute(assaySecondaryAssay);
                        }

                        if (_project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name))
                        {
                            // After this assay is selected, IsPrimaryInteraction is cleared;
                            // ChangeAffinityValueCommand sets that flag to true for the primary
                            // constants. LigantsTimePlotList is then reassigned as a new
                            // collection holding the same items, so the property receives a
                            // different instance with unchanged content.
                            _project.SelectedAssay = _project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name);
                            _project.SelectedAssay.SelectedMainTab = "Properties";

                            ((KineticSizingAssay)_project.SelectedAssay).IsPrimaryInteraction = false;

                            ((KineticSizingAssay)_project.SelectedAssay).LigantsTimePlotList = 
                                new System.Collections.ObjectModel.ObservableCollection<LigandsTimePlot>(
                                    ((KineticSizingAssay)_project.SelectedAssay).LigantsTimePlotList);
                        }
                    }
                    else if (_assay.GetType() == typeof(KineticAssay) && _project.KineticAssayCollection.Any(x => x.Name == _assay.Name))
                    {
                        // The kinetics assay holds the same constants in its secondary assay's
                        // kinetics parameters; its plots and vials are made again as the kinetics
                        // page makes them.
                        var kineticAssay = _project.KineticAssayCollection.First(x => x.Name == _assay.Name);
                        // Without a secondary assay no constant is written, but the kinetics assay
                        // is still selected below.
                        if (kineticAssay.SecondaryKineticAssay != null)
                        {
                            kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.DissociationConstant = value[0];
                            kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OnRate = value[1];
                            kineticAssay.SecondaryKineticAssay.AssayKineticsParameters.OffRate = value[2];

                            Build.Common.HelperForUndoRedo.CheckIfDefinedProteinForKinetics(kineticAssay.SecondaryKineticAssay);
                            MainViewModel.VMProject.CmdCalculateLigandsTimePlotsKinetic.Execute(kineticAssay.SecondaryKineticAssay);
                            MainViewModel.VMProject.CmdFillVialsKinetic.Execute(kineticAssay);
                        }

                        _project.SelectedAssay = kineticAssay;
                        _project.SelectedAssay.SelectedMainTab = "Properties";
                        kineticAssay.IsPrimaryInteraction = false;
                    }
                }
            }
        }

    }
}
