/*
 * Reconciles the three linked values Kd, Kon and Koff of the selected kinetic sizing assay. It
 * checks them against fixed bounds on Kd * Kon, Koff / Kd and Koff / Kon, then recomputes one
 * value from the other two so that Koff equals Kd * Kon. The value whose rank is 1 picks one of
 * three branches. In each branch up to two range checks may clamp a value and reassign ranks 2 and
 * 3, and the value then at rank 2 is recomputed. Both CanExecute and Execute read the project's
 * current selection through MainViewModel, and CanExecuteChanged follows
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;
using Build.Common.Enums;
using Build.ViewModel;

namespace Build.ViewModel.Commands.Project.KineticSizing
{
    /// <summary>
    /// WPF command that rewrites the selected kinetic sizing assay's Kd, Kon and Koff in place; it
    /// takes nothing from its parameter.
    /// </summary>
    public class CmdRecalculateAffinityConstatsAndTimePlots:ICommand
    {
        /// <summary>
        /// Enabled whenever any assay is selected, of any type; Execute then does nothing for
        /// assays that are not kinetic sizing files.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null)
            {
                return false;
            }
            return true;
        }

        public void Execute(object parameter)
        {
            // The null check is repeated because Execute can be invoked without a prior CanExecute
            // call.
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null)
            {
                return;
            }
            if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.KineticSizingFile)
            {
                // The assay is read from SelectedKineticSizingAssay, a separate property from the
                // SelectedAssay tested above.
                Common.PropertyClasses.Project.KineticSizing.KineticSizingAssay kineticSizingAssay =
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

                // The flag stays false while the three values are rewritten and is set back to
                // true at the end of this block.
                kineticSizingAssay.CheckRecalculateAffinity = false;

                //kd
                if (kineticSizingAssay.KdRank == 1)
                {
                    //ligand-analyte limitation
                    if (kineticSizingAssay.Kd*kineticSizingAssay.Kon < 0.0000001 || kineticSizingAssay.Kd*kineticSizingAssay.Kon > 1)
                    {
                        // Kd * Kon is outside [1e-7, 1], so Koff takes rank 2 and Kon drops to
                        // rank 3; the next check can overwrite these ranks.
                        kineticSizingAssay.KoffRank = 2;
                        kineticSizingAssay.KonRank = 3;

                        // Koff is clamped to the nearer bound; both tests use Kd * Kon, which this
                        // assignment does not change, so at most one of the two lines applies.
                        if (kineticSizingAssay.Kd*kineticSizingAssay.Kon < 0.0000001) kineticSizingAssay.Koff = 0.0000001;
                        if (kineticSizingAssay.Kd * kineticSizingAssay.Kon > 1) kineticSizingAssay.Koff = 1;
                    }

                    //ligand limitation
                    if (kineticSizingAssay.Koff / kineticSizingAssay.Kd < 100 || kineticSizingAssay.Koff / kineticSizingAssay.Kd > Math.Pow(10, 9))
                    {
                        // Koff / Kd, using any Koff just clamped, is outside [100, 1e9], so Kon
                        // takes rank 2 and Koff rank 3, replacing the ranks above when both checks
                        // fire. With Kd zero and Koff positive the ratio is infinite and counts as
                        // above 1e9.
                        kineticSizingAssay.KonRank = 2;
                        kineticSizingAssay.KoffRank = 3;

                        // Kon is clamped to the nearer bound of the Koff / Kd range.
                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kd < 100) kineticSizingAssay.Kon = 100;
                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kd > Math.Pow(10, 9)) kineticSizingAssay.Kon = Math.Pow(10, 9);
                    }

                    // The value now at rank 2 is recomputed from the other two. When neither check
                    // above fired, the ranks are whatever the assay already held.
                    if (kineticSizingAssay.KonRank == 2)
                    {
                        if (kineticSizingAssay.Kd * kineticSizingAssay.Kon >= 0.0000001 && kineticSizingAssay.Kd * kineticSizingAssay.Kon <= 1)
                        {
                            kineticSizingAssay.Koff = kineticSizingAssay.Kd * kineticSizingAssay.Kon;
                        }
                        else
                        {
                            // The product that would set Koff is out of range, so Kd yields and is
                            // set from Koff / Kon even though it holds rank 1.
                            kineticSizingAssay.Kd = kineticSizingAssay.Koff/kineticSizingAssay.Kon;
                        }
                    }

                    else if (kineticSizingAssay.KoffRank == 2)
                    {
                        // Example: Kd 1e-9 and Kon 1e10 give Kd * Kon = 10, so Koff is clamped to
                        // 1 with rank 2. Koff / Kd = 1e9 is in range, so Kon becomes 1e9 and Kd
                        // stays 1e-9, giving 1e-9 * 1e9 = 1.
                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kd >= 100 && kineticSizingAssay.Koff / kineticSizingAssay.Kd <= Math.Pow(10, 9))
                        {
                            kineticSizingAssay.Kon = kineticSizingAssay.Koff / kineticSizingAssay.Kd;
                        }
                        else
                        {
                            kineticSizingAssay.Kd = kineticSizingAssay.Koff / kineticSizingAssay.Kon;
                        }
                    }
                }

                //kon
                else if (kineticSizingAssay.KonRank == 1)
                {
                    //ligand-analyte limitation
                    if (kineticSizingAssay.Kd * kineticSizingAssay.Kon < 0.0000001 || kineticSizingAssay.Kd * kineticSizingAssay.Kon > 1)
                    {
                        // This is the same bound on Kd * Kon as in the Kd branch, but here Kd
                        // drops to rank 3.
                        kineticSizingAssay.KoffRank = 2;
                        kineticSizingAssay.KdRank = 3;

                        if (kineticSizingAssay.Kd * kineticSizingAssay.Kon < 0.0000001) kineticSizingAssay.Koff = 0.0000001;
                        if (kineticSizingAssay.Kd * kineticSizingAssay.Kon > 1) kineticSizingAssay.Koff = 1;
                    }

                    //analyte limitation
                    if (kineticSizingAssay.Koff / kineticSizingAssay.Kon < 1e-15 || kineticSizingAssay.Koff / kineticSizingAssay.Kon > 0.01)
                    {
                        // Koff / Kon is outside [1e-15, 0.01], so Kd is clamped to the nearer
                        // bound and takes rank 2, overwriting the previous check's ranks if both
                        // fire.
                        kineticSizingAssay.KdRank = 2;
                        kineticSizingAssay.KoffRank = 3;

                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kon < 1e-15) kineticSizingAssay.Kd = 1e-15;
                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kon > 0.01) kineticSizingAssay.Kd = 0.01;
                    }

                    // The rank 2 value is recomputed here. When the product or ratio that would
                    // set it is out of range, Kon is rederived as Koff / Kd instead, even though
                    // Kon holds rank 1.
                    if (kineticSizingAssay.KdRank == 2)
                    {
                        if (kineticSizingAssay.Kd * kineticSizingAssay.Kon >= 0.0000001 && kineticSizingAssay.Kd * kineticSizingAssay.Kon <= 1)
                        {
                            kineticSizingAssay.Koff = kineticSizingAssay.Kd * kineticSizingAssay.Kon;
                        }
                        else
                        {
                            kineticSizingAssay.Kon = kineticSizingAssay.Koff / kineticSizingAssay.Kd;
                        }
                    }

                    else if (kineticSizingAssay.KoffRank == 2)
                    {
                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kon >= 1e-15 && kineticSizingAssay.Koff / kineticSizingAssay.Kon <= 0.01)
                        {
                            kineticSizingAssay.Kd = kineticSizingAssay.Koff / kineticSizingAssay.Kon;
                        }
                        else
                        {
                            kineticSizingAssay.Kon = kineticSizingAssay.Koff / kineticSizingAssay.Kd;
                        }
                    }
                }

                //koff
                else if (kineticSizingAssay.KoffRank == 1)
                {
                    //ligand limitation
                    if (kineticSizingAssay.Koff / kineticSizingAssay.Kd < 100 || kineticSizingAssay.Koff / kineticSizingAssay.Kd > Math.Pow(10, 9))
                    {
                        // Koff / Kd is outside [100, 1e9], so Kon is clamped to the nearer bound
                        // and takes rank 2 while Kd drops to rank 3.
                        kineticSizingAssay.KonRank = 2;
                        kineticSizingAssay.KdRank = 3;

                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kd < 100) kineticSizingAssay.Kon = 100;
                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kd > Math.Pow(10, 9)) kineticSizingAssay.Kon = Math.Pow(10, 9);
                    }

                    //analyte limitation
                    if (kineticSizingAssay.Koff / kineticSizingAssay.Kon < 1e-15 || kineticSizingAssay.Koff / kineticSizingAssay.Kon > 0.01)
                    {
                        // Koff / Kon is outside [1e-15, 0.01], so Kd is clamped and takes rank 2,
                        // overriding the ranks just set when both checks fire.
                        kineticSizingAssay.KdRank = 2;
                        kineticSizingAssay.KonRank = 3;

                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kon < 1e-15) kineticSizingAssay.Kd = 1e-15;
                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kon > 0.01) kineticSizingAssay.Kd = 0.01;
                    }

                    //kd or koff may limit
                    if (kineticSizingAssay.KdRank == 2)
                    {
                        // When the ratio feeding the rank 2 value is out of range, Koff itself is
                        // rederived as Kd * Kon, even though Koff holds rank 1.
                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kd >= 100 && kineticSizingAssay.Koff / kineticSizingAssay.Kd <= Math.Pow(10, 9))
                        {
                            kineticSizingAssay.Kon = kineticSizingAssay.Koff / kineticSizingAssay.Kd;
                        }
                        else
                        {
                            kineticSizingAssay.Koff = kineticSizingAssay.Kd * kineticSizingAssay.Kon;
                        }
                    }

                    else if (kineticSizingAssay.KonRank == 2)
                    {
                        if (kineticSizingAssay.Koff / kineticSizingAssay.Kon >= 1e-15 && kineticSizingAssay.Koff / kineticSizingAssay.Kon <= 0.01)
                        {
                            kineticSizingAssay.Kd = kineticSizingAssay.Koff / kineticSizingAssay.Kon;
                        }
                        else
                        {
                            kineticSizingAssay.Koff = kineticSizingAssay.Kd * kineticSizingAssay.Kon;
                        }
                    }
                }

                // The flag is restored only on the kinetic sizing path; for other assay types it
                // is never touched.
                kineticSizingAssay.CheckRecalculateAffinity = true;
            }
        }

        /// <summary>
        /// CanExecuteChanged is linked to CommandManager.RequerySuggested, so the UI checks
        /// CanExecute whenever it requeries.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { _canExecuteChanged += value; CommandManager.RequerySuggested += value; }
            remove { _canExecuteChanged -= value; CommandManager.RequerySuggested -= value; }
        }

        private EventHandler _canExecuteChanged;
    }
}
