using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Build.Common;
using Build.Common.PropertyClasses.Project.Titration;
using Build.ViewModel;

namespace Build.Pages.Properties.Titration
{
  // ReSharper disable once RedundantExtendsListEntry
  public partial class TitrationAffinityConstants : UserControl
  {
    private bool _kdChanged;
    private bool _konChanged;
    private bool _koffChanged;

    public TitrationAffinityConstants()
    {
      InitializeComponent();
      _koffChanged = false;
      _konChanged = false;
      _kdChanged = false;

      // The tunnelling Preview event reaches this control before the slider thumb can mark the
      // button release as handled, so the deferred recalculation runs after every drag.
      PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
    }

    /// <summary>
    /// Check if a defined protein was selected before changing Kd values
    /// </summary>
    private void CheckIfDefinedProtein()
    {
      // A preset is recognised when any two of Kd, Kon and Koff match its values, so a single
      // recalculated third constant does not break the match. Kon is compared exactly, while Kd
      // and Koff are first rounded to the precision of the preset value. Comparing against
      // double.Epsilon amounts to exact equality after that rounding. The first matching preset
      // wins and returns.
      TitrationAssay titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

      // Selection: "Kd =   5 nM | Pol 1(KF) – DNA       | DNA binding protein: DNA polymerase 1 binding to dsDNA"
      if ((Math.Abs(Math.Round(titrationAssay.Kd, 11) - 0.0000000050800) < double.Epsilon && Math.Abs(titrationAssay.Kon - 12000000) < double.Epsilon)
        || ((Math.Abs(titrationAssay.Kon - 12000000) < double.Epsilon && (Math.Abs(Math.Round(titrationAssay.Koff, 3) - 0.061) < double.Epsilon)))
        || ((Math.Abs(Math.Round(titrationAssay.Koff, 3) - 0.061) < double.Epsilon) && Math.Abs(Math.Round(titrationAssay.Kd, 11) - 0.0000000050800) < double.Epsilon))
      {

        titrationAssay.SelectedProtein = "Kd =   5 nM | Pol 1(KF) – DNA       | DNA binding protein: DNA polymerase 1 binding to dsDNA";
        // When a preset matches, all three Update*SliderValues flags are cleared.
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKdSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKoffSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKonSliderValues = false;
        return;
      }

      // Selection: "Kd =  25 nM | Acetazolamide – CAII  | Strong interaction of a small molecule with a protein (carbonic anhydrase)"
      if ((Math.Abs(Math.Round(titrationAssay.Kd, 10) - 0.00000002630) < double.Epsilon && Math.Abs(titrationAssay.Kon - 3000000) < double.Epsilon)
        || ((Math.Abs(titrationAssay.Kon - 3000000) < double.Epsilon && (Math.Abs(Math.Round(titrationAssay.Koff, 3) - 0.079) < double.Epsilon)))
        || ((Math.Abs(Math.Round(titrationAssay.Koff, 3) - 0.079) < double.Epsilon) && Math.Abs(Math.Round(titrationAssay.Kd, 10) - 0.00000002630) < double.Epsilon))
      {
        titrationAssay.SelectedProtein = "Kd =  25 nM | Acetazolamide – CAII  | Strong interaction of a small molecule with a protein (carbonic anhydrase)";
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKdSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKoffSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKonSliderValues = false;
        return;
      }

      // Selection: "Kd =   1 µM | Furosemide – CAII     | Moderate interaction of a small molecule with a protein (carbonic anhydrase)"
      if ((Math.Abs(Math.Round(titrationAssay.Kd, 9) - 0.000000968) < double.Epsilon && Math.Abs(titrationAssay.Kon - 63000) < double.Epsilon)
        || ((Math.Abs(titrationAssay.Kon - 63000) < double.Epsilon && (Math.Abs(Math.Round(titrationAssay.Koff, 3) - 0.061) < double.Epsilon)))
        || ((Math.Abs(Math.Round(titrationAssay.Koff, 3) - 0.061) < double.Epsilon) && Math.Abs(Math.Round(titrationAssay.Kd, 9) - 0.000000968) < double.Epsilon))
      {
        titrationAssay.SelectedProtein = "Kd =   1 µM | Furosemide – CAII     | Moderate interaction of a small molecule with a protein (carbonic anhydrase)";
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKdSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKoffSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKonSliderValues = false;
        return;
      }

      // Selection: "Kd =  50 µM | Sulpiride – CAII      | Weak interaction of a small molecule with a protein (carbonic anhydrase)"
      if ((Math.Abs(Math.Round(titrationAssay.Kd, 7) - 0.00004750) < double.Epsilon && Math.Abs(titrationAssay.Kon - 8000) < double.Epsilon)
        || ((Math.Abs(titrationAssay.Kon - 8000) < double.Epsilon && (Math.Abs(Math.Round(titrationAssay.Koff, 2) - 0.38) < double.Epsilon)))
        || ((Math.Abs(Math.Round(titrationAssay.Koff, 2) - 0.38) < double.Epsilon) && Math.Abs(Math.Round(titrationAssay.Kd, 7) - 0.00004750) < double.Epsilon))
      {
        titrationAssay.SelectedProtein = "Kd =  50 µM | Sulpiride – CAII      | Weak interaction of a small molecule with a protein (carbonic anhydrase)";
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKdSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKoffSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKonSliderValues = false;
        return;
      }

      // Selection: "Kd =  10 µM | Ca2+ – Calmodulin     | Binding of calcium ion to a protein"
      if ((Math.Abs(Math.Round(titrationAssay.Kd, 8) - 0.0000083300) < double.Epsilon && Math.Abs(titrationAssay.Kon - 60000000) < double.Epsilon)
        || ((Math.Abs(titrationAssay.Kon - 60000000) < double.Epsilon && (Math.Abs(titrationAssay.Koff - 500) < double.Epsilon)))
        || ((Math.Abs(titrationAssay.Koff - 500) < double.Epsilon) && Math.Abs(Math.Round(titrationAssay.Kd, 8) - 0.0000083300) < double.Epsilon))
      {
        titrationAssay.SelectedProtein = "Kd =  10 µM | Ca2+ – Calmodulin     | Binding of calcium ion to a protein";
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKdSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKoffSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKonSliderValues = false;
        return;
      }

      // "Kd =   1 mM | O2 – Myoglobin        | Interaction of oxygen with a protein"
      if ((Math.Abs(Math.Round(titrationAssay.Kd, 5) - 0.00065) < double.Epsilon && Math.Abs(titrationAssay.Kon - 20000) < double.Epsilon)
        || ((Math.Abs(titrationAssay.Kon - 20000) < double.Epsilon && (Math.Abs(titrationAssay.Koff - 13) < double.Epsilon)))
        || ((Math.Abs(titrationAssay.Koff - 13) < double.Epsilon) && Math.Abs(Math.Round(titrationAssay.Kd, 5) - 0.00065) < double.Epsilon))
      {
        titrationAssay.SelectedProtein = "Kd =   1 mM | O2 – Myoglobin        | Interaction of oxygen with a protein";
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKdSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKoffSliderValues = false;
        MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKonSliderValues = false;
        return;
      }

      // Selection: Custom
      titrationAssay.SelectedProtein = "Custom...";
      // No preset matched, so all three Update*SliderValues flags are set back to true.
      MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKdSliderValues = true;
      MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKoffSliderValues = true;
      MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.UpdateKonSliderValues = true;
    }

