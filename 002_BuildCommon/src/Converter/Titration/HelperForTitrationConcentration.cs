using System;

namespace Build.Common.Converter.Titration
{
    public class HelperForTitrationConcentration
    {
        /// <summary>
        /// The 48-format autosampler limit takes precedence, so the extra-blank flag has no effect
        /// when it is set.
        /// </summary>
        public static int GetMaximumNumberOfConcentrationsForTitration(bool isAutoSampler48, bool addExtraBlankConcentration)
        {
            // when an 48 format autosampler is connected to the device, the max count of concentrations cannot exceed 15
            if (isAutoSampler48)
                return 15;

            // The extra blank uses up one of the 11 slots, leaving 10 concentrations.
            if (addExtraBlankConcentration)
                return 10;

            return 11;
        }
    }
}
