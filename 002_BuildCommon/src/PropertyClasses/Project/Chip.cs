/*
 * Holds the data of one sensor chip as serializable, bindable properties. Each setter stores the
 * value and raises PropertyChanged with the property's name only when the new value differs;
 * strings compare by text, lists by reference. The constructor gives every string an empty value
 * and every list an empty collection, and leaves SelectedChipName at the enum's default and Sizing
 * false. The event is excluded from serialization, so a copy keeps the data but none of the
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Build.Common.Enums;

namespace Build.Common.PropertyClasses.Project
{
    /// <summary>
    /// A sensor chip that a project can run on, with the default ligand names and the
    /// concentrations and hybridizations offered for it.
    /// </summary>
    [Serializable]
    public class Chip : INotifyPropertyChanged
    {
        private ChipName _selectedChipName;
        private string _defaultcNL;
        private string _defaultLigand;
        private string _target;
        private string _control;
        private string _cControl;
        private bool _sizing;
        /// <summary>
        /// Plain lists, not observable: adding or removing items raises no notification at all, so
        /// a change becomes visible only when a new list is assigned.
        /// </summary>
        private List<string> _concentrationList;
        private List<int> _hybridizationList;
        private ObservableCollection<LigandType> _ligandTypeList;

        public Chip()
        {
            _defaultcNL = "";
            _defaultLigand = "";
            _target = "";
            _control = "";
            _cControl = "";
            // HybridizationList runs parallel to ConcentrationList.
            _concentrationList = new List<string>();
            // Nothing in this class checks that HybridizationList and ConcentrationList have the
            // same length.
            _hybridizationList = new List<int>();
            _ligandTypeList = new ObservableCollection<LigandType>();
        }

        public ChipName SelectedChipName
        {
            get { return _selectedChipName; }
            set
            {
                if (value != _selectedChipName)
                {
                    _selectedChipName = value;
                    OnPropertyChanged("SelectedChipName");
                }
            }
        }

        public string DefaultcNL
        {
            get { return _defaultcNL; }
            set
            {
                if (value != _defaultcNL)
                {
                    _defaultcNL = value;
                    OnPropertyChanged("DefaultcNL");
                }
            }
        }

        public string DefaultLigand
        {
            get { return _defaultLigand; }
            set
            {
                if (value != _defaultLigand)
                {
                    _defaultLigand = value;
                    OnPropertyChanged("DefaultLigand");
                }
            }
        }

        public string Target
        {
            get { return _target; }
            set
            {
                if (value != _target)
                {
                    _target = value;
                    OnPropertyChanged("Target");
                }
            }
        }

        public string Control
        {
            get { return _control; }
            set
            {
                if (value != _control)
                {
                    _control = value;
                    OnPropertyChanged("Control");
                }
            }
        }

        public string CControl
        {
            get { return _cControl; }
            set
            {
                if (value != _cControl)
                {
                    _cControl = value;
                    OnPropertyChanged("CControl");
                }
            }
        }

        public bool Sizing
        {
            get { return _sizing; }
            set
            {
                if (value != _sizing)
                {
                    _sizing = value;
                    OnPropertyChanged("Sizing");
                }
            }
        }

        /// <summary>
        /// Compared by reference, so assigning the same list again after changing it raises
        /// nothing; a new list instance must be assigned.
        /// </summary>
        public List<string> ConcentrationList
        {
            get { return _concentrationList; }
            set
            {
                if (value != _concentrationList)
                {
                    _concentrationList = value;
                    OnPropertyChanged("ConcentrationList");
                }
            }
        }

        public List<int> HybridizationList
        {
            get { return _hybridizationList; }
            set
            {
                if (value != _hybridizationList)
                {
                    _hybridizationList = value;
                    OnPropertyChanged("HybridizationList");
                }
            }
        }

        /// <summary>
        /// Observable, unlike the two plain lists, so bindings see ligand types being added or
        /// removed.
        /// </summary>
        public ObservableCollection<LigandType> LigandTypeList
        {
            get { return _ligandTypeList; }
            set
            {
                if (value != _ligandTypeList)
                {
                    _ligandTypeList = value;
                    OnPropertyChanged("LigandTypeList");
                }
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Not virtual and without CallerMemberName, so every setter passes its own name as text.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
