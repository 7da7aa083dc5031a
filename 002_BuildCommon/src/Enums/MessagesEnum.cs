/*
 * A static class, not an enum, that holds message text as string constants.
 */
namespace Build.Common.Enums
{
    public static class MessagesEnum
    {
        /// <summary>
        /// The parts join at compile time into one constant, and the two \n breaks split it into
        /// three lines.
        /// </summary>
        public const string EnableAutomaticSerialDilution =
            "Click here to enable an automatic serial dilution of your Analyte.\n" +
            "Note that an automatic dilution is not allowed for association volumes larger than 300ul.\n" +
            "Reduce the association volume if required.";
    }
}