    /// <summary>
    /// Slider changes only set flags; the costly work runs once here when the mouse is released,
    /// not on every value step of a drag. Each flag is cleared after its block, so a release with
    /// no slider change skips the recalculation blocks.
    /// </summary>
    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      if (!IsVisible)
      {
        return;
      }

      // get selected property
      TitrationAssay titrationProperty = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
      // detect which slider has been changed
      if (_kdChanged)
      {
        // Check if a defined protein is selected
        CheckIfDefinedProtein();
        // Define plot data
        if (titrationProperty.IsAuto)
        {
          // Auto mode goes through the view-model commands, while manual mode calls the helpers
          // directly with the manual and dead volumes.
          MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationProperty);
          MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationProperty);
        }
        else
        {
          HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(titrationProperty);
          HelperForFillVialsTitration.FillVialsManual(titrationProperty.ManualVolume,
            MainViewModel.VMProject.ProjectSelection.SelectedAssay, titrationProperty,
            titrationProperty.ManualVolumeWithoutDeadVolume, titrationProperty.DeadVolume,
            MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
        }

        // Clearing the flag ensures the same change is not processed again on the next release.
        _kdChanged = false;
      }

      // If several flags are set, the blocks run one after another, each checking the preset and
      // rebuilding plots and vials again.
      if (_konChanged)
      {
        // Check if a defined protein is selected
        CheckIfDefinedProtein();
        // Define plot data
        if (titrationProperty.IsAuto)
        {
          MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationProperty);
          MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationProperty);
        }
        else
        {
          HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(titrationProperty);
          HelperForFillVialsTitration.FillVialsManual(titrationProperty.ManualVolume,
            MainViewModel.VMProject.ProjectSelection.SelectedAssay, titrationProperty,
            titrationProperty.ManualVolumeWithoutDeadVolume, titrationProperty.DeadVolume,
            MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
        }

        _konChanged = false;
      }

      // Only a Koff change also recomputes the run time here, in addition to the per-step run time
      // update in the Koff handler.
      if (_koffChanged)
      {
        // Check if a defined protein is selected
        CheckIfDefinedProtein();
        // Define plot data
        if (titrationProperty.IsAuto)
        {
          MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titrationProperty);
          MainViewModel.VMProject.CmdFillVialsTitration.Execute(titrationProperty);
        }
        else
        {
          HelperForCalculateLigandsConcentrationPlots.CalculateLigandsConcentrationPlots(titrationProperty);
          HelperForFillVialsTitration.FillVialsManual(titrationProperty.ManualVolume,
            MainViewModel.VMProject.ProjectSelection.SelectedAssay, titrationProperty,
            titrationProperty.ManualVolumeWithoutDeadVolume, titrationProperty.DeadVolume,
            MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
        }

        // get run time
        HelperForRunTime.GetRunTimeTitration(MainViewModel.VMProject.ProjectSelection.SelectedAssay,
          titrationProperty, MainViewModel.VMProject.ProjectSelection.SelectedChip,
          MainViewModel.VMProject.ProjectSelection);

        // Incubation time is recomputed on every release while visible, even when no flag was set.
        // It is 3 / (Kon·Clow + Koff) / 60, shown with one decimal. For Kon = 1e6, Clow = 1e-8 and
        // Koff = 0.01, the denominator is 0.02, giving 3 / 0.02 = 150, then 150 / 60 = 2.5, so it
        // shows "2.5". A fast binding is held at the assay's 10 s floor, below which it throws.
        _koffChanged = false;
      }
      //incubationtime
      MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.IncubationTime = Math.Max(TitrationAssay.TEN_SECONDS_IN_MINUTES,
        Convert.ToDouble((3d/
         (
           Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Kon) *
           Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Clow) +
           Convert.ToDouble(MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay.Koff))/60d).ToString("0.#")));
    }

    /// <summary>
    /// Method to handle changes to Kd
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void KdSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      // Value changes that arrive while the panel is hidden, such as when bindings load a new
      // assay, are ignored and set no pending flag.
      if (!IsVisible)
      {
        return;
      }

      // get selected property
      TitrationAssay titrationProperty = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

      // While CheckRecalculateAffinity is false, one change is let through without recalculating
      // and the flag is re-armed. The next change then recalculates again.
      if (titrationProperty.CheckRecalculateAffinity) //check if we should be recalculate
      {
        // set the modified property to rank 1
        titrationProperty.KdRank = 1;
        // set the other ranks to a value
        if (titrationProperty.KonRank < titrationProperty.KoffRank)
        {
          titrationProperty.KonRank = 2;
          titrationProperty.KoffRank = 3;
        }
        else
        {
          titrationProperty.KoffRank = 2;
          titrationProperty.KonRank = 3;
        }

        // The same empty-string parameter is passed to CanExecute and Execute.
        if (MainViewModel.VMProject.CmdRecalculateSliderValues.CanExecute(""))
        {
          MainViewModel.VMProject.CmdRecalculateSliderValues.Execute("");
        }
      }
      else //recalculation is not allowed only set the check to true
      {
        titrationProperty.CheckRecalculateAffinity = true;
      }
      // The flag is set even when recalculation was skipped, so the next mouse release still
      // rebuilds plots and vials.
      _kdChanged = true;
    }

    /// <summary>
    /// Method to handle changes to Kon
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void KonSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (!IsVisible)
      {
        return;
      }

      // get selected property
      TitrationAssay titrationProperty = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

      if (titrationProperty.CheckRecalculateAffinity) //check if we should be recalculate
      {
        // set the modified property to rank 1
        titrationProperty.KonRank = 1;
        // set the other ranks to a value
        if (titrationProperty.KdRank < titrationProperty.KoffRank)
        {
          titrationProperty.KdRank = 2;
          titrationProperty.KoffRank = 3;
        }
        else
        {
          titrationProperty.KoffRank = 2;
          titrationProperty.KdRank = 3;
        }

        if (MainViewModel.VMProject.CmdRecalculateSliderValues.CanExecute(""))
        {
          MainViewModel.VMProject.CmdRecalculateSliderValues.Execute("");
        }
      }
      else //recalculation is not allowed only set the check to true
      {
        titrationProperty.CheckRecalculateAffinity = true;
      }
      // Processed and cleared on the next mouse release.
      _konChanged = true;
    }

    /// <summary>
    /// Method to handle changes to Koff
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void KoffSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (!IsVisible)
      {
        return;
      }

      // get selected property
      TitrationAssay titrationProperty = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;

      if (titrationProperty.CheckRecalculateAffinity) //check if we should be recalculate
      {
        // set the modified property to rank 1
        titrationProperty.KoffRank = 1;
        // set the other ranks to a value
        if (titrationProperty.KdRank < titrationProperty.KonRank)
        {
          titrationProperty.KdRank = 2;
          titrationProperty.KonRank = 3;
        }
        else
        {
          titrationProperty.KonRank = 2;
          titrationProperty.KdRank = 3;
        }

        if (MainViewModel.VMProject.CmdRecalculateSliderValues.CanExecute(""))
        {
          MainViewModel.VMProject.CmdRecalculateSliderValues.Execute("");
        }
      }
      else //recalculation is not allowed only set the check to true
      {
        titrationProperty.CheckRecalculateAffinity = true;
      }
      // get run time
      HelperForRunTime.GetRunTimeTitration(MainViewModel.VMProject.ProjectSelection.SelectedAssay, titrationProperty,
        MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
      _koffChanged = true;
    }
  }
}
