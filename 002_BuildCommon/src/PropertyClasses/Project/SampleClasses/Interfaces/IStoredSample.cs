/*
 * Adds a Solution, a list of Ingredient items, and hybridization and main index fields to the
 * substance contract.
 */
using System.Collections.Generic;

namespace Build.Common.PropertyClasses.Project.SampleClasses.Interfaces
{
    public interface IStoredSample : ISubstance
    {
        Solution Solution { get; set; }

        List<Ingredient> Sample { get; set; }

        bool IsHybridizeable { get; set; }
        int MainSampleIndex { get; set; }
    }
}
