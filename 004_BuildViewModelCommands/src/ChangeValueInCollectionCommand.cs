using System;
using System.Collections.Generic;
using System.Linq;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using System.Reflection;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common;

namespace Build.ViewModel.Commands
{
    /// <summary>
    /// Raised to change the value of a property
    /// </summary>
    internal class ChangeValueInCollectionCommand : ICommandRedoUndo
    {
        #region Properties

        /// <summary>
        /// The project holds the live assays; the assay is looked up by name on every run.
        /// </summary>
        private ProjectContainer _project;
        private Assay _assay;
        /// <summary>
        /// New and old values are kept as text and converted by _valueType when applied.
        /// </summary>
        private String _value;
        private String _oldvalue;
        private String _property;
        private String _valueType;
        /// <summary>
        /// Position of the sample row in the assay's sample list; it must still be in range when
        /// undo or redo runs, or indexing throws.
        /// </summary>
        private int _index;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public ChangeValueInCollectionCommand(ProjectContainer project, Assay assay, String property, String value, String valueType, String oldValue, int index)
        {
            _project = project;
            _assay = assay;
            _value = value;
            _property = property;
            _valueType = valueType;
            _oldvalue = oldValue;
            _index = index;
        }

        /// <summary>
        /// Execute the CommandRedoUndo
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(Object parameter)
        {
            // Redo and undo both go through GetValue with their own stored text.
            GetValue(_value);
        }

        /// <summary>
        /// Undo the CommandRedoUndo
        /// </summary>
        /// <param name="parameter"></param>
        public void UnExecute(Object parameter)
        {
            GetValue(_oldvalue);
        }

        /// <summary>
        /// return a list of object which have changed
        /// </summary>
        public List<String> GetValues(Object parameter)
        {
            // Gives the assay name, or null, with the property name, the new value text and the
            // row index.
            return new List<string>() { _assay != null ? _assay.Name :null, this._property, this._value, this._index.ToString() };
        }


