/*
 * Describes a named solution with its solvent ingredients and two flags, and gives it the value
 * equality that SampleClass uses when it compares samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    /// <summary>
    /// A solution such as a buffer, named, with the ingredients it is made of.
    /// </summary>
    [Serializable]
    public class Solution : IEquatable<Solution>
    {
        public Solution()
        {
            Name = "";
            Solvents = new List<Ingredient>();
        }

        public string Name { get; set; }

        public List<Ingredient> Solvents { get; set; }

        public bool IsBuffered { get; set; }

        public bool HasReducingAgent { get; set; }

        public bool Equals(Solution other)
        {
            if (ReferenceEquals(null, other))
                return false;

            // Solvents must match item by item in the same order, so the same ingredients listed
            // in another order make the solutions unequal. A null list is treated as empty. The
            // hash uses Name alone, which every equal pair shares.
            return ReferenceEquals(this, other)
                   || (Name == other.Name && IsBuffered == other.IsBuffered && HasReducingAgent == other.HasReducingAgent
                       && (Solvents ?? new List<Ingredient>()).SequenceEqual(other.Solvents ?? new List<Ingredient>()));
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Solution);
        }

        public override int GetHashCode()
        {
            return Name != null ? Name.GetHashCode() : 0;
        }
    }
}
