/*
 * Matches an assay's dissociation constant, on-rate and off-rate against fixed preset triples and
 * sets the assay's selected protein to that preset's label, or to "Custom..." with the three
 * values copied into its custom fields. Three overloads do this for titration, kinetic and
 * kinetic-sizing assays; the two kinetic ones share a table of eight presets, and the titration
 * one uses the last four of them. The class also maps chip name text to ChipName, and reads the
 * current value and the Name of a control passed as an event sender.
 */
namespace Build.Common
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using T_S.WPF.CustomControls;
    using Telerik.Windows.Controls;
    using Build.Common.PropertyClasses.Project.Kinetic;
    using Build.Common.PropertyClasses.Project.KineticSizing;
    using Build.Common.PropertyClasses.Project.Titration;

    public static class HelperForUndoRedo
    {
        #region Public Methods and Operators

        /// <summary>
        /// Each preset test has the shape A &amp;&amp; B || (C &amp;&amp; D || E &amp;&amp; F).
        /// Because &amp;&amp; binds tighter than ||, it holds when any two of Kd, kon and koff
        /// equal the preset's. So changing one value away from a preset keeps the preset's label.
        /// Branches are tried from top to bottom and the first hit wins.
        /// </summary>
        public static void CheckIfDefinedProteinForTitration(TitrationAssay titrationAssay)
        {
            // Kd is rounded to 11 decimals, the last place of 0.00000000508, and koff to 3
            // decimals for 0.061, while kon is compared unrounded. A difference smaller than
            // double.Epsilon amounts to equality, so a kon of 12000000.5 no longer counts as a
            // match for this preset.
            if (Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.DissociationConstant, 11) - 0.000000005080) < double.Epsilon
                && Math.Abs(titrationAssay.AssayKineticsParameters.OnRate - 12000000) < double.Epsilon || (Math.Abs(titrationAssay.AssayKineticsParameters.OnRate - 12000000) < double.Epsilon
                                                                                                           && Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon || Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon
                                                                                                           && Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.DissociationConstant, 11) - 0.000000005080) < double.Epsilon))
            {
                // Worked case: Kd 0.00000000508 and koff 0.061 with any kon land here through the
                // Kd-and-koff pair; kon 12000000 with either of the other two does too.
                titrationAssay.SelectedProtein = "Kd =   5 nM | Polymerase 1 <–> DNA";
            }
            else if (Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.DissociationConstant, 10) - 0.000000026300) < double.Epsilon
                     && Math.Abs(titrationAssay.AssayKineticsParameters.OnRate - 3000000) < double.Epsilon || (Math.Abs(titrationAssay.AssayKineticsParameters.OnRate - 3000000) < double.Epsilon
                                                                                                     && Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.OffRate, 3) - 0.079) < double.Epsilon || Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.OffRate, 3) - 0.079) < double.Epsilon
                                                                                                     && Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.DissociationConstant, 10) - 0.000000026300) < double.Epsilon))
            {
                // The 25 nM preset rounds Kd to 10 decimals for 0.0000000263 and koff to 3
                // decimals for 0.079, with kon 3000000 exact; it is reached only after the 5 nM
                // test has failed.
                titrationAssay.SelectedProtein = "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2";
            }
            else if (Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.DissociationConstant, 9) - 0.000000968000) < double.Epsilon
                     && Math.Abs(titrationAssay.AssayKineticsParameters.OnRate - 63000) < double.Epsilon || (Math.Abs(titrationAssay.AssayKineticsParameters.OnRate - 63000) < double.Epsilon
                                                                                                    && Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon || Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon
                                                                                                    && Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.DissociationConstant, 9) - 0.000000968000) < double.Epsilon))
            {
                // This preset shares koff 0.061 with the 5 nM one, so koff alone never decides
                // between them. Kon 63000 or Kd 0.000000968 (rounded to 9 decimals) must match as
                // well, and a triple pairing with both presets gets the 5 nM label because that
                // test comes first.
                titrationAssay.SelectedProtein = "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2";
            }
            else if (Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.DissociationConstant, 7) - 0.000047500000) < double.Epsilon && Math.Abs(titrationAssay.AssayKineticsParameters.OnRate - 8000) < double.Epsilon
                     || (Math.Abs(titrationAssay.AssayKineticsParameters.OnRate - 8000) < double.Epsilon
                     && Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.OffRate, 2) - 0.38) < double.Epsilon || Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.OffRate, 2) - 0.38) < double.Epsilon
                         && Math.Abs(Math.Round(titrationAssay.AssayKineticsParameters.DissociationConstant, 7) - 0.000047500000) < double.Epsilon))
            {
                // The 50 µM preset rounds Kd to 7 decimals for 0.0000475 and koff to 2 decimals
                // for 0.38, with kon 8000 exact.
                titrationAssay.SelectedProtein = "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2";
            }
            else
            {
                // No pair matched, so the current three values become the custom Kd, koff and kon,
                // replacing any custom values set before.
                titrationAssay.SelectedProtein = "Custom...";
                titrationAssay.KdCustom = titrationAssay.AssayKineticsParameters.DissociationConstant;
                titrationAssay.KoffCustom = titrationAssay.AssayKineticsParameters.OffRate;
                titrationAssay.KonCustom = titrationAssay.AssayKineticsParameters.OnRate;
            }
        }

        /// <summary>
        /// Uses the same any-two-of-three matching as the titration overload, over eight presets.
        /// The last four repeat the titration table's values, rounding and order, so a titration
        /// assay and a kinetic assay with equal parameters get the same label.
        /// </summary>
        public static void CheckIfDefinedProteinForKinetics(KineticAssay assay)
        {
            // For the first preset, Kd is compared with 7.14e-14 without rounding, koff is rounded
            // to 6 decimals for 0.000005, and kon must be exactly 70000000.
            if (Math.Abs(assay.AssayKineticsParameters.DissociationConstant - 7.14e-14) < double.Epsilon &&
                Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 6) - 0.000005) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 70000000) < double.Epsilon) 
                && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 6) - 0.000005) < double.Epsilon || Math.Abs(assay.AssayKineticsParameters.DissociationConstant - 7.14e-14) < double.Epsilon
                 && Math.Abs(assay.AssayKineticsParameters.OnRate - 70000000) < double.Epsilon))
            {
                // Being first in the chain, this label wins for any triple that would also pair
                // with a later preset.
                assay.SelectedProtein = "Kd =  50 fM | Biotin <-> Streptavidin";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 14) - 0.00000000000133) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 30000000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 30000000) < double.Epsilon) 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 5) - 0.00004) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 14) - 0.00000000000133) < double.Epsilon
                    && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 5) - 0.00004) < double.Epsilon))
            {
                // Kd is rounded to 14 decimals for 0.00000000000133 and koff to 5 decimals for
                // 0.00004; kon must be exactly 30000000.
                assay.SelectedProtein = "Kd =   1 pM | Adalimumab <–> Human TNF alpha";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 12) - 500e-12) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 6000000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 6000000)  < double.Epsilon)
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.003) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 12) - 500e-12) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.003) < double.Epsilon))
            {
                // Kd is rounded to 12 decimals for 500e-12 and koff to 3 decimals for 0.003; kon
                // must be exactly 6000000.
                assay.SelectedProtein = "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 11) - 1.25e-09) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 40000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 40000) < double.Epsilon)
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 5) - 0.00005) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 5) - 0.00005) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 11) - 1.25e-09) < double.Epsilon))
            {
                // Kd is rounded to 11 decimals for 1.25e-09 and koff to 5 decimals for 0.00005;
                // kon must be exactly 40000.
                assay.SelectedProtein = "Kd =   1 nM | Monoclonal antibody <–> Prostate specific antigen";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 11) - 0.000000005080) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 12000000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 12000000) < double.Epsilon) 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 11) - 0.000000005080) < double.Epsilon))
            {
                // From here the four tests repeat the titration overload's presets, rounding and
                // order exactly.
                assay.SelectedProtein = "Kd =   5 nM | Polymerase 1 <–> DNA";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 10) - 0.000000026300) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 3000000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 3000000) < double.Epsilon) 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.079) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.079) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 10) - 0.000000026300) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 9) - 0.000000968000) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 63000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 63000) < double.Epsilon) 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 9) - 0.000000968000) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 7) - 0.000047500000) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 8000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 8000) < double.Epsilon) 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 2) - 0.38) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 2) - 0.38) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 7) - 0.000047500000) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2";
            }
            else
            {
                // Same fallback as the titration overload: the label becomes "Custom..." and the
                // current values become the custom ones.
                assay.SelectedProtein = "Custom...";
                assay.KdCustom = assay.AssayKineticsParameters.DissociationConstant;
                assay.KoffCustom = assay.AssayKineticsParameters.OffRate;
                assay.KonCustom = assay.AssayKineticsParameters.OnRate;
            }
        }

        /// <summary>
        /// Overload for kinetic-sizing assays, with the same eight presets, the same rounding and
        /// the same order as the KineticAssay one. A preset value or label that is changed has to
        /// be changed in every overload that carries it, or the overloads will label equal
        /// parameters differently.
        /// </summary>
        public static void CheckIfDefinedProteinForKinetics(KineticSizingAssay assay)
        {
            // The extra parentheses around single terms leave the grouping unchanged, so the
            // any-two-of-three rule holds here as well.
            if ((Math.Abs(assay.AssayKineticsParameters.DissociationConstant - 7.14e-14) < double.Epsilon) &&
                Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 6) - 0.000005) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 70000000) < double.Epsilon)
                && (Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 6) - 0.000005) < double.Epsilon) || Math.Abs(assay.AssayKineticsParameters.DissociationConstant - 7.14e-14) < double.Epsilon 
                && Math.Abs(assay.AssayKineticsParameters.OnRate - 70000000) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =  50 fM | Biotin <-> Streptavidin";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 14) - 0.00000000000133) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 30000000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 30000000) < double.Epsilon) 
                     && (Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 5) - 0.00004) < double.Epsilon) || Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 14) - 0.00000000000133) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 5) - 0.00004) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =   1 pM | Adalimumab <–> Human TNF alpha";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 12) - 500e-12) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 6000000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 6000000) < double.Epsilon) 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.003) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 12) - 500e-12) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.003) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd = 500 pM | Human carbonic anhydrase 1 <-> Anti-human carbonic anhydrase 1";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 11) - 1.25e-09) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 40000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 40000) < double.Epsilon) 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 5) - 0.00005) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 5) - 0.00005) < double.Epsilon 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 11) - 1.25e-09) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =   1 nM | Monoclonal antibody <–> Prostate specific antigen";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 11) - 0.000000005080) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 12000000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 12000000) < double.Epsilon) 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 11) - 0.000000005080) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =   5 nM | Polymerase 1 <–> DNA";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 10) - 0.000000026300) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 3000000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 3000000) < double.Epsilon) 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.079) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.079) < double.Epsilon 
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 10) - 0.000000026300) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =  25 nM | Acetazolamide <–> Human carbonic anhydrase 2";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 9) - 0.000000968000) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 63000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 63000) < double.Epsilon)
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 3) - 0.061) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 9) - 0.000000968000) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =   1 µM | Furosemide <–> Human carbonic anhydrase 2";
            }
            else if (Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 7) - 0.000047500000) < double.Epsilon &&
                     Math.Abs(assay.AssayKineticsParameters.OnRate - 8000) < double.Epsilon || ((Math.Abs(assay.AssayKineticsParameters.OnRate - 8000) < double.Epsilon)
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 2) - 0.38) < double.Epsilon || Math.Abs(Math.Round(assay.AssayKineticsParameters.OffRate, 2) - 0.38) < double.Epsilon
                     && Math.Abs(Math.Round(assay.AssayKineticsParameters.DissociationConstant, 7) - 0.000047500000) < double.Epsilon))
            {
                assay.SelectedProtein = "Kd =  50 µM | Sulpiride <–> Human carbonic anhydrase 2";
            }
            else
            {
                // Same fallback as the other overloads.
                assay.SelectedProtein = "Custom...";
                assay.KdCustom = assay.AssayKineticsParameters.DissociationConstant;
                assay.KoffCustom = assay.AssayKineticsParameters.OffRate;
                assay.KonCustom = assay.AssayKineticsParameters.OnRate;
            }
        }

        /// <summary>
        /// Accepts each chip name with or without hyphens, so "MPC-48-2" and "MPC482" both give
        /// MPC482; "MPC2-48-2" is a separate chip from "MPC-48-2".
        /// </summary>
        public static Enums.ChipName ConvertStringToChipName(string fileTypeString)
        {
            // A string switch matches exactly and is case-sensitive, so "mpc48" or " MPC48" hit no
            // case.
            switch (fileTypeString)
            {
                case "MPC-48":
                case "MPC48":
                    return Enums.ChipName.MPC48;

                case "MPC-96":
                case "MPC96":
                    return Enums.ChipName.MPC96;

                case "MPC-48-1":
                case "MPC481":
                    return Enums.ChipName.MPC481;

                case "MPC-48-2":
                case "MPC482":
                    return Enums.ChipName.MPC482;

                case "MPC2-48-2":
                case "MPC2482":
                    return Enums.ChipName.MPC2482;

                case "MPC-96-1":
                case "MPC961":
                    return Enums.ChipName.MPC961;

                case "MPC-96-2":
                case "MPC962":
                    return Enums.ChipName.MPC962;

                case "MPC2-96-2":
                case "MPC2962":
                    return Enums.ChipName.MPC2962;

                case "ENZ-54-1":
                case "ENZ541":
                    return Enums.ChipName.ENZ541;

                case "ENZ-80-1":
                case "ENZ801":
                    return Enums.ChipName.ENZ801;
            }

            // Any other text, including null or an empty string, falls back to MPC481 without an
            // error; the same value is also the result for "MPC-48-1".
            return Enums.ChipName.MPC481;
        }

        /// <summary>
        /// Reads the sender's current content as text: Text for text boxes, Rad combo boxes and
        /// masked inputs; IsChecked for check boxes, toggle buttons, radio buttons and
        /// SwitchCheckBox; Value for a slider; and the selected item for list and combo boxes.
        /// </summary>
        public static string GetOldValue(object sender, MouseEventArgs e)
        {
            // Stays "" for a null sender or one of no tested type; Convert.ToString also gives ""
            // when a list or combo box has nothing selected.
            var oldValue = "";

            //TextBox
            if (sender is TextBox)
                oldValue = (sender as TextBox).Text;
            //CombBox
            else if (sender is RadComboBox)
                oldValue = (sender as RadComboBox).Text;
            //TextInput
            else if (sender is RadMaskedTextInput)
                oldValue = (sender as RadMaskedTextInput).Text;
            //Check Box
            else if (sender is CheckBox)
                oldValue = (sender as CheckBox).IsChecked.ToString();
            //Slider
            else if (sender is Slider)
                oldValue = (sender as Slider).Value.ToString();
            //Switch Chekcbox
            else if (sender is ToggleButton)
                oldValue = (sender as ToggleButton).IsChecked.ToString();
            else if (sender is ListBox)
                oldValue = Convert.ToString((sender as ListBox).SelectedItem);
            else if (sender is ComboBox)
                oldValue = Convert.ToString((sender as ComboBox).SelectedItem);
            //Radio Button
            if (sender is RadioButton)
                oldValue = (sender as RadioButton).IsChecked.ToString();
            // These two tests stand outside the else-if chain, so they run after it and overwrite
            // its result. A RadioButton is a WPF ToggleButton and was already read there with the
            // same IsChecked text, and a SwitchCheckBox gets its own IsChecked text whatever the
            // chain found.
            if (sender is SwitchCheckBox)
                oldValue = (sender as SwitchCheckBox).IsChecked.ToString();
            // IsChecked is a nullable bool, so check-type controls give "True", "False", or ""
            // when indeterminate; a slider's double uses the current culture, so 2.5 may read
            // "2,5".
            return oldValue;
        }

        /// <summary>
        /// Tests the same types in the same order as GetOldValue, but returns the control's Name,
        /// so for one sender the name and the value come from matching branches.
        /// </summary>
        public static string GetOldName(object sender, MouseEventArgs e)
        {
            // Stays "" for a sender of no tested type; a matched control without a name also gives
            // "", because Name defaults to an empty string.
            var oldName = "";

            //TextBox
            if (sender is TextBox)
                oldName = (sender as TextBox).Name;
            //CombBox
            else if (sender is RadComboBox)
                oldName = (sender as RadComboBox).Name;
            //TextInput
            else if (sender is RadMaskedTextInput)
                oldName = (sender as RadMaskedTextInput).Name;
            //Check Box
            else if (sender is CheckBox)
                oldName = (sender as CheckBox).Name;
            //Slider
            else if (sender is Slider)
                oldName = (sender as Slider).Name;
            //Switch Chenckbox
            else if (sender is ToggleButton)
                oldName = (sender as ToggleButton).Name;
            else if (sender is ListBox)
                oldName = (sender as ListBox).Name;
            else if (sender is ComboBox)
                oldName = (sender as ComboBox).Name;
            //Radio Button
            if (sender is RadioButton)
                oldName = (sender as RadioButton).Name;
            // As in GetOldValue, this test follows the chain and overrides its result.
            if (sender is SwitchCheckBox)
                oldName = (sender as SwitchCheckBox).Name;

        // From this result alone, a caller cannot tell an unmatched sender from an unnamed
        // control.
        return oldName;
        }

        #endregion
    }
}