        /// <summary>
        /// Change the value
        /// </summary>
        private void GetValue(String value)
        {
            // _assay must not be null here; only SizeAssay and TemperatureAssay are handled, and
            // any other type does nothing.
            if (_assay.GetType() == typeof(SizeAssay))
            {
                // search for the assay in the project
                var assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);
                if (assay != null)
                {
                    _assay = assay;
                    // search for the property
                    PropertyInfo prop = ((SizeAssay)_assay).SamplesInSize[_index].GetType().GetProperty(_property, BindingFlags.Public | BindingFlags.Instance);

                    // An unknown or read-only property is skipped quietly, but the concentration
                    // is still recalculated.
                    if (null != prop && prop.CanWrite)
                    {
                        // change the value
                        if (_valueType == "string")
                        {
                            prop.SetValue(((SizeAssay)_assay).SamplesInSize[_index], FromRecordedText(prop, ((SizeAssay)_assay).SamplesInSize[_index], value), null);
                        }
                        else if (_valueType == "double")
                        {
                            prop.SetValue(((SizeAssay)_assay).SamplesInSize[_index], Convert.ToDouble(value), null);
                        }
                        else if (_valueType == "int")
                        {
                            prop.SetValue(((SizeAssay)_assay).SamplesInSize[_index], Convert.ToInt32(value), null);
                        }
                        else if (_valueType == "bool")
                        {
                            // Any text other than "true" in any case sets false.
                            prop.SetValue(((SizeAssay)_assay).SamplesInSize[_index], value.ToLower() == "true", null);
                        }
                    }
                    // The concentration is recalculated from the row's edited value after every
                    // change, so derived values match the new setting.
                    HelperForConcentrationCollections.UpdateConcentrationForSizing(((SizeAssay)_assay).SamplesInSize[_index].ConcentrationEdit, ((SizeAssay)_assay).SamplesInSize[_index],_project, false);
                    // As on the page's rename and concentration edit, the vial of the same sample
                    // number takes the sample's name and concentration.
                    var sample = ((SizeAssay)_assay).SamplesInSize[_index];
                    foreach (var vial in _assay.VialParameters.Where(x => x.SampleNr == sample.SampleNr))
                        vial.Sample = sample.Sample;
                    HelperForFillVialsSize.SetSampleVialConcentration(_assay, sample);
                    // The script's samples are made again from the rows, as the page does after an
                    // edit, so they draw the name and concentration given back.
                    HelperForFillVialsSize.UpdateSampleList((SizeAssay)_assay);
                    _project.SelectedAssay = _assay;
                }
            }
            else if (_assay.GetType() == typeof(TemperatureAssay))
            {
                // search for the assay in the project
                var assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);
                if (assay != null)
                {
                    _assay = assay;
                    // search for the property
                    PropertyInfo prop = ((TemperatureAssay)_assay).SamplesInTemperature[_index].GetType().GetProperty(_property, BindingFlags.Public | BindingFlags.Instance);

                    if (null != prop && prop.CanWrite)
                    {
                        // change the value
                        if (_valueType == "string")
                        {
                            prop.SetValue(((TemperatureAssay)_assay).SamplesInTemperature[_index], FromRecordedText(prop, ((TemperatureAssay)_assay).SamplesInTemperature[_index], value), null);
                        }
                        else if (_valueType == "double")
                        {
                            prop.SetValue(((TemperatureAssay)_assay).SamplesInTemperature[_index], Convert.ToDouble(value), null);
                        }
                        else if (_valueType == "int")
                        {
                            prop.SetValue(((TemperatureAssay)_assay).SamplesInTemperature[_index], Convert.ToInt32(value), null);
                        }
                        else if (_valueType == "bool")
                        {
                            prop.SetValue(((TemperatureAssay)_assay).SamplesInTemperature[_index], value.ToLower() == "true", null);
                        }
                    }
                    // Temperature rows reuse the sizing concentration update.
                    HelperForConcentrationCollections.UpdateConcentrationForSizing(((TemperatureAssay)_assay).SamplesInTemperature[_index].ConcentrationEdit, ((TemperatureAssay)_assay).SamplesInTemperature[_index],_project, false);
                    // As on the page, the vial of the same sample number takes the sample's name
                    // and concentration; a reference has none of its own.
                    var meltingSample = ((TemperatureAssay)_assay).SamplesInTemperature[_index];
                    if (!meltingSample.IsReference)
                        foreach (var vial in _assay.VialParameters.Where(x => x.SampleNr == meltingSample.SampleNr))
                            vial.Sample = meltingSample.Sample;
                    HelperForFillVialsSize.SetSampleVialConcentration(_assay, meltingSample);
                    // The script's samples are made again from the rows, as the page does after an
                    // edit, so they draw the concentration given back.
                    HelperForFillVialsSize.UpdateTemperatureSampleList((TemperatureAssay)_assay);
                    _project.SelectedAssay = _assay;
                    _project.SelectedAssay.SelectedMainTab = "Properties";
                }
            }
        }

        /// <summary>
        /// The recorded text of a page's box as the property's type, read as the page reads it: a
        /// concentration in nM, a molecular weight with its unit (kDa when none is given), or the
        /// text itself. A text that gives a weight below 0.001 (none, 0, a word) was refused by the
        /// box's binding, which left the row's weight as it was, so the row's weight is kept.
        /// </summary>
        private static object FromRecordedText(PropertyInfo prop, object row, string value)
        {
            if (prop.PropertyType == typeof(ConcentrationData))
                return new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = value };
            if (prop.PropertyType == typeof(double))
            {
                var weight = new MolecularWeightData { MolecularWeightWithUnit = value }.MolecularWeight;
                return weight >= 0.001 ? weight : prop.GetValue(row, null);
            }
            return value;
        }
    }
}
