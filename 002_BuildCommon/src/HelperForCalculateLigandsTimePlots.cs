namespace Build.Common
{
    using System.Collections.ObjectModel;
    using Build.Common.PropertyClasses.Project.KineticSizing;
    using Build.Common.PropertyClasses.Project.Kinetics;
    using Build.Common.PropertyClasses.Project.SampleClasses;

    /// <summary>
    /// The time plots of a kinetic sizing assay whose concentrations and times were set by hand.
    /// The assay simulates its plots itself from those parameters, so this hands on to it.
    /// </summary>
    public static class HelperForCalculateLigandsTimePlots
    {
        #region Public Methods and Operators

        /// <summary>
        /// Recalculates the simulated plots, the samples and the axis limits of the assay (and of
        /// its secondary assay when the kit captures).
        /// </summary>
        public static void CalculateLigandsTimePlots(KineticSizingAssay kineticSizingAssay, bool isAutosampler48)
        {
            kineticSizingAssay.UpdateEverything();
        }

        /// <summary>
        /// The running buffer is the project's, which the assay's samples already use.
        /// </summary>
        public static void CalculateLigandsTimePlots(KineticSizingAssay kineticSizingAssay, bool isAutosampler48, Solution runningBuffer)
        {
            CalculateLigandsTimePlots(kineticSizingAssay, isAutosampler48);
        }

        public static void CalculateAxisLimits(ObservableCollection<LigandsTimePlot> ligandsTimePlots, KineticSizingAssay kineticSizingAssay)
        {
            kineticSizingAssay.CalculateAxisLimits(kineticSizingAssay);
        }

        #endregion
    }
}
