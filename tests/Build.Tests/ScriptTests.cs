using System.Linq;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.ScriptClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Tools;
using Xunit;

namespace Build.Tests
{
    // Under Mono no assay type builds its script: every assay's SetSampleConsumptionValues and
    // every block's CreateScript reach GlobalParameters, whose static constructor makes
    // AssaySamples (Color), and ChannelAssay.SetSampleConsumptionValues needs KineticAssay
    // (GridLength). What runs is the channel frame that the XML writer puts around them.
    public class ScriptTests
    {
        [Fact]
        public void ChannelScriptOpensItsChannelAndEndsWithDeinitialize()
        {
            // As the XML writer builds the tree: node numbers from zero, the number from ChannelNr.
            var assay = new ChannelAssay { Name = "Channel 2", Type = FileType.ChannelFile, ChannelNr = 2 };
            var channel = (Channel)assay.ScriptClass;
            channel.ChannelNumber = assay.ChannelNr;
            ScriptMethods.NodeNumber = 0;

            var script = channel.CreateScript();

            Assert.Equal("node_1", script.Name.LocalName);
            Assert.Equal("C2", (string)script.Attribute("name"));
            Assert.Equal("1", (string)script.Element("channel_parameters").Element("channel_parameter"));
            var step = script.Elements().Single(x => x.Name.LocalName.StartsWith("node_"));
            Assert.Equal("Deinitialize", (string)step.Attribute("name"));
            Assert.Equal(new[] { "Dispense all to Waste", "Set Temperature to 25.0&#176;C" },
                step.Elements().Where(x => x.Name.LocalName.StartsWith("node_")).Select(x => (string)x.Attribute("name")));
            Assert.Equal(4, ScriptMethods.NodeNumber);
        }
    }
}
