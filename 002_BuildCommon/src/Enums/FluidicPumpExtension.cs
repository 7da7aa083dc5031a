/*
 * Gives each FluidicPump value its display names, its volume limit and the flow rates it can be
 * set to, and maps a short name back to the pump. The short name comes from the AbbrevateCamelCase
 * string extension applied to the enum name, and GetFluidicPumpFromShortName reverses it by
 * regenerating that short name for every enum value.
 */
using System.Collections.Generic;
using Build.Common.MathExtensions;


namespace Build.Common.Enums
{
    public static class FluidicPumpExtension
    {
        public static string GetShortName(this FluidicPump fluidicPump)
        {
            return fluidicPump.ToString().AbbrevateCamelCase();
        }

        public static string GetName(this FluidicPump fluidicPump)
        {
            return fluidicPump.ToString().SplitCamelCase();
        }

        /// <summary>
        /// The syringe pump is capped at 4900 and the peristaltic pump has no cap (positive
        /// infinity, so any comparison against it passes). Every other pump gets 0, so any positive
        /// volume exceeds its limit.
        /// </summary>
        public static double GetMaximumVolume(this FluidicPump fluidicPump)
        {
            switch (fluidicPump)
            {
                case FluidicPump.SyringePump:
                    return 4900;
                case FluidicPump.PeristalticPump:
                    return double.PositiveInfinity;
                default:
                    return 0;
            }
        }

        public static List<int> GetAvailableFlowRates(this FluidicPump fluidicPump)
        {
            switch (fluidicPump)
            {
                case FluidicPump.SyringePump:
                    // Each call builds a new list, so a caller may change the returned list
                    // without affecting later calls.
                    return new List<int> { 1, 3, 5, 10, 20, 30, 50, 100, 200, 500, 1000, 2000, 4000 };
                case FluidicPump.PeristalticPump:
                    return new List<int> { 500, 1000, 2000 };
                default:
                    // Unlisted pumps offer only a rate of 0, never an empty list, so code that
                    // takes the first or smallest rate still gets a value.
                    return new List<int> { 0 };
            }
        }

        public static FluidicPump GetFluidicPumpFromShortName(this string shortName)
        {
            // Scans the enum values in the order Enum.GetValues returns them, and the first value
            // whose short name equals the input wins.
            foreach (var fluidicPump in (FluidicPump[])System.Enum.GetValues(typeof(FluidicPump)))
            {
                if (shortName == fluidicPump.GetShortName())
                {
                    return fluidicPump;
                }
            }

            // Matching is exact and case-sensitive, so a short name that no pump produces,
            // including null, ends here with a general Exception.
            throw new System.Exception($"\"{shortName}\" is not a valid pump abbrevation");
        }
    }
}
