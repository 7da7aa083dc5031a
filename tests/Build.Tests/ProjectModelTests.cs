/*
 * Tests that copying a channel assay, with a wash nested inside it, and copying a stored sample
 * give objects that are equal in value but separate.
 */
using System;
using System.Linq;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Tools;
using Build.Common.PropertyClasses.Project.Wash;
using Xunit;

namespace Build.Tests
{
    // Under Mono only the tool assays and the stored-sample classes load: ProjectContainer (its
    // KineticAssay collections hold GridLength fields), VialData, AssaySample (Color in its
    // constructor) and Autosampler instances (AutosamplerContainer brushes) need WPF at run time.
    public class ProjectModelTests
    {
        [Fact]
        public void AssayDeepCopyIsEqualInValueAndSeparate()
        {
            var wash = new WashAssay { Name = "Wash 1", Type = FileType.WashFile, WithNeedle = false, IsChannel2 = true };
            var channel = new ChannelAssay { Name = "Channel 1", Type = FileType.ChannelFile, ChannelNr = 1, IsDeleteable = false };
            ((Channel)channel.ScriptClass).AssaysAndToolsList.Add(wash);

            var copy = (ChannelAssay)channel.Clone();

            // The copy keeps the original's Key.
            Assert.Equal(new object[] { "Channel 1", FileType.ChannelFile, 1, false, channel.Key },
                new object[] { copy.Name, copy.Type, copy.ChannelNr, copy.IsDeleteable, copy.Key });
            var copiedWash = (WashAssay)((Channel)copy.ScriptClass).AssaysAndToolsList.Single();
            Assert.NotSame(wash, copiedWash);
            Assert.Equal(new object[] { "Wash 1", false, true }, new object[] { copiedWash.Name, copiedWash.WithNeedle, copiedWash.IsChannel2 });
            // The solution lists are compared item by item, so they only have to be equal in
            // value.
            Assert.Equal(wash.SolutionCollection, copiedWash.SolutionCollection);

            // Changes to the copy, and its notifications, do not reach the original.
            var notified = 0;
            wash.PropertyChanged += (s, e) => notified++;
            copiedWash.Name = "Wash 2";
            copiedWash.SolutionCollection.Clear();
            Assert.Equal("Wash 1", wash.Name);
            // The wash starts with four solutions, and clearing the copy's list leaves all of them
            // in place.
            Assert.Equal(4, wash.SolutionCollection.Count);
            // The handler is on the original, and only the copy changed.
            Assert.Equal(0, notified);
        }

        [Fact]
        public void StoredSampleCopyIsEqualInValueButForItsId()
        {
            var sample = new SampleClass
            {
                Name = "Ligand",
                Solution = new Solution { Name = "X40", Solvents = { new Ingredient { Concentration = 0.04 } } },
                Sample = { new Ingredient { Concentration = 1e-7, MolecularWeight = 15000 } }
            };

            var copy = (SampleClass)sample.Clone();
            // Equality is by value, and the solution is a new object.
            Assert.Equal(sample, copy);
            Assert.NotSame(sample.Solution, copy.Solution);

            copy.Id = Guid.NewGuid();
            // A new Id does not change equality, so Id is left out of the comparison.
            Assert.Equal(sample, copy);

            copy.Sample[0].Concentration = 2e-7;
            // Ingredient concentrations are part of equality, and the original's ingredient keeps
            // its own value.
            Assert.NotEqual(sample, copy);
            Assert.Equal(1e-7, sample.Sample[0].Concentration);
        }

    }
}
