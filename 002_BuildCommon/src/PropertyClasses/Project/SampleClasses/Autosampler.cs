using System;
using System.Collections.Generic;
using System.Linq;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    /// <summary>
    /// The autosampler of the instrument: the 48-vial tray ("A1" to "F10") or, with a wellplate,
    /// the 96-well plate ("a1" to "h12") with its large vials ("a13" to "c15", "d15" to "f15"). It
    /// places the samples of a project into containers and numbers the positions for the script.
    /// </summary>
    [Serializable]
    public class Autosampler
    {
        public Autosampler()
        {
            ManualContainerPositions = new List<List<string>>();
            Containers = new List<AutosamplerContainer>();
        }

        public bool IsWithWellplate { get; set; }

        /// <summary>
        /// Positions that the user fixed: each list is a sample name followed by its positions.
        /// </summary>
        public List<List<string>> ManualContainerPositions { get; set; }

        // A copied sample's container keeps the tray it is on, not the tray's other containers.
        [field: NonSerialized]
        public List<AutosamplerContainer> Containers { get; set; }

        /// <summary>
        /// The positions of the tray in use, in the order of their indices.
        /// </summary>
        public static List<string> GetPositions(bool isWithWellplate)
        {
            var positions = new List<string>();
            if (isWithWellplate)
            {
                foreach (var row in "abcdefgh")
                    for (int column = 1; column <= 12; column++)
                        positions.Add(row.ToString() + column);
                foreach (var row in "abc")
                    for (int column = 13; column <= 15; column++)
                        positions.Add(row.ToString() + column);
                foreach (var row in "def")
                    positions.Add(row + "15");
            }
            else
            {
                // Rows D to F start at column 5: the first four places hold the large vials.
                foreach (var row in "ABCDEF")
                    for (int column = row < 'D' ? 1 : 5; column <= 10; column++)
                        positions.Add(row.ToString() + column);
            }

            return positions;
        }

        /// <summary>
        /// The index of a position (1 for the first); 0 for a position that the tray lacks.
        /// </summary>
        public int GetIndexFromPosition(string position)
        {
            return GetPositions(IsWithWellplate).IndexOf(position) + 1;
        }

        /// <summary>
        /// Puts every sample into a container: each position the user fixed holds a container of
        /// its name, and the samples of a name fixed at several positions go into them in turn (a
        /// dilution series, one sample a vial); a sample takes the positions of its own assay's
        /// vials first, so two assays whose samples share a name each draw from their own vials.
        /// The samples of any other name share one container at the next free position. Returns
        /// false when the tray has too few places.
        /// </summary>
        public bool FillAutosamplerContainersWithAssaySamples(List<AssaySample> samples)
        {
            Containers = ManualContainerPositions.Where(x => x.Count > 1)
                .SelectMany(x => x.Skip(1).Select(y => new AutosamplerContainer { Name = x[0], NameForAutosampler = x[0], Position = y, Autosampler = this }))
                .ToList();
            var free = GetPositions(IsWithWellplate).Except(Containers.Select(x => x.Position)).ToList();
            var turns = new Dictionary<string, int>();

            foreach (var sample in samples)
            {
                var named = Containers.Where(x => x.Name == sample.Name).ToList();
                var own = named.Where(x => sample.SourceAssay != null && sample.SourceAssay.VialParameters.Any(y => (IsWithWellplate ? y.VialName96 : y.VialName) == x.Position)).ToList();
                if (own.Any())
                {
                    named = own;
                }

                // The samples that draw from the same containers take them in turn.
                var key = string.Join(",", named.Select(x => x.Position));
                int turn;
                turns.TryGetValue(key, out turn);
                turns[key] = turn + 1;
                var container = named.Any() ? named[turn % named.Count] : null;
                if (container == null)
                {
                    string position = free.FirstOrDefault();
                    if (position == null)
                    {
                        return false;
                    }

                    free.Remove(position);
                    container = new AutosamplerContainer { Name = sample.Name, NameForAutosampler = sample.Name, Position = position, Autosampler = this };
                    Containers.Add(container);
                }

                container.Content.Add(sample);
                container.Volume += sample.RequiredTotalVolume();
                sample.Container = container;
            }

            return true;
        }

        /// <summary>
        /// Orders the containers by the assay of their first sample, in the order of the assays,
        /// then by position index.
        /// </summary>
        public void SortAutosamplerContainers(List<Assay> assays)
        {
            Containers = Containers
                .OrderBy(x => x.Content.Count > 0 ? assays.IndexOf(x.Content[0].SourceAssay) : -1)
                .ThenBy(x => GetIndexFromPosition(x.Position))
                .ToList();
        }
    }
}
