/*
 * Converts a bound collection of ligand time plots into copies whose association and dissociation
 * times are divided by 60 when the selected kinetic sizing assay's time string contains "min". The
 * converter takes the selection from the main view model rather than from its inputs. It finds the
 * assay of the same name in the kinetic sizing collection and passes that assay's TimeString on.
 * Any other input, selection or assay type gives the binding null, and only the forward direction
 * is supported.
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
    public class ConvertLigantsTimePlotToMinutesIfNeeded : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            var ligaqntsTimePlot = (value as ObservableCollection<LigandsTimePlot>);

            if (ligaqntsTimePlot == null)
                return null;

            var selAssay = MainViewModel.VMProject.ProjectSelection.SelectedAssay;

            if (selAssay == null)
                return null;

            // Only kinetic sizing assays are converted; the assay is matched by name, so the first
            // one with that name is used.
            if (selAssay.Type == FileType.KineticSizingFile)
            {
                var kineticAssay = (MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.FirstOrDefault(x => x.Name == selAssay.Name));                

                if (kineticAssay == null)
                    return null;

                if (kineticAssay != null)
                    return GetNewLigandsTimePlots(ligaqntsTimePlot,  kineticAssay.TimeString);
            }

            return null;
        }

        private static object GetNewLigandsTimePlots(IEnumerable<LigandsTimePlot> inputList, string timeString)
        {
            var outputList = new ObservableCollection<LigandsTimePlot>();

            foreach(var i in inputList)
            {
                // Each plot is cloned and the clone's lists are scaled, so a Time of 120 becomes
                // 2; a clone that does not cast to LigandsTimePlot is still added, as null.
                var lg = i.Clone() as LigandsTimePlot;

                if (timeString.Contains("min"))
                {
                    if(lg != null)
                    {
                        foreach(var a in lg.LigantsTimeListAss)
                        {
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
