/*
 * Holds display state (fill and border brushes, border thickness, tooltip, a serial-dilution flag
 * and a parameters item) and raises PropertyChanged from each setter only when the new value
 * differs from the stored one. Clone returns a shallow copy.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Build.Common.PropertyClasses.Project
{
    public class VialData : INotifyPropertyChanged, ICloneable
    {
        private Brush _color;
        private Brush _borderColor;
        private double _borderThickness;
        private string _tooltip;
        private VialParametersItem _parametersList;

        private bool _isOnlyForSerialDilution;

        /// <summary>
        /// Defaults are a white fill, a black border one unit thick and an empty tooltip. The
        /// parameters item is built here, so ParametersList is non-null until a caller replaces it.
        /// </summary>
        public VialData()
        {
            _color = Brushes.White;
            _borderColor = Brushes.Black;
            _borderThickness = 1;
            _tooltip = "";
            _isOnlyForSerialDilution = false;

            _parametersList = new VialParametersItem(null);
            
        }



        public bool IsOnlyForSerialDilution
        {
            get { return _isOnlyForSerialDilution; }
            set
            {
                if (value != _isOnlyForSerialDilution)
                {
                    _isOnlyForSerialDilution = value;
                    OnPropertyChanged("IsOnlyForSerialDilution");
                }
            }
        }

        public double BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                if (value != _borderThickness)
                {
                    _borderThickness = value;
                    OnPropertyChanged("BorderThickness");
                }
            }
        }

        public Brush Color
        {
            get { return _color; }
            set
            {
                // Brush comparison here is by reference, so assigning a different Brush object
                // with the same colour still raises a notification.
                if (value != _color)
                {
                    _color = value;
                    OnPropertyChanged("Color");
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
        public string Tooltip
        {
            get { return _tooltip; }
            set
            {
                // String comparison is by value, so assigning an equal string raises no event.
                if (value != _tooltip)
                {
                    _tooltip = value;
                    OnPropertyChanged("Tooltip");
                }
            }
        }
        public VialParametersItem ParametersList
        {
            get { return _parametersList; }
            set
            {
                if (value != _parametersList)
                {
                    _parametersList = value;
                    OnPropertyChanged("ParametersList");
                }
            }
        }


        /// <summary>
        /// Keeps the event's delegate field, and so its subscribers, out of serialized data.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying to a local means a handler removed after the null check cannot cause a null
            // call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The copy shares the same Brush and VialParametersItem objects, and also the same
        /// PropertyChanged subscribers, since the delegate field is copied too.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
