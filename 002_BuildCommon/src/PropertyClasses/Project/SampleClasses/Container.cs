using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    /// <summary>
    /// A vessel for samples at a position of the autosampler (for example "A1" on the vial tray or
    /// "a1" on the wellplate).
    /// </summary>
    [Serializable]
    public class Container : INotifyPropertyChanged
    {
        private string _name;
        private string _position;
        private Autosampler _autosampler;
        private ContainerType _type;
        // A copied sample keeps its container's place, not the other samples in it.
        [NonSerialized]
        private List<AssaySample> _content;
        private double _volume;
        private double _concentration;

        public Container()
        {
            _name = "";
            _position = "";
            _autosampler = new Autosampler();
            _content = new List<AssaySample>();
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

        public string Position
        {
            get { return _position; }
            set
            {
                if (value != _position)
                {
                    _position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        /// <summary>
        /// The autosampler that holds the container; its tray type decides the position indices.
        /// </summary>
        public Autosampler Autosampler
        {
            get { return _autosampler; }
            set
            {
                if (value != _autosampler)
                {
                    _autosampler = value;
                    OnPropertyChanged("Autosampler");
                }
            }
        }

        public ContainerType Type
        {
            get { return _type; }
            set
            {
                if (value != _type)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// The samples in the container.
        /// </summary>
        public List<AssaySample> Content
        {
            get { return _content; }
            set
            {
                if (value != _content)
                {
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// The volume filled in, in µl.
        /// </summary>
        public double Volume
        {
            get { return _volume; }
            set
            {
                if (value != _volume)
                {
                    _volume = value;
                    OnPropertyChanged("Volume");
                }
            }
        }

        public double Concentration
        {
            get { return _concentration; }
            set
            {
                if (value != _concentration)
                {
                    _concentration = value;
                    OnPropertyChanged("Concentration");
                }
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
