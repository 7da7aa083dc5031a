/*
 * Works like the primary ligand time plot converter, but takes the time string from the secondary
 * kinetic assay attached to the selected kinetic sizing assay. The assay is found by name in the
 * main view model's kinetic sizing collection. The binding gets null when the value is not a
 * collection of LigandsTimePlot, or when the selection, the named assay or its secondary assay is
 * missing. Matching plots are cloned, and if the secondary time string contains "min", each
 * association and dissociation Time in every clone is divided by 60.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Kinetics;
using Build.ViewModel;

namespace Build.Pages.Properties
{
    public class ConvertLigantsTimePlotToMinutesIfNeededSecondary : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ligaqntsTimePlot = (value as ObservableCollection<LigandsTimePlot>);

            if (ligaqntsTimePlot == null)
                return null;

            var selAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;

            if (selAssay == null)
                return null;

            if (selAssay.Type == FileType.KineticSizingFile)
            {
                var kineticAssay = (MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == selAssay.Name));

                if (kineticAssay == null)
                    return null;

                // The primary assay's own time string is never used here; without a secondary
                // assay the result is null.
                if (kineticAssay.SecondaryKineticAssay != null)
                    kineticAssay = kineticAssay.SecondaryKineticAssay;
                else
                    return null;

                if (kineticAssay != null)
                    return GetNewLigandsTimePlots(ligaqntsTimePlot, kineticAssay.TimeString);
            }

            return null;
        }

        private static object GetNewLigandsTimePlots(IEnumerable<LigandsTimePlot> inputList, string timeString)
        {
            var outputList = new ObservableCollection<LigandsTimePlot>();

            foreach (var i in inputList)
            {
                var lg = i.Clone() as LigandsTimePlot;

                if (timeString.Contains("min"))
                {
                    if (lg != null)
                    {
                        foreach (var a in lg.LigantsTimeListAss)
                        {
                            // A Time of 90 becomes 1.5; without "min" in the time string the
                            // clones keep their values.
                            a.Time = a.Time/60d;
                        }
                        foreach (var d in lg.LigantsTimeListDis)
                        {
                            d.Time = d.Time/60d;
                        }
                    }
                }

                outputList.Add(lg);
            }

            return outputList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
