using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;

namespace Build.ViewModel.Commands
{
    //========================S ChangeSampleInCollectionCommand S====
    /// <summary>
    /// DeleteSample or AddSample.
    /// </summary>
    class ChangeSampleInCollectionCommand : ICommandRedoUndo
    {
        #region Private fields
        /// <summary>
        /// Samples are kept by position: _index must point at the same slot on undo as on redo.
        /// </summary>
        Build.Common.PropertyClasses.Project.ProjectContainer _project;
        Build.Common.PropertyClasses.Project.Size.SampleSize _value;
        Build.Common.PropertyClasses.Project.Size.SampleSize _oldvalue;
        string _property;
        Build.Common.PropertyClasses.Assay _assay;
        int _index;
        #endregion

        #region Constructor
        public ChangeSampleInCollectionCommand(Build.Common.PropertyClasses.Project.ProjectContainer project, string property, Build.Common.PropertyClasses.Project.Size.SampleSize value, Build.Common.PropertyClasses.Assay assay, int index, Build.Common.PropertyClasses.Project.Size.SampleSize oldValue)
        {
            this._project = project;
            this._value = value;
            this._property = property;            
            this._assay = assay;
            this._index = index;
            this._oldvalue = oldValue;
        }
        #endregion Constructor

        #region ICommandRedoUndo 

        public void Execute(object parameter)
        {
            GetValue(this._value);            
        }

        public void UnExecute(object parameter)
        {
            GetValue(this._oldvalue);
        }

        public List<String> GetValues(object parameter)
        {
            return null;
        }
        #endregion ICommandRedoUndo

        #region Private methods
        /// <summary>
        /// The held assay is looked up again by Name each time, since the instance in the
        /// collection may have been replaced since the step was recorded.
        /// </summary>
        private void GetValue(Build.Common.PropertyClasses.Project.Size.SampleSize value)
        {
            if (_assay != null)
            {
                _assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);
                if (_assay != null)
                {
                    // Only size and temperature assays carry sample lists here; other assay types
                    // are just reselected.
                    if (_assay.GetType() == typeof(SizeAssay))
                    {
                        SizeAssay assay = null;
                        if (this._project.SizeAssayCollection.Any(x => x.Name == _assay.Name))
                            assay = this._project.SizeAssayCollection.First(x => x.Name == _assay.Name);
                        if (assay != null)
                        {
                            var list = assay as SizeAssay;
                            if (list != null)
                            {
                                if ((this._property == "DeleteSample" || this._property == "AddSample") && (value == null))
                                {
                                    // A delete's redo or an Add's undo: the sample goes with its
                                    // vial, as on the page's delete.
                                    Build.Common.HelperForFillVialsSize.RemoveSampleVial(list, list.SamplesInSize[_index].SampleNr);
                                    list.SamplesInSize.RemoveAt(_index);
                                    // Numbers are reassigned from 1 after a removal. Removing the
                                    // second of samples 1,2,3 leaves 1,2.
                                    for (int i = 0; i < list.SamplesInSize.Count; i++)
                                    {
                                        list.SamplesInSize[i].SampleNr = i + 1;
                                    }
                                    list.SelectedSampleNumber--;                                    
                                }
                                else if ((this._property == "DeleteSample" || this._property == "AddSample") && (value != null))
                                {
                                    // A delete's undo or an Add's redo: the sample takes its place
                                    // and number again, the samples and vials behind it move up one
                                    // number, and its vial comes back.
                                    list.SamplesInSize.Insert(_index, value);                                    
                                    list.SelectedSampleNumber++;
                                    for (int i = 0; i < list.SamplesInSize.Count; i++)
                                    {
                                        list.SamplesInSize[i].SampleNr = i + 1;
                                    }
                                    foreach (var vial in list.VialParameters.Where(x => x.SampleNr >= value.SampleNr))
                                        vial.SampleNr++;
                                    Build.Common.HelperForFillVialsSize.AddSampleVial(list, list, _project.IsAutosampler48, value);
                                }
                                // The script's samples are made again from the sample rows, as the
                                // page's delete does; the other samples keep their concentrations,
                                // and the time is computed below through the project's total time.
                                Build.Common.HelperForFillVialsSize.UpdateSampleList(list);
                            }
                        }
                    }
                    else if (_assay.GetType() == typeof(TemperatureAssay))
                    {
                        TemperatureAssay assay = null;
                        if (this._project.TemperatureAssayCollection.Any(x => x.Name == _assay.Name))
                            assay = this._project.TemperatureAssayCollection.First(x => x.Name == _assay.Name);
                        if (assay != null)
                        {
                            var list = assay as TemperatureAssay;
                            if (list != null)
                            {
                                if ((this._property == "DeleteSample" || this._property == "AddSample") && (value == null))
                                {
                                    // A delete's redo or an Add's undo: the sample goes, with its
                                    // vial and its count unless it is a reference, as on the page.
                                    var removed = list.SamplesInTemperature[_index];
                                    list.SamplesInTemperature.RemoveAt(_index);
                                    if (!removed.IsReference)
                                    {
                                        Build.Common.HelperForFillVialsSize.RemoveSampleVial(list, removed.SampleNr);
                                        list.SelectedSampleNumber--;
                                    }
                                }
                                else if ((this._property == "DeleteSample" || this._property == "AddSample") && (value != null))
                                {
                                    // A delete's undo or an Add's redo: the sample takes its place
                                    // again; a sample that is no reference gets its count and its
                                    // vial back, and the vials behind it move up one number.
                                    list.SamplesInTemperature.Insert(_index, value);
                                    if (!value.IsReference)
                                    {
                                        list.SelectedSampleNumber++;
                                        foreach (var vial in list.VialParameters.Where(x => x.SampleNr >= value.SampleNr))
                                            vial.SampleNr++;
                                        var behind = list.VialParameters.FirstOrDefault(x => x.SampleNr > value.SampleNr);
                                        list.VialParameters.Insert(behind == null ? list.VialParameters.Count : list.VialParameters.IndexOf(behind), Build.ViewModel.Commands.Project.CmdAddSampleTemperature.GetSampleVial(list, value));
                                    }
                                }
                                // Samples that are no reference are numbered 1, 2, 3... in list
                                // order, as the page numbers them; a reference keeps none.
                                var numberOfSample = 1;
                                foreach (var sample in list.SamplesInTemperature.Where(x => !x.IsReference))
                                {
                                    sample.SampleNr = numberOfSample;
                                    numberOfSample++;
                                }
                                // The script's samples are made again from the rows, as the page's
                                // delete does, behind the melting buffer's entry.
                                Build.Common.HelperForFillVialsSize.UpdateTemperatureSampleList(list);
                                MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerSize.Execute(list);
                            }
                        }
                    }
                    // Reselection happens even when no sample branch ran, so undo or redo always
                    // brings the assay into view on its Properties tab.
                    _project.SelectedAssay = _assay;
                    _project.SelectedAssay.SelectedMainTab = "Properties";
                }
            }
            // Total time is recomputed even when no assay was found.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
        #endregion Private methods
    }
    // EndOf-- ChangeSampleInCollectionCommand S========
}
