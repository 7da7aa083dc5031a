/*
 * Sets volume defaults for the ValueWithUnitData base: values are held in microlitres with the
 * litre as base unit, and parsing and formatting come from the base class.
 */
using System;

namespace Build.Common.PropertyClasses.Project.ValueWithUnitData
{
    [Serializable]
    public class VolumeData : ValueWithUnitData
    {
        public VolumeData()
        {
            SelectedStandardUnit = "µl";
            // Finite exponent bounds here, where the time, temperature and sampling rate classes
            // use infinities.
            MinExponent = -15;
            MaxExponent = 1;
            BaseUnit = "l";
        }

        public string VolumeWithUnit
        {
            get
            {
                return ValueWithUnit;
            }
            set
            {
                ValueWithUnit = value;
                OnPropertyChanged("VolumeWithUnit");
            }
        }

        public double Volume
        {
            get
            { 
                return ValueWithoutUnit; 
            }
            set
            {
                ValueWithoutUnit = value;
            }
        }
    }
}
