/*
 * Fills the vial table of a titration assay. Execute finds the titration assay with the same Name
 * as the selected one, then either hands it to a helper that fills vials with the manual volume
 * or, in auto mode, runs FillVialsAuto. FillVialsAuto builds a geometric concentration series
 * around Kd and trims it against the stock concentration and a limit of 10. It turns the series
 * into buffer and analyte vials with time, amount and mass, then gives them fixed volumes and vial
 * sizes. It also uses GetTotalKineticTimeFromTitration to simulate binding curves per
 * concentration and warns when the summed vial times exceed twice the simulated kinetics time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.Messaging;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Kinetics;
using Build.Common.PropertyClasses.Project.Titration;

namespace Build.ViewModel.Commands.Project.Titration
{
  public class CmdFillVialsTitration : ICommand
  {
    #region ICommand Members

    /// <summary>
    /// Enabled only for an Assay whose Type is TitrationFile; any other parameter, including null,
    /// disables the command.
    /// </summary>
    public bool CanExecute(object parameter)
    {
      var assay = parameter as Assay;
      if (assay == null)
      {
        return false;
      }
      if (assay.Type != FileType.TitrationFile) // only titrations are filtered to be refreshed
      {
        return false;
      }
      return true;
    }

    public void Execute(object parameter)
    {
      // null pointer check
      var selectedAssay = parameter as Assay;
      // Repeats the CanExecute checks, so a direct Execute call with a wrong parameter does
      // nothing.
      if (selectedAssay == null)
      {
        return;
      }
      if (selectedAssay.Type != FileType.TitrationFile)
      {
        return;
      }

      // get titration assay by name
      var titrationAssay = MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.FirstOrDefault(x => x.Name == selectedAssay.Name);
      // null pointer check
      if (titrationAssay == null)
      {
        // If no titration assay in the project selection has the same Name, no vials are filled.
        return;
      }
      // initialization
      var concentrationsList = new List<double>();

      // automatic filling of all vials
      if (titrationAssay.IsAuto)
      {
        FillVialsAuto(titrationAssay, selectedAssay, concentrationsList, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
      }
      // manual filling with the specified volume
      else
      {
        //fill vials with manuel volume
        HelperForFillVialsTitration.FillVialsManual(titrationAssay.ManualVolume, selectedAssay, titrationAssay, titrationAssay.ManualVolumeWithoutDeadVolume, ((Assay)titrationAssay).DeadVolume, MainViewModel.VMProject.ProjectSelection.IsAutosampler48);
      }
    }

    /// <summary>
    /// The caller passes concentrationsList empty. It is cleared before each series and later
    /// changed in place by trimming and by prepending the buffer 0, and that final list feeds the
    /// kinetic time estimate.
    /// </summary>
    private static void FillVialsAuto(TitrationAssay titrationAssay, Assay selectedAssay, List<double> concentrationsList, Boolean isAutosampler48)
    {
      // parameter : [Analyt]= X ... Y ; spacing 
      double spacing = 3;
      // Any ConcentrationSpacing other than 5, 7 or 9 is written back to the assay as 7, so the
      // stored setting itself changes.
      if (titrationAssay.ConcentrationSpacing != 5 && titrationAssay.ConcentrationSpacing != 7 && titrationAssay.ConcentrationSpacing != 9)
      {
        titrationAssay.ConcentrationSpacing = 7;
      }
      // Each setting is a point count with its own factor, giving Kd·factor^k for k from -n to n:
      // 5 points with factor 5, 7 with factor 3, 9 with factor 2.5. For Kd = 1e-6 and setting 7
      // the series runs from 1e-6/27 ≈ 3.7e-8 up to 2.7e-5.
      if (titrationAssay.ConcentrationSpacing == 5)
      {
        spacing = 5;
        concentrationsList.Clear();
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, -2));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, -1));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 0));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 1));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 2));
      }
      else if (titrationAssay.ConcentrationSpacing == 7)
      {
        spacing = 3;
        concentrationsList.Clear();
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, -3));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, -2));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, -1));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 0));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 1));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 2));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 3));
      }
      else if (titrationAssay.ConcentrationSpacing == 9)
      {
        spacing = 2.5;
        concentrationsList.Clear();
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, -4));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, -3));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, -2));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, -1));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 0));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 1));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 2));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 3));
        concentrationsList.Add(titrationAssay.Kd * Math.Pow(spacing, 4));
      }
      // Clow and Chigh keep one decimal in scientific notation, so the stock comparison below uses
      // the rounded top value.
      titrationAssay.Clow = concentrationsList.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);
      titrationAssay.Chigh = concentrationsList.Max().ToString("0.0E+00", CultureInfo.InvariantCulture);
      titrationAssay.ConcFactor = spacing.ToString();

      // logarithmic filling of all vials depending on parameters

      // calculation of the concentrationsList : if clicked on button "fill vials" by auto
      titrationAssay.ConcNumber = concentrationsList.Count.ToString();
      if (concentrationsList.Count > 0)
      {

        int concCount;
        double concHigh;
        double concFactor;
        double stockConcentration;
        // Only when the top of the series exceeds the stock concentration is the series rebuilt
        // downward from the stock value with the same factor and count. The assay shows Chigh in
        // the current culture, so it is read back in the current culture.
        if (Int32.TryParse(titrationAssay.ConcNumber, out concCount) &&
            Double.TryParse(titrationAssay.Chigh, out concHigh) &&
            Double.TryParse(titrationAssay.ConcFactor, out concFactor) &&
            Double.TryParse(titrationAssay.StockConcentration, out stockConcentration) &&
            concHigh > stockConcentration)
        {
          //filter unwanted concentration range in Normal mode and overwrite chigh
          concentrationsList.Clear();
          concHigh = stockConcentration;
          titrationAssay.Chigh = titrationAssay.StockConcentration;

          // Worked case: stock 1e-5, factor 3, count 7 gives stock·3^(i−7) for i = 1..7, from
          // about 1.4e-8 up to exactly the stock value.
          for (int i = 1; i <= concCount; i++)
          {
            concentrationsList.Add(concHigh * Math.Pow(concFactor, (-concCount + i)));
          }

          if (concentrationsList.Count > 0)
          {
            // The limit of 10 is checked only on a rebuilt series; a series that stayed below
            // stock skips it and leaves CHighWarning as it was.
            if (concentrationsList.Max() > 10)
            {
              // Keeps only the entries below 10: concCount is their number. A count of 1 or less
              // leaves the list unchanged, and ConcNumber keeps its length.
              concCount = concentrationsList.FindIndex(x => x >= 10);


              // The series is ascending, so the entries before that index are exactly those below
              // 10, and the refill regenerates them from the highest one with the same factor.
              if (concCount > 1)
              {
                //refill the concentration list with new values of concCount, ending at the
                //highest one below 10
                concHigh = concentrationsList[concCount - 1];
                concentrationsList.Clear();
                for (int i = 1; i <= concCount; i++)
                {
                  concentrationsList.Add(concHigh * Math.Pow(concFactor, (-concCount + i)));
                }
              }
              //overwrite the concentration number with the length of the list
              titrationAssay.ConcNumber = concentrationsList.Count.ToString("0", CultureInfo.InvariantCulture);
            }
            else
            {
              // This method only ever clears CHighWarning, never sets it.
              titrationAssay.CHighWarning = "";

            }

            // Clow is refreshed after any trimming, while Chigh keeps the stock string even if
            // entries at or above 10 were dropped.
            titrationAssay.Clow = concentrationsList.Min().ToString("0.0E+00", CultureInfo.InvariantCulture);
          }

        }
      }

      //assign each concentration to a vial number
      var vialParameters = selectedAssay.VialParameters;
      vialParameters.Clear();

      if (titrationAssay.AddExtraBuffer)
      {
        // The 0 goes into the list itself, so the buffer vial is the first row and also an extra
        // zero concentration in the kinetic time estimate.
        concentrationsList.Insert(0, 0);
      }

      for (var i = 0; i < concentrationsList.Count; i++)
      {
        if (titrationAssay.AddExtraBuffer && i == 0)
        {
          var item = new VialParametersItem(titrationAssay)
          {
            Concentration = "0",
            ConcentrationAnalyte = "0",
            SelectedType = VialType.Buffer,
            Sample = titrationAssay.AnalyteSampleName,
            DeleteActive = false,
            Aos = "0",
            Mass = "0",
            Time = "0"
          };

          vialParameters.Add(item);
        }

        else
        {
          //add a new vial
          var item = new VialParametersItem(titrationAssay)
          {
            Concentration = concentrationsList[i].ToString("0.00E+00", CultureInfo.InvariantCulture),
            ConcentrationAnalyte = concentrationsList[i].ToString("0.00E+00", CultureInfo.InvariantCulture),
            SelectedType = VialType.Analyte,
            Sample = titrationAssay.AnalyteSampleName,
            DeleteActive = false,
            Aos = "0",
            Mass = "0",
            Time = "0"
          };

          vialParameters.Add(item);
        }
      }

      //set ZERO default values
      selectedAssay.VolumeTotal = "0";
      // Totals start from "0" and each vial's values are added below.
      selectedAssay.TimeTotal = "0";
      selectedAssay.MassTotal = "0";
      selectedAssay.AosTotal = "0";

      //calculate times, Aos and masses for each vial
      for (var counter = 0; counter < vialParameters.Count; counter++)
      {
        double concentration;
        double molecularWeight;

        // A vial whose concentration fails the invariant parse keeps its initial "0" Time, Aos and
        // Mass and adds nothing. If MolecularWeight fails to parse in the current culture, every
        // vial does.
        if ((Double.TryParse(vialParameters[counter].Concentration, NumberStyles.Float, CultureInfo.InvariantCulture, out concentration)) && Double.TryParse(selectedAssay.MolecularWeight, out molecularWeight))
        {
          // Time is 0.05/(c·Kon + Koff), rounded up on the next line. For c = 1e-6, Kon = 1e5 and
          // Koff = 1e-3 this gives 0.05/0.101 ≈ 0.495, stored as 1; the buffer vial with c = 0
          // gets 0.05/Koff = 50.
          vialParameters[counter].Time = (0.05 * (1 / (concentration * (titrationAssay.Kon) + titrationAssay.Koff))).ToString();//0.05 -> fixed
          vialParameters[counter].Time = Math.Ceiling(Convert.ToDouble(vialParameters[counter].Time)).ToString("0", CultureInfo.InvariantCulture);
          // Aos is 2.5e-5·c and Mass is that times 1000 and MolecularWeight: c = 1e-6 with
          // MolecularWeight 50000 gives 2.5e-11 and 1.25e-3.
          vialParameters[counter].Aos = (0.000025 * concentration).ToString("0.0E+00", CultureInfo.InvariantCulture); // 0.000025 -> fixed
          vialParameters[counter].Mass = (0.000025 * concentration * 1000 * molecularWeight).ToString("0.0E+00", CultureInfo.InvariantCulture);

          // TimeTotal sums whole numbers through the current culture. AosTotal and MassTotal are
          // summed invariantly and re-rounded to one decimal at every step.
          selectedAssay.TimeTotal = (Convert.ToDouble(selectedAssay.TimeTotal) + Convert.ToDouble(vialParameters[counter].Time)).ToString("0", CultureInfo.InvariantCulture);
          selectedAssay.AosTotal = (Convert.ToDouble(selectedAssay.AosTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(vialParameters[counter].Aos, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
          selectedAssay.MassTotal = (Convert.ToDouble(selectedAssay.MassTotal, CultureInfo.InvariantCulture) + Convert.ToDouble(vialParameters[counter].Mass, CultureInfo.InvariantCulture)).ToString("0.0E+00", CultureInfo.InvariantCulture);
        }
      }

      // Auto mode always uses a net volume of 20, which the volume loop and ManualVolume below are
      // derived from.
      titrationAssay.ManualVolumeWithoutDeadVolume = "20";
      var totalKineticTime = GetTotalKineticTimeFromTitration(concentrationsList, titrationAssay);

      // Both sides are in minutes; when the warning does not apply, an earlier warning is cleared.
      if (Convert.ToDouble(selectedAssay.TimeTotal) > 2 * totalKineticTime)
      {
        titrationAssay.Mark3 = "!";
        titrationAssay.WarningMessage3 = "Please do Kinetics instead of Titration";
      }
      else
      {
        titrationAssay.Mark3 = "";
        titrationAssay.WarningMessage3 = "";
      }

      foreach (var i in vialParameters)
      {
        i.VolumeWithoutDeadVolume = titrationAssay.ManualVolumeWithoutDeadVolume;
        if (isAutosampler48)
        {
          // With 48 positions, net volumes up to 1265 get dead volume 15 and larger ones 1500,
          // each plus 25. Otherwise 15 plus 25 applies, so the net 20 always ends up as volume 60
          // with dead volume 15.
          if (Convert.ToDouble(titrationAssay.ManualVolumeWithoutDeadVolume) <= 1265) // for large vials
          {
            i.Volume = (Convert.ToDouble(titrationAssay.ManualVolumeWithoutDeadVolume) + 15 + 25).ToString();
            i.DeadVolume = "15";

          }
          else if (Convert.ToDouble(titrationAssay.ManualVolumeWithoutDeadVolume) > 1265) // for small vials
          {
            i.Volume = (Convert.ToDouble(titrationAssay.ManualVolumeWithoutDeadVolume) + 1500 + 25).ToString();
            i.DeadVolume = "1500";
          }
        }
        else
        {
          i.Volume = (Convert.ToDouble(titrationAssay.ManualVolumeWithoutDeadVolume) + 15 + 25).ToString();
          i.DeadVolume = "15";
        }
      }
      // Enumerable.Last throws InvalidOperationException when no vial is an analyte.
      titrationAssay.ManualVolume = vialParameters.Last(x => x.SelectedType == VialType.Analyte).Volume;
      ((Assay)titrationAssay).DeadVolume = vialParameters.Last(x => x.SelectedType == VialType.Analyte).DeadVolume;
      // Sizes are set only for the 48-position autosampler: volume up to 1300 means a small vial
      // and up to 300 a small inset, so 60 gives small and small. A zero-volume vial takes its
      // sizes from the last vial's volume.
      if (MainViewModel.VMProject.ProjectSelection.IsAutosampler48)
      {
        for (int i = 0; i < vialParameters.Count; i++)
        {
          if (Convert.ToDouble(vialParameters[i].Volume) != 0)
          {
            vialParameters[i].Vial = Convert.ToDouble(vialParameters[i].Volume) <= 1300 ? "small" : "large";
            vialParameters[i].Inset = Convert.ToDouble(vialParameters[i].Volume) <= 300 ? "small" : "no";

          }
          else
          {
            vialParameters[i].Vial = Convert.ToDouble(vialParameters.Last().Volume) <= 1300 ? "small" : "large";
            vialParameters[i].Inset = Convert.ToDouble(vialParameters.Last().Volume) <= 300 ? "small" : "no";

          }
        }
      }

      // The ligand vial goes in front, and the sizing vial before it when the assay sizes.
      HelperForFillVialsTitration.InsertLigandVials(titrationAssay, selectedAssay, vialParameters);




    }


    /// <summary>
    /// Builds, for each concentration, an association curve over 1/Koff seconds followed by a
    /// dissociation curve. It returns the sum of each curve's last dissociation time, rounded to
    /// whole seconds and converted to minutes.
    /// </summary>
    private static double GetTotalKineticTimeFromTitration(IReadOnlyList<double> concentrationsList, TitrationAssay titrationAssay)
    {
      var kineticSizingAssay = new KineticSizingAssay();

      kineticSizingAssay.Koff = titrationAssay.Koff;
      kineticSizingAssay.Kon = titrationAssay.Kon;
      kineticSizingAssay.Kd = titrationAssay.Kd;
      // Steps are sized from the primary screen width in pixels, giving each curve about half as
      // many points as the screen is wide, so the total shifts slightly with the display.
      var dimensions = Screen.PrimaryScreen;

      var dimensionX = dimensions.Bounds.Width;
      // Koff = 1e-3 gives an association window of 1000 s; on a 1920-pixel screen that is a step
      // of about 1.04 s and about 960 points.
      var tEndForCalculation = 1.0 / kineticSizingAssay.Koff;

      for (var i = 0; i < concentrationsList.Count; i++)
      {
        var exponent = -(kineticSizingAssay.Kon * concentrationsList[i] + kineticSizingAssay.Koff);
        var ligandTimePlot = new LigandsTimePlot();
        ligandTimePlot.Concentration = concentrationsList[i].ToString("0.0E+00", CultureInfo.InvariantCulture);
        // The branches below only choose overlay colors, with gray (160,160,160) for the phase not
        // highlighted, and do not affect the returned time.
        ligandTimePlot.ColorForOverlay = ColorsPaletteForOverlay.GetColor(i).ToString();

        //association dissociation assignment
        if (kineticSizingAssay.AssociationDissociation == 0)
        {
          ligandTimePlot.ColorForOverlayAss = ColorsPaletteForOverlay.GetColor(i).ToString();
          ligandTimePlot.ColorForOverlayDis = System.Windows.Media.Color.FromRgb(160, 160, 160).ToString();
        }
        else if (kineticSizingAssay.AssociationDissociation == 1)
        {
          ligandTimePlot.ColorForOverlayAss = ColorsPaletteForOverlay.GetColor(i).ToString();
          ligandTimePlot.ColorForOverlayDis = ColorsPaletteForOverlay.GetColor(i).ToString();
        }
        else
        {
          ligandTimePlot.ColorForOverlayAss = System.Windows.Media.Color.FromRgb(160, 160, 160).ToString(); ;
          ligandTimePlot.ColorForOverlayDis = ColorsPaletteForOverlay.GetColor(i).ToString();
        }
        //association
        double sTpointer = 0.0;
        var deltaTForXPixels = 2 * (tEndForCalculation / dimensionX);
        for (double associationTime = 0; associationTime < tEndForCalculation; associationTime = associationTime + deltaTForXPixels)
        {
          var ligantsTimeItem = new LigantsTimeItem();
          ligantsTimeItem.Time = sTpointer;
          // Occupancy in percent is c/(c+Kd)·(1 − e^(−(Kon·c+Koff)·t)), which stays 0 for the
          // buffer concentration 0.
          ligantsTimeItem.Ligands = concentrationsList[i] / (concentrationsList[i] + kineticSizingAssay.Kd) * (1.0 - Math.Exp(exponent * sTpointer)) * 100.0;
          ligandTimePlot.LigantsTimeListAss.Add(ligantsTimeItem);
          sTpointer = sTpointer + deltaTForXPixels;
        }

        //dissociation
        var endTofAssociation = ligandTimePlot.LigantsTimeListAss.Last().Time;
        var ligandOccupationEnd = ligandTimePlot.LigantsTimeListAss.Last().Ligands;
        double tEnd;
        // The dissociation window is 4/(1+(1500·Koff)^−0.75)/Koff when that is under 6 hours; for
        // Koff = 1e-3 that is about 2302 s. Otherwise it is 6 hours if under 90 % would remain by
        // then, else 0.105/Koff capped at 10 hours.
        double deltaTForXDissociation;
        ////set tEnd
        if (4.0 / (1.0 + Math.Pow(1500.0 * kineticSizingAssay.Koff, -0.75)) * (1.0 / kineticSizingAssay.Koff) < 6.0 * 60.0 * 60.0)
        {
          tEnd = 4.0 / (1.0 + Math.Pow(1500.0 * kineticSizingAssay.Koff, -0.75)) * (1.0 / kineticSizingAssay.Koff);
          deltaTForXDissociation = 2 * (tEnd / dimensionX);
        }
        else
        {
          if (Math.Exp(-6.0 * 60.0 * 60.0 * kineticSizingAssay.Koff) < 0.9)
          {
            tEnd = 6.0 * 60.0 * 60.0;
            deltaTForXDissociation = 2 * (tEnd / dimensionX);
          }
          else
          {
            var tEndDissociation = 0.105 / kineticSizingAssay.Koff;
            if (tEndDissociation < 10.0 * 60.0 * 60.0)
            {
              tEnd = 0.105 / kineticSizingAssay.Koff;
              deltaTForXDissociation = 2 * (tEnd / dimensionX);
            }
            else
            {
              tEnd = 10.0 * 60.0 * 60.0;
              deltaTForXDissociation = 2 * (tEnd / dimensionX);
            }
          }
        }

        // Windows under 30 s are stretched to 30 s, with the step scaled by the same factor so the
        // point count stays the same.
        if (tEnd < 30.0)
        {
          deltaTForXDissociation = deltaTForXDissociation * (30.0 / tEnd);
          tEnd = 30.0;
        }

        sTpointer = 0.0;
        // Runs about half the screen width times, so the last point lies just under tEnd after the
        // end of association.
        for (var a = 0; a < tEnd / deltaTForXDissociation; a++)
        {
          var ligantsTimeItem = new LigantsTimeItem();
          ligantsTimeItem.Time = endTofAssociation + sTpointer;
          ligantsTimeItem.Ligands = ligandOccupationEnd / 100.0 * Math.Exp(-kineticSizingAssay.Koff * sTpointer) * 100.0;
          ligandTimePlot.LigantsTimeListDis.Add(ligantsTimeItem);

          sTpointer = sTpointer + deltaTForXDissociation;

        }
        kineticSizingAssay.LigantsTimePlotList.Add(ligandTimePlot);
      }
      kineticSizingAssay.LigantsTimePlotList = new ObservableCollection<LigandsTimePlot>(kineticSizingAssay.LigantsTimePlotList);
      double totalKineticTime = 0;
      for (int i = 0; i < concentrationsList.Count; i++)
      {
        // With Koff = 1e-3 each curve ends near 1000 + 2300 s, so seven concentrations sum to
        // roughly 23100 s, returned as about 385 minutes.
        totalKineticTime += Math.Round(kineticSizingAssay.LigantsTimePlotList[i].LigantsTimeListDis.Max(x => x.Time));
      }

     
      return totalKineticTime / 60.0; // time in minutes
    }





    public event EventHandler CanExecuteChanged;

    #endregion
  }
}
