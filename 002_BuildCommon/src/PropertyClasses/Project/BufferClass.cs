/*
 * Holds a running buffer's two strings as serializable, bindable data; both start empty, and each
 * setter raises PropertyChanged only when the text actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Build.Common.PropertyClasses.Project
{
    /// <summary>
    /// A running buffer; Type names the kind ("X40", "X140", "Custom", ...) and Name is what
    /// the script and the pages show.
    /// </summary>
    [Serializable]
    public class BufferClass : INotifyPropertyChanged
    {
        private string _name;
        private string _type;

        public BufferClass()
        {
            _name = "";
            _type = "";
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

        public string Type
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
        /// Returns Name, so lists bound to buffers show it; it is empty until set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Not serialized, so a copied buffer starts without listeners.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
