/*
 * Describes a sample container placed in the autosampler. On top of the inherited Container it
 * adds display brushes, a highlight flag, a separate autosampler name and a list of volume
 * consumption entries. Each setter writes its field and calls the inherited OnPropertyChanged only
 * when the new value differs, so bound views refresh on real changes only. Clone returns a shallow
 * copy.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    /// <summary>
    /// Container, welcher im Autosampler platziert den Samples hinzugefügt werden kann. Vom Nutzer an einer bestimmten Position hinterlegtes Gefäß für Samples, wie z.B. ein 1,5mL Eppendorf Tube im Rack C.
    /// </summary>
    [Serializable]
    public class AutosamplerContainer : Container, ICloneable
    {
        public AutosamplerContainer()
        {
            // The brushes are NonSerialized, and binary deserialization skips this constructor, so
            // after deserializing they stay null until they are set again.
            _color = Brushes.White;
            _borderColor = Brushes.Black;
            _volumeConsumption = new ObservableCollection<VolumeConsumptionItem>();
            // Copies whatever Name holds during construction; nothing in this class keeps the two
            // values in step afterwards.
            _nameForAutosampler = Name;
        }

        [NonSerialized]
        Brush _color;

        [NonSerialized]
        Brush _borderColor;

        bool _isHighlighted;

        ObservableCollection<VolumeConsumptionItem> _volumeConsumption;

        string _nameForAutosampler;
        
        public string NameForAutosampler
        {
            get { return _nameForAutosampler; }
            set
            {
                if (value != _nameForAutosampler)
                {
                    _nameForAutosampler = value;
                    OnPropertyChanged("NameForAutosampler");
                }
            }
        }

        public ObservableCollection<VolumeConsumptionItem> VolumeConsumption
        {
            get { return _volumeConsumption; }
            set
            {
                // This is a reference comparison. Assigning a different collection raises the
                // event, while adding or removing items does not, since those changes show only
                // through the collection's own change events.
                if (value != _volumeConsumption)
                {
                    _volumeConsumption = value; 
                    OnPropertyChanged("VolumeConsumption"); 
                }
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
            set
            {
                if (value != _isHighlighted)
                {
                    _isHighlighted = value;
                    OnPropertyChanged("IsHighlighted");
                }
            }
        }

        public Brush BorderColor
        {
            get { return _borderColor; }
            set
            {
                if (value != _borderColor)
                {
                    _borderColor = value;
                    OnPropertyChanged("BorderColor");
                }
            }
        }

        public Brush Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    OnPropertyChanged("Color");
                }
            }
        }
        
        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same VolumeConsumption collection and
        /// Brush objects with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
