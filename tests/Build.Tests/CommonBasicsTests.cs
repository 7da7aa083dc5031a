/*
 * Checks the Build.Common basics through their public members: naming a new project from the files
 * already in a folder, reading and writing values typed with a unit, clamping rates and combining
 * them into a third value, laying out a geometric concentration series, reading a file type back
 * from its name, and the change notices that keep a value's text in step with its number. Each
 * test builds its own objects, and only the first one touches disk, in a fresh folder of its own.
 */
using System.IO;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses.Project.TriangularData;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Xunit;

namespace Build.Tests
{
    public class CommonBasicsTests
    {
        [Fact]
        public void NewProjectNameFollowsTheHighestNumberInTheFolder()
        {
            var folder = TestFolders.NewEmptyFolder();
            // An empty folder has no numbered project yet, so numbering starts at 1.
            Assert.Equal("new assay 1", HelperForOpenSave.GetNewProjectName(new FileSystem(), folder));

            // Of these three files, only the two .dbb ones are expected to count, whatever the
            // case of the extension. The highest of them is 7, so the next name is 8, and the 9 of
            // the .txt file is passed over.
            File.WriteAllText(Path.Combine(folder, "new assay 3.dbb"), "");
            File.WriteAllText(Path.Combine(folder, "new assay 7.DBB"), "");
            File.WriteAllText(Path.Combine(folder, "new assay 9.txt"), "");
            Assert.Equal("new assay 8", HelperForOpenSave.GetNewProjectName(new FileSystem(), folder));
        }

        [Fact]
        public void ValuesWithUnitAreStoredInTheStandardUnitAndShownWithTheBestPrefix()
        {
            var volume = new VolumeData { VolumeWithUnit = "2 ml" };
            // The text "2 ml" is kept as 2000 in Volume, and the text reads back unchanged.
            Assert.Equal(2000, volume.Volume, 6);
            Assert.Equal("2 ml", volume.VolumeWithUnit);

            // A number typed without a unit is taken as it stands.
            var concentration = new ConcentrationData { ConcentrationWithUnit = "50" };
            Assert.Equal(50, concentration.Concentration, 6);
            concentration.ConcentrationWithUnit = "20 nM";
            // 20 nM is 20 × 1e-9 = 2e-8 in Concentration. The precision of 15 places is what tells
            // a value this small apart from others.
            Assert.Equal(2e-8, concentration.Concentration, 15);

            // An exponent beyond the allowed range leaves the value as it was.
            concentration.ConcentrationWithUnit = "5e3 M";
            Assert.Equal(2e-8, concentration.Concentration, 15);
        }

        [Fact]
        public void KineticsParametersKeepTheirLimitsAndComputeTheThirdValue()
        {
            var parameters = new KineticsParameters();
            parameters.SetLimitsOnRate(1e3, 1e7);
            // 1e9 lies above the upper limit of 1e7. While ThrowExceptionUponLimitViolation is
            // off, OnRate is held at 1e7 instead of raising an error.
            parameters.OnRate = 1e9;
            Assert.Equal(1e7, parameters.OnRate);

            parameters.OnRate = 1e6;
            parameters.OffRate = 1e-3;
            // The dissociation constant follows from the two rates: 1e-3 / 1e6 = 1e-9.
            Assert.Equal(1e-9, parameters.DissociationConstant, 15);

            parameters.ThrowExceptionUponLimitViolation = true;
            // With the flag set, a value below the lower limit of 1e3 throws instead of being
            // clamped.
            Assert.Throws<System.ComponentModel.DataAnnotations.ValidationException>(() => parameters.OnRate = 1);
        }

        [Fact]
        public void ConcentrationSeriesRunsGeometricallyFromTheLowestToTheHighest()
        {
            var concentrations = new ConcentrationParameters { ConcentrationsCount = 4 };
            concentrations.ConcentrationLowest = 1e-9;
            concentrations.ConcentrationSplittingFactor = 10;

            // The highest value is the lowest multiplied by the factor once for each of the three
            // steps between four values: 1e-9 × 10³ = 1e-6.
            Assert.Equal(1e-6, concentrations.ConcentrationHighest, 15);
            Assert.Equal(new[] { 1e-9, 1e-8, 1e-7, 1e-6 }, concentrations.ConcentrationRange(), new DoubleComparer(1e-15));
            // CalculateCount goes the other way, from the lowest value, the factor and the highest
            // value back to the count of 4.
            Assert.Equal(4, ConcentrationParameters.CalculateCount(1e-9, 10, 1e-6));
        }

        [Fact]
        public void ZeroConcentrationIsShownWithoutAPrefix()
        {
            // Zero has no prefix to scale to, so it is shown in plain molar.
            Assert.Equal("0 M", new ConcentrationData { Concentration = 0 }.ConcentrationWithUnit);
        }

        [Fact]
        public void TrimmingTheExtremesAtTheMaximumCountKeepsTheCount()
        {
            var concentrations = new ConcentrationParameters { ConcentrationsCount = 3 };
            concentrations.ConcentrationLowest = 1;
            concentrations.ConcentrationSplittingFactor = 2;
            // The count of 3 already sits at the upper limit.
            concentrations.SetLimitsConcentrationsCount(1, 3);

            // Before trimming, the series is 1, 2, 4. Afterwards the test expects 2, 4, 8: the
            // count stays at 3 and the whole series moves up one step by the factor of 2.
            concentrations.TrimExtremes();

            Assert.Equal(3, concentrations.ConcentrationsCount);
            Assert.Equal(2, concentrations.ConcentrationLowest, 9);
            Assert.Equal(8, concentrations.ConcentrationHighest, 9);
        }

        /// <summary>
        /// Compares doubles within a fixed tolerance, so a computed series can match the expected
        /// one despite rounding.
        /// </summary>
        private class DoubleComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            private readonly double _tolerance;

            public DoubleComparer(double tolerance)
            {
                _tolerance = tolerance;
            }

            public bool Equals(double x, double y)
            {
                return System.Math.Abs(x - y) <= _tolerance;
            }

            public int GetHashCode(double obj)
            {
                // Every value gets the same hash, because two values within the tolerance must not
                // land in different buckets. Equals alone decides whether they match.
                return 0;
            }
        }

        [Fact]
        public void TheAddAssayFileTypeIsReadBackFromItsName()
        {
            Assert.Equal(Build.Common.Enums.FileType.AddAssayFile,
                Build.Common.Enums.FileTypeMethods.ConvertStringToFileType("AddAssayFile"));
        }

        [Fact]
        public void SettingTheNumberRefreshesViewsOfTheTextWithUnit()
        {
            var temperature = new TemperatureData();
            var raised = new System.Collections.Generic.List<string>();
            temperature.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            temperature.Temperature = 30;

            // WPF refreshes a binding for its own property name or for an empty one.
            Assert.Contains(raised, name => string.IsNullOrEmpty(name) || name == "TemperatureWithUnit");
        }
    }
}
