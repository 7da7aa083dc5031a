/*
 * Joins an association run and a dissociation run into one kinetics trace, and owns one child
 * simulation of each kind. The hiding properties forward the shared settings to both children. The
 * time properties go through a KineticsTimeFragments object, and SetChildSimulationTimes pushes
 * the association and dissociation durations to the children. RunSimulation runs association
 * first, starts dissociation from its last point, and stores the joined points in
 * SimulationPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.PropertyClasses.Project.TriangularData;

namespace Build.Common.PropertyClasses.Project.Simulations
{
    [Serializable]
    public class KineticsSimulation : TimeDependentFractionBoundSimulation
    {
        #region Field Declarations
        private AssociationSimulation _associationSimulation;
        private DissociationSimulation _dissociationSimulation;
        private KineticsTimeFragments _simulationTimes;

        private const double DEFAULT_CONCENTRATION = 0;
        private const double DEFAULT_RELATIVE_TIME_ASSOCIATION = 0.5;
        #endregion
        #region Properties
        /// <summary>
        /// These properties use new, not override, so code holding a base-class reference bypasses
        /// the forwarding and changes only the base field. This TimeSimulation reads and writes the
        /// time fragments, not the base value.
        /// </summary>
        public new double TimeSimulation
        {
            get { return _simulationTimes.TimeKinetics; }
            set
            {
                _simulationTimes.TimeKinetics = value;
                SetChildSimulationTimes();
                OnPropertyChanged("TimeSimulation");
            }
        }

        public double TimeAssociation
        {
            get { return _simulationTimes.TimeAssociation; }
            set
            {
                _simulationTimes.TimeAssociation = value;
                SetChildSimulationTimes();
                OnPropertyChanged("TimeAssociation");
            }
        }

        public double TimeDissociation
        {
            get { return _simulationTimes.TimeDissociation; }
            set
            {
                _simulationTimes.TimeDissociation = value;
                SetChildSimulationTimes();
                OnPropertyChanged("TimeDissociation");
            }
        }

        public new double TimeBaseline
        {
            get { return base.TimeBaseline;}
            set
            {
                base.TimeBaseline = value;
                // Setting this overwrites the baselines of both children. The two properties below
                // each change one child alone.
                _associationSimulation.TimeBaseline = value;
                _dissociationSimulation.TimeBaseline = value;
                OnPropertyChanged("TimeBaseline");
            }
        }

        public double TimeBaselineAssociation
        {
            get { return _associationSimulation.TimeBaseline; }
            set
            {
                _associationSimulation.TimeBaseline = value;
                OnPropertyChanged("TimeBaselineAssociation");
            }
        }

        public double TimeBaselineDissociation
        {
            get { return _dissociationSimulation.TimeBaseline; }
            set
            {
                _dissociationSimulation.TimeBaseline = value;
                OnPropertyChanged("TimeBaselineDissociation");
            }
        }

        public new double TimeResolution
        {
            get {return base.TimeResolution;}
            set
            {
                base.TimeResolution = value;
                _associationSimulation.TimeResolution = value;
                _dissociationSimulation.TimeResolution = value;
                OnPropertyChanged("TimeResolution");
            }
        }

        public new double Concentration
        {
            get { return base.Concentration;}
            set
            {
                base.Concentration = value;
                _associationSimulation.Concentration = value;
                _dissociationSimulation.Concentration = value;
                OnPropertyChanged("Concentration");
            }
        }

        public new KineticsParameters KineticsParameters
        {
            get { return base.KineticsParameters;}
            set
            {
                base.KineticsParameters = value;
                _associationSimulation.KineticsParameters = value;
                _dissociationSimulation.KineticsParameters = value;
                OnPropertyChanged("KineticsParameters");
            }
        }

        public List<KineticsSimulationPoint> SimulationPointsAssociation
        {
            get
            {
                // Builds a new list on each call, and Cast throws if any point is not a
                // KineticsSimulationPoint.
                return _associationSimulation.SimulationPoints.Cast<KineticsSimulationPoint>().ToList();
            }
        }

        public List<KineticsSimulationPoint> SimulationPointsDissociation
        {
            get
            {
                return _dissociationSimulation.SimulationPoints.Cast<KineticsSimulationPoint>().ToList();
            }
        }
        #endregion
        #region ConstructorAndDestructor

        /// <summary>
        /// The children must exist before the Concentration assignment, because the hiding setter
        /// forwards to them. The base constructor runs earlier, through the base properties only,
        /// so it never reaches the still-null children.
        /// </summary>
        public KineticsSimulation()
        {
            _associationSimulation = new AssociationSimulation();
            _dissociationSimulation = new DissociationSimulation();

            _simulationTimes = new KineticsTimeFragments();

            Concentration = DEFAULT_CONCENTRATION;
            // base.TimeSimulation still holds the base default of 0 here, so the kinetics time and
            // its association half both start at 0.
            _simulationTimes.TimeKinetics = base.TimeSimulation;
            _simulationTimes.TimeAssociation = base.TimeSimulation * DEFAULT_RELATIVE_TIME_ASSOCIATION;
            SetChildSimulationTimes();
        }

        #endregion

        #region Methods
        private void SetChildSimulationTimes()
        {
            _associationSimulation.TimeSimulation = TimeAssociation;
            _dissociationSimulation.TimeSimulation = TimeDissociation;

        }

        public override void RunSimulation()
        {
            Clear();

            RunSimulationAssociation();
            // The last association point supplies the dissociation start time and fraction bound.
            // Last throws if the association run produced no points.
            var referencePoint = (KineticsSimulationPoint)_associationSimulation.SimulationPoints.Last();
            RunSimulationDissociation(referencePoint);
            // The dissociation run's first point repeats the reference point's time and fraction
            // bound. Removing the reference point therefore leaves one point at the junction.
            SimulationPoints = new System.Collections.ObjectModel.ObservableCollection<SimulationPoint>(_associationSimulation.SimulationPoints.Concat(_dissociationSimulation.SimulationPoints).ToList());
            SimulationPoints.Remove(referencePoint);
            // Reruns dissociation from time 0 with the same start fraction, so the child's own
            // points, exposed through SimulationPointsDissociation, begin at 0. The points already
            // copied into SimulationPoints keep their shifted times, because the rerun creates new
            // point objects.
            RunSimulationDissociation(0, referencePoint.FractionBound);


        }



        /// <summary>
        /// Wraps a start time and fraction into a reference point; the defaults describe a fully
        /// bound start at time 0.
        /// </summary>
        private void RunSimulationDissociation(double startTime = 0, double startFractionBound = 1)
        {
            var referencePoint = new KineticsSimulationPoint() {Time = startTime, FractionBound = startFractionBound};
            RunSimulationDissociation(referencePoint);
        }

        private void RunSimulationDissociation(KineticsSimulationPoint referencePoint)
        {
            // ReferencePoint must be set before RunSimulation, because the child reads it at the
            // start of the run.
            _dissociationSimulation.ReferencePoint = referencePoint;
            _dissociationSimulation.RunSimulation();
        }

        private void RunSimulationAssociation()
        {
            _associationSimulation.RunSimulation();
        }
        #endregion
    }
}
