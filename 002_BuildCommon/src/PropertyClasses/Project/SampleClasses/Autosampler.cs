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
        /// Puts every sample into a container: samples of the same name share one, at the position
        /// the user fixed for that name or else at the next free one. Returns false when the tray
        /// has too few places.
        /// </summary>
        public bool FillAutosamplerContainersWithAssaySamples(List<AssaySample> samples)
        {
            Containers = new List<AutosamplerContainer>();
            var free = GetPositions(IsWithWellplate);
            foreach (var manual in ManualContainerPositions.Where(x => x.Count > 1))
            {
                free.RemoveAll(manual.Skip(1).Contains);
            }

            foreach (var sample in samples)
            {
                var container = Containers.FirstOrDefault(x => x.Name == sample.Name);
                if (container == null)
                {
                    var manual = ManualContainerPositions.FirstOrDefault(x => x.Count > 1 && x[0] == sample.Name);
                    string position = manual != null ? manual[1] : free.FirstOrDefault();
                    if (position == null)
                    {
                        return false;
                    }

                    free.Remove(position);
                    container = new AutosamplerContainer { Name = sample.Name, Position = position, Autosampler = this };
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
