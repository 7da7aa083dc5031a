/*
 * Gives concentration and molecular weight their units and exponent limits on top of
 * ValueWithUnitData. Each is exposed both as text with a unit and as a number in the standard
 * unit.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace Build.Common.PropertyClasses.Project.ValueWithUnitData
{
  [Serializable]
  public class ConcentrationData : ValueWithUnitData
  {
    public ConcentrationData()
    {
      SelectedStandardUnit = "M";
      // The limits apply to the written E exponent plus the prefix exponent, so an input is
      // refused when that sum falls outside -15 to 1, whatever its digits.
      MinExponent = -15;
      MaxExponent = 1;
      BaseUnit = "M";
    }

    public string ConcentrationWithUnit
    {
      get { return ValueWithUnit; }
      set
      {
        ValueWithUnit = value;
        OnPropertyChanged("ConcentrationWithUnit");
      }
    }

    public double Concentration
    {
      get { return ValueWithoutUnit; }
      set { ValueWithoutUnit = value; }
    }
  }

  [Serializable]
  public class MolecularWeightData : ValueWithUnitData
  {
    public MolecularWeightData()
    {
      SelectedStandardUnit = "kDa";
      // Infinite limits, so any parsed molecular weight passes the range check.
      MinExponent = Double.NegativeInfinity;
      MaxExponent = Double.PositiveInfinity;
      BaseUnit = "Da";
    }

    public string MolecularWeightWithUnit
    {
      get { return ValueWithUnit; }
      set
      {
        ValueWithUnit = value;
        OnPropertyChanged("MolecularWeightWithUnit");
      }
    }
    
    public double MolecularWeight
    {
      get { return ValueWithoutUnit; }
      set { ValueWithoutUnit = value; }
    }
  }
}
