/*
 * Models a stored sample whose setters raise PropertyChanged only when they receive a different
 * value. A sample compares by value with any IStoredSample on every property except Id, and clones
 * itself by binary serialization. Equals relies on the value equality of Solution and Ingredient
 * when it compares the solution and the ingredient list in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Build.Common.PropertyClasses.Project.SampleClasses.Interfaces;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    /// <summary>
    /// A stored sample: a solution with its ingredients. It compares by value on everything but
    /// its Id, and its clone is a deep copy.
    /// </summary>
    [Serializable]
    public class SampleClass : IStoredSample
    {
        private Guid _id;
        private string _name;
        private string _description;
        private Solution _solution;
        private List<Ingredient> _sample;
        private bool _isHybridizeable;
        private int _mainSampleIndex;

        /// <summary>
        /// Every new instance gets its own Guid and non-null defaults, so a fresh sample never
        /// holds a null name, description, solution or list; MainSampleIndex starts at 0.
        /// </summary>
        public SampleClass()
        {
            _id = Guid.NewGuid();
            _name = "";
            _description = "";
            _solution = new Solution();
            _sample = new List<Ingredient>();
        }

        public Guid Id
        {
            get { return _id; }
            set
            {
                if (value != _id)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (value != _description)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public Solution Solution
        {
            get { return _solution; }
            set
            {
                if (value != _solution)
                {
                    _solution = value;
                    OnPropertyChanged("Solution");
                }
            }
        }

        /// <summary>
        /// The ingredients; MainSampleIndex points at the one that the sample is named for.
        /// </summary>
        public List<Ingredient> Sample
        {
            get { return _sample; }
            set
            {
                // This is a reference comparison. Assigning a different list with the same
                // ingredients still raises the event, while editing the current list in place
                // raises nothing.
                if (value != _sample)
                {
                    _sample = value;
                    OnPropertyChanged("Sample");
                }
            }
        }

        public bool IsHybridizeable
        {
            get { return _isHybridizeable; }
            set
            {
                if (value != _isHybridizeable)
                {
                    _isHybridizeable = value;
                    OnPropertyChanged("IsHybridizeable");
                }
            }
        }

        public int MainSampleIndex
        {
            get { return _mainSampleIndex; }
            set
            {
                if (value != _mainSampleIndex)
                {
                    _mainSampleIndex = value;
                    OnPropertyChanged("MainSampleIndex");
                }
            }
        }

        public object Clone()
        {
            // Serializing and deserializing the whole object graph produces new Solution and
            // Ingredient objects, so edits to the clone never reach the original. The Id is
            // carried over. Event subscribers are not, because the event's field is excluded from
            // serialization.
            var binFormatter = new BinaryFormatter();
            using (var mStream = new MemoryStream())
            {
                binFormatter.Serialize(mStream, this);
                mStream.Position = 0;
                return binFormatter.Deserialize(mStream);
            }
        }

        public bool Equals(ISubstance other)
        {
            if (ReferenceEquals(null, other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Only an IStoredSample can be equal. Sample is compared item by item in order through
            // Ingredient.Equals, and a null list counts as empty, so a null list and an empty list
            // match.
            var stored = other as IStoredSample;
            return stored != null
                   && Name == stored.Name
                   && Description == stored.Description
                   && Equals(Solution, stored.Solution)
                   && IsHybridizeable == stored.IsHybridizeable
                   && MainSampleIndex == stored.MainSampleIndex
                   && (Sample ?? new List<Ingredient>()).SequenceEqual(stored.Sample ?? new List<Ingredient>());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ISubstance);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes only Name, Description and MainSampleIndex, which Equals also compares,
                // so two equal samples get the same hash and Id never affects it.
                int hashCode = Name != null ? Name.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MainSampleIndex;
                return hashCode;
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Called only after a field has actually changed, with the public property's name as
            // the event argument.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
