/*
 * Turns text made of a number, an optional E exponent and an optional prefixed unit into a double
 * held in SelectedStandardUnit, and formats it back with a best-fit prefix. The ValueWithUnit
 * setter completes missing units, checks the exponent range, converts the value and notifies.
 * ValueWithoutUnit sets the number directly. Derived constructors set BaseUnit,
 * SelectedStandardUnit and the exponent limits, and wrap both properties.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace Build.Common.PropertyClasses.Project.ValueWithUnitData
{
	[Serializable]
	public abstract class ValueWithUnitData : INotifyPropertyChanged
	{
        protected string BaseUnit;

		private string _valueWithUnit;

        public string SelectedStandardUnit { get; set; }

        private double _valueWithoutUnit;

        protected double MaxExponent;
        protected double MinExponent;

        /// <summary>
        /// Only unsigned digits with an optional fractional part match, so "-1" or ".5" fail
        /// RegexMain and are ignored by the setter.
        /// </summary>
        private const string VALUE_REGEX = @"(?<value>\d+(\.\d+)?)";
        private const string EXPONENT_REGEX = @"(?<exponent>[+-]?\d{1,2}))?)";

        /// <summary>
        /// Both the prefix and the base unit are optional here. The greedy form below requires the
        /// base unit, which is how IsBaseUnitPresent detects it.
        /// </summary>
        protected virtual string UnitRegex()
        {
            return @"(?<unit>(?<prefix>[" + PrefixUnitClass.GetAllPrefixes() + @"]?)(?<baseunit>(" + BaseUnit +
                      @")?))";
        }

        protected virtual string UnitRegexGreedy()
        {
            return @"(?<unit>(?<prefix>[" + PrefixUnitClass.GetAllPrefixes() + @"]?)(?<baseunit>(" + BaseUnit +
                      @")))";
        }

        /// <summary>
        /// A new Regex is built on every access, and its pattern includes BaseUnit, which the
        /// derived constructors set.
        /// </summary>
        public Regex RegexMain
        {
            get { return new Regex(@"^" + VALUE_REGEX + @"\s*(([Ee]" + EXPONENT_REGEX + @"\s*" + UnitRegex() + @"$"); }
        }

        private Regex RegexGreedy
        {
            get { return new Regex(@"^" + VALUE_REGEX + @"\s*(([Ee]" + EXPONENT_REGEX + @"\s*" + UnitRegexGreedy() + @"$"); }
        }
        
        protected string ValueWithUnit
		{
			get { return GetValueWithString(); }
			set
			{
				if (value != _valueWithUnit)
				{
                    // With no unit at all, SelectedStandardUnit is appended, so "35" becomes
                    // "35kDa" for molecular weight. If the base unit is then still missing,
                    // BaseUnit is appended. A null value throws in Match.
                    if (RegexMain.Match(value).Groups["unit"].Value == String.Empty)
                        value += SelectedStandardUnit;

                    if (!IsBaseUnitPresent(value))
						value += BaseUnit;
                    
                    // Input that does not match the pattern or falls outside the exponent limits
                    // is dropped silently, with no value change and no notification.
                    if (CheckIfUnitIsAvailable(value))
                    {
                        SetValueInStandardUnit(value);
                        // CallerMemberName makes this notify "ValueWithUnit"; the derived wrappers
                        // also raise their own property name.
                        OnPropertyChanged();
                    }
				}
			}
		}

        protected virtual bool IsBaseUnitPresent(string inputString)
        {
            return RegexGreedy.Match(inputString).Success;
        }

        protected double ValueWithoutUnit
        {
            get
            {
                return _valueWithoutUnit;
            }
            set
            {
                if(value != _valueWithoutUnit)
                {
                    _valueWithoutUnit = value;
                    // An empty name refreshes every binding, so views of the derived classes'
                    // number and text-with-unit properties both show the new value.
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        protected virtual string GetValueWithString()
        {
            // Scales the stored number from the standard unit to the base unit, then lets
            // PrefixUnitClass choose a prefix and rescale. The en-US formatting keeps a point as
            // the decimal separator.
            var valueWithUnit = ValueWithoutUnit*Math.Pow(10, GetExponentFromUnit(SelectedStandardUnit));
            var prefix = PrefixUnitClass.GetBestPrefixFromValue(valueWithUnit, out valueWithUnit);
            
            return string.Format("{0} {1}{2}", valueWithUnit.ToString(new CultureInfo("en-US")), prefix, BaseUnit);
        }

        protected virtual double GetExponentFromUnit(string unit)
        {
            // Uses the greedy pattern, so the unit must include its base unit for a prefix to be
            // found.
            Regex regex = new Regex(UnitRegexGreedy());

            var prefix = regex.Match(unit).Groups["prefix"].Value;

            return PrefixUnitClass.GetExponentFromPrefix(prefix);
        }

		protected virtual bool CheckIfUnitIsAvailable(string valueWithUnit)
		{
		    if (!RegexMain.Match(valueWithUnit).Success)
		        return false;

            double exponent;

		    // When there is no E exponent, the group is empty, TryParse fails, and exponent is
		    // left at 0.
		    double.TryParse(RegexMain.Match(valueWithUnit).Groups["exponent"].Value, out exponent);

		    string unit = RegexMain.Match(valueWithUnit).Groups["unit"].Value;

            exponent += GetExponentFromUnit(unit);

            // Only the exponents are compared; the digits before them do not count toward the
            // range.
            return (exponent >= MinExponent && exponent <= MaxExponent);
		}
        
        /// <summary>
        /// Example for concentration: "2.5E1 M" gives value 2.5 and exponent 1. The input unit and
        /// the standard unit share the same prefix, so their exponents cancel and 25 is stored.
        /// </summary>
        private void SetValueInStandardUnit(string valueWithUnit)
        {
            double value = Convert.ToDouble(RegexMain.Match(valueWithUnit).Groups["value"].Value, new CultureInfo("en-US"));

            double exponent;
            double.TryParse(
                RegexMain.Match(valueWithUnit).Groups["exponent"].Value, out exponent);

            string unit = RegexMain.Match(valueWithUnit).Groups["unit"].Value;

            exponent += GetExponentFromUnit(unit);
            exponent -= GetExponentFromUnit(SelectedStandardUnit);

            // Written to the field directly, bypassing ValueWithoutUnit's notification; the
            // ValueWithUnit setter raises one afterwards.
            _valueWithoutUnit = value * Math.Pow(10, exponent);
        }

		/// <summary>
		/// Not serialized, so BinaryFormatter clones and restored objects start with no
		/// subscribers.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		
		public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
