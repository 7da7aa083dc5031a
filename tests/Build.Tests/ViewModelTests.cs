/*
 * Drives view models and commands the way the pages do: navigating away from the home page,
 * reading a saved folder and the data grid choice back from the settings file, and recording undo
 * steps for edits in an assay's rows. The settings tests point XDG_DATA_HOME at a fresh empty
 * folder, so each one starts with no settings file. They restore the old value in a finally block
 * whether or not the asserts pass.
 */
using System;
using System.Collections.Generic;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Wash;
using Build.Common.PropertyClasses.Settings;
using Build.ViewModel.Commands;
using Build.ViewModel.Commands.Settings;
using Build.ViewModel.ViewModels;
using Xunit;

namespace Build.Tests
{
    /// <summary>
    /// Belongs to the collection whose tests run one at a time, since an environment variable
    /// changed here applies to the whole process.
    /// </summary>
    [Collection("LocalApplicationData")]
    public class ViewModelTests
    {
        [Fact]
        public void NavigationStartsAtHomeAndTheNavigateCommandMovesItToTheGivenPage()
        {
            var navigation = new NavigationViewModel();
            Assert.Equal("/Pages/Home.xaml", navigation.Navigation.NavigationUri.OriginalString);

            var changed = new List<string>();
            navigation.Navigation.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // CanExecute is checked first, as a button would before it runs the command.
            if (navigation.CmdNavigate.CanExecute("/Pages/Options/Settings.xaml"))
                navigation.CmdNavigate.Execute("/Pages/Options/Settings.xaml");

            Assert.Equal("/Pages/Options/Settings.xaml", navigation.Navigation.NavigationUri.OriginalString);
            Assert.False(navigation.Navigation.NavigationUri.IsAbsoluteUri);
            // Exactly one change notice is expected, for NavigationUri, and the new address stays
            // relative.
            Assert.Equal(new[] { "NavigationUri" }, changed);
        }

        [Fact]
        public void TheSavingFolderWrittenToTheSettingsIsReadBackIntoTheSaveOptions()
        {
            var oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // From here on, the settings file is looked for under this empty folder instead of the
            // user's own data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", TestFolders.NewEmptyFolder());
            try
            {
                var folder = TestFolders.NewEmptyFolder();
                // What CmdSaveOptionsFolder stores once a folder is picked.
                HelperForConfigFile.SaveParamInConfigFile("SavingPath", folder);

                var options = new FileSaveOptions();
                var getSavingFolder = new CmdGetSaveFolderPath(options);
                // The command reads SavingPath back from the settings file into SavingFolder.
                if (getSavingFolder.CanExecute(null))
                    getSavingFolder.Execute(null);

                Assert.Equal(folder, options.SavingFolder);
            }
            finally
            {
                // Restored even when an assert fails, so later tests see the old data folder.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            }
        }

        [Fact]
        public void TheDataGridChoiceIsSavedAfterItWasReadFromSettingsWithoutIt()
        {
            var oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", TestFolders.NewEmptyFolder());
            try
            {
                // The settings file holds other parameters, but no DataVisualization yet.
                HelperForConfigFile.SaveParamInConfigFile("Theme", "dark");

                // As the settings page does: read when shown, then save the ticked box.
                var visualSettings = new VisualSettings();
                new CmdGetVisualSettings(visualSettings).Execute(null);
                // Without a DataVisualization parameter in the file, the data grid reads as off.
                Assert.False(visualSettings.IsDataGridActive);
                visualSettings.IsDataGridActive = true;
                // Saving has to add the parameter that the file lacked, or the read-back below
                // would still give false.
                new CmdSaveVisualSettings(visualSettings).Execute(null);

                var readBack = new VisualSettings();
                new CmdGetVisualSettings(readBack).Execute(null);
                Assert.True(readBack.IsDataGridActive);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            }
        }

        [Fact]
        public void TheSameValueTypedInTwoRowsOfOneAssayIsRecordedForEachRow()
        {
            var undo = new UnDoRedo();
            var recorded = 0;
            // Counts each time the undo list raises its enable/disable notice, which the test
            // takes as one recorded step.
            undo.EnableDisableUndoRedoFeature += (s, e) => recorded++;
            var assay = new WashAssay { Name = "Wash 1", Type = FileType.WashFile };

            undo.InsertInUnDoRedoForChangeValueInCollection(null, assay, "Sample", "Lysozyme", "string", "", 0);
            // The same property and value as above, but for row 1 instead of row 0, so it counts
            // as a separate edit.
            undo.InsertInUnDoRedoForChangeValueInCollection(null, assay, "Sample", "Lysozyme", "string", "", 1);
            // A repeated notification of the same row's edit still adds no step.
            undo.InsertInUnDoRedoForChangeValueInCollection(null, assay, "Sample", "Lysozyme", "string", "", 1);

            // Rows 0 and 1 give two steps, and the repeat for row 1 adds none.
            Assert.Equal(2, recorded);
        }
    }
}
