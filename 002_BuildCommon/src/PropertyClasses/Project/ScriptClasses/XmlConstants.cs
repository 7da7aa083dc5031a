/*
 * Holds two string constants that name channel parameter XML elements.
 */
namespace Build.Common.PropertyClasses.Project.ScriptClasses
{
    public class XMLConstants
    {
        public const string ChannelParameters = "channel_parameters";
        public const string ChannelParameter = "channel_parameter";

    }
}
