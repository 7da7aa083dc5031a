using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Build.Common.PropertyClasses.Project.Simulations
{
    /// <summary>
    /// One result point, holding a stopping time as X and a percent stopped as Y.
    /// </summary>
    [Serializable]
    public class SimulationPoint : INotifyPropertyChanged, ICloneable
    {
        #region Fields

        private double _xValue;
        private double _yValue;

        #endregion

        #region Properties
        
        /// <summary>
        /// Gets/sets the XValue property.  The x Value.  Generally, we will use this for simulations as representing a stopping time.
        /// </summary>
        public double XValue
        {
            get { return _xValue; }
            set
            {
                // Because NaN is never equal to itself, setting NaN over NaN still raises a change
                // every time.
                if (value != _xValue)
                {
                    _xValue = value;
                    OnPropertyChanged("XValue");
                }
            }
        }

        /// <summary>
        /// Gets/sets the YValue property. The y Value.  Generally, we will use this for simulations as representing a percent stopped.
        /// </summary>
        public double YValue
        {
            get { return _yValue; }
            set
            {
                if (value != _yValue)
                {
                    _yValue = value;
                    OnPropertyChanged("YValue");
                }
            }
        }
        #endregion

        #region PropertyChanged

        /// <summary>
        /// Handlers are left out of serialization, so the event is null after deserialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region ICloneable

        public object Clone()
        {
            // A shallow copy is enough because the point only holds two doubles.
            return this.MemberwiseClone();
        }
        #endregion
    }
}
