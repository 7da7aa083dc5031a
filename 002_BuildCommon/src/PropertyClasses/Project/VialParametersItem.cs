/*
 * Holds the editable settings of one vial as bindable properties: sample name and number,
 * concentrations, volumes, times, naming, vial type and display state. Most values are kept as
 * strings and passed through without parsing or checks. Every setter compares the new value with
 * the stored one and calls OnPropertyChanged only when it differs; CallerMemberName supplies the
 * property name. The type is marked serializable but leaves its event out of serialization. Clone
 * makes a memberwise copy, then gives the copy its own AssaysList, so all other reference fields
 * stay shared with the source.
 */
using Build.Common.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Build.Common.PropertyClasses.Project
{
    /// <summary>
    /// Binary serialization of this type walks every instance field, including _parentAssay and the
    /// collections, so the objects they reference are written out along with the vial.
    /// </summary>
    [Serializable]
    public class VialParametersItem : INotifyPropertyChanged, ICloneable
    {
        private string _colorForOverlay;
        private string _sample;
        private int _sampleNr;
        private string _concentration;
        private string _concentrationAnalyte;
        private string _volume;
        private string _volumeWithoutDeadVolume;
        private string _deadVolume;
        /// <summary>
        /// None is not one of the four entries in _vialTypeList, so a new item matches none of the
        /// offered choices until SelectedType is set.
        /// </summary>
        private VialType _selectedType = VialType.None;
        /// <summary>
        /// Each instance gets its own list of the four selectable types, but Clone passes this
        /// reference to the copy unchanged.
        /// </summary>
        private ObservableCollection<VialType> _vialTypeList = new ObservableCollection<VialType>() { VialType.Buffer, VialType.Analyte, VialType.Ligand, VialType.Other };
        private bool _isUsed = false;
        /// <summary>
        /// A HashSet, so adding the same assay name twice keeps one entry; this is the only
        /// collection Clone copies.
        /// </summary>
        private HashSet<string> _assaysList = new HashSet<string>();
        private string _vialName;
        private string _vialName96;
        /// <summary>
        /// Starts fully opaque; the constructor leaves it unchanged.
        /// </summary>
        private double _opacity = 1;
        /// <summary>
        /// Initialised here rather than in the constructor, so VolumeOld starts as "0".
        /// </summary>
        private string _volumeOld = "0";
        private string _aos;
        private string _mass;
        private string _time;
        private string _timeAssociation;
        private string _timeDissociation;
        private bool _deleteActive = true;
        private string _vial;
        private string _inset;
        /// <summary>
        /// Back-reference to the owning assay, taken as-is from the constructor argument, which may
        /// be null.
        /// </summary>
        private Assay _parentAssay;
        private bool _isHighlighted;
        private bool _isSampleNameReadOnly = false;
        private ObservableCollection<VolumeConsumptionItem> _volumeConsumption;
        private string _transferVolume;
        private string _bufferVolume;
        private bool _showLigandTooltip;

        /// <summary>
        /// Text fields start as "" or "0", not null, so the first setter comparison and any binding
        /// see a defined string. Opacity, VolumeOld, SelectedType, IsUsed and IsHighlighted keep
        /// their field initialiser values.
        /// </summary>
        public VialParametersItem(Assay parentAssay)
        {
            // WPF Color.ToString gives the "#AARRGGBB" form, so the default overlay colour is the
            // string "#FF000000", opaque black.
            _colorForOverlay = Color.FromRgb(0, 0, 0).ToString();
            _volume = "0";
            _volumeWithoutDeadVolume = "0";
            _deadVolume = "0";
            _sample = "";
            _sampleNr = 0;
            _concentration = "";
            _concentrationAnalyte = "";
            _vialName = "";
            _vialName96 = "";
            // Aos and Mass default to zero written in scientific notation; nothing here parses or
            // formats them again.
            _aos = "0.0E+00";
            _mass = "0.0E+00";
            _time = "0";
            _timeAssociation = "0";
            _timeDissociation = "0";
            _deleteActive = true;
            _vial = "";
            _inset = "";
            _parentAssay = parentAssay;
            _isSampleNameReadOnly = false;
            _volumeConsumption = new ObservableCollection<VolumeConsumptionItem>();
            _transferVolume = "0";
            _bufferVolume = "0";
            _showLigandTooltip = false;
        }

        public bool ShowLigandTooltip
        {
            get { return _showLigandTooltip; }
            set
            {
                // Assigning the current value raises no PropertyChanged, so bindings that write
                // back the same value do not cause extra notifications.
                if (value != _showLigandTooltip)
                {
                    _showLigandTooltip = value;
                    OnPropertyChanged();
                }
            }
        }

        public string TransferVolume
        {
            get { return _transferVolume; }
            set
            {
                // String != compares text, not references, so an equal string from another source
                // raises nothing.
                if (_transferVolume != value)
                {
                    _transferVolume = value;
                    OnPropertyChanged();
                }
            }
        }

        public string BufferVolume
        {
            get { return _bufferVolume; }
            set
            {
                if (_bufferVolume != value)
                {
                    _bufferVolume = value;
                    OnPropertyChanged();
                }
            }
        }

        public ObservableCollection<VolumeConsumptionItem> VolumeConsumption
        {
            get
            {
                return _volumeConsumption;
            }
            set
            {
                // Only a different collection reference notifies here; adding or removing items
                // inside the collection raises its own CollectionChanged instead.
                if (value != _volumeConsumption)
                {
                    _volumeConsumption = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsSampleNameReadOnly
        {
            get
            {
                return _isSampleNameReadOnly;
            }
            set
            {
                if (value != _isSampleNameReadOnly)
                {
                    _isSampleNameReadOnly = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }

        public Assay ParentAssay
        {
            get
            {
                return _parentAssay;
            }
            set
            {
                if (value != _parentAssay)
                {
                    _parentAssay = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Vial
        {
            get
            {
                return _vial;
            }
            set
            {
                if (_vial != value)
                {
                    _vial = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Inset
        {
            get
            {
                return _inset;
            }
            set
            {
                if (_inset != value)
                {
                    _inset = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ColorForOverlay
        {
            get { return _colorForOverlay; }
            set
            {
                if (_colorForOverlay != value)
                {
                    _colorForOverlay = value;
                    OnPropertyChanged();
                }
            }
        }

        public string TimeAssociation
        {
            get { return _timeAssociation; }
            set {
                if (value != _timeAssociation)
                {
                    _timeAssociation = value;
                    OnPropertyChanged();
                }
            }
        }

        public string TimeDissociation
        {
            get { return _timeDissociation; }
            set {
                if (value != _timeDissociation)
                {
                    _timeDissociation = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Time
        {
            get { return _time; }
            set {
                if (value != _time)
                {
                    _time = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Mass
        {
            get { return _mass; }
            set
            {
                if (value != _mass)
                {
                    _mass = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Aos
        {
            get { return _aos; }
            set
            {
                if (value != _aos)
                {
                    _aos = value;
                    OnPropertyChanged();
                }
            }
        }

        // External name (usually used in SPR software UI)
        public string VialName
        {
            get { return _vialName; }
            set
            {
                if (value != _vialName)
                {
                    _vialName = value;
                    OnPropertyChanged();
                }
            }
        }

        // Internal name of vial tool plate
        public string VialName96
        {
            get { return _vialName96; }
            set
            {
                if (value != _vialName96)
                {
                    _vialName96 = value;
                    OnPropertyChanged();
                }
            }
        }

        public double Opacity
        {
            get { return _opacity; }
            set
            {
                // Exact double comparison: 0.5 to 0.5 raises nothing, but NaN never equals itself,
                // so assigning NaN raises every time.
                if (value != _opacity)
                {
                    _opacity = value;
                    OnPropertyChanged();
                }
            }
        }

        public HashSet<string> AssaysList
        {
            get { return _assaysList; }
            set {
                // A new set instance notifies, while Add or Remove through the getter changes the
                // set without any notification.
                if (value != _assaysList)
                {
                    _assaysList = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsUsed
        {
            get { return _isUsed; }
            set
            {
                if (value != _isUsed)
                {
                    _isUsed = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool DeleteActive
        {
            get { return _deleteActive; }
            set
            {
                if (value != _deleteActive)
                {
                    _deleteActive = value;
                    OnPropertyChanged();
                }
            }
        }

        // Name of sample to be used for samples overview and data files
        public string Sample
        {
            get
            {
                return _sample;
            }
            set
            {
                if (value != _sample)
                {
                    _sample = value;
                    OnPropertyChanged();
                }
            }
        }

        public int SampleNr
        {
            get
            {
                return _sampleNr;
            }
            set
            {
                if (value != _sampleNr)
                {
                    _sampleNr = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Concentration
        {
            get
            {
                return _concentration;
            }
            set
            {
                if (value != _concentration)
                {
                    _concentration = value;
                    OnPropertyChanged();
                }
            }
        }

        public string ConcentrationAnalyte
        {
            get
            {
                return _concentrationAnalyte;
            }
            set
            {
                if (value != _concentrationAnalyte)
                {
                    _concentrationAnalyte = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                if (value != _volume)
                {
                    _volume = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Stored independently of Volume; nothing in this class copies Volume into it or compares
        /// the two.
        /// </summary>
        public string VolumeOld
        {
            get { return _volumeOld; }
            set
            {
                if (value != _volumeOld)
                {
                    _volumeOld = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// VolumeWithoutDeadVolume, DeadVolume and Volume are separate strings; this class does not
        /// keep any sum between them, so callers must update them together.
        /// </summary>
        public string VolumeWithoutDeadVolume
        {
            get
            {
                return _volumeWithoutDeadVolume;
            }
            set
            {
                if (value != _volumeWithoutDeadVolume)
                {
                    _volumeWithoutDeadVolume = value;
                    OnPropertyChanged();
                }
            }
        }

        public string DeadVolume
        {
            get
            {
                return _deadVolume;
            }
            set
            {
                if (value != _deadVolume)
                {
                    _deadVolume = value;
                    OnPropertyChanged();
                }
            }
        }

        public VialType SelectedType
        {
            get { return _selectedType; }
            set
            {
                // Enum comparison, so setting None again after construction is ignored.
                if (value != _selectedType)
                {
                    _selectedType = value;
                    OnPropertyChanged();
                }
            }
        }

        public ObservableCollection<VialType> VialTypeList
        {
            get { return _vialTypeList; }
            set
            {
                if (value != _vialTypeList)
                {
                    _vialTypeList = value;
                    OnPropertyChanged();
                }
            }
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// Applies NonSerialized to the event's delegate field, so subscribers such as UI objects
        /// are not serialized; after deserialization PropertyChanged is null until listeners
        /// subscribe again.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called from each setter with no argument, so propertyName becomes that property's name,
        /// for example "Volume".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public object Clone()
        {
            // MemberwiseClone copies every field, including the event's delegate, so the copy
            // starts with the same PropertyChanged subscribers and shares ParentAssay,
            // VolumeConsumption and VialTypeList with the source.
            VialParametersItem retval = (VialParametersItem)this.MemberwiseClone();
            // These fields already hold the same values after MemberwiseClone, so each setter
            // finds no difference and raises nothing.
            retval.Sample = this.Sample;
            retval.Concentration = this.Concentration;
            retval.Volume = this.Volume;
            retval.Volume = this.Volume;
            retval.VialName = this.VialName;
            retval.VialName96 = this.VialName96;
            retval.SelectedType = this.SelectedType;
            retval.IsUsed = this.IsUsed;
            retval.Opacity = this.Opacity;
            // A new set is a different reference, so this assignment does raise PropertyChanged,
            // sent with the clone as sender to the subscribers copied from the source.
            retval.AssaysList = new HashSet<string>();
            foreach (string item in this.AssaysList)
            {
                // string.Clone returns the same instance, so the new set holds the same string
                // objects; strings are immutable, so only set membership is separated from the
                // source.
                retval.AssaysList.Add((string)item.Clone());
            }
            // Returned as object per ICloneable; callers cast back to VialParametersItem.
            return retval;
        }
    }
}
