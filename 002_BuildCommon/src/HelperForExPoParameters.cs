/*
 * Chooses the excitation power value and unit that kinetic, titration and melting assays use for
 * each measurement phase, and writes them onto the assay as strings. Each method checks whether
 * the selected measurement's UI text is exactly "Dynamic Mode". If it is, every phase gets 1.8
 * Mcps. Otherwise every phase starts at 1 LED, and only the stop-flow phase can be raised back to
 * 1.8 Mcps by the sizing and dynamic flags. The methods keep no state, so the stored values change
 * only when a method is called again.
 */
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;

namespace Build.Common
{
    /// <summary>
    /// Class to set the Excitation Pattern based on the measurements
    /// </summary>
    public static class HelperForExPoParameters
    {
        /// <summary>
        /// Set the excitation pattern for kinetics
        /// </summary>
        /// <param name="assay">Kinetic Assay</param>
        public static void SetExPoParametersForKinetics(KineticSizingAssay assay)
        {
            // Any measurement other than the dynamic mode falls to the LED branch.
            if (assay.SelectedMeasurement.ToUiString() == "Dynamic Mode")
            {
                // In Dynamic Mode, association, dissociation and stop-flow all get the same 1.8
                // Mcps, and the sizing flags are not read.
                assay.AssocExPoValue = "1.8";
                assay.AssocExPoUnit = "Mcps";
                assay.DissocExPoValue = "1.8";
                assay.DissocExPoUnit = "Mcps";
                assay.StopFlowExPoValue = "1.8";
                assay.StopFlowExPoUnit = "Mcps";
            }
            else
            {
                // The defaults come first because the two checks below only overwrite the
                // stop-flow pair; placed after those checks, these lines would wipe the overrides
                // out.
                assay.AssocExPoValue = "1";
                assay.AssocExPoUnit = "LED";
                assay.DissocExPoValue = "1";
                assay.DissocExPoUnit = "LED";
                assay.StopFlowExPoValue = "1";
                assay.StopFlowExPoUnit = "LED";
                // The two conditions split on IsPerformAsSizingActive, so at most one applies:
                // without perform-as-sizing the dynamic flag decides, and with it the sizing flag
                // does. For example, IsPerformAsSizingActive false with IsDynamicMode true gives
                // stop-flow 1.8 Mcps, while association and dissociation stay at 1 LED.
                if (!assay.IsPerformAsSizingActive && assay.IsDynamicMode)
                {
                    assay.StopFlowExPoValue = "1.8";
                    assay.StopFlowExPoUnit = "Mcps";
                }

                if (assay.IsPerformAsSizingActive && assay.IsSizing)
                {
                    assay.StopFlowExPoValue = "1.8";
                    assay.StopFlowExPoUnit = "Mcps";
                }
            }
        }

        /// <summary>
        /// Set the excitation pattern for titration
        /// </summary>
        /// <param name="assay">Titration Assay</param>
        public static void SetExPoParametersForTitration(TitrationAssay assay)
        {
            // Titration sets only the stop-flow pair.
            if (assay.SelectedMeasurement.ToUiString() == "Dynamic Mode")
            {
                assay.StopFlowExPoValue = "1.8";
                assay.StopFlowExPoUnit = "Mcps";
            }
            else
            {
                assay.StopFlowExPoValue = "1";
                assay.StopFlowExPoUnit = "LED";
                // Unlike the kinetic and melting rules, IsSizing alone raises stop-flow to 1.8
                // Mcps here; IsPerformAsSizingActive and IsDynamicMode are not read.
                if (assay.IsSizing)
                {
                    assay.StopFlowExPoValue = "1.8";
                    assay.StopFlowExPoUnit = "Mcps";
                }
            }
        }

        /// <summary>
        /// Set the excitation pattern for melting curve
        /// </summary>
        /// <param name="assay">Temperature Assay</param>
        public static void SetExPoParametersForMelting(TemperatureAssay assay)
        {
            if (assay.SelectedMeasurement.ToUiString() == "Dynamic Mode")
            {
                assay.MeltingExPoValue = "1.8";
                assay.MeltingExPoUnit = "Mcps";
                assay.StopFlowExPoValue = "1.8";
                assay.StopFlowExPoUnit = "Mcps";
            }
            else
            {
                // This follows the same rule as the kinetic method, with the melting phase in
                // place of association and dissociation; only the stop-flow pair can be overridden
                // below.
                assay.MeltingExPoValue = "1";
                assay.MeltingExPoUnit = "LED";
                assay.StopFlowExPoValue = "1";
                assay.StopFlowExPoUnit = "LED";
                if (!assay.IsPerformAsSizingActive && assay.IsDynamicMode)
                {
                    assay.StopFlowExPoValue = "1.8";
                    assay.StopFlowExPoUnit = "Mcps";
                }

                if (assay.IsPerformAsSizingActive && assay.IsSizing)
                {
                    assay.StopFlowExPoValue = "1.8";
                    assay.StopFlowExPoUnit = "Mcps";
                }
            }
        }
    }
}
