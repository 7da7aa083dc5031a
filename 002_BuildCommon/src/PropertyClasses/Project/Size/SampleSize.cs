/*
 * Holds one sample's editable settings (name, number, molecular weight, concentrations, a list of
 * ligand concentrations and a reference flag) as an object that can be data-bound and serialized.
 * Each setter returns early when the new value equals the stored one. Otherwise it stores the
 * value and calls OnPropertyChanged, which reports the setter's own property name. Molecular
 * weight also has a lower-bound check and a string view that goes through the same checked setter.
 * Clone makes a shallow copy.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

// ReSharper disable once CheckNamespace
namespace Build.Common.PropertyClasses.Project.Size
{
    [Serializable]
    public class SampleSize : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Sets the defaults: three ligand entries in nM (100, 200 and 500). Concentration is 500,
        /// and ConcentrationEdit is "500 nM", the same as the last entry. Molecular weight is 20.
        /// Sample and SampleNr are left at null and 0.
        /// </summary>
        public SampleSize()
        {
            _concentrationType = "High";
            _showLigandTooltip = false;
            _concentrationLigandCollection = new ObservableCollection<ConcentrationData>
            {
                new ConcentrationData
                {
                    SelectedStandardUnit = "nM",
                    ConcentrationWithUnit = "100 nM"
                },
                new ConcentrationData
                {
                    SelectedStandardUnit = "nM",
                    ConcentrationWithUnit = "200 nM"
                },
                new ConcentrationData
                {
                    SelectedStandardUnit = "nM",
                    ConcentrationWithUnit = "500 nM"
                }
            };
            _concentration = 500;
            _concentrationEdit = new ConcentrationData
            {
                SelectedStandardUnit = "nM",
                ConcentrationWithUnit = "500 nM"
            };
			_molecularWeightSample = 20;
            _isReference = false;
        }

        public double MolecularWeightSample
        {
            get => _molecularWeightSample;
            set
            {
                // The equality test runs before validation, so assigning the current value again
                // never throws and never raises a notification.
                if (value == _molecularWeightSample) return;
                // Values below 0.001 are rejected. For example, 0.0005 throws and the stored value
                // (20 by default) stays as it was. Exactly 0.001 passes.
                if (value < ONE_DALTON_IN_KILODALTON)
                {
                    throw new ValidationException("Value must be greater than 1 Da");
                }

                _molecularWeightSample = value;
                OnPropertyChanged();
            }
        }

        public bool IsReference
        {
            get => _isReference;
            set
            {
                if (value == _isReference) return;
                _isReference = value;
                OnPropertyChanged();
            }
        }

        public const double ONE_DALTON_IN_KILODALTON = 0.001;
        private string _sample;
        private int _sampleNr;
        private double _molecularWeightSample;
        private double _concentration;
        private ConcentrationData _concentrationEdit;
        private string _concentrationType;
        private bool _showLigandTooltip;
        private ObservableCollection<ConcentrationData> _concentrationLigandCollection;
        private bool _isReference;

        public ObservableCollection<ConcentrationData> ConcentrationLigandCollection
        {
            get => _concentrationLigandCollection;
            set
            {
                // Only replacing the whole collection raises a notification here. Adding or
                // removing entries in the current collection never reaches this setter.
                if (value == _concentrationLigandCollection) return;
                _concentrationLigandCollection = value;
                OnPropertyChanged();
            }
        }
        
        public bool ShowLigandTooltip
        {
            get => _showLigandTooltip;
            set
            {
                if (value == _showLigandTooltip) return;
                _showLigandTooltip = value;
                OnPropertyChanged();
            }
        }
        
        public int SampleNr
        {
            get => _sampleNr;
            set
            {
                if (value == _sampleNr) return;
                _sampleNr = value;
                OnPropertyChanged();
            }
        }
        
        public string Sample
        {
            get => _sample;
            set
            {
                if (value == _sample) return;
                _sample = value;
                OnPropertyChanged();
            }
        }

        public double Concentration
        {
            get => _concentration;
            set
            {
                if (value == _concentration) return;
                _concentration = value;
                OnPropertyChanged();
            }
        }

        public ConcentrationData ConcentrationEdit
        {
            get => _concentrationEdit;
            set
            {
                if (value == _concentrationEdit) return;
                _concentrationEdit = value;
                OnPropertyChanged();
            }
        }

        public string ConcentrationType
        {
            get => _concentrationType;
            set
            {
                if (value == _concentrationType) return;
                _concentrationType = value;
                OnPropertyChanged();
            }
        }

        public object Clone()
        {
            // The copy is shallow. The clone shares the same ConcentrationLigandCollection and
            // ConcentrationEdit objects, so editing an entry in one shows in the other. The
            // PropertyChanged delegate field is copied too, so the clone notifies the original's
            // subscribers.
            return MemberwiseClone();
        }

        /// <summary>
        /// Marking the backing field NonSerialized keeps subscribers out of serialized data. A
        /// deserialized instance starts with no handlers until they are attached again.
        /// </summary>
        [field: NonSerialized]  public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // The null-conditional call makes raising with no subscribers a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string MolecularWeight
        {
            // Formats with the invariant culture, so the text always uses a dot as the decimal
            // separator, whatever the machine's locale.
            get { return MolecularWeightSample.ToString(System.Globalization.CultureInfo.InvariantCulture); }
            // Parses with the invariant culture, so "12.5" means 12.5 on every locale. Malformed
            // text throws in double.Parse before anything is stored. The change notification names
            // MolecularWeightSample, not MolecularWeight.
            set { MolecularWeightSample = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture); }
        }
    }
}
