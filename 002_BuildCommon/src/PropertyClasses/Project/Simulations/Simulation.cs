/*
 * Holds one simulation's results as an observable list of x/y points plus a display color, and
 * raises change notifications for them. Subclasses implement RunSimulation and fill the list only
 * through the protected add, insert and clear helpers. Clone gives each copy its own list of
 * cloned points.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Build.Common.PropertyClasses.Project.Simulations
{
    /// <summary>
    /// This class is used for containing information about an individual simulation.
    /// </summary>
    [Serializable]
    public abstract class Simulation : ICloneable, INotifyPropertyChanged
    {
        #region Fields

        private ObservableCollection<SimulationPoint> _simulationPoints;

        private Color _colorDisplay;

        /// <summary>
        /// Black; every new simulation starts with this color until ColorDisplay is set.
        /// </summary>
        private static readonly Color DEFAULT_COLOR = Color.FromRgb(0, 0, 0);

        #endregion

        #region Properties

        /// <summary>
        /// Gets the SimulationPoints property. Contains the values of the simulation.
        /// </summary>
        public ObservableCollection<SimulationPoint> SimulationPoints
        {
            get
            {
                return _simulationPoints;
            }
            protected set
            {
                _simulationPoints = value;
                // Raised on every assignment, because replacing the collection changes what bound
                // views display.
                OnPropertyChanged("SimulationPoints");
            }
        }

        /// <summary>
        /// Gets/set the ColorDisplay property. The color at which we will display the summary results in the summary charts.
        /// </summary>
        public Color ColorDisplay
        {
            get { return _colorDisplay; }
            set
            {
                // The equality check keeps an unchanged color from raising a notification.
                if (_colorDisplay != value)
                {
                    _colorDisplay = value;
                    OnPropertyChanged("ColorDisplay");
                }
            }
        }
        #endregion

        #region C'tors
        protected Simulation()
        {
            _simulationPoints = new ObservableCollection<SimulationPoint>();
            _colorDisplay = DEFAULT_COLOR;
        }
        #endregion

        #region Methods

        public abstract void RunSimulation();

        protected void AddSimulationPoint(SimulationPoint simulationPoint)
        {
            _simulationPoints.Add(simulationPoint);
            // The event carries the method name, not a property name, so listeners filtering on
            // "SimulationPoints" do not see this change.
            OnPropertyChanged("AddSimulationPoint");
        }

        protected void InsertSimulationPoint(int index, SimulationPoint simulationPoint)
        {
            _simulationPoints.Insert(index, simulationPoint);
            OnPropertyChanged("InsertSimulationPoint");
        }

        /// <summary>
        /// Clears out the results collection.  Does not modify the count.
        /// </summary>
        protected virtual void Clear()
        {
            // No PropertyChanged is raised here, though the ObservableCollection still raises
            // CollectionChanged.
            _simulationPoints.Clear();
        }
        
        #endregion

        #region PropertyChanged

        /// <summary>
        /// Subscribers are left out of binary serialization, so the event is null after
        /// deserialization; the null-conditional invoke handles that.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public object Clone()
        {
            Simulation clone = (Simulation)this.MemberwiseClone();

            // MemberwiseClone copied the list reference, so a fresh list is built and each point
            // is cloned into it; editing the clone's points leaves the original's unchanged.
            clone._simulationPoints = new ObservableCollection<SimulationPoint>();
            foreach (SimulationPoint simulationPoint in _simulationPoints)
            {
                clone._simulationPoints.Add((SimulationPoint)simulationPoint.Clone());
            }

            return clone;
        }
    }
}
