/*
 * Tests for the settings-file helper, the notice flags on a project, the run-time text and the
 * helpers that fill vials for kinetic sizing. Tests that use the settings file point XDG_DATA_HOME
 * at a fresh empty folder and restore the old value in finally. Environment variables belong to
 * the whole process, so the shared "LocalApplicationData" collection keeps these classes from
 * running in parallel.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Build.Common;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Xunit;

namespace Build.Tests
{
    [Collection("LocalApplicationData")]
    public class CommonHelpersTests
    {
        [Fact]
        public void ConfigurationParametersAreSavedAndReadBackStartingWithoutAFile()
        {
            var oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", TestFolders.NewEmptyFolder());
            try
            {
                // The redirected folder is empty, so the test starts with no settings file.
                Assert.False(File.Exists(HelperForConfigFile.GetConfigFilePath()));
                // A missing file or key reads as an empty string.
                Assert.Equal("", HelperForConfigFile.GetParamFromConfig("Theme"));

                HelperForConfigFile.SaveParamInConfigFile("Theme", "dark");
                HelperForConfigFile.SaveParamInConfigFile("SavingPath", "/data");
                // Saving an existing key again overwrites it and leaves the other keys alone, so
                // the last value wins.
                HelperForConfigFile.SaveParamInConfigFile("Theme", "light");

                Assert.Equal("light", HelperForConfigFile.GetParamFromConfig("Theme"));
                Assert.Equal("/data", HelperForConfigFile.GetParamFromConfig("SavingPath"));
                Assert.Equal("", HelperForConfigFile.GetParamFromConfig("Color"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            }
        }

        [Fact]
        public void ANewProjectShowsTheNoticesThatTheSettingsDoNotHide()
        {
            var oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", TestFolders.NewEmptyFolder());
            try
            {
                // ProjectContainer's constructor needs WPF; the flags are plain properties.
                var project = (ProjectContainer)FormatterServices.GetUninitializedObject(typeof(ProjectContainer));
                HelperForPopup.ShowPopup(project);
                // With no settings, every notice is shown and DontShowMessage stays false.
                Assert.True(project.IsPassivationPopupVisible && project.IsReferenceMeltingPopupVisible);
                Assert.False(project.DontShowMessage);

                HelperForConfigFile.SaveParamInConfigFile("DontShowPopUp", "true");
                HelperForConfigFile.SaveParamInConfigFile("IsPassivationPopupVisible", "false");
                // DontShowPopUp sets DontShowMessage. A notice's own key set to false hides only
                // that notice, and the delete-assay notice stays visible.
                HelperForPopup.ShowPopup(project);
                Assert.True(project.DontShowMessage);
                Assert.False(project.IsPassivationPopupVisible);
                Assert.True(project.IsDeleteAssayPopupVisible);

                // ResetPopup clears the stored choices, so the next ShowPopup shows the
                // passivation notice again.
                HelperForPopup.ResetPopup(project);
                HelperForPopup.ShowPopup(project);
                Assert.True(project.IsPassivationPopupVisible);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            }
        }

        [Fact]
        public void RunTimesAreShownAsHoursAndMinutes()
        {
            // 3719.6 s is 61.99 min and shows as 1:02. 3690 s is exactly 61.5 min, which the
            // rounded form carries up to 1:02, while 3689 s (61.48 min) stays at 1:01.
            Assert.Equal("1:02", HelperForRunTime.SecondsToHoursMins(3719.6));
            Assert.Equal("1:01", HelperForRunTime.SecondsToHoursMins(3689));
            Assert.Equal("1:02", HelperForRunTime.SecondsToHoursMinsWithRoundedMin(3690));
            Assert.Equal("1:01", HelperForRunTime.SecondsToHoursMinsWithRoundedMin(3689));
            // 1499.6 min rounds to 1500 min, which is 25 h. Hours do not wrap at 24.
            Assert.Equal("25:00", HelperForRunTime.MinutesToHoursMins(1499.6));
        }

        [Fact]
        public void TheTotalTimeSumsTheAssaysRunTimesAndSkipsThoseWithout()
        {
            var assays = new[] { new Assay { RunTime = "0:14" }, new Assay { RunTime = "1:50" }, new Assay { RunTime = null }, new Assay { RunTime = "soon" } };
            // 0:14 + 1:50 = 2:04. The null run time and the text "soon" are left out of the sum.
            Assert.Equal("2:04", HelperForRunTime.GetTotalTime(assays));
        }

        [Fact]
        public void KineticSizingVialsTakeMolarConcentrationsAndTheCaptureLigand()
        {
            // 5 nM is 5e-9 M, written in exponent form with two decimals. Null gives "0", and a
            // double is accepted as well as a string.
            Assert.Equal("5.00E-09", HelperForFillVialsKineticSizing.ConvertNanoMolarToMolar("5"));
            Assert.Equal("0", HelperForFillVialsKineticSizing.ConvertNanoMolarToMolar(null));
            Assert.Equal("2.00E-07", HelperForFillVialsKineticSizing.ConvertNanoMolarToMolar(200.0));

            var chip = new Chip { DefaultLigand = "cNL-A-Conjugate" };
            var assay = new Assay { SelectedKit = "Capture: His-tag", LigandSampleName = "old" };
            // With a His-tag capture kit, the old ligand name is replaced with one taken from the
            // chip's default ligand.
            HelperForFillVialsKineticSizing.SetLigandForHisTag(assay, chip);
            Assert.Equal("cNL-A-NTA", assay.LigandSampleName);

            assay.SelectedKit = "Covalent";
            // Another kit leaves the ligand name as it is.
            HelperForFillVialsKineticSizing.SetLigandForHisTag(assay, chip);
            Assert.Equal("cNL-A-NTA", assay.LigandSampleName);
        }
    }
}
