/*
 * Keeps Kd, Kon and Koff of the selected titration assay consistent through Kd = Koff/Kon, with
 * Koff between 0.001 and 1, Kon between 100 and 1e9 and Kd between 1e-12 and 0.01. The value with
 * rank 1 is held. If a value derived from it leaves its range, that value is clamped and given
 * rank 2. The rank-2 value is then recomputed from the other two, and when the result would leave
 * its range a different value is recomputed instead. Nothing changes unless the selected assay is
 * a titration file.
 */
using System;
using System.Windows.Input;
using Build.Common.Enums;

namespace Build.ViewModel.Commands.Project.Titration
{
  public class CmdRecalculateSliderValues : ICommand
  {
    #region ICommand Members

    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      if (MainViewModel.VMProject.ProjectSelection.SelectedAssay == null)
      {
        return;
      }
      if (MainViewModel.VMProject.ProjectSelection.SelectedAssay.Type == FileType.TitrationFile)
      {
        var titrationAssay = MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay;
        // CheckRecalculateAffinity stays false for every assignment below and is set true only at
        // the end; an exception in between leaves it false.
        titrationAssay.CheckRecalculateAffinity = false;
        if (titrationAssay.KdRank == 1)
        {
          // Kd·Kon is the Koff implied by the held Kd: Kd = 1e-9 and Kon = 1e5 give 1e-4, below
          // 0.001, so Koff becomes 0.001 with rank 2.
          if (titrationAssay.Kd * titrationAssay.Kon < 0.001 || titrationAssay.Kd * titrationAssay.Kon > 1)
          {
            titrationAssay.KoffRank = 2;
            titrationAssay.KonRank = 3;

            if (titrationAssay.Kd * titrationAssay.Kon < 0.001)
            {
              titrationAssay.Koff = 0.001;
            }
            if (titrationAssay.Kd * titrationAssay.Kon > 1)
            {
              titrationAssay.Koff = 1;
            }
          }
          // This check uses the possibly clamped Koff, and when both checks fire the later one
          // decides the ranks.
          if (titrationAssay.Koff / titrationAssay.Kd < 100 || titrationAssay.Koff / titrationAssay.Kd > 1000000000)
          {
            titrationAssay.KonRank = 2;
            titrationAssay.KoffRank = 3;
            if (titrationAssay.Koff / titrationAssay.Kd < 100)
            {
              titrationAssay.Kon = 100;
            }
            if (titrationAssay.Koff / titrationAssay.Kd > 1000000000)
            {
              titrationAssay.Kon = 1000000000;
            }
          }

          // When neither check fired, the ranks left from earlier runs decide which value is
          // recomputed.
          if (titrationAssay.KonRank == 2)
          {
            if (titrationAssay.Kd * titrationAssay.Kon >= 0.001 && titrationAssay.Kd * titrationAssay.Kon <= 1)
            {
              titrationAssay.Koff = titrationAssay.Kd * titrationAssay.Kon;

            }
            else
            {
              // If the product would leave Koff's range, Kd is recomputed from Koff and Kon
              // instead.
              titrationAssay.Kd = titrationAssay.Koff / titrationAssay.Kon;
            }
          }
          else if (titrationAssay.KoffRank == 2)
          {
            // Continuing the example: Koff/Kd = 1e6 is in range, so Kon becomes 1e6, giving Kd
            // 1e-9, Kon 1e6 and Koff 1e-3.
            if (titrationAssay.Koff / titrationAssay.Kd >= 100 && titrationAssay.Koff / titrationAssay.Kd <= 1000000000)
            {
              titrationAssay.Kon = titrationAssay.Koff / titrationAssay.Kd;

            }
            else
            {
              titrationAssay.Kd = titrationAssay.Koff / titrationAssay.Kon;
            }
          }
        }
        else if (titrationAssay.KonRank == 1)
        {
          // With Kon held, the implied Koff is Kd·Kon and the implied Kd is Koff/Kon.
          if (titrationAssay.Kd * titrationAssay.Kon < 0.001 || titrationAssay.Kd * titrationAssay.Kon > 1)
          {
            titrationAssay.KoffRank = 2;
            titrationAssay.KdRank = 3;
            if (titrationAssay.Kd * titrationAssay.Kon < 0.001)
            {
              titrationAssay.Koff = 0.001;
            }
            if (titrationAssay.Kd * titrationAssay.Kon > 1)
            {
              titrationAssay.Koff = 1;
            }
          }
          if (titrationAssay.Koff / titrationAssay.Kon < 1e-12 || titrationAssay.Koff / titrationAssay.Kon > 0.01)
          {
            titrationAssay.KdRank = 2;
            titrationAssay.KoffRank = 3;
            if (titrationAssay.Koff / titrationAssay.Kon < 1e-12)
            {
              titrationAssay.Kd = 1e-12;
            }
            if (titrationAssay.Koff / titrationAssay.Kon > 0.01)
            {
              titrationAssay.Kd = 0.01;
            }
          }

          if (titrationAssay.KdRank == 2)
          {
            if (titrationAssay.Kd * titrationAssay.Kon >= 0.001 && titrationAssay.Kd * titrationAssay.Kon <= 1)
            {
              titrationAssay.Koff = titrationAssay.Kd * titrationAssay.Kon;

            }
            else
            {
              // Here the fallback changes the held Kon to Koff/Kd.
              titrationAssay.Kon = titrationAssay.Koff / titrationAssay.Kd;
            }
          }
          else if (titrationAssay.KoffRank == 2)
          {
            if (titrationAssay.Koff / titrationAssay.Kon >= 1e-12 && titrationAssay.Koff / titrationAssay.Kon <= 0.01)
            {
              titrationAssay.Kd = titrationAssay.Koff / titrationAssay.Kon;

            }
            else
            {
              titrationAssay.Kon = titrationAssay.Koff / titrationAssay.Kd;
            }
          }
        }
        else if (titrationAssay.KoffRank == 1)
        {
          // With Koff held, the implied Kon is Koff/Kd and the implied Kd is Koff/Kon.
          if (titrationAssay.Koff / titrationAssay.Kd < 100 || titrationAssay.Koff / titrationAssay.Kd > 1000000000)
          {
            titrationAssay.KonRank = 2;
            titrationAssay.KdRank = 3;
            if (titrationAssay.Koff / titrationAssay.Kd < 100)
            {
              titrationAssay.Kon = 100;
            }
            if (titrationAssay.Koff / titrationAssay.Kd > 1000000000)
            {
              titrationAssay.Kon = 1000000000;
            }
          }
          if (titrationAssay.Koff / titrationAssay.Kon < 1e-12 || titrationAssay.Koff / titrationAssay.Kon > 0.01)
          {
            titrationAssay.KdRank = 2;
            titrationAssay.KonRank = 3;
            if (titrationAssay.Koff / titrationAssay.Kon < 1e-12)
            {
              titrationAssay.Kd = 1e-12;
            }
            if (titrationAssay.Koff / titrationAssay.Kon > 0.01)
            {
              titrationAssay.Kd = 0.01;
            }
          }

          if (titrationAssay.KdRank == 2)
          {
            if (titrationAssay.Koff / titrationAssay.Kd >= 100 && titrationAssay.Koff / titrationAssay.Kd <= 1000000000)
            {
              titrationAssay.Kon = titrationAssay.Koff / titrationAssay.Kd;

            }
            else
            {
              // Fallbacks in this branch change the held Koff to Kd·Kon.
              titrationAssay.Koff = titrationAssay.Kd * titrationAssay.Kon;
            }
          }
          else if (titrationAssay.KonRank == 2)
          {
            if (titrationAssay.Koff / titrationAssay.Kon >= 1e-12 && titrationAssay.Koff / titrationAssay.Kon <= 0.01)
            {
              titrationAssay.Kd = titrationAssay.Koff / titrationAssay.Kon;

            }
            else
            {
              titrationAssay.Koff = titrationAssay.Kd * titrationAssay.Kon;
            }
          }
        }

        // If no rank equals 1, no value changes and only this flag is toggled.
        titrationAssay.CheckRecalculateAffinity = true;
      }
    }

    public event EventHandler CanExecuteChanged;

    #endregion
  }
}
