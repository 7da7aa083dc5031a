using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Build.Common.PropertyClasses.Project.TriangularData
{

    /// <summary>
    /// Keeps Value3 = Value1 * Value2. Each value has a status, and whenever SetValue runs, the one
    /// marked Auto is recalculated from the other two. The defaults of 1, 1, 1 already satisfy the
    /// rule.
    /// </summary>
    [Serializable]
    public abstract class TriangularData : INotifyPropertyChanged
    {

        #region Constructors

        /// <summary>
        /// The delegate list is indexed like the values, so the order must stay 1, 2, 3. The
        /// delegates bind to virtual methods, so a derived class's overrides are the ones called.
        /// </summary>
        protected TriangularData()
        {
            _calculationDelegates.Add(CalculateValue1);
            _calculationDelegates.Add(CalculateValue2);
            _calculationDelegates.Add(CalculateValue3);
        }

        #endregion

        /// <summary>
        ///     Indices of the values that changed since the last property changed notification.
        /// </summary>
        private List<int> _wasUpdatedIndices = new List<int>();

        /// <summary>
        ///     Stores the three values
        /// </summary>
        private readonly List<double> _valueDoubles = new List<double> { 1, 1, 1 };

        /// <summary>
        /// These names serve as lookup keys for GetPropertyIndex and are also the names raised in
        /// PropertyChanged. They must be distinct, since IndexOf returns only the first match.
        /// </summary>
        private List<string> _propertyNames = new List<string> { "Value1", "Value2", "Value3" };

        /// <summary>
        /// GetUnit returns empty strings until SetPropertyUnits is called.
        /// </summary>
        private List<string> _propertyUnits = new List<string> { "", "", "" };

        /// <summary>
        ///     The set status of each of the three values.
        /// </summary>
        private readonly List<TriangularDataSetStatus> _setStatuses = new List<TriangularDataSetStatus>
        {
            TriangularDataSetStatus.Last,
            TriangularDataSetStatus.Previous,
            TriangularDataSetStatus.Auto
        };

        #region Methods

        private readonly List<CalculateAny> _calculationDelegates = new List<CalculateAny>();
        private delegate double CalculateAny();

        /// <summary>
        ///     Sets the propery names
        /// </summary>
        /// <param name="propertyName1">The first property name</param>
        /// <param name="propertyName2">The second property name</param>
        /// <param name="propertyName3">The thrid property name</param>
        protected void SetPropertyNames(string propertyName1, string propertyName2, string propertyName3)
        {
            _propertyNames = new List<string>() { propertyName1, propertyName2, propertyName3 };
        }


        /// <summary>
        /// Sets the proeprty Unit names. These are the names used in the Unit convert in the Uicontrol
        /// </summary>
        /// <param name="propertyUnit1">Unit button key Value1</param>
        /// <param name="propertyUnit2">Unit button key Value2</param>
        /// <param name="propertyUnit3">Unit button key Value3</param>
        protected void SetPropertyUnits(string propertyUnit1, string propertyUnit2, string propertyUnit3)
        {
            _propertyUnits = new List<string>() { propertyUnit1, propertyUnit2, propertyUnit3 };
        }

        /// <summary>
        ///     Checks whether the input is valid as a propery.
        /// </summary>
        /// <param name="propertyName">The propertyname </param>
        protected bool IsPropertyName(string propertyName)
        {
            return _propertyNames.Contains(propertyName);
        }

        /// <summary>
        ///     Checks if the propertyname  is not a valid property name. If it is not
        ///     it throws a ArgumentException.
        /// </summary>
        /// <param name="propertyName">The name of the Propery</param>
        protected void CheckIfInputIsPropertyName(string propertyName)
        {
            if (!IsPropertyName(propertyName)) throw new ArgumentException($"The property name {propertyName} does not exist for the class {GetType().Name}");
        }

        /// <summary>
        ///     Given a property name. It returns the index on which position this index is.
        /// </summary>
        /// <param name="propertyName">The property name</param>
        protected int GetPropertyIndex(string propertyName)
        {
            CheckIfInputIsPropertyName(propertyName);
            // An unknown name throws ArgumentException, so this never returns -1.
            return _propertyNames.IndexOf(propertyName);
        }

        #endregion

        #region Property Interface
        /// <summary>
        ///     Gets the value on the certain index.
        /// </summary>
        /// <param name="index">Index of the value that needs to be calculated.</param>
        protected double GetValue(int index)
        {
            return _valueDoubles[index];
        }

        /// <summary>
        /// Gets the unit of a specific index
        /// </summary>
        public string GetUnit(int index)
        {
            // An index outside 0 to 2 throws ArgumentOutOfRangeException.
            return _propertyUnits[index];
        }

        protected double Value1
        {
            get
            {
                return GetValue(0);
            }

            set
            {
                SetValue(0, value);
            }
        }

        protected double Value2
        {
            get
            {
                return GetValue(1);
            }

            set
            {
                SetValue(1, value);
            }
        }

        protected double Value3
        {
            get
            {
                return GetValue(2);
            }

            set
            {
                SetValue(2, value);
            }

        }

        #endregion

        #region Setting Logic

        /// <summary>
        ///     Sets the value on the provided index
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="newValue">The new value</param>
        protected virtual void SetValue(int index, double newValue)
        {
            // The status update must come before the events. If the Auto value itself was set, it
            // first becomes Last, so the recalculation does not overwrite it. The recalculated
            // value is then reported in the same batch. Setting an unchanged value still notifies.
            SetValueSilent(index, newValue);
            UpdateSetStatus(index);
            SendPropertyChangedEvents();
          
        }

        /// <summary>
        /// Stores the value without notifying and queues its index. Several values can be changed
        /// this way, followed by a single SendPropertyChangedEvents.
        /// </summary>
        protected void SetValueSilent(int index, double newValue)
        {
            _valueDoubles[index] = newValue;
            _wasUpdatedIndices.Add(index);
        }

        protected void SendPropertyChangedEvents()
        {
            // Each queued index is reported once, in the order it was first changed.
            _wasUpdatedIndices.Distinct().ToList().ForEach(index => OnPropertyChanged(_propertyNames[index]));
            _wasUpdatedIndices.Clear();
        }

        #endregion

        #region Calculation

        /// <summary>
        ///     Does the calculation of the propery
        /// </summary>
        /// <param name="index">The index of the calculation that needs to be  done</param>
        protected double CalculateValue(int index)
        {
            return _calculationDelegates[index]();
        }

        #endregion

        #region Autonomous SetValue Logic

        /// <summary>
        ///     Updates the value thart is automated calculated
        /// </summary>
        protected virtual void UpdateAutoValue()
        {
            // This is never -1. Statuses are only swapped, and Manual replaces only Previous, so
            // Auto always exists.
            var indexProperty = GetSetStatusIndex(TriangularDataSetStatus.Auto);
            SetValueSilent(indexProperty, CalculateValue(indexProperty));
        }

        #endregion

        #region Status Logic

        /// <summary>
        ///     If this type of data is set 'manually'  it needs to be de-automated calculated
        /// </summary>
        public void DeactivateAutomaticCalculation(string propertyName)
        {
            var indexProperty = GetPropertyIndex(propertyName);

            // Only one Manual value is kept. An existing Manual takes over whatever status this
            // property had. Otherwise Manual takes the place of Previous, which leaves Last,
            // Manual and Auto.
            if (_setStatuses.Contains(TriangularDataSetStatus.Manual))
            {
                //We can not attain a third manual property.  So we have to swap it out.
                SwapSetStatus(TriangularDataSetStatus.Manual, _setStatuses[indexProperty]);
            }
            else
            {
                //If the last set is not manual we we have to set it earlier.
                if (_setStatuses[indexProperty] != TriangularDataSetStatus.Previous)
                    SwapSetStatus(TriangularDataSetStatus.Previous, _setStatuses[indexProperty]);
                //Then we can take this status
                _setStatuses[indexProperty] = TriangularDataSetStatus.Manual;
            }

        }

        /// <summary>
        ///     Gets the status of a propeorty name
        /// </summary>
        /// <param name="propertyName">The name of the propery</param>
        public TriangularDataSetStatus GetStatus(string propertyName)
        {
            return _setStatuses[GetPropertyIndex(propertyName)];
        }

        /// <summary>
        ///     Swaps the positions of two set statuses
        /// </summary>
        /// <param name="status1">SetStatus</param>
        /// <param name="status2">SetStatus</param>
        private void SwapSetStatus(TriangularDataSetStatus status1, TriangularDataSetStatus status2)
        {
            var indexStatus1 = GetSetStatusIndex(status1);
            var indexStatus2 = GetSetStatusIndex(status2);
            _setStatuses[indexStatus1] = status2;
            _setStatuses[indexStatus2] = status1;
        }

        /// <summary>
        ///     Given the index on which the propertie is set, update the last set indices.
        /// </summary>
        /// <param name="indexLastSet">The index</param>
        protected void UpdateSetStatus(int indexLastSet)
        {

            // Example, starting from Value1 Last, Value2 Previous, Value3 Auto. Setting Value2
            // makes it Last and Value1 Previous. Setting Value3 then gives Value3 Last, Value2
            // Previous, Value1 Auto, so Value1 = Value3 / Value2. Setting the Last or Manual value
            // changes no status.
            if (_setStatuses[indexLastSet] == TriangularDataSetStatus.Previous)
            {
                SwapSetStatus(TriangularDataSetStatus.Previous, TriangularDataSetStatus.Last);
            }
            else if (_setStatuses[indexLastSet] == TriangularDataSetStatus.Auto)
            {
                // A Manual value means there is no Previous. The old Last becomes Auto, and the
                // Manual value is never recalculated.
                if (_setStatuses.Contains(TriangularDataSetStatus.Manual))
                {
                    SwapSetStatus(TriangularDataSetStatus.Auto, TriangularDataSetStatus.Last);
                }
                else
                {
                    SwapSetStatus(TriangularDataSetStatus.Auto, TriangularDataSetStatus.Last);
                    SwapSetStatus(TriangularDataSetStatus.Auto, TriangularDataSetStatus.Previous);
                }
            }

            UpdateAutoValue();
        }

        /// <summary>
        ///     Returns the index of the status
        /// </summary>
        /// <param name="setStatus">The status</param>
        protected int GetSetStatusIndex(TriangularDataSetStatus setStatus)
        {
            // Returns -1 when the status is absent, and SwapSetStatus would then throw. Callers
            // therefore ask only for statuses present in the current set.
            return _setStatuses.FindIndex(element => element == setStatus);
        }

        #endregion

        #region Calculation functions

        /// <summary>
        ///     Calculates Value3 from Value1 and Value2.
        /// </summary>
        protected virtual double CalculateValue3()
        {
            // Example: Value1 = 2 and Value2 = 3 give 6.
            return Value1 * Value2;
        }

        /// <summary>
        ///     Calculates Value1 from Value3 and Value2.
        /// </summary>
        protected virtual double CalculateValue1()
        {
            // Example: Value3 = 6 and Value2 = 3 give 2. Double division does not throw, so a zero
            // divisor yields Infinity, or NaN for 0 / 0.
            return Value3 / Value2;
        }

        /// <summary>
        ///     Calculates Value2 from Value3 and Value1.
        /// </summary>
        protected virtual double CalculateValue2()
        {
            return Value3 / Value1;
        }

        #endregion

        #region INotifyPropertyChanged Members


        /// <summary>Raises when a property of this class has changed.</summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
