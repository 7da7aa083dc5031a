/*
 * Keeps the concentrations entered for kinetic, kinetic-sizing, sizing, titration and
 * thermal-melting assays on levels that the selected chip allows and, for capture kits, that the
 * kit allows. The UpdateConcentrationFor* methods each take one value in nM and round it down to
 * the nearest level of a fixed ladder. A value below the ladder's floor is raised to the floor,
 * after a dialog when both the project flag and the caller's withWarning allow one. The
 * UpdateConcentrationCollections overloads rebuild choice lists from the chip's ConcentrationList,
 * keep or fill in each selection, and lift selections under the floor. For sizing and melting
 * samples they also write the result, in molar units, into the assay's SampleList. The dialog's
 * answer is written back to the project flag and to the config file, so it decides whether any
 * later warning appears.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using FirstFloor.ModernUI.Windows.Controls;

namespace Build.Common;

/// <summary>
/// Snaps entered concentrations in nM to the levels each chip group or capture kit allows, and
/// rebuilds the concentration choice lists. The same floors recur in both halves of the class: 100
/// nM for MPC48, MPC481, MPC482, MPC2482 and ENZ801, 50 nM for MPC96, MPC961, MPC962 and MPC2962,
/// and 200 nM for ENZ541. The Update* methods and the two UpdateConcentrationCollections overloads carry these
/// floors separately, so a floor changed in one place has to be changed in the others for them to
/// agree.
/// </summary>
public static class HelperForConcentrationCollections
{
    /// <summary>
    /// Shows the informational dialog with an OK button and a check box, then stores the boolean
    /// that the dialog returns as the project's IsConcLimitPopupVisible flag. Every Update* method
    /// tests that flag before it calls a warning, so this one value decides whether later
    /// below-limit warnings are shown at all. Saving it to the config file lets that choice outlive
    /// the current session.
    /// </summary>
    private static void MessageBox(string messageBoxText, ProjectContainer project)
    {
        // The caption, button and check-box texts are fixed here, so every below-limit warning
        // raised by this class shows the same frame around its message.
        string caption = "Info";
        string okButtonText = "OK";
        string doNotShowAgain = "Don't show again";
        bool dialogResult;

        // The out argument receives the dialog's boolean result and is read only after the call
        // returns. Nothing else from the dialog is used.
        ModernDialog.ShowMessageWithCheckBox(
            messageBoxText, caption, okButtonText, doNotShowAgain, out dialogResult);

        // The flag is set before it is saved, so the value in memory and the value in the config
        // file agree after each dialog.
        project.IsConcLimitPopupVisible = dialogResult;

        // The key is the property's own name, and the boolean is written as the text "true" or
        // "false". Each dialog overwrites whatever value was stored before.
        HelperForConfigFile.SaveParamInConfigFile("IsConcLimitPopupVisible", project.IsConcLimitPopupVisible ? "true" : "false");
    }

    /// <summary>
    /// Builds the warning for a sizing or melting sample row and passes it to MessageBox. The text
    /// contains the row's current ConcentrationWithUnit, then the limit string twice (passed in
    /// with its unit, such as "50nM"), then the project's EmailSupport. Callers invoke it only when
    /// both the project flag and withWarning are true, and always before they assign the snapped
    /// value.
    /// </summary>
    private static void ShowMessageIfConcentationBelowLimit(
        string concentrationLimit, 
        SampleSize sampleSize, 
        ProjectContainer project)
    {
        // The quoted value is read from the row's ConcentrationEdit as it stands at call time. The
        // other three overloads read SelectedConcentrationLigandEdit and are otherwise word for
        // word the same, so a change in wording has to be made in all four.
        MessageBox("The concentration you have entered (" +
                   sampleSize.ConcentrationEdit.ConcentrationWithUnit +
                   ") is below the recommended minimum concentration for this interaction (" + concentrationLimit + "). " +
                   "Please be aware that concentrations below "
                   + concentrationLimit + " can lead to an incomplete saturation of the surface. "
                   + "For more information please contact " + project.EmailSupport,
            project);
    }

    /// <summary>
    /// Kinetic-assay variant of the warning. The quoted value comes from the assay's
    /// SelectedConcentrationLigandEdit as it is when the method is called, which is before
    /// UpdateConcentrationForKinetics assigns the snapped number.
    /// </summary>
    private static void ShowMessageIfConcentationBelowLimit(
        string concentrationLimit,
        KineticAssay assay,
        ProjectContainer project)
    {
        MessageBox("The concentration you have entered (" +
                   assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit +
                   ") is below the recommended minimum concentration for this interaction (" + concentrationLimit + "). " +
                   "Please be aware that concentrations below "
                   + concentrationLimit + " can lead to an incomplete saturation of the surface. "
                   + "For more information please contact " + project.EmailSupport,
            project);
    }

    /// <summary>
    /// Kinetic-sizing variant of the warning. It is called from UpdateConcentrationForKineticSizing
    /// and quotes that assay's current SelectedConcentrationLigandEdit text.
    /// </summary>
    private static void ShowMessageIfConcentationBelowLimit(
        string concentrationLimit,
        KineticSizingAssay assay,
        ProjectContainer project)
    {
        MessageBox("The concentration you have entered (" +
                   assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit +
                   ") is below the recommended minimum concentration for this interaction (" + concentrationLimit + "). " +
                   "Please be aware that concentrations below "
                   + concentrationLimit + " can lead to an incomplete saturation of the surface. "
                   + "For more information please contact " + project.EmailSupport,
            project);
    }

    /// <summary>
    /// Titration variant of the warning. It is called from UpdateConcentrationForTitration and
    /// quotes the titration assay's current SelectedConcentrationLigandEdit text.
    /// </summary>
    private static void ShowMessageIfConcentationBelowLimit(
        string concentrationLimit,
        TitrationAssay assay,
        ProjectContainer project)
    {
        MessageBox("The concentration you have entered (" +
                   assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit +
                   ") is below the recommended minimum concentration for this interaction (" + concentrationLimit + "). " +
                   "Please be aware that concentrations below "
                   + concentrationLimit + " can lead to an incomplete saturation of the surface. "
                   + "For more information please contact " + project.EmailSupport,
            project);
    }


    /// <summary>
    /// Same as above, taking the concentration from the row's edited value.
    /// </summary>
    public static void UpdateConcentrationForSizing(ConcentrationData concentration, SampleSize sampleSize, ProjectContainer project, bool withWarning)
    {
        // Takes only the numeric Concentration out of the passed object and hands it to the double
        // overload. The passed object is not stored anywhere, and the result lands on
        // sampleSize.Concentration.
        UpdateConcentrationForSizing(concentration.Concentration, sampleSize, project, withWarning);
    }

    /// <summary>
    /// Rounds a value in nM down to the nearest level on the selected chip's ladder and writes it
    /// to sampleSize.Concentration. Values below the ladder's floor are raised to the floor, with
    /// an optional warning shown first. If the chip belongs to none of the three groups, nothing is
    /// assigned. Example on MPC48: 350 becomes 200, and 40 becomes 100 after a possible dialog.
    /// </summary>
    public static void UpdateConcentrationForSizing(double concentration, SampleSize sampleSize, ProjectContainer project, bool withWarning)
    {
        // The first chip group uses the ladder 100, 200, 500. Every value from 500 up is capped at
        // 500, so an entry of 800 gives 500.
        if (project.SelectedChip.SelectedChipName == Enums.ChipName.MPC48 ||
            project.SelectedChip.SelectedChipName == Enums.ChipName.MPC481 ||
            project.SelectedChip.SelectedChipName == Enums.ChipName.MPC482 ||
            project.SelectedChip.SelectedChipName == Enums.ChipName.MPC2482 ||
            project.SelectedChip.SelectedChipName == Enums.ChipName.ENZ801)
        {
            // A value below the floor is raised, not rejected. When a dialog is shown it comes
            // before the assignment, and the value is replaced however the user closes it.
            if (concentration < 100)
            {
                // Both conditions must hold for a dialog. Passing withWarning as false lets a
                // caller snap the value silently, and the project flag carries the choice from the
                // user's last dialog.
                if (project.IsConcLimitPopupVisible && withWarning)
                {
                    ShowMessageIfConcentationBelowLimit("100nM", sampleSize, project);
                }
                sampleSize.Concentration = 100;
            }
            else if (concentration >= 100 && concentration < 200)
            {
                sampleSize.Concentration = 100;
            }
            else if (concentration >= 200 && concentration < 500)
            {
                // The band runs from 200 up to just below 500, so 499.9 still becomes 200.
                sampleSize.Concentration = 200;
            }
            else
            {
                // Everything at 500 or above lands here, and so does NaN, because it fails every
                // comparison above.
                sampleSize.Concentration = 500;
            }
        }
        else if (project.SelectedChip.SelectedChipName == Enums.ChipName.MPC96 ||
                 project.SelectedChip.SelectedChipName == Enums.ChipName.MPC961 ||
                 project.SelectedChip.SelectedChipName == Enums.ChipName.MPC962 ||
                 project.SelectedChip.SelectedChipName == Enums.ChipName.MPC2962)
        {
            // This is an exact, case-sensitive match on the sizing kit text; any other spelling
            // takes the 50 nM ladder. Only the MPC961 group looks at the kit here. The other chip
            // groups use one ladder whatever the kit. With no selected sizing assay (a melting
            // sample before one is shown) there is no kit, so the 50 nM ladder is taken too.
            if(project.SelectedSizeAssay?.SelectedKit != "Capture: His-tag")
            {
                // This is the 50 nM ladder: 50, 100, 200, capped at 200. For example, 75 gives 50,
                // 150 gives 100 and 300 gives 200, and 30 gives 50 after a possible warning.
                if (concentration < 50)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("50nM", sampleSize, project);
                    }
                    // Raised to the 50 nM floor whether or not the dialog was shown.
                    sampleSize.Concentration = 50;
                }
                else if (concentration >= 50 && concentration < 100)
                {
                    sampleSize.Concentration = 50;
                }
                else if (concentration >= 100 && concentration < 200)
                {
                    sampleSize.Concentration = 100;
                }
                else
                {
                    // Values at or above 200 are capped here, so 1000 gives 200 on this ladder.
                    sampleSize.Concentration = 200;
                }

            }
            else
            {
                // NT446_25 now has a min of 100nM
                if (concentration < 100)
                {
                    // With the His-tag kit, this chip group uses the same 100, 200, 500 ladder as
                    // the first group. An entry of 60 is raised to 100 here, while with any other
                    // kit on these chips it would give 50. The warning names 100nM to match.
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("100nM", sampleSize, project);
                    }
                    sampleSize.Concentration = 100;
                }
                else if (concentration >= 100 && concentration < 200)
                {
                    sampleSize.Concentration = 100;
                }
                else if (concentration >= 200 && concentration < 500)
                {
                    // For example, 300 gives 200 on this ladder.
                    sampleSize.Concentration = 200;
                }
                else
                {
                    // Values of 500 and above are capped at 500 on the His-tag ladder.
                    sampleSize.Concentration = 500;
                }
            }
        }
        else if (project.SelectedChip.SelectedChipName == Enums.ChipName.ENZ541)
        {
            // ENZ541 uses a 200 nM floor with levels 200 and 500. For example, 150 gives 200 after
            // a possible warning, and 350 gives 200.
            if (concentration < 200)
            {
                if (project.IsConcLimitPopupVisible && withWarning)
                {
                    ShowMessageIfConcentationBelowLimit("200nM", sampleSize, project);
                }
                sampleSize.Concentration = 200;
            }
            else if (concentration >= 200 && concentration < 500)
            {
                sampleSize.Concentration = 200;
            }
            else if (concentration >= 500 && concentration < 1000)
            {
                // From 500 on, both remaining branches assign 500, so 700 and 5000 alike give 500.
                sampleSize.Concentration = 500;
            }
            else
            {
                sampleSize.Concentration = 500;
            }
        }
    }

    /// <summary>
    /// Snaps the ligand concentration of the project's selected kinetic assay. A non-capture kit,
    /// or one whose text contains "custom", follows the chip ladder. Any other capture kit follows
    /// a ladder of its own, chosen by the kit's exact text. SelectedKineticAssay and its
    /// SelectedKit must not be null, because SelectedKit.ToLower() is called at once.
    /// </summary>
    public static void UpdateConcentrationForKinetics(ProjectContainer project, double concentration, bool withWarning)
    {
        // Only the selected assay changes. Other assays in KineticAssayCollection keep their
        // values, and UpdateConcentrationCollections handles those.
        KineticAssay assay = project.SelectedKineticAssay;

        // Lower-casing makes this test case-insensitive, while the capture branch below compares
        // exact text. So a kit written as "capture: his-tag" reaches the capture branch, matches
        // none of its cases and leaves the value unchanged with no warning. A kit text that
        // contains both "capture" and "custom" takes the chip ladder.
        if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
        {
            // Unlike the sizing method, the MPC96 group here makes no kit exception, because the
            // kit has already been dealt with by the test above.
            if (project.SelectedChip.SelectedChipName == Enums.ChipName.MPC48 ||
                project.SelectedChip.SelectedChipName == Enums.ChipName.MPC481 ||
                project.SelectedChip.SelectedChipName == Enums.ChipName.MPC482 ||
                project.SelectedChip.SelectedChipName == Enums.ChipName.MPC2482 ||
                project.SelectedChip.SelectedChipName == Enums.ChipName.ENZ801)
            {
                // On the 100 nM ladder, 90 gives 100 (with a possible warning), 250 gives 200 and
                // 600 gives 500.
                if (concentration < 100)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("100nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 100;
                }
                else if (concentration >= 100 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 100;
                }
                else if (concentration >= 200 && concentration < 500)
                {
                    assay.SelectedConcentrationLigand = 200;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 500;
                }
            }
            else if (project.SelectedChip.SelectedChipName == Enums.ChipName.MPC96 ||
                     project.SelectedChip.SelectedChipName == Enums.ChipName.MPC961 ||
                     project.SelectedChip.SelectedChipName == Enums.ChipName.MPC962 ||
                     project.SelectedChip.SelectedChipName == Enums.ChipName.MPC2962)
            {
                // For example, 30 gives 50 after a possible warning, 120 gives 100 and 450 gives
                // 200.
                if (concentration < 50)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("50nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 50;
                }
                else if (concentration >= 50 && concentration < 100)
                {
                    assay.SelectedConcentrationLigand = 50;
                }
                else if (concentration >= 100 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 100;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 200;
                }
            }
            else if (project.SelectedChip.SelectedChipName == Enums.ChipName.ENZ541)
            {
                // For ENZ541, 150 gives 200 after a possible warning, 750 gives 500, and values of
                // 1000 or more also give 500.
                if (concentration < 200)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("200nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 200;
                }
                else if (concentration >= 200 && concentration < 500)
                {
                    assay.SelectedConcentrationLigand = 200;
                }
                else if (concentration >= 500 && concentration < 1000)
                {
                    assay.SelectedConcentrationLigand = 500;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 500;
                }
            }
        }
        else
        {
            // Capture kits are matched by exact, case-sensitive text, and the chip plays no part
            // in this branch. A capture kit whose text matches none of the five cases leaves
            // SelectedConcentrationLigand unchanged and shows no warning.
            if (assay.SelectedKit == "Capture: His-tag")
            {
                // The His-tag ladder is 100, 200, 500. For example, 50 gives 100 after a possible
                // warning, and 300 gives 200.
                if (concentration < 100)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("100nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 100;
                }
                else if (concentration >= 100 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 100;
                }
                else if (concentration >= 200 && concentration < 500)
                {
                    assay.SelectedConcentrationLigand = 200;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 500;
                }
            }
            else if (assay.SelectedKit == "Capture: Biotin-tag")
            {
                // The Biotin-tag ladder is 12.5, 50, 200. For example, 30 gives 12.5, 100 gives 50
                // and 250 gives 200, and 5 gives 12.5 after a possible warning.
                if (concentration < 12.5)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("12.5nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 12.5;
                }
                else if (concentration >= 12.5 && concentration < 50)
                {
                    assay.SelectedConcentrationLigand = 12.5;
                }
                else if (concentration >= 50 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 50;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 200;
                }
            }
            else if (assay.SelectedKit == "Capture: Streptavidin-tag")
            {
                // Streptavidin-tag uses the same 12.5, 50, 200 ladder as Biotin-tag. The two
                // blocks only stay equal if a change to one is copied to the other.
                if (concentration < 12.5)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("12.5nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 12.5;
                }
                else if (concentration >= 12.5 && concentration < 50)
                {
                    assay.SelectedConcentrationLigand = 12.5;
                }
                else if (concentration >= 50 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 50;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 200;
                }
            }
            else if (assay.SelectedKit == "Capture: GFP")
            {
                // The GFP ladder is far lower: 1.25, 2.5, 5. For example, 3 gives 2.5 and 10 gives
                // 5, and 1 gives 1.25 after a possible warning naming 1.25nM.
                if (concentration < 1.25)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("1.25nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 1.25;
                }
                else if (concentration >= 1.25 && concentration < 2.5)
                {
                    assay.SelectedConcentrationLigand = 1.25;
                }
                else if (concentration >= 2.5 && concentration < 5)
                {
                    assay.SelectedConcentrationLigand = 2.5;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 5;
                }
            }
            else if (assay.SelectedKit == "Capture: GST")
            {
                // The GST ladder is 250, 500, 1000. For example, 600 gives 500 and 1200 gives
                // 1000, and 100 gives 250 after a possible warning.
                if (concentration < 250)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("250nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 250;
                }
                else if (concentration >= 250 && concentration < 500)
                {
                    assay.SelectedConcentrationLigand = 250;
                }
                else if (concentration >= 500 && concentration < 1000)
                {
                    assay.SelectedConcentrationLigand = 500;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 1000;
                }
            }
        }
    }

    /// <summary>
    /// Mirrors UpdateConcentrationForKinetics for the selected kinetic-sizing assay. It applies the
    /// same kit routing, chip ladders and capture ladders, writes to that assay's
    /// SelectedConcentrationLigand and warns through the kinetic-sizing overload. A ladder changed
    /// in one of the two methods has to be changed in the other.
    /// </summary>
    public static void UpdateConcentrationForKineticSizing(ProjectContainer project, double concentration, bool withWarning)
    {
        // SelectedKineticSizingAssay and its SelectedKit must not be null, because
        // SelectedKit.ToLower() is called on the next line.
        KineticSizingAssay assay = project.SelectedKineticSizingAssay;

        // Same routing rule as for kinetics: a kit containing "custom" takes the chip ladder even
        // if it also contains "capture", and the test ignores case.
        if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
        {
            if (project.SelectedChip.SelectedChipName == Enums.ChipName.MPC48 ||
                project.SelectedChip.SelectedChipName == Enums.ChipName.MPC481 ||
                project.SelectedChip.SelectedChipName == Enums.ChipName.MPC482 ||
                project.SelectedChip.SelectedChipName == Enums.ChipName.MPC2482 ||
                project.SelectedChip.SelectedChipName == Enums.ChipName.ENZ801)
            {
                // Floor of 100 for the first chip group, so 99.9 becomes 100 and may trigger the
                // dialog.
                if (concentration < 100)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("100nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 100;
                }
                else if (concentration >= 100 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 100;
                }
                else if (concentration >= 200 && concentration < 500)
                {
                    // From 200 up to just below 500 the value becomes 200, so 480 gives 200.
                    assay.SelectedConcentrationLigand = 200;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 500;
                }
            }
            else if (project.SelectedChip.SelectedChipName == Enums.ChipName.MPC96 ||
                     project.SelectedChip.SelectedChipName == Enums.ChipName.MPC961 ||
                     project.SelectedChip.SelectedChipName == Enums.ChipName.MPC962 ||
                     project.SelectedChip.SelectedChipName == Enums.ChipName.MPC2962)
            {
                // The MPC96 group uses the 50 nM floor here too, so 40 gives 50 after a possible
                // warning and 180 gives 100.
                if (concentration < 50)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("50nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 50;
                }
                else if (concentration >= 50 && concentration < 100)
                {
                    assay.SelectedConcentrationLigand = 50;
                }
                else if (concentration >= 100 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 100;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 200;
                }
            }
            else if (project.SelectedChip.SelectedChipName == Enums.ChipName.ENZ541)
            {
                // ENZ541 has a 200 nM floor. For example, 199 gives 200 after a possible warning,
                // and 250 gives 200.
                if (concentration < 200)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("200nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 200;
                }
                else if (concentration >= 200 && concentration < 500)
                {
                    assay.SelectedConcentrationLigand = 200;
                }
                else if (concentration >= 500 && concentration < 1000)
                {
                    // From 500 upward both remaining branches give 500, so 900 and 2000 both end
                    // at 500.
                    assay.SelectedConcentrationLigand = 500;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 500;
                }
            }
        }
        else
        {
            // Exact text comparison. A capture kit text in other casing, or any unlisted one,
            // falls through every case and keeps its current value.
            if (assay.SelectedKit == "Capture: His-tag")
            {
                if (concentration < 100)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("100nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 100;
                }
                else if (concentration >= 100 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 100;
                }
                else if (concentration >= 200 && concentration < 500)
                {
                    assay.SelectedConcentrationLigand = 200;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 500;
                }
            }
            else if (assay.SelectedKit == "Capture: Biotin-tag")
            {
                // Biotin-tag ladder: 49 gives 12.5, 50 exactly gives 50, and 200 or more gives
                // 200.
                if (concentration < 12.5)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("12.5nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 12.5;
                }
                else if (concentration >= 12.5 && concentration < 50)
                {
                    assay.SelectedConcentrationLigand = 12.5;
                }
                else if (concentration >= 50 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 50;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 200;
                }
            }
            else if (assay.SelectedKit == "Capture: Streptavidin-tag")
            {
                // Streptavidin-tag repeats the Biotin-tag ladder and its 12.5nM warning.
                if (concentration < 12.5)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("12.5nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 12.5;
                }
                else if (concentration >= 12.5 && concentration < 50)
                {
                    assay.SelectedConcentrationLigand = 12.5;
                }
                else if (concentration >= 50 && concentration < 200)
                {
                    assay.SelectedConcentrationLigand = 50;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 200;
                }
            }
            else if (assay.SelectedKit == "Capture: GFP")
            {
                // GFP ladder with an inclusive lower bound: 2.5 exactly gives 2.5, 4.9 also gives
                // 2.5, and 5 or more gives 5.
                if (concentration < 1.25)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("1.25nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 1.25;
                }
                else if (concentration >= 1.25 && concentration < 2.5)
                {
                    assay.SelectedConcentrationLigand = 1.25;
                }
                else if (concentration >= 2.5 && concentration < 5)
                {
                    assay.SelectedConcentrationLigand = 2.5;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 5;
                }
            }
            else if (assay.SelectedKit == "Capture: GST")
            {
                // GST ladder: 500 exactly gives 500, 999 gives 500 and 1000 or more gives 1000.
                // Anything under 250 is raised to 250.
                if (concentration < 250)
                {
                    if (project.IsConcLimitPopupVisible && withWarning)
                    {
                        ShowMessageIfConcentationBelowLimit("250nM", assay, project);
                    }
                    assay.SelectedConcentrationLigand = 250;
                }
                else if (concentration >= 250 && concentration < 500)
                {
                    assay.SelectedConcentrationLigand = 250;
                }
                else if (concentration >= 500 && concentration < 1000)
                {
                    assay.SelectedConcentrationLigand = 500;
                }
                else
                {
                    assay.SelectedConcentrationLigand = 1000;
                }
            }
        }
    }

    /// <summary>
    /// Snaps the selected titration assay's value by chip group alone. No kit test is made, so a
    /// titration assay with a capture kit still follows the chip ladder. A chip in none of the
    /// groups leaves the value unchanged.
    /// </summary>
    public static void UpdateConcentrationForTitration(ProjectContainer project, double concentration, bool withWarning)
    {
        // The assay is only dereferenced inside a chip branch, so SelectedTitrationAssay must not
        // be null whenever the chip belongs to one of the three groups.
        TitrationAssay assay = project.SelectedTitrationAssay;

        if (project.SelectedChip.SelectedChipName == Enums.ChipName.MPC48 ||
            project.SelectedChip.SelectedChipName == Enums.ChipName.MPC481 ||
            project.SelectedChip.SelectedChipName == Enums.ChipName.MPC482 ||
            project.SelectedChip.SelectedChipName == Enums.ChipName.MPC2482 ||
            project.SelectedChip.SelectedChipName == Enums.ChipName.ENZ801)
        {
            // On the 100 nM ladder, 60 gives 100 after a possible warning, 260 gives 200 and 700
            // gives 500.
            if (concentration < 100)
            {
                if (project.IsConcLimitPopupVisible && withWarning)
                {
                    ShowMessageIfConcentationBelowLimit("100nM", assay, project);
                }
                assay.SelectedConcentrationLigand = 100;
            }
            else if (concentration >= 100 && concentration < 200)
            {
                assay.SelectedConcentrationLigand = 100;
            }
            else if (concentration >= 200 && concentration < 500)
            {
                assay.SelectedConcentrationLigand = 200;
            }
            else
            {
                assay.SelectedConcentrationLigand = 500;
            }
        }
        else if (project.SelectedChip.SelectedChipName == Enums.ChipName.MPC96 ||
                 project.SelectedChip.SelectedChipName == Enums.ChipName.MPC961 ||
                 project.SelectedChip.SelectedChipName == Enums.ChipName.MPC962 ||
                 project.SelectedChip.SelectedChipName == Enums.ChipName.MPC2962)
        {
            // The MPC96 group has a 50 nM floor: 10 gives 50 after a possible warning, 99 gives 50
            // and 199 gives 100.
            if (concentration < 50)
            {
                if (project.IsConcLimitPopupVisible && withWarning)
                {
                    ShowMessageIfConcentationBelowLimit("50nM", assay, project);
                }
                assay.SelectedConcentrationLigand = 50;
            }
            else if (concentration >= 50 && concentration < 100)
            {
                assay.SelectedConcentrationLigand = 50;
            }
            else if (concentration >= 100 && concentration < 200)
            {
                assay.SelectedConcentrationLigand = 100;
            }
            else
            {
                // Values of 200 or more are capped at 200 for this chip group.
                assay.SelectedConcentrationLigand = 200;
            }
        }
        else if (project.SelectedChip.SelectedChipName == Enums.ChipName.ENZ541)
        {
            // ENZ541 has a 200 nM floor: 100 gives 200 after a possible warning.
            if (concentration < 200)
            {
                if (project.IsConcLimitPopupVisible && withWarning)
                {
                    ShowMessageIfConcentationBelowLimit("200nM", assay, project);
                }
                assay.SelectedConcentrationLigand = 200;
            }
            else if (concentration >= 200 && concentration < 500)
            {
                assay.SelectedConcentrationLigand = 200;
            }
            else if (concentration >= 500 && concentration < 1000)
            {
                // Values of 500 and above give 500 in both remaining branches.
                assay.SelectedConcentrationLigand = 500;
            }
            else
            {
                assay.SelectedConcentrationLigand = 500;
            }
        }
    }

    /// <summary>
    /// Convenience overload that passes GlobalParameters.RunningBuffer as the second argument. All
    /// the chip-dependent work happens in the two-argument overload.
    /// </summary>
    public static void UpdateConcentrationCollections(ProjectContainer projectSelection)
    {
        UpdateConcentrationCollections(projectSelection, GlobalParameters.RunningBuffer);
    }

    /// <summary>
    /// Rebuilds the choice lists of every assay in the project for the selected chip and clamps
    /// each current selection to the chip's floor. Each chip branch repeats the same steps for each
    /// collection: refill the list from SelectedChip.ConcentrationList, reassign it, keep a
    /// selection the list lacks, fill a missing selection from the first entry, then raise a
    /// selection under the floor. A chip in none of the branches leaves everything unchanged.
    /// ConcentrationList must have at least one entry wherever a selection is null, because First()
    /// throws InvalidOperationException on an empty sequence.
    /// </summary>
    public static void UpdateConcentrationCollections(ProjectContainer projectSelection, Solution runningBuffer)
    {
        // Kinetic
        // Kinetic
        // Kinetic
        // Kinetic
        // Kinetic
        // Kinetic
        if (projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC48 || projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC481 || projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC482 || projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC2482)
        {
            // Only kinetic assays with a non-capture or "custom" kit are rebuilt. Capture-kit
            // assays keep their list and selection untouched in this method, and
            // UpdateConcentrationForKinetics holds their kit ladders.
            foreach (KineticAssay assay in projectSelection.KineticAssayCollection)
            {
                if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
                {
                    // Clearing first stops the list from growing by a full set of chip levels each
                    // time this method runs.
                    assay.ConcentrationLigandCollection.Clear();

                    // Each chip entry is a bare number string, and " nM" is appended so the text
                    // matches values such as "100 nM" written elsewhere in this method. For
                    // example, entries "100" and "200" become "100 nM" and "200 nM".
                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    // A new ObservableCollection holding the same items is assigned back, so the
                    // property receives a different object. Anything still holding the old
                    // instance keeps the refilled items but does not see later additions such as
                    // the kept selection below.
                    assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);

                    // The test compares exact text, so differences in spacing or unit spelling
                    // count as a missing entry. The entry added is a new object that copies only
                    // the text, so the list entry and the selection stay separate objects.
                    if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    // With no selection yet, the first chip level becomes the selection. A new
                    // ConcentrationData with unit "nM" is made for it, so the selection does not
                    // share an object with the list.
                    if (assay.SelectedConcentrationLigandEdit == null)
                    {
                        assay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = assay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        // The numeric property is taken from the new edit object, so the two
                        // describe the same level.
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    // This group's floor is 100. After the text is set to "100 nM", the number is
                    // read back from the edit object, so it takes whatever Concentration that
                    // object reports for the new text. No dialog is shown in this method.
                    if (assay.SelectedConcentrationLigandEdit.Concentration < 100)
                    {
                        assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }

            // Kinetic-sizing assays go through the same rebuild as the kinetic loop above, again
            // skipping capture kits that do not contain "custom".
            foreach (KineticSizingAssay assay in projectSelection.KineticSizingAssayCollection)
            {
                if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
                {
                    // The list is cleared and refilled for each assay, so assays do not share
                    // entries.
                    assay.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);

                    // As in the kinetic loop, a selection missing from the list is added as a copy
                    // holding only its text.
                    if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (assay.SelectedConcentrationLigandEdit == null)
                    {
                        assay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = assay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    // The same 100 floor applies: a selection of 80 becomes "100 nM", and its
                    // number is read back from the edit object.
                    if (assay.SelectedConcentrationLigandEdit.Concentration < 100)
                    {
                        assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }

            // Sizing
            // Sizing
            // Sizing
            // Sizing
            // Sizing
            // Sizing
            foreach (SizeAssay sizeAssay in projectSelection.SizeAssayCollection)
            {
                // In this chip group every sample row of every sizing assay is processed, whatever
                // its kit.
                for (int i = 0; i < sizeAssay.SamplesInSize.Count; i++)
                {
                    SampleSize sampleSize = sizeAssay.SamplesInSize[i];
                    // The row's own list is rebuilt, so each sample keeps a separate list object.
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(
                            new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection =
                        new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    // Here the selection object itself is added when its text is missing, so the
                    // list entry and the selection are the same object, unlike in the kinetic
                    // loops.
                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        // The first list entry becomes the selection object itself. A later change
                        // to the selection's text therefore also changes what that entry shows in
                        // the list.
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    // Below 100 the selection's text is rewritten in place, and the vial
                    // concentration of this assay and sample is reset through
                    // HelperForFillVialsSize. If the selection came from the list, the list entry
                    // changes with it.
                    if (sampleSize.ConcentrationEdit.Concentration < 100)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(sizeAssay, sampleSize);
                    }
                }

                // SampleList is rebuilt in SamplesInSize order, so SampleList[i] belongs to
                // SamplesInSize[i]. Elsewhere each sample's entry is written in place, counted
                // from the end of SampleList, as the samples are its last entries.
                sizeAssay.SampleList.Clear();
                // Each sample's value is converted from nM to molar (150 nM gives 1.5E-7). The
                // integer argument is 7 for the exact kit text "Capture: His-tag" and 3 otherwise.
                // After this loop SampleList holds only these entries, so the offset Count minus
                // SamplesInSize.Count used by the in-place writes is 0 for a list built here.
                foreach (var sampleSizing in sizeAssay.SamplesInSize)
                    sizeAssay.SampleList.Add(AssaySample.CreateAssaySample(sampleSizing.Sample, sampleSizing.ConcentrationEdit.Concentration * 1E-9, sampleSizing.MolecularWeightSample, sizeAssay.SelectedKit == "Capture: His-tag" ? 7 : 3, sizeAssay));
            }

            // Titration
            // Titration
            // Titration
            // Titration
            // Titration
            // Titration
            foreach (TitrationAssay assay in projectSelection.TitrationAssayCollection)
            {
                // Every titration assay is rebuilt, with no kit test, unlike the kinetic loops.
                assay.ConcentrationLigandCollection.Clear();

                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);

                // The selection object itself is added when its text is missing from the list, as
                // in the sizing rows.
                if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    assay.ConcentrationLigandCollection.Add(assay.SelectedConcentrationLigandEdit);

                if (assay.SelectedConcentrationLigandEdit == null)
                {
                    // The first list entry object becomes the selection, so later text changes on
                    // the selection also show in that list entry.
                    assay.SelectedConcentrationLigandEdit = assay.ConcentrationLigandCollection.First();
                    assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                }

                // Below 100 the text becomes "100 nM", and the number is set to the literal 100
                // rather than read back from the edit object.
                if (assay.SelectedConcentrationLigandEdit.Concentration < 100)
                {
                    assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                    assay.SelectedConcentrationLigand = 100;
                }
            }

            // TM
            // TM
            // TM
            // TM
            // TM
            // TM
            foreach (TemperatureAssay assay in projectSelection.TemperatureAssayCollection)
            {
                // Melting samples are SampleSize rows too, and they go through the same list
                // rebuild and 100 floor as the sizing rows.
                for (int i = 0; i < assay.SamplesInTemperature.Count; i++)
                {
                    SampleSize sampleSize = assay.SamplesInTemperature[i];
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 100)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100 nM";
                        // The vial concentration is reset for the melting assay, which
                        // SetSampleVialConcentration accepts here in place of a sizing assay.
                        HelperForFillVialsSize.SetSampleVialConcentration(assay, sampleSize);
                    }
                }

                // SampleList is rebuilt from scratch for melting assays in this chip group.
                assay.SampleList.Clear();
                // The melting buffer goes first, with 0 for both concentration and weight and 8 as
                // the integer argument. The samples follow with 3, so sample i sits at index i +
                // 1, the offset that the other chip branches use when they write in place.
                assay.SampleList.Add(AssaySample.CreateAssaySample(assay.MeltingBuffer, 0, 0, 8, assay));
                // Values are converted from nM to molar, so 200 nM is stored as 2E-7.
                foreach (var sampleTM in assay.SamplesInTemperature)
                    assay.SampleList.Add(AssaySample.CreateAssaySample(sampleTM.Sample, sampleTM.ConcentrationEdit.Concentration * 1E-9, sampleTM.MolecularWeightSample, 3, assay));
            }
        }
        else if (projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC96 ||
                 projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC961 || 
                 projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC962 ||
                 projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC2962)
        {
            // The MPC96 group repeats the kinetic rebuild with a 50 nM floor, and again skips
            // capture kits that do not contain "custom".
            foreach (KineticAssay assay in projectSelection.KineticAssayCollection)
            {
                if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
                {
                    assay.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);

                    if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (assay.SelectedConcentrationLigandEdit == null)
                    {
                        assay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = assay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    // 50 nM floor: a selection of 20 becomes "50 nM", and the number is read back
                    // from the edit object.
                    if (assay.SelectedConcentrationLigandEdit.Concentration < 50)
                    {
                        assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "50 nM";
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }

            // Kinetic-sizing assays on the MPC96 group follow the same steps and the same 50 nM
            // floor.
            foreach (KineticSizingAssay assay in projectSelection.KineticSizingAssayCollection)
            {
                if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
                {
                    assay.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);

                    if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (assay.SelectedConcentrationLigandEdit == null)
                    {
                        assay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = assay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    // For example, 30 is raised to "50 nM", while 60 stays because it is at or
                    // above the floor.
                    if (assay.SelectedConcentrationLigandEdit.Concentration < 50)
                    {
                        assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "50 nM";
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }

            // Sizing
            // Sizing
            // Sizing
            // Sizing
            // Sizing
            // Sizing
            foreach (SizeAssay sizeAssay in projectSelection.SizeAssayCollection)
            {
                // The kit is tested for each sample row, and the answer picks the floor used for
                // that row.
                for (int i = 0; i < sizeAssay.SamplesInSize.Count; i++)
                {
                    // This is an exact text match: any other kit text, including null, takes the
                    // 50 nM path.
                    if (sizeAssay.SelectedKit != "Capture: His-tag")
                    {
                        SampleSize sampleSize = sizeAssay.SamplesInSize[i];
                        sampleSize.ConcentrationLigandCollection.Clear();

                        foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                            sampleSize.ConcentrationLigandCollection.Add(
                                new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                        sampleSize.ConcentrationLigandCollection =
                            new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                        if (sampleSize.ConcentrationEdit != null &&
                            sampleSize.ConcentrationLigandCollection.All(x =>
                                x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                            sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                        if (sampleSize.ConcentrationEdit == null)
                        {
                            sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                            sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                        }

                        // For non-His-tag rows the floor is 50, so 30 becomes "50 nM" and the vial
                        // concentration is reset.
                        if (sampleSize.ConcentrationEdit.Concentration < 50)
                        {
                            sampleSize.ConcentrationEdit.ConcentrationWithUnit = "50 nM";
                            HelperForFillVialsSize.SetSampleVialConcentration(sizeAssay, sampleSize);
                        }

                        // The existing SampleList entry is updated in place rather than rebuilt.
                        // The samples are the last entries of SampleList, behind the ligand and
                        // helper samples that the run time puts in front, and each entry's Sample
                        // must be non-empty, because First() throws InvalidOperationException on
                        // an empty sequence.
                        sizeAssay.SampleList[sizeAssay.SampleList.Count - sizeAssay.SamplesInSize.Count + i].Sample.First().Concentration =
                            sampleSize.ConcentrationEdit.Concentration * 1E-9;
                    }
                    else
                    {
                        SampleSize sampleSize = sizeAssay.SamplesInSize[i];
                        sampleSize.ConcentrationLigandCollection.Clear();

                        foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                            sampleSize.ConcentrationLigandCollection.Add(
                                new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                        sampleSize.ConcentrationLigandCollection =
                            new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                        if (sampleSize.ConcentrationEdit != null &&
                            sampleSize.ConcentrationLigandCollection.All(x =>
                                x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                            sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                        if (sampleSize.ConcentrationEdit == null)
                        {
                            sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                            sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                        }

                        //hardcoded to 100 nM
                        if (sampleSize.ConcentrationEdit.Concentration < 100)
                        {
                            // His-tag rows use a 100 nM floor on this chip group, matching
                            // UpdateConcentrationForSizing. For example, 70 becomes "100 nM" here,
                            // where other kits would keep it.
                            sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100 nM";
                            HelperForFillVialsSize.SetSampleVialConcentration(sizeAssay, sampleSize);
                        }

                        // The raised or kept value goes to the sample's entry, as in the branch
                        // above.
                        sizeAssay.SampleList[sizeAssay.SampleList.Count - sizeAssay.SamplesInSize.Count + i].Sample.First().Concentration =
                            sampleSize.ConcentrationEdit.Concentration * 1E-9;
                    }
                }
            }

            // Titration
            // Titration
            // Titration
            // Titration
            // Titration
            // Titration
            foreach (TitrationAssay assay in projectSelection.TitrationAssayCollection)
            {
                // Titration assays on the MPC96 group get the 50 nM floor with no His-tag
                // exception, because no kit is checked.
                assay.ConcentrationLigandCollection.Clear();

                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);

                if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    assay.ConcentrationLigandCollection.Add(assay.SelectedConcentrationLigandEdit);

                if (assay.SelectedConcentrationLigandEdit == null)
                {
                    assay.SelectedConcentrationLigandEdit = assay.ConcentrationLigandCollection.First();
                    assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (assay.SelectedConcentrationLigandEdit.Concentration < 50)
                {
                    assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "50 nM";
                    // The number is set to the literal 50, not read back from the edit object.
                    assay.SelectedConcentrationLigand = 50;
                }
            }

            // TM
            // TM
            // TM
            // TM
            // TM
            // TM
            foreach (TemperatureAssay assay in projectSelection.TemperatureAssayCollection)
            {
                // Melting rows on the MPC96 group use the 50 nM floor.
                for (int i = 0; i < assay.SamplesInTemperature.Count; i++)
                {
                    SampleSize sampleSize = assay.SamplesInTemperature[i];
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 50)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "50 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(assay, sampleSize);
                    }

                    // Written in place at i + 1. SampleList must already hold the buffer entry at
                    // index 0 and then one entry per melting sample, as built in the first chip
                    // branch, and each entry's Sample must be non-empty. A shorter list makes the
                    // index fail.
                    assay.SampleList[i + 1].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }
        }
        else if (projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.ENZ541)
        {
            // ENZ541 repeats the kinetic rebuild with a 200 nM floor and skips capture kits
            // without "custom".
            foreach (KineticAssay assay in projectSelection.KineticAssayCollection)
            {
                if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
                {
                    assay.ConcentrationLigandCollection.Clear();
                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData
                        { ConcentrationWithUnit = concentration + " nM" });

                    assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);
                    if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (assay.SelectedConcentrationLigandEdit == null)
                    {
                        assay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = assay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    // 200 nM floor: a selection of 150 becomes "200 nM", and its number is read
                    // back from the edit object.
                    if (assay.SelectedConcentrationLigandEdit.Concentration < 200)
                    {
                        assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }

            // Kinetic-sizing assays on ENZ541 follow the same steps and the same 200 nM floor.
            foreach (KineticSizingAssay assay in projectSelection.KineticSizingAssayCollection)
            {
                if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
                {
                    assay.ConcentrationLigandCollection.Clear();
                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData
                        { ConcentrationWithUnit = concentration + " nM" });

                    assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);
                    if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (assay.SelectedConcentrationLigandEdit == null)
                    {
                        assay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = assay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    if (assay.SelectedConcentrationLigandEdit.Concentration < 200)
                    {
                        assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }

            // Titration assays on ENZ541 are rebuilt without a kit test and floored at 200.
            foreach (TitrationAssay assay in projectSelection.TitrationAssayCollection)
            {
                assay.ConcentrationLigandCollection.Clear();
                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    assay.ConcentrationLigandCollection.Add(new ConcentrationData
                    { ConcentrationWithUnit = concentration + " nM" });

                assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);

                if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    assay.ConcentrationLigandCollection.Add(assay.SelectedConcentrationLigandEdit);

                if (assay.SelectedConcentrationLigandEdit == null)
                {
                    assay.SelectedConcentrationLigandEdit = assay.ConcentrationLigandCollection.First();
                    assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (assay.SelectedConcentrationLigandEdit.Concentration < 200)
                {
                    assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                    // The number is set to the literal 200, matching the "200 nM" text written
                    // just above.
                    assay.SelectedConcentrationLigand = 200;
                }
            }

            // Melting rows on ENZ541 use the 200 nM floor and are written in place at i + 1.
            foreach (TemperatureAssay assay in projectSelection.TemperatureAssayCollection)
            {
                for (int i = 0; i < assay.SamplesInTemperature.Count; i++)
                {
                    SampleSize sampleSize = assay.SamplesInTemperature[i];
                    sampleSize.ConcentrationLigandCollection.Clear();
                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData
                        { ConcentrationWithUnit = concentration + " nM" });
                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null && sampleSize.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 200)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "200 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(assay, sampleSize);
                    }

                    // For example, a kept selection of 500 nM is stored as 5E-7 in the entry after
                    // the buffer.
                    assay.SampleList[i + 1].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }

            // On ENZ541 every sizing row gets the 200 nM floor, whatever its kit. There is no
            // His-tag exception here.
            foreach (var sizeAssay in projectSelection.SizeAssayCollection)
            {
                for (int i = 0; i < sizeAssay.SamplesInSize.Count; i++)
                {
                    SampleSize sampleSize = sizeAssay.SamplesInSize[i];
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    // For example, 100 becomes "200 nM" and the vial concentration is reset.
                    if (sampleSize.ConcentrationEdit.Concentration < 200)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "200 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(sizeAssay, sampleSize);
                    }


                    // The value is converted from nM to molar and written into the existing entry
                    // of sample i, which must already exist and hold a non-empty Sample.
                    sizeAssay.SampleList[sizeAssay.SampleList.Count - sizeAssay.SamplesInSize.Count + i].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }
        }
        else if (projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.ENZ801)
        {
            // ENZ801 uses the 100 nM floor of the first group. Unlike that group, its sizing and
            // melting entries below are written in place rather than rebuilt.
            foreach (KineticAssay assay in projectSelection.KineticAssayCollection)
            {
                if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
                {
                    assay.ConcentrationLigandCollection.Clear();
                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData
                        { ConcentrationWithUnit = concentration + " nM" });

                    assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);
                    if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (assay.SelectedConcentrationLigandEdit == null)
                    {
                        assay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = assay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    // 100 nM floor: 50 becomes "100 nM", and the number is read back from the edit
                    // object.
                    if (assay.SelectedConcentrationLigandEdit.Concentration < 100)
                    {
                        assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }

            // Kinetic-sizing assays on ENZ801 follow the same steps and the same 100 nM floor,
            // skipping capture kits without "custom".
            foreach (KineticSizingAssay assay in projectSelection.KineticSizingAssayCollection)
            {
                if (!assay.SelectedKit.ToLower().Contains("capture") || assay.SelectedKit.ToLower().Contains("custom"))
                {
                    assay.ConcentrationLigandCollection.Clear();
                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData
                        { ConcentrationWithUnit = concentration + " nM" });

                    assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);
                    if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        assay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (assay.SelectedConcentrationLigandEdit == null)
                    {
                        assay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = assay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    if (assay.SelectedConcentrationLigandEdit.Concentration < 100)
                    {
                        assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                        assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }

            // Titration assays on ENZ801 are rebuilt without a kit test and floored at 100.
            foreach (TitrationAssay assay in projectSelection.TitrationAssayCollection)
            {
                assay.ConcentrationLigandCollection.Clear();
                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    assay.ConcentrationLigandCollection.Add(new ConcentrationData
                    { ConcentrationWithUnit = concentration + " nM" });

                assay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(assay.ConcentrationLigandCollection);

                if (assay.SelectedConcentrationLigandEdit != null && assay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    assay.ConcentrationLigandCollection.Add(assay.SelectedConcentrationLigandEdit);

                if (assay.SelectedConcentrationLigandEdit == null)
                {
                    assay.SelectedConcentrationLigandEdit = assay.ConcentrationLigandCollection.First();
                    assay.SelectedConcentrationLigand = assay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (assay.SelectedConcentrationLigandEdit.Concentration < 100)
                {
                    assay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                    // Set to the literal 100, in line with the text written above.
                    assay.SelectedConcentrationLigand = 100;
                }
            }

            // Melting rows on ENZ801 use the 100 nM floor, and their entries are written at i + 1
            // behind the buffer.
            foreach (TemperatureAssay assay in projectSelection.TemperatureAssayCollection)
            {
                for (int i = 0; i < assay.SamplesInTemperature.Count; i++)
                {
                    SampleSize sampleSize = assay.SamplesInTemperature[i];
                    sampleSize.ConcentrationLigandCollection.Clear();
                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData
                        { ConcentrationWithUnit = concentration + " nM" });
                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null && sampleSize.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 100)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(assay, sampleSize);
                    }

                    // SampleList must already contain the buffer entry followed by one entry per
                    // melting sample, each with a non-empty Sample.
                    assay.SampleList[i + 1].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }

            // On ENZ801 every sizing row gets the 100 nM floor, with no kit test.
            foreach (var sizeAssay in projectSelection.SizeAssayCollection)
            {
                for (int i = 0; i < sizeAssay.SamplesInSize.Count; i++)
                {
                    SampleSize sampleSize = sizeAssay.SamplesInSize[i];
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 100)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(sizeAssay, sampleSize);
                    }


                    // Sample i's entry is the i-th of the last SamplesInSize.Count entries. For
                    // example, with 5 entries and 3 samples, sample 0 is written at index 2. The
                    // value is stored in molar units.
                    sizeAssay.SampleList[sizeAssay.SampleList.Count - sizeAssay.SamplesInSize.Count + i].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }
        }
    }

    /// <summary>
    /// Applies the same per-chip steps to the one assay passed in, chosen by assay.Type and cast to
    /// the matching class. A Type that disagrees with the object's class makes the cast throw
    /// InvalidCastException. The Type checks are separate ifs, but at most one can match.
    /// Kinetic-type assays get no kit test on the first, ENZ541 and ENZ801 chips, and capture kits
    /// on MPC96 get a 100 floor. All SampleList writes here are in place.
    /// </summary>
    public static void UpdateConcentrationCollections(ProjectContainer projectSelection, Assay assay)
    {
        if (projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC48 || projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC481 || projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC482 || projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC2482)
        {
            // There is no kit test in this branch, so a kinetic-sizing assay with a capture kit
            // also gets the chip list and the 100 nM floor.
            if (assay.Type == FileType.KineticSizingFile)
            {
                var myAssay = (KineticSizingAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();

                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);
                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                // 100 nM floor: 90 becomes "100 nM", and the number is read back from the edit
                // object.
                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 100)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }
            }
            // Kinetic assays here also skip the kit test that the all-assays overload applies.
            if (assay.Type == FileType.KineticFile)
            {
                var myAssay = (KineticAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();

                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);
                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 100)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }
            }
            // Every sizing row is floored at 100, whatever its kit, and its entry is updated in
            // place rather than rebuilt.
            if (assay.Type == FileType.SizingFile)
            {
                var myAssay = (SizeAssay)assay;
                for (int i = 0; i < myAssay.SamplesInSize.Count; i++)
                {
                    SampleSize sampleSize = myAssay.SamplesInSize[i];
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(
                            new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection =
                        new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 100)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100 nM";
                        // The vial concentration is reset for the passed sizing assay after the
                        // selection text changes.
                        HelperForFillVialsSize.SetSampleVialConcentration(myAssay, sampleSize);
                    }

                    // The entry is written in place; the samples are the last entries of
                    // SampleList, and each entry's Sample must be non-empty.
                    myAssay.SampleList[myAssay.SampleList.Count - myAssay.SamplesInSize.Count + i].Sample.First().Concentration =
                        sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }
            // A titration assay is rebuilt without a kit test, and its selection is floored at
            // 100.
            if (assay.Type == FileType.TitrationFile)
            {
                var myAssay = (TitrationAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();

                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);

                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(myAssay.SelectedConcentrationLigandEdit);

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = myAssay.ConcentrationLigandCollection.First();
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 100)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                    // The number is set to the literal 100, not read back from the edit object.
                    myAssay.SelectedConcentrationLigand = 100;
                }
            }
            // Melting rows are floored at 100, and each entry at i + 1 is updated, which needs the
            // buffer entry at index 0.
            if (assay.Type == FileType.ThermalMeltingFile)
            {
                var myAssay = (TemperatureAssay)assay;
                for (int i = 0; i < myAssay.SamplesInTemperature.Count; i++)
                {
                    SampleSize sampleSize = myAssay.SamplesInTemperature[i];
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(
                            new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection =
                        new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 100)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(myAssay, sampleSize);
                    }

                    // For example, a selection of 200 nM is stored as 2E-7 in the entry after the
                    // buffer.
                    myAssay.SampleList[i + 1].Sample.First().Concentration =
                        sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }
        }
        else if (projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC96 ||
                 projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC961 ||
                 projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC962 ||
                 projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.MPC2962)
        {
            // The MPC96 group is the one place in this overload where kinetic-type assays are
            // split by kit.
            if (assay.Type == FileType.KineticSizingFile)
            {
                var myAssay = (KineticSizingAssay)assay;

                // A non-capture kit or one containing "custom" gets the 50 nM floor. Every other
                // capture kit, not only His-tag, takes the else branch with a 100 nM floor.
                if (!myAssay.SelectedKit.ToLower().Contains("capture") || myAssay.SelectedKit.ToLower().Contains("custom"))
                {
                    myAssay.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);

                    if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (myAssay.SelectedConcentrationLigandEdit == null)
                    {
                        myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    // For example, 40 becomes "50 nM" for a non-capture kit.
                    if (myAssay.SelectedConcentrationLigandEdit.Concentration < 50)
                    {
                        myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "50 nM";
                        myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
                else
                {
                    // Capture kits get the same chip list but a 100 nM floor: 60 becomes "100 nM"
                    // here, while a non-capture kit would keep it.
                    myAssay.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);

                    if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (myAssay.SelectedConcentrationLigandEdit == null)
                    {
                        myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    if (myAssay.SelectedConcentrationLigandEdit.Concentration < 100)
                    {
                        myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                        myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }
            // The same kit split applies to kinetic assays on this chip group.
            if (assay.Type == FileType.KineticFile)
            {
                var myAssay = (KineticAssay)assay;

                if (!myAssay.SelectedKit.ToLower().Contains("capture") || myAssay.SelectedKit.ToLower().Contains("custom"))
                {
                    myAssay.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);

                    if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (myAssay.SelectedConcentrationLigandEdit == null)
                    {
                        myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    // 50 nM floor for non-capture or "custom" kits.
                    if (myAssay.SelectedConcentrationLigandEdit.Concentration < 50)
                    {
                        myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "50 nM";
                        myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
                else
                {
                    // Any capture kit without "custom" is floored at 100 below.
                    myAssay.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);

                    if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                        myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                    if (myAssay.SelectedConcentrationLigandEdit == null)
                    {
                        myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                        myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                    }

                    if (myAssay.SelectedConcentrationLigandEdit.Concentration < 100)
                    {
                        myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                        myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                    }
                }
            }
            // Sizing rows on the MPC96 group: the exact text "Capture: His-tag" gives a 100 floor,
            // and any other kit gives 50.
            if (assay.Type == FileType.SizingFile)
            {
                var myAssay = (SizeAssay)assay;
                for (int i = 0; i < myAssay.SamplesInSize.Count; i++)
                {
                    if (myAssay.SelectedKit != "Capture: His-tag")
                    {
                        SampleSize sampleSize = myAssay.SamplesInSize[i];
                        sampleSize.ConcentrationLigandCollection.Clear();

                        foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                            sampleSize.ConcentrationLigandCollection.Add(
                                new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                        sampleSize.ConcentrationLigandCollection =
                            new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                        if (sampleSize.ConcentrationEdit != null &&
                            sampleSize.ConcentrationLigandCollection.All(x =>
                                x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                            sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                        if (sampleSize.ConcentrationEdit == null)
                        {
                            sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                            sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                        }

                        // For example, 25 becomes "50 nM" and the vial concentration is reset.
                        if (sampleSize.ConcentrationEdit.Concentration < 50)
                        {
                            sampleSize.ConcentrationEdit.ConcentrationWithUnit = "50 nM";
                            HelperForFillVialsSize.SetSampleVialConcentration(myAssay, sampleSize);
                        }

                        // Sample i's entry is taken from the end of SampleList and receives the
                        // value in molar units.
                        myAssay.SampleList[myAssay.SampleList.Count - myAssay.SamplesInSize.Count + i].Sample.First().Concentration =
                            sampleSize.ConcentrationEdit.Concentration * 1E-9;
                    }
                    else
                    {
                        SampleSize sampleSize = myAssay.SamplesInSize[i];
                        sampleSize.ConcentrationLigandCollection.Clear();

                        foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                            sampleSize.ConcentrationLigandCollection.Add(
                                new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                        sampleSize.ConcentrationLigandCollection =
                            new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                        if (sampleSize.ConcentrationEdit != null &&
                            sampleSize.ConcentrationLigandCollection.All(x =>
                                x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                            sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                        if (sampleSize.ConcentrationEdit == null)
                        {
                            sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                            sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                        }

                        //hardcoded to 100 nM
                        if (sampleSize.ConcentrationEdit.Concentration < 100)
                        {
                            sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100nM";
                            HelperForFillVialsSize.SetSampleVialConcentration(myAssay, sampleSize);
                        }

                        // The raised or kept value goes to the sample's entry; the samples are the
                        // last entries of SampleList.
                        myAssay.SampleList[myAssay.SampleList.Count - myAssay.SamplesInSize.Count + i].Sample.First().Concentration =
                            sampleSize.ConcentrationEdit.Concentration * 1E-9;
                    }
                }
            }
            // Titration on the MPC96 group is floored at 50 with no kit test.
            if (assay.Type == FileType.TitrationFile)
            {
                var myAssay = (TitrationAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();

                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);

                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(myAssay.SelectedConcentrationLigandEdit);

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = myAssay.ConcentrationLigandCollection.First();
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 50)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "50 nM";
                    // The number is set to the literal 50, matching the "50 nM" text written
                    // above.
                    myAssay.SelectedConcentrationLigand = 50;
                }
            }
            // Melting rows on the MPC96 group are floored at 50 and written at i + 1.
            if (assay.Type == FileType.ThermalMeltingFile)
            {
                var myAssay = (TemperatureAssay)assay;
                for (int i = 0; i < myAssay.SamplesInTemperature.Count; i++)
                {
                    SampleSize sampleSize = myAssay.SamplesInTemperature[i];
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(
                            new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection =
                        new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 50)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "50 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(myAssay, sampleSize);
                    }

                    // assay and myAssay are the same object, so this writes to the melting assay's
                    // SampleList just as the other branches do through myAssay.
                    assay.SampleList[i + 1].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }
        }
        else if (projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.ENZ541)
        {
            // ENZ541 kinetic-sizing is rebuilt without a kit test and floored at 200.
            if (assay.Type == FileType.KineticSizingFile)
            {
                var myAssay = (KineticSizingAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();
                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData
                    { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);
                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                // For example, 120 becomes "200 nM", and the number is read back from the edit
                // object.
                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 200)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }
            }
            // ENZ541 kinetic assays are also floored at 200, with no kit test.
            if (assay.Type == FileType.KineticFile)
            {
                var myAssay = (KineticAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();
                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData
                    { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);
                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 200)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }
            }
            // ENZ541 titration assays are floored at 200.
            if (assay.Type == FileType.TitrationFile)
            {
                var myAssay = (TitrationAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();
                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData
                    { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);

                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(myAssay.SelectedConcentrationLigandEdit);

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = myAssay.ConcentrationLigandCollection.First();
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 200)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "200 nM";
                    // The number is set to the literal 200.
                    myAssay.SelectedConcentrationLigand = 200;
                }
            }

            // ENZ541 melting rows are floored at 200 and written at i + 1 behind the buffer entry.
            if (assay.Type == FileType.ThermalMeltingFile)
            {
                var myAssay = (TemperatureAssay)assay;
                for (int i = 0; i < myAssay.SamplesInTemperature.Count; i++)
                {
                    SampleSize sampleSize = myAssay.SamplesInTemperature[i];
                    sampleSize.ConcentrationLigandCollection.Clear();
                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData
                        { ConcentrationWithUnit = concentration + " nM" });
                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null && sampleSize.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 200)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "200 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(myAssay, sampleSize);
                    }

                    myAssay.SampleList[i + 1].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }

            // ENZ541 sizing rows are floored at 200 with no kit exception, and each is written to
            // its entry counted from the end of SampleList.
            if (assay.Type == FileType.SizingFile)
            {
                var myAssay = (SizeAssay)assay;
                for (int i = 0; i < myAssay.SamplesInSize.Count; i++)
                {
                    SampleSize sampleSize = myAssay.SamplesInSize[i];
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 200)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "200 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(myAssay, sampleSize);
                    }


                    // For example, with 4 entries and 2 samples, sample 1 is written at index 3,
                    // holding its value in molar units.
                    myAssay.SampleList[myAssay.SampleList.Count - myAssay.SamplesInSize.Count + i].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }
        }
        else if (projectSelection.SelectedChip.SelectedChipName == Enums.ChipName.ENZ801)
        {
            // ENZ801 uses the 100 nM floor for every assay type here, with no kit test.
            if (assay.Type == FileType.KineticSizingFile)
            {
                var myAssay = (KineticSizingAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();
                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData
                    { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);
                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                // For example, 75 becomes "100 nM", and the number is read back from the edit
                // object.
                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 100)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }
            }
            // ENZ801 kinetic assays follow the same 100 nM floor.
            if (assay.Type == FileType.KineticFile)
            {
                var myAssay = (KineticAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();
                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData
                    { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);
                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit });

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = myAssay.ConcentrationLigandCollection.First().ConcentrationWithUnit };
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 100)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }
            }
            // ENZ801 titration assays are floored at 100.
            if (assay.Type == FileType.TitrationFile)
            {
                var myAssay = (TitrationAssay)assay;
                myAssay.ConcentrationLigandCollection.Clear();
                foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                    myAssay.ConcentrationLigandCollection.Add(new ConcentrationData
                    { ConcentrationWithUnit = concentration + " nM" });

                myAssay.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(myAssay.ConcentrationLigandCollection);

                if (myAssay.SelectedConcentrationLigandEdit != null && myAssay.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit))
                    myAssay.ConcentrationLigandCollection.Add(myAssay.SelectedConcentrationLigandEdit);

                if (myAssay.SelectedConcentrationLigandEdit == null)
                {
                    myAssay.SelectedConcentrationLigandEdit = myAssay.ConcentrationLigandCollection.First();
                    myAssay.SelectedConcentrationLigand = myAssay.SelectedConcentrationLigandEdit.Concentration;
                }

                if (myAssay.SelectedConcentrationLigandEdit.Concentration < 100)
                {
                    myAssay.SelectedConcentrationLigandEdit.ConcentrationWithUnit = "100 nM";
                    // The number is set to the literal 100.
                    myAssay.SelectedConcentrationLigand = 100;
                }
            }

            // ENZ801 melting rows are floored at 100 and written at i + 1, which needs the buffer
            // entry at index 0.
            if (assay.Type == FileType.ThermalMeltingFile)
            {
                var myAssay = (TemperatureAssay)assay;
                for (int i = 0; i < myAssay.SamplesInTemperature.Count; i++)
                {
                    SampleSize sampleSize = myAssay.SamplesInTemperature[i];
                    sampleSize.ConcentrationLigandCollection.Clear();
                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData
                        { ConcentrationWithUnit = concentration + " nM" });
                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null && sampleSize.ConcentrationLigandCollection.All(x => x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 100)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(myAssay, sampleSize);
                    }

                    myAssay.SampleList[i + 1].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }

            // ENZ801 sizing rows are floored at 100 with no kit test.
            if (assay.Type == FileType.SizingFile)
            {
                var myAssay = (SizeAssay)assay;
                for (int i = 0; i < myAssay.SamplesInSize.Count; i++)
                {
                    SampleSize sampleSize = myAssay.SamplesInSize[i];
                    sampleSize.ConcentrationLigandCollection.Clear();

                    foreach (string concentration in projectSelection.SelectedChip.ConcentrationList)
                        sampleSize.ConcentrationLigandCollection.Add(new ConcentrationData { ConcentrationWithUnit = concentration + " nM" });

                    sampleSize.ConcentrationLigandCollection = new ObservableCollection<ConcentrationData>(sampleSize.ConcentrationLigandCollection);

                    if (sampleSize.ConcentrationEdit != null &&
                        sampleSize.ConcentrationLigandCollection.All(x =>
                            x.ConcentrationWithUnit != sampleSize.ConcentrationEdit.ConcentrationWithUnit))
                        sampleSize.ConcentrationLigandCollection.Add(sampleSize.ConcentrationEdit);

                    if (sampleSize.ConcentrationEdit == null)
                    {
                        sampleSize.ConcentrationEdit = sampleSize.ConcentrationLigandCollection.First();
                        sampleSize.Concentration = sampleSize.ConcentrationEdit.Concentration;
                    }

                    if (sampleSize.ConcentrationEdit.Concentration < 100)
                    {
                        sampleSize.ConcentrationEdit.ConcentrationWithUnit = "100 nM";
                        HelperForFillVialsSize.SetSampleVialConcentration(myAssay, sampleSize);
                    }


                    // Written in place at SampleList.Count minus SamplesInSize.Count plus i,
                    // converted from nM to molar.
                    myAssay.SampleList[myAssay.SampleList.Count - myAssay.SamplesInSize.Count + i].Sample.First().Concentration = sampleSize.ConcentrationEdit.Concentration * 1E-9;
                }
            }
        }
    }
}
