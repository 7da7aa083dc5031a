/*
 * Round-trips passivation assays through the XML writer and reader and checks what survives: every
 * saved parameter, the ordered list of electrode arrays in use, and which XML files the custom
 * assays tree accepts. The tests that touch disk write real files into a fresh empty folder from
 * TestFolders, so no test sees another's files.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Build.Common.Enums;
using Build.Common.FileAccess;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.XMLWorker.Reader;
using Build.XMLWorker.Writer;
using Build.ZipWorker;
using Xunit;

namespace Build.Tests
{
    /// <summary>
    /// Only the passivation and vent assays load under Mono: ProjectContainer and the other assay
    /// classes hold WPF types (GridUnitType, KineticSizingAssay fields, VialData brushes).
    /// </summary>
    public class XmlWorkerTests
    {
        [Fact]
        public void SavedPassivationAssayReadsBackWithItsParameters()
        {
            var path = Path.Combine(TestFolders.NewEmptyFolder(), "My passivation.xml");
            var assay = new PassivationAssay
            {
                Name = "My passivation", Type = FileType.PassivationFile, WithStatus = false, IsPassivationXXL = false,
                ChannelNr = 2, IsChannel2 = true, RunTime = "0:15", Electrode3 = new[] { 3, 0 }
            };
            // Saved as AssayXmlWriter.CreateNewAssayElement saves it; that method itself casts to
            // the assay classes that do not load under Mono.
            new XDocument(XMLWriter.GetPassivationAssayAsXElement(assay)).Save(path);

            // ReadAssay is given the file path and null as its second argument; the cast is needed
            // to reach the passivation-only properties checked below.
            var read = (PassivationAssay)XMLReader.ReadAssay(path, null);

            Assert.Equal("My passivation", read.Name);
            Assert.Equal(FileType.PassivationFile, read.Type);
            // Key is never set in the initializer, so this checks that whatever key the assay
            // carries is written and read back unchanged.
            Assert.Equal(assay.Key, read.Key);
            Assert.False(read.WithStatus);
            Assert.False(read.IsPassivationXXL);
            Assert.Equal(2, read.ChannelNr);
            Assert.True(read.IsChannel2);
            Assert.Equal("0:15", read.RunTime);
            // Assert.Equal compares the arrays element by element, so the pair must come back as 3
            // then 0.
            Assert.Equal(new[] { 3, 0 }, read.Electrode3);
        }

        [Fact]
        public void ReadAssayListsTheSavedSpotsInUse()
        {
            var assay = new PassivationAssay
            {
                Name = "Spots", Type = FileType.PassivationFile, Electrode2 = new[] { 2, 0 }, Electrode5 = new[] { 0, 5 }
            };

            // GetAssayFromXElement works on the element directly, so this test needs no file or
            // folder.
            var read = XMLReader.GetAssayFromXElement(XMLWriter.GetPassivationAssayAsXElement(assay), null);

            // Only Electrode2 and Electrode5 were set, so the reader lists just those two, in
            // electrode order: {2, 0} then {0, 5}.
            Assert.Equal(new[] { new[] { 2, 0 }, new[] { 0, 5 } }, read.ElectrodeNr);
            // Same rather than Equal: the list holds the very array the reader put in Electrode2,
            // so changing one changes the other.
            Assert.Same(read.Electrode2, read.ElectrodeNr[0]);
        }

        [Fact]
        public void CustomTreeLeavesOutFilesThatHoldNoSavedAssay()
        {
            var folder = TestFolders.NewEmptyFolder();
            new XDocument(XMLWriter.GetPassivationAssayAsXElement(new PassivationAssay { Name = "My passivation", Type = FileType.PassivationFile }))
                .Save(Path.Combine(folder, "My passivation.xml"));
            // Notes.xml is well-formed and even has a Name element, but its root is not an assay,
            // so it must be dropped.
            File.WriteAllText(Path.Combine(folder, "Notes.xml"), "<Notes><Name>buffer</Name></Notes>");
            // broken.xml is cut off inside an element and cannot be parsed at all; it must be
            // dropped too rather than stop the listing.
            File.WriteAllText(Path.Combine(folder, "broken.xml"), "<PassivationAssay><Name>half");
            // TreeFill is handed ReadAssay as a delegate, so the tree reads each file exactly as
            // the reader does.
            var treeFill = new TreeFill(new FileSystem(), XMLReader.ReadAssay);

            // As the folder command fills the custom assays tree from the reader.
            var treeItems = Directory.GetFiles(folder, "*.xml").Select(file => treeFill.GetTreeItemInfoFromXmlFile(file)).Where(assay => assay != null);

            // Assert.Single fails unless exactly one file passed the null filter, and then returns
            // that item.
            Assert.Equal("My passivation", Assert.Single(treeItems).Name);
        }

    }
}
