/*
 * Holds a serializable, change-notifying list of ligand/concentration value pairs that can be
 * deep-copied. The plot owns an observable collection of items. Clone copies the plot memberwise,
 * then rebuilds the collection with a clone of each item, so the copy and the original share no
 * item instances. Each item raises PropertyChanged only when a value actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Build.Common.PropertyClasses.Project.Titration
{
    [Serializable]
    public class LigandsConcentrationPlot : ICloneable, INotifyPropertyChanged
    {
        private ObservableCollection<LigandsConcentrationItem> _ligandsConcentrationList;
        public LigandsConcentrationPlot()
        {
            // Starts with an empty collection so that a new plot can be cloned or enumerated right
            // away.
            _ligandsConcentrationList = new ObservableCollection<LigandsConcentrationItem>();
        }
        public ObservableCollection<LigandsConcentrationItem> LigandsConcentrationList
        {
            get => _ligandsConcentrationList;
            set
            {
                // This is a reference comparison: assigning the same collection raises no event,
                // and adds or removes inside the collection are not reported through this
                // property.
                if (value != _ligandsConcentrationList)
                {
                    _ligandsConcentrationList = value;
                    OnPropertyChanged();
                }
            }
        }
        #region INotifyPropertyChanged Members


        /// <summary>Raises when a property of this class has changed.</summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling setter, for example
        /// "LigandsConcentrationList".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public object Clone()
        {
            var sender = (LigandsConcentrationPlot)MemberwiseClone();
            // MemberwiseClone copies the collection reference and the event's subscribers, so this
            // assignment detaches the copy's list and notifies those shared subscribers.
            sender.LigandsConcentrationList = new ObservableCollection<LigandsConcentrationItem>();

            foreach (var elem in LigandsConcentrationList)
            {
                var clone = (LigandsConcentrationItem)elem.Clone();
                sender.LigandsConcentrationList.Add(clone);
            }

            return sender;
        }
    }
    [Serializable]
    public class LigandsConcentrationItem : INotifyPropertyChanged,ICloneable
    {
        private double _concentration;
        private double _ligands;

        public double Concentration
        {
            get => _concentration;
            set
            {
                // This is an exact double comparison; because NaN != NaN is true, assigning NaN
                // always raises the event.
                if (value != _concentration)
                {
                    _concentration = value;
                    OnPropertyChanged();
                }
            }
        }
        public double Ligands
        {
            get => _ligands;
            set
            {
                if (value != _ligands)
                {
                    _ligands = value;
                    OnPropertyChanged();
                }
            }
        }
        public object Clone()
        {
            // A shallow copy is enough for the two doubles, but the PropertyChanged subscribers
            // are copied along with them.
            return MemberwiseClone();
        }

        #region INotifyPropertyChanged Members


        /// <summary>Raises when a property of this class has changed.</summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion



    }
}
