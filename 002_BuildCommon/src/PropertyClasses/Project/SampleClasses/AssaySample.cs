/*
 * Holds one sample in an assay run: its injection and dead volumes, pickup count, display settings
 * and the assay it came from, and raises a change notification through the base class whenever a
 * property really changes. Total volume is computed from the injection and dead volumes, and the
 * Required methods scale each figure by the repeated-pickup count. Two static factories build
 * samples with the running buffer as solution and a type picked by index from the defined
 * sample-type list. Equality and hashing rest on the base class plus the injection volume, dead
 * volume, total volume and type, so the other settings do not affect whether two samples compare
 * equal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    [Serializable]
    public class AssaySample : SampleClass, IAssaySample
    {
        private double _injectionVolume;
        private double _deadVolume;
        private double _volume;
        private Assay _sourceAssay;
        private string _predictedSampleDestination;
        private SampleType _type;
        private Container _container;
        private bool _isHighlighted;
        private string _transferVolume;
        private string _bufferVolume;
        private string _colorForOverlay;
        private int _repeatedPickup;
        private bool _isAutosamplerLoopIterationItem;
        private bool _isReference;
        private string _nameForAutosampler;

        /// <summary>
        /// Starts with zero volumes, one pickup and fresh empty assay and container objects, so
        /// neither reference is null on a new sample.
        /// </summary>
        public AssaySample() : base()
        {
            _injectionVolume = 0;
            _deadVolume = 0;
            _volume = 0;
            _sourceAssay = new Assay();
            _predictedSampleDestination = "";
            _container = new Container();
            _transferVolume = "0";
            _bufferVolume = "0";
            // Black is stored as the string form of a WPF color, in #AARRGGBB hex form, not as a
            // Color value.
            _colorForOverlay = System.Windows.Media.Color.FromRgb(0, 0, 0).ToString();
            _repeatedPickup = 1;
            _isAutosamplerLoopIterationItem = false;
            _isReference = false;
            // Copies whatever Name the base constructor left; a later change to Name does not
            // update this field, which is why both factories set it explicitly.
            _nameForAutosampler = Name;
        }

        public string NameForAutosampler
        {
            get => _nameForAutosampler;
            set
            {
                if (value != _nameForAutosampler)
                {
                    _nameForAutosampler = value;
                    OnPropertyChanged(nameof(NameForAutosampler));
                }
            }
        }

        public bool IsReference
        {
            get => _isReference;
            set
            {
                if (value != _isReference)
                {
                    _isReference = value;
                    OnPropertyChanged(nameof(IsReference));
                }
            }
        }

        public bool IsAutosamplerLoopIterationItem
        {
            get => _isAutosamplerLoopIterationItem;
            set
            {
                if (_isAutosamplerLoopIterationItem != value)
                {
                    _isAutosamplerLoopIterationItem = value;
                    OnPropertyChanged(nameof(IsAutosamplerLoopIterationItem));
                }
            }
        }

        /// <summary>
        /// Counts how many times the sample is drawn; it multiplies every Required figure below.
        /// </summary>
        public int RepeatedPickup
        {
            get => _repeatedPickup;
            set
            {
                // While the sample is marked as an autosampler loop-iteration item, every
                // assignment is ignored without notification, so the count stays at its last
                // value.
                if (_repeatedPickup != value && !_isAutosamplerLoopIterationItem)
                {
                    _repeatedPickup = value;
                    OnPropertyChanged(nameof(RepeatedPickup));
                }
            }
        }

        public string ColorForOverlay
        {
            get => _colorForOverlay;
            set
            {
                if (_colorForOverlay != value)
                {
                    _colorForOverlay = value;
                    OnPropertyChanged(nameof(ColorForOverlay));
                }
            }
        }

        public string TransferVolume
        {
            get => _transferVolume;
            set
            {
                if (_transferVolume != value)
                {
                    _transferVolume = value;
                    OnPropertyChanged(nameof(TransferVolume));
                }
            }
        }

        public string BufferVolume
        {
            get => _bufferVolume;
            set
            {
                if (_bufferVolume != value)
                {
                    _bufferVolume = value;
                    OnPropertyChanged(nameof(BufferVolume));
                }
            }
        }

        public bool IsHighlighted
        {
            get => _isHighlighted;
            set
            {
                if (value != _isHighlighted)
                {
                    _isHighlighted = value;
                    OnPropertyChanged(nameof(IsHighlighted));
                }
            }
        }

        public double Volume
        {
            // Always read as the sum of the two parts, so injection 50 and dead 10 reads 60
            // whatever was last assigned here.
            get => InjectionVolume + DeadVolume;
            set
            {
                if (_volume != value)
                {
                    _volume = value;
                    OnPropertyChanged(nameof(Volume));
                }
            }
        }

        public SampleType Type
        {
            get => _type;
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged(nameof(Type));
                }
            }
        }

        public double InjectionVolume
        {
            get => _injectionVolume;
            set
            {
                if (_injectionVolume != value)
                {
                    _injectionVolume = value;
                    OnPropertyChanged(nameof(InjectionVolume));
                }
            }
        }

        public double DeadVolume
        {
            get => _deadVolume;
            set
            {
                if (_deadVolume != value)
                {
                    _deadVolume = value;
                    OnPropertyChanged(nameof(DeadVolume));
                }
            }
        }

        public Assay SourceAssay
        {
            get => _sourceAssay;
            set
            {
                // Compared by reference, so assigning a distinct assay with equal contents still
                // raises a notification.
                if (!ReferenceEquals(_sourceAssay, value))
                {
                    _sourceAssay = value;
                    OnPropertyChanged(nameof(SourceAssay));
                }
            }
        }

        public string PredictedSampleDestination
        {
            get => _predictedSampleDestination;
            set
            {
                if (_predictedSampleDestination != value)
                {
                    _predictedSampleDestination = value;
                    OnPropertyChanged(nameof(PredictedSampleDestination));
                }
            }
        }

        public Container Container
        {
            get => _container;
            set
            {
                // Also compared by reference, like SourceAssay.
                if (!ReferenceEquals(_container, value))
                {
                    _container = value;
                    OnPropertyChanged(nameof(Container));
                }
            }
        }

        /// <summary>
        /// For dead volume 10 and three pickups this returns 30.
        /// </summary>
        public double RequiredDeadVolume()
        {
            return _deadVolume * _repeatedPickup;
        }

        public double RequiredInjectionVolume()
        {
            return _injectionVolume * _repeatedPickup;
        }

        /// <summary>
        /// Uses the computed Volume, so injection 50, dead 10 and three pickups give (50 + 10) * 3
        /// = 180.
        /// </summary>
        public double RequiredTotalVolume()
        {
            return Volume * _repeatedPickup;
        }

        /// <summary>
        /// The index must be valid for the defined sample-type list, or the indexer throws before
        /// any sample is returned. The sample list holds one ingredient carrying the given
        /// concentration and molecular weight, and the assay argument replaces the default empty
        /// one.
        /// </summary>
        public static AssaySample CreateAssaySample(string sampleName, double concentration, double molecularWeight,
            int sampleTypeIdx, Assay sourceAssay)
        {
            return
                new AssaySample
                {
                    Name = sampleName,
                    NameForAutosampler = sampleName,
                    Solution = GlobalParameters.RunningBuffer,
                    Type = DefinedParameters.SampleTypeList[sampleTypeIdx],
                    SourceAssay = sourceAssay,
                    Sample = new List<Ingredient>
                    {
                        new Ingredient
                        {
                            Concentration = concentration,
                            MolecularWeight = molecularWeight
                        }
                    }
                };
        }

        /// <summary>
        /// Same as the other factory but leaves the default empty assay and whatever sample list
        /// the base class provides.
        /// </summary>
        public static AssaySample CreateAssaySample(string sampleName, int sampleTypeIdx)
        {
            return
            new AssaySample
            {
                Name = sampleName,
                NameForAutosampler = sampleName,
                Solution = GlobalParameters.RunningBuffer,
                Type = DefinedParameters.SampleTypeList[sampleTypeIdx]
            };
        }

        #region Equality

        /// <summary>
        /// Settings such as pickup count, container, names, color and highlight are not compared,
        /// so samples differing only in those are equal.
        /// </summary>
        public bool Equals(IAssaySample other)
        {
            if (ReferenceEquals(null, other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The base comparison must pass first; only then are this class's volumes and type
            // checked.
            if (!base.Equals(other))
                return false;

            return InjectionVolume.Equals(other.InjectionVolume)
                   && DeadVolume.Equals(other.DeadVolume)
                   && Volume.Equals(other.Volume)
                   && Equals(Type, other.Type);
        }

        /// <summary>
        /// The base check runs before the null check, so the base implementation sees a null
        /// argument first.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a plain AssaySample.
            if (obj.GetType() != GetType())
                return false;

            // The cast makes overload resolution pick Equals(IAssaySample), which does the field
            // comparison.
            return Equals((AssaySample)obj);
        }

        /// <summary>
        /// Mixes the same values that Equals compares, so equal samples hash alike. Because they
        /// are all settable, a sample changed after being added to a hashed collection will be
        /// looked up in a different bucket.
        /// </summary>
        public override int GetHashCode()
        {
            // Multiplying by 397 can overflow; unchecked lets it wrap instead of throwing in a
            // checked build.
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ _injectionVolume.GetHashCode();
                hashCode = (hashCode * 397) ^ _deadVolume.GetHashCode();
                hashCode = (hashCode * 397) ^ Volume.GetHashCode();
                hashCode = (hashCode * 397) ^ (Type != null ? Type.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// object.Equals returns true for two nulls and false when only one side is null, and
        /// otherwise calls the virtual Equals override above.
        /// </summary>
        public static bool operator ==(AssaySample left, AssaySample right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AssaySample left, AssaySample right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
