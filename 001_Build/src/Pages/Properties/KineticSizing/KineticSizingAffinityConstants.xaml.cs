/*
 * Code-behind for a page where the user sets the affinity constants Kd, Kon and Koff of the
 * selected kinetic sizing assay with three sliders. Each slider's ValueChanged handler sets its
 * own "changed" flag, ranks the three constants so the one just moved gets rank 1, and runs the
 * view model's recalculate command. The Kon handler also picks a pump rate. When the left button
 * is released anywhere on the page, each flagged constant triggers a lookup of the current
 * Kd/Kon/Koff against a table of preset interactions. Only when none matches ("Custom...") are the
 * ligand time plots and vial fills recalculated and the flag cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.ViewModel;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using Point = System.Windows.Point;

namespace Build.Pages.Properties.KineticSizing
{
    /// <summary>
    /// Interaction logic for KineticSizingAffinityConstants.xaml
    /// </summary>
    public partial class KineticSizingAffinityConstants
    {
        /// <summary>
        /// Pending-change flags, one per constant, set by the slider handlers and read by
        /// OnMouseLeftButtonUp; a flag is cleared only after a recalculation, so it stays true
        /// while the values match a preset.
        /// </summary>
        private bool _kdChanged;
        private bool _konChanged;
        private bool _koffChanged;


        /// <summary>
        /// Subscribes to the tunneling Preview event, so the page sees the release before a slider
        /// can mark the event handled. The heavy plot and vial work therefore runs when the drag
        /// ends, not on every ValueChanged.
        /// </summary>
        public KineticSizingAffinityConstants()
        {
            InitializeComponent();
            _koffChanged = false;
            _konChanged = false;
            _kdChanged = false;
            PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        /// <summary>
        /// Matches the assay's constants against ten preset interactions, first match wins, and
        /// sets SelectedProtein plus the three Update*SliderValues flags that OnMouseLeftButtonUp
        /// checks. Since &amp;&amp; binds tighter than ||, each condition is three pairs joined by
        /// OR, so any two of the three constants matching the preset is enough.
        /// </summary>
        private void CheckIfDefinedProtein()
        {
            KineticSizingAssay kas = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // Comparing against double.Epsilon, the smallest positive double, amounts to exact
            // equality on the rounded values. Here Kd and Kon are compared unrounded and only Koff
            // is rounded, to 6 decimals. Example: Kon = 70000000 and Koff = 0.0000049, which
            // rounds to 0.000005, selects this preset even though Kd is not checked.
            if (Math.Abs(kas.Kd - 7.14e-14) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 6)) - 0.000005) < double.Epsilon || Math.Abs(kas.Kon - 70000000) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 6)) - 0.000005) < double.Epsilon || Math.Abs(kas.Kd - 7.14e-14) < double.Epsilon && Math.Abs(kas.Kon - 70000000) < double.Epsilon)
            {
                // A preset match sets all three update flags to false, so the mouse-up handler
                // skips recalculation and leaves its changed flag set.
                kas.SelectedProtein = "Kd =  50 fM | Biotin - Streptavidin | Small molecule – protein: among the strongest non-covalent interactions known";


                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else if (Math.Abs(Math.Round(kas.Kd, 14) - (1.33e-12)) < double.Epsilon && Math.Abs(kas.Kon - 30000000) < double.Epsilon || Math.Abs(kas.Kon - 30000000) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 5)) - 0.00004) < double.Epsilon || Math.Abs(Math.Round(kas.Kd, 14) - (1.33e-12)) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 5)) - 0.00004) < double.Epsilon)
            {
                kas.SelectedProtein = "Kd =   1 pM | Adalimumab – hTNFa    | FDA approved antibody with very high affinity for TNF alpha";

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else if (Math.Abs(Math.Round(kas.Kd, 12) - 0.0000000005) < double.Epsilon && Math.Abs(kas.Kon - 6000000) < double.Epsilon || Math.Abs(kas.Kon - 6000000) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 3)) - 0.003) < double.Epsilon || Math.Abs(Math.Round(kas.Kd, 12) - 0.0000000005) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 3)) - 0.003) < double.Epsilon)
            {
                kas.SelectedProtein = "Kd = 500 pM | hCA1 - anti-hCA1      | Antibody against human carbonic anhydrase 1";

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else if (Math.Abs(Math.Round(kas.Kd, 11) - 0.00000000125) < double.Epsilon && Math.Abs(kas.Kon - 40000) < double.Epsilon || Math.Abs(kas.Kon - 40000) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 5)) - 0.00005) < double.Epsilon || Math.Abs((Math.Round(kas.Koff, 5)) - 0.00005) < double.Epsilon && Math.Abs((Math.Round(kas.Kd, 11)) - 0.00000000125) < double.Epsilon)
            {
                kas.SelectedProtein = "Kd =   1 nM | mAb – PSA             | High affinity monoclonal antibody against prostate specific antigen";

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else if (Math.Abs(Math.Round(kas.Kd, 11) - 0.00000000508) < double.Epsilon && Math.Abs(kas.Kon - 12000000) < double.Epsilon || Math.Abs(kas.Kon - 12000000) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 3)) - 0.061) < double.Epsilon || Math.Abs((Math.Round(kas.Koff, 3)) - 0.061) < double.Epsilon && Math.Abs((Math.Round(kas.Kd, 11)) - 0.00000000508) < double.Epsilon)
            {
                kas.SelectedProtein = "Kd =   5 nM | Pol 1(KF) – DNA       | DNA binding protein: DNA polymerase 1 binding to dsDNA";

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else if (Math.Abs(Math.Round(kas.Kd, 10) - 0.0000000263) < double.Epsilon && Math.Abs(kas.Kon - 3000000) < double.Epsilon || Math.Abs(kas.Kon - 3000000) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 3)) - 0.079) < double.Epsilon || Math.Abs((Math.Round(kas.Koff, 3)) - 0.079) < double.Epsilon && Math.Abs((Math.Round(kas.Kd, 10)) - 0.0000000263) < double.Epsilon)
            {
                kas.SelectedProtein = "Kd =  25 nM | Acetazolamide – CAII  | Strong interaction of a small molecule with a protein (carbonic anhydrase)";

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else if (Math.Abs(Math.Round(kas.Kd, 9) - 0.000000968) < double.Epsilon && Math.Abs(kas.Kon - 63000) < double.Epsilon || Math.Abs(kas.Kon - 63000) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 3)) - 0.061) < double.Epsilon || Math.Abs((Math.Round(kas.Koff, 3)) - 0.061) < double.Epsilon && Math.Abs((Math.Round(kas.Kd, 9)) - 0.000000968) < double.Epsilon)
            {
                kas.SelectedProtein = "Kd =   1 µM | Furosemide – CAII     | Moderate interaction of a small molecule with a protein (carbonic anhydrase)";

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else if (Math.Abs(Math.Round(kas.Kd, 7) - 0.0000475) < double.Epsilon && Math.Abs(kas.Kon - 8000) < double.Epsilon || Math.Abs(kas.Kon - 8000) < double.Epsilon && Math.Abs((Math.Round(kas.Koff, 2)) - 0.38) < double.Epsilon || Math.Abs((Math.Round(kas.Koff, 2)) - 0.38) < double.Epsilon && Math.Abs((Math.Round(kas.Kd, 7)) - 0.0000475) < double.Epsilon)
            {
                kas.SelectedProtein = "Kd =  50 µM | Sulpiride – CAII      | Weak interaction of a small molecule with a protein (carbonic anhydrase)";

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else if (Math.Abs(Math.Round(kas.Kd, 8) - 0.00000833) < double.Epsilon && Math.Abs(kas.Kon - 60000000) < double.Epsilon || Math.Abs(kas.Kon - 60000000) < double.Epsilon && Math.Abs(kas.Koff - 500) < double.Epsilon || Math.Abs(kas.Koff - 500) < double.Epsilon && Math.Abs((Math.Round(kas.Kd, 8)) - 0.00000833) < double.Epsilon)
            {
                kas.SelectedProtein = "Kd =  10 µM | Ca2+ – Calmodulin     | Binding of calcium ion to a protein";

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else if (Math.Abs(Math.Round(kas.Kd, 5) - 0.00065) < double.Epsilon && Math.Abs(kas.Kon - 20000) < double.Epsilon || Math.Abs(kas.Kon - 20000) < double.Epsilon && Math.Abs(kas.Koff - 13) < double.Epsilon || Math.Abs(kas.Koff - 13) < double.Epsilon && Math.Abs((Math.Round(kas.Kd, 5)) - 0.00065) < double.Epsilon)
            {
                kas.SelectedProtein = "Kd =   1 mM | O2 – Myoglobin        | Interaction of oxygen with a protein";

                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = false;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = false;
            }
            else
            {
                // No preset matched: the text shows "Custom..." and all three update flags become
                // true, which lets OnMouseLeftButtonUp recalculate.
                kas.SelectedProtein = "Custom...";
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKdSliderValues = true;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKoffSliderValues = true;
                MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.UpdateKonSliderValues = true;
            }
        }

        /// <summary>
        /// Runs on every left-button release over the page. Work happens only for constants whose
        /// slider moved since the last recalculation.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // A hidden page does nothing, mirroring the guard in the slider handlers.
            if (!IsVisible) return;

            KineticSizingAssay kas = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // The three blocks below differ only in which flag and which update property they use.
            // If several flags are set, the preset lookup and the recalculation can run up to
            // three times for one release.
            if (_kdChanged)
            {
                CheckIfDefinedProtein();
                if (kas.UpdateKdSliderValues)
                {
                    // Auto mode goes through the view model's commands, passing the assay as
                    // parameter. Manual mode calls the helpers directly with the assay's manual
                    // volume, volume without dead volume, dead volume, the selected assay, chip
                    // and autosampler-48 setting.
                    if (kas.IsAuto)
                    {
                        MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kas);
                        MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(kas);
                    }
                    else
                    {
                        HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(kas, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                        HelperForFillVialsKineticSizing.FillVialsManual(kas.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, kas, kas.ManualVolumeWithoutDeadVolume, kas.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                    }
                    // Reached only after a recalculation. After a preset match the flag remains
                    // true, so the lookup repeats on the next release.
                    _kdChanged = false;
                }
            }

            if (_konChanged)
            {
                CheckIfDefinedProtein();
                if (kas.UpdateKonSliderValues)
                {
                    if (kas.IsAuto)
                    {
                        MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kas);
                        MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(kas);
                    }
                    else
                    {
                        HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(kas, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                        HelperForFillVialsKineticSizing.FillVialsManual(kas.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, kas, kas.ManualVolumeWithoutDeadVolume, kas.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                    }
                    _konChanged = false;

                }
            }

            if (_koffChanged)
            {
                CheckIfDefinedProtein();
                if (kas.UpdateKoffSliderValues)
                {
                    if (kas.IsAuto)
                    {
                        MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kas);
                        MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(kas);
                    }
                    else
                    {
                        HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(kas, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
                        HelperForFillVialsKineticSizing.FillVialsManual(kas.ManualVolume, MainViewModel.VMProject.ProjectSelection.SelectedAssay, kas, kas.ManualVolumeWithoutDeadVolume, kas.ManualDeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                    }
                    _koffChanged = false;
                }
            }
        }

        /// <summary>
        /// Marks Kd as changed and makes it the top-ranked constant before asking the view model to
        /// recalculate.
        /// </summary>
        private void KdSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsVisible) return;

            _kdChanged = true;

            KineticSizingAssay kas = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // When CheckRecalculateAffinity is false, this one change is taken without ranking or
            // recalculation and the flag is re-armed, so only the next change recalculates.
            if (kas.CheckRecalculateAffinity)
            {
                // The moved constant gets rank 1. Of the other two, the one with the lower
                // (stronger) rank becomes 2 and the other 3. Example: with KonRank 1 and KoffRank
                // 2 before the move, 1 < 2 gives Kon 2 and Koff 3.
                kas.KdRank = 1;
                if (kas.KonRank < kas.KoffRank)
                {
                    kas.KonRank = 2;
                    kas.KoffRank = 3;
                }
                else
                {
                    kas.KoffRank = 2;
                    kas.KonRank = 3;
                }

                // The command is run with an empty-string parameter and only if CanExecute allows
                // it, so a disabled command leaves the constants as the slider set them.
                if (MainViewModel.VMProject.CmdRecalculateAffinityConstatsAndTimePlots.CanExecute(""))
                {
                    MainViewModel.VMProject.CmdRecalculateAffinityConstatsAndTimePlots.Execute("");
                }
            }
            else
            {
                kas.CheckRecalculateAffinity = true;
            }
        }

        /// <summary>
        /// Same ranking and recalculation as the Kd handler with Kon as rank 1, followed by
        /// choosing the pump rate from Kon.
        /// </summary>
        private void KonSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsVisible) return;

            _konChanged = true;
            KineticSizingAssay kas = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // A false CheckRecalculateAffinity again skips the ranking and recalculation for this
            // change and re-arms the flag, but the pump rate below is still updated.
            if (kas.CheckRecalculateAffinity)
            {
                kas.KonRank = 1;
                // Kd and Koff are ordered by their previous ranks, the lower one taking 2, so
                // their relative priority is kept.
                if (kas.KdRank < kas.KoffRank)
                {
                    kas.KdRank = 2;
                    kas.KoffRank = 3;
                }
                else
                {
                    kas.KoffRank = 2;
                    kas.KdRank = 3;
                }

                if (MainViewModel.VMProject.CmdRecalculateAffinityConstatsAndTimePlots.CanExecute(""))
                {
                    MainViewModel.VMProject.CmdRecalculateAffinityConstatsAndTimePlots.Execute("");
                }
            }
            else
            {
                kas.CheckRecalculateAffinity = true;
            }

            // Kon is read from the assay after the recalculation command has run, not from the
            // event arguments.
            double kon = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay.Kon;

            // Pump rate as a string: below 100000 gives "10", 100000 to 10000000 inclusive gives
            // "50", above that "100". Example: Kon = 6000000 lies in the middle band and gives
            // "50"; Kon = 70000000 gives "100".
            if (kon < 100000)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedPumpRate = "10";
            }
            else if (kon >= 100000 && kon <= 10000000)
            {
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedPumpRate = "50";

            }
            else
            {
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedPumpRate = "100";
            }
        }

        /// <summary>
        /// Same pattern for Koff: it takes rank 1, Kd and Kon are ordered by their previous ranks,
        /// and the recalculation command runs. No pump rate is set here.
        /// </summary>
        private void KoffSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsVisible) return;

            _koffChanged = true;
            KineticSizingAssay kas = MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay;

            // A false CheckRecalculateAffinity makes this change skip ranking and recalculation
            // once, then it is set back to true.
            if (kas.CheckRecalculateAffinity)
            {
                kas.KoffRank = 1;
                // Example: with KdRank 3 and KonRank 2, 3 < 2 is false, so Kon becomes 2 and Kd 3.
                if (kas.KdRank < kas.KonRank)
                {
                    kas.KdRank = 2;
                    kas.KonRank = 3;
                }
                else
                {
                    kas.KonRank = 2;
                    kas.KdRank = 3;
                }

                if (MainViewModel.VMProject.CmdRecalculateAffinityConstatsAndTimePlots.CanExecute(""))
                {
                    MainViewModel.VMProject.CmdRecalculateAffinityConstatsAndTimePlots.Execute("");
                }
            }
            else
            {
                kas.CheckRecalculateAffinity = true;
            }
        }
    }
}
