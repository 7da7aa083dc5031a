/*
 * Holds one ingredient's concentration, molecular weight and two flags, and compares ingredients
 * by value so that Solution and SampleClass can match lists of them item by item.
 */
using System;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    /// <summary>
    /// One ingredient of a sample or solution: its concentration (M) and molecular weight (Da).
    /// </summary>
    [Serializable]
    public class Ingredient : IEquatable<Ingredient>
    {
        public double Concentration { get; set; }

        public double MolecularWeight { get; set; }

        public bool IsElement { get; set; }

        public bool IsReducingAgent { get; set; }

        public bool Equals(Ingredient other)
        {
            if (ReferenceEquals(null, other))
                return false;

            return ReferenceEquals(this, other)
                   || (Concentration.Equals(other.Concentration) && MolecularWeight.Equals(other.MolecularWeight)
                       && IsElement == other.IsElement && IsReducingAgent == other.IsReducingAgent);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Ingredient);
        }

        public override int GetHashCode()
        {
            // Only the two doubles feed the hash. Ingredients that are equal on all four values
            // also share these two, so equal ingredients always hash alike. Overflow in the
            // multiplication wraps instead of throwing.
            unchecked
            {
                return (Concentration.GetHashCode() * 397) ^ MolecularWeight.GetHashCode();
            }
        }
    }
}
