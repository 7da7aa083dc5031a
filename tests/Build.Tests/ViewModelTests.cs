using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Build.Common;
using Build.Common.PropertyClasses.Settings;
using Build.ViewModel.Commands.Settings;
using Build.ViewModel.ViewModels;
using Xunit;

namespace Build.Tests
{
    // The view models that ProjectViewModel and MainViewModel hold are not in the build yet (see
    // 004's NotYetInBuild); these drive what is, as the pages do.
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
            if (navigation.CmdNavigate.CanExecute("/Pages/Options/Settings.xaml"))
                navigation.CmdNavigate.Execute("/Pages/Options/Settings.xaml");

            Assert.Equal("/Pages/Options/Settings.xaml", navigation.Navigation.NavigationUri.OriginalString);
            Assert.False(navigation.Navigation.NavigationUri.IsAbsoluteUri);
            Assert.Equal(new[] { "NavigationUri" }, changed);
            Assert.Throws<NullReferenceException>(() => navigation.CmdNavigate.Execute(null));
        }

        [Fact]
        public void TheSavingFolderWrittenToTheSettingsIsReadBackIntoTheSaveOptions()
        {
            // The settings file is the user's own; it is kept and put back afterwards.
            var configFile = HelperForConfigFile.GetConfigFilePath();
            var hadFile = File.Exists(configFile);
            var before = hadFile ? File.ReadAllBytes(configFile) : null;
            try
            {
                if (!hadFile)
                {
                    // The path is written with backslashes; MONO_IOMAP maps them on Linux.
                    Directory.CreateDirectory(Path.GetDirectoryName(configFile.Replace('\\', Path.DirectorySeparatorChar)));
                    new XDocument(new XElement("Configuration", new XElement("SavingPath", ""))).Save(configFile);
                }
                var folder = TestFolders.NewEmptyFolder();
                // What CmdSaveOptionsFolder stores once a folder is picked.
                HelperForConfigFile.SaveParamInConfigFile("SavingPath", folder);

                var options = new FileSaveOptions();
                var getSavingFolder = new CmdGetSaveFolderPath(options);
                if (getSavingFolder.CanExecute(null))
                    getSavingFolder.Execute(null);

                Assert.Equal(folder, options.SavingFolder);
            }
            finally
            {
                if (hadFile)
                    File.WriteAllBytes(configFile, before);
                else
                    File.Delete(configFile);
            }
        }
    }
}
