/*
 * Re-balances the three linked kinetic constants of the selected kinetic sizing assay's secondary
 * interaction, where Koff = Kd × Kon, holding each to a range: Koff 1E-7 to 1, Kon 100 to 1E9, Kd
 * 1E-15 to 0.01. The constant ranked 1 leads. Whenever the value it implies for another constant
 * leaves that range, the other constant is clamped and ranked 2, and the last becomes rank 3. The
 * rank-2 constant then derives the remaining one. IsLimit ends true when a clamp had to change the
 * existing ranking.
 */
using System;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.ViewModel.Commands.Project.KineticSizing
{
    /// <summary>
    /// Acts only on ProjectSelection.SelectedKineticSizingAssay and writes into its
    /// SecondaryKineticAssay; the parameter is ignored.
    /// </summary>
    public class CmdRecalculateAffinityConstatsAndTimePlotsSecondary : ICommand
    {
        #region Implementation of IСommand

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Disabled without a selected assay. This class never raises CanExecuteChanged, so Execute
        /// repeats the check itself.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null) return false;
            return true;
        }
        public void Execute(object parameter)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null) return;
            

            // Only kinetic sizing assays are processed; any other selected type leaves everything
            // unchanged.
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.KineticSizingFile)
            {
                KineticSizingAssay kineticPrimaryAssay = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

                // Both flags are reset before any check, so IsLimit reports only the rank changes
                // forced by this run.
                kineticPrimaryAssay.CheckRecalculateAffinity = false;
                kineticPrimaryAssay.SecondaryKineticAssay.IsLimit = false;

                // Ranks are tested in the order Kd, Kon, Koff, so if more than one is ranked 1 the
                // Kd branch wins; with none ranked 1, nothing is recalculated.
                if (kineticPrimaryAssay.SecondaryKineticAssay.KdRank == 1)
                {
                    // Kd leads. Kd × Kon is the Koff these values imply, and it must lie within
                    // 1E-7 to 1. Example: Kd 1E-8 and Kon 1E9 give 10, which is above 1, so Koff
                    // becomes rank 2 and is set to 1, and Kon drops to rank 3.
                    if ((kineticPrimaryAssay.SecondaryKineticAssay.Kd * kineticPrimaryAssay.SecondaryKineticAssay.Kon) < 1E-7 ||
                        (kineticPrimaryAssay.SecondaryKineticAssay.Kd * kineticPrimaryAssay.SecondaryKineticAssay.Kon) > 1)
                    {
                        // IsLimit is raised only when the forced order differs from the current
                        // one; a clamp that keeps the ranks as they were leaves it false.
                        if (kineticPrimaryAssay.SecondaryKineticAssay.KoffRank != 2 || kineticPrimaryAssay.SecondaryKineticAssay.KonRank != 3)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.IsLimit = true;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.KoffRank = 2;
                        kineticPrimaryAssay.SecondaryKineticAssay.KonRank = 3;
                        // Kd and Kon are unchanged at this point, so at most one of these two
                        // clamps applies.
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Kd * kineticPrimaryAssay.SecondaryKineticAssay.Kon) < 1E-7)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff = 1E-7;
                        }
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Kd * kineticPrimaryAssay.SecondaryKineticAssay.Kon) > 1)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff = 1;
                        }
                    }
                    // Koff / Kd is the implied Kon and must stay within 100 to 1E9; Koff may
                    // already hold the value clamped just above. In the example, 1 / 1E-8 gives
                    // 1E8, inside the range, so nothing changes here.
                    if (((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                          kineticPrimaryAssay.SecondaryKineticAssay.Kd) < 100) ||
                        ((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                          kineticPrimaryAssay.SecondaryKineticAssay.Kd) > 1E+9))
                    {
                        if (kineticPrimaryAssay.SecondaryKineticAssay.KoffRank != 3 || kineticPrimaryAssay.SecondaryKineticAssay.KonRank != 2)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.IsLimit = true;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.KonRank = 2;
                        kineticPrimaryAssay.SecondaryKineticAssay.KoffRank = 3;
                        // Koff and Kd are not altered in this block, so only one bound is written.
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Koff  / kineticPrimaryAssay.SecondaryKineticAssay.Kd) < 100) 
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon = 100;
                        }
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Koff / kineticPrimaryAssay.SecondaryKineticAssay.Kd) > 1E+9)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon = 1E+9;
                        }
                    }
                    // With Kon ranked 2, Koff is derived from it when Kd × Kon fits the Koff
                    // range. The early return skips the KoffRank check below.
                    if (kineticPrimaryAssay.SecondaryKineticAssay.KonRank == 2)
                    {

                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Kd *
                             kineticPrimaryAssay.SecondaryKineticAssay.Kon) >= 1E-7 &&
                            (kineticPrimaryAssay.SecondaryKineticAssay.Kd *
                             kineticPrimaryAssay.SecondaryKineticAssay.Kon) <= 1)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff =
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd *
                                        kineticPrimaryAssay.SecondaryKineticAssay.Kon;
                            return;
                        }
                        // Out of range, Kd gives way instead and is recomputed from the stored
                        // Koff and Kon.
                        kineticPrimaryAssay.SecondaryKineticAssay.Kd =
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon;
                        return;
                    }
                    // Reached when Kon is not ranked 2. Continuing the example, Kon is rank 3 and
                    // Koff rank 2, and 1 / 1E-8 is in range, so Kon becomes about 1E8, again
                    // matching Koff = Kd × Kon.
                    if (kineticPrimaryAssay.SecondaryKineticAssay.KoffRank == 2)
                    {
                        if (((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                              kineticPrimaryAssay.SecondaryKineticAssay.Kd) >= 100) &&
                            ((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                              kineticPrimaryAssay.SecondaryKineticAssay.Kd) <= 1E+9))
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon =
                                kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                                kineticPrimaryAssay.SecondaryKineticAssay.Kd;
                            return;
                        }
                        // Out of range, Kd is recomputed as Koff / Kon, and Koff and Kon stay as
                        // they are.
                        kineticPrimaryAssay.SecondaryKineticAssay.Kd =
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon;
                        return;
                    }
                }

                else if (kineticPrimaryAssay.SecondaryKineticAssay.KonRank == 1)
                {
                    // Kon leads. The same Koff range check is made on Kd × Kon, but here Kd takes
                    // rank 3 instead of Kon.
                    if ((kineticPrimaryAssay.SecondaryKineticAssay.Kd * kineticPrimaryAssay.SecondaryKineticAssay.Kon) < 1E-7 ||
                        (kineticPrimaryAssay.SecondaryKineticAssay.Kd * kineticPrimaryAssay.SecondaryKineticAssay.Kon) > 1)
                    {
                        if (kineticPrimaryAssay.SecondaryKineticAssay.KoffRank != 2 || kineticPrimaryAssay.SecondaryKineticAssay.KdRank != 3)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.IsLimit = true;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.KoffRank = 2;
                        kineticPrimaryAssay.SecondaryKineticAssay.KdRank = 3;
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Kd * kineticPrimaryAssay.SecondaryKineticAssay.Kon) < 1E-7)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff = 1E-7;
                        }
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Kd * kineticPrimaryAssay.SecondaryKineticAssay.Kon) > 1)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff = 1;
                        }
                    }
                    // Koff / Kon is the implied Kd and must stay within 1E-15 to 0.01; outside it,
                    // Kd is clamped and ranked 2. Example: Koff 1 with Kon 10 gives 0.1, so Kd
                    // becomes 0.01.
                    if (((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                          kineticPrimaryAssay.SecondaryKineticAssay.Kon) < 1E-15) ||
                        ((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                          kineticPrimaryAssay.SecondaryKineticAssay.Kon) > 0.01))
                    {
                        if (kineticPrimaryAssay.SecondaryKineticAssay.KoffRank != 3 || kineticPrimaryAssay.SecondaryKineticAssay.KdRank != 2)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.IsLimit = true;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.KdRank = 2;
                        kineticPrimaryAssay.SecondaryKineticAssay.KoffRank = 3;
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Koff / kineticPrimaryAssay.SecondaryKineticAssay.Kon) < 1E-15)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd = 1E-15;
                        }
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Koff / kineticPrimaryAssay.SecondaryKineticAssay.Kon) > 0.01)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd = 0.01;
                        }
                    }
                    // With Kd ranked 2, Koff is derived from Kd × Kon when that fits the Koff
                    // range. Otherwise Kon, though ranked 1, is recomputed as Koff / Kd.
                    if (kineticPrimaryAssay.SecondaryKineticAssay.KdRank == 2)
                    {
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Kd *
                             kineticPrimaryAssay.SecondaryKineticAssay.Kon) >= 1E-7 &&
                            (kineticPrimaryAssay.SecondaryKineticAssay.Kd *
                             kineticPrimaryAssay.SecondaryKineticAssay.Kon) <= 1)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff =
                                kineticPrimaryAssay.SecondaryKineticAssay.Kd *
                                kineticPrimaryAssay.SecondaryKineticAssay.Kon;
                            return;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.Kon =
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd;
                        return;
                    }
                    // With Koff ranked 2, Kd is derived as Koff / Kon when that fits the Kd range,
                    // else Kon is recomputed as Koff / Kd.
                    if (kineticPrimaryAssay.SecondaryKineticAssay.KoffRank == 2)
                    {
                        if (((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                             kineticPrimaryAssay.SecondaryKineticAssay.Kon) >= 1E-15) &&
                            ((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                             kineticPrimaryAssay.SecondaryKineticAssay.Kon) <= 0.01))
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd =
                                kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                                kineticPrimaryAssay.SecondaryKineticAssay.Kon;
                            return;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.Kon =
                            kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd;
                        return;
                    }
                }

                else if (kineticPrimaryAssay.SecondaryKineticAssay.KoffRank == 1)
                {
                    // Koff leads. First the implied Kon, Koff / Kd, is held to 100 to 1E9 by
                    // clamping Kon, ranking it 2 and Kd 3.
                    if (((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                          kineticPrimaryAssay.SecondaryKineticAssay.Kd) < 100) ||
                        ((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                          kineticPrimaryAssay.SecondaryKineticAssay.Kd) > 1E+9))
                    {
                        if (kineticPrimaryAssay.SecondaryKineticAssay.KonRank != 2 || kineticPrimaryAssay.SecondaryKineticAssay.KdRank != 3)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.IsLimit = true;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.KonRank = 2;
                        kineticPrimaryAssay.SecondaryKineticAssay.KdRank = 3;
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Koff / kineticPrimaryAssay.SecondaryKineticAssay.Kd) < 100)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon = 100;
                        }
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Koff / kineticPrimaryAssay.SecondaryKineticAssay.Kd) > 1E+9)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon = 1E+9;
                        }
                    }
                    // Then the implied Kd, Koff / Kon, is held to 1E-15 to 0.01. This uses the Kon
                    // possibly clamped just above, and reverses the ranks to Kd 2 and Kon 3.
                    if (((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                          kineticPrimaryAssay.SecondaryKineticAssay.Kon) < 1E-15) ||
                        ((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                          kineticPrimaryAssay.SecondaryKineticAssay.Kon) > 0.01))
                    {
                        if (kineticPrimaryAssay.SecondaryKineticAssay.KonRank != 3 || kineticPrimaryAssay.SecondaryKineticAssay.KdRank != 2)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.IsLimit = true;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.KdRank = 2;
                        kineticPrimaryAssay.SecondaryKineticAssay.KonRank = 3;
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Koff / kineticPrimaryAssay.SecondaryKineticAssay.Kon) < 1E-15)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd = 1E-15;
                        }
                        if ((kineticPrimaryAssay.SecondaryKineticAssay.Koff / kineticPrimaryAssay.SecondaryKineticAssay.Kon) > 0.01)
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd = 0.01;
                        }
                    }
                    // With Kd ranked 2, Kon is derived as Koff / Kd if it fits the Kon range;
                    // otherwise Koff itself is recomputed from Kd × Kon.
                    if (kineticPrimaryAssay.SecondaryKineticAssay.KdRank == 2)
                    {
                        if (((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                             kineticPrimaryAssay.SecondaryKineticAssay.Kd) >= 100) &&
                            ((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                             kineticPrimaryAssay.SecondaryKineticAssay.Kd) <= 1E+9))
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon =
                                kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                                kineticPrimaryAssay.SecondaryKineticAssay.Kd;
                            return;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.Koff =
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd *
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon;
                        return;
                    }
                    // With Kon ranked 2, Kd is derived as Koff / Kon if it fits the Kd range;
                    // otherwise Koff is recomputed from Kd × Kon, and the method ends without an
                    // explicit return.
                    if (kineticPrimaryAssay.SecondaryKineticAssay.KonRank == 2)
                    {
                        if (((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                             kineticPrimaryAssay.SecondaryKineticAssay.Kon) >= 1E-15) &&
                            ((kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                             kineticPrimaryAssay.SecondaryKineticAssay.Kon) <= 0.01))
                        {
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd =
                                kineticPrimaryAssay.SecondaryKineticAssay.Koff /
                                kineticPrimaryAssay.SecondaryKineticAssay.Kon;
                            return;
                        }
                        kineticPrimaryAssay.SecondaryKineticAssay.Koff =
                            kineticPrimaryAssay.SecondaryKineticAssay.Kd *
                            kineticPrimaryAssay.SecondaryKineticAssay.Kon;
                    }
                }
            }
        }
        #endregion
    }
}
