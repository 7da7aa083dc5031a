/*
 * Holds the data for one plot of ligands against time: a concentration kept as text, two
 * observable lists of time/ligand points (the Ass and Dis lists) and three overlay colors stored
 * as strings. Each property setter raises PropertyChanged only when the new value differs from the
 * stored one. Clone makes a deep copy of a plot by refilling both lists with cloned
 * LigantsTimeItem entries. The strings are shared between copies because strings are immutable.
 * Both classes are serializable but leave their event fields out of serialization.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Build.Common.PropertyClasses.Project.Kinetics
{
    [Serializable]
   public  class LigandsTimePlot : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts both lists empty rather than null, which Clone's loops rely on. All three colors
        /// start as opaque black, in the string form that Color.ToString produces.
        /// </summary>
        public LigandsTimePlot()
        {
            _ligantsTimeListAss = new ObservableCollection<LigantsTimeItem>();
            _colorForOverlayAss = System.Windows.Media.Color.FromRgb(000, 000, 000).ToString();
            _ligantsTimeListDis = new ObservableCollection<LigantsTimeItem>();
            _colorForOverlayDis = System.Windows.Media.Color.FromRgb(000, 000, 000).ToString();
            _colorForOverlay = System.Windows.Media.Color.FromRgb(000, 000, 000).ToString();
            // A new plot has the concentration "0".
            _concentration = "0";
        }

        private string _concentration;
        public string Concentration
        {
            get { return _concentration; }
            set
            {
                // The string != operator compares by value, so assigning an equal string raises no
                // event.
                if (_concentration != value)
                {
                    _concentration = value;
                    OnPropertyChanged();
                }
            }
        }

        private ObservableCollection<LigantsTimeItem> _ligantsTimeListAss;
        public ObservableCollection<LigantsTimeItem> LigantsTimeListAss
        {
            get { return _ligantsTimeListAss; }
            set
            {
                // Lists are compared by reference, so adding or removing points never runs this
                // setter. Those changes are reported through the collection's own
                // CollectionChanged event.
                if (value != _ligantsTimeListAss)
                {
                    _ligantsTimeListAss = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _colorForOverlayAss;
        public string ColorForOverlayAss
        {
            get { return _colorForOverlayAss; }
            set
            {
                if (_colorForOverlayAss != value)
                {
                    _colorForOverlayAss = value;
                    OnPropertyChanged();
                }
            }
        }


        private ObservableCollection<LigantsTimeItem> _ligantsTimeListDis;
        public ObservableCollection<LigantsTimeItem> LigantsTimeListDis
        {
            get { return _ligantsTimeListDis; }
            set
            {
                if (value != _ligantsTimeListDis)
                {
                    _ligantsTimeListDis = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _colorForOverlayDis;
        public string ColorForOverlayDis
        {
            get { return _colorForOverlayDis; }
            set
            {
                if (_colorForOverlayDis != value)
                {
                    _colorForOverlayDis = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _colorForOverlay;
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

        /// <summary>
        /// The field: target puts NonSerialized on the generated delegate field. Subscribers are
        /// not written out, and after deserialization the field is null, which OnPropertyChanged
        /// checks for.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example "Concentration" when
        /// called from that setter.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local keeps it from turning null between the check and the
            // call if another thread unsubscribes.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }


        public object Clone()
        {
            // MemberwiseClone copies every field, including the PropertyChanged delegate. The copy
            // therefore starts with the original's subscribers, and the list assignments below
            // notify them with the copy as sender.
            LigandsTimePlot newLigandsTimePlot = (LigandsTimePlot)this.MemberwiseClone();

            // Gives the copy its own list so edits to its points don't reach the original. Both
            // source lists must be non-null here.
            newLigandsTimePlot.LigantsTimeListAss = new ObservableCollection<LigantsTimeItem>();
            foreach (LigantsTimeItem item in this.LigantsTimeListAss)
            {
                newLigandsTimePlot.LigantsTimeListAss.Add((LigantsTimeItem)item.Clone());
            }

            newLigandsTimePlot.LigantsTimeListDis = new ObservableCollection<LigantsTimeItem>();
            foreach (LigantsTimeItem item in this.LigantsTimeListDis)
            {
                newLigandsTimePlot.LigantsTimeListDis.Add((LigantsTimeItem)item.Clone());
            }

            return newLigandsTimePlot;
        }
    }
   
     [Serializable]
    public class LigantsTimeItem:INotifyPropertyChanged, ICloneable
    {
        private double _time;
        public double Time
        {
            get { return _time; }
            set
            {
                // With doubles, NaN != NaN is true, so assigning NaN raises the event every time.
                if (value != _time)
                {
                    _time = value;
                    OnPropertyChanged();
                }
            }
        }

        private double _ligands;
        public double Ligands
        {
            get { return _ligands; }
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
            // Both data fields are doubles, so a memberwise copy is fully independent. The
            // PropertyChanged delegate is copied too.
            return MemberwiseClone();
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
