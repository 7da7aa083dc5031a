using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using System.Reflection;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetics;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Wash;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common;

namespace Build.ViewModel.Commands
{
    /// <summary>
    /// Raised to change the value of a property
    /// </summary>
    internal class ChangeValueCommand : ICommandRedoUndo
    {
        #region Properties

        /// <summary>
        /// The project holds the live assays; the assay is looked up by name each time, and a null
        /// assay means a project-level property.
        /// </summary>
        private ProjectContainer _project;
        private Assay _assay;
        private String _value;
        /// <summary>
        /// Value restored on undo, in the same text form and _valueType as the new value.
        /// </summary>
        private String _oldvalue;
        private String _property;
        private String _valueType;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public ChangeValueCommand(ProjectContainer project, Assay assay, String property, String value, String valueType, String oldValue)
        {
            _project = project;
            _assay = assay;
            _value = value;
            _property = property;
            _valueType = valueType;
            _oldvalue = oldValue;
        }

        /// <summary>
        /// Execute the CommandRedoUndo
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(Object parameter)
        {
            // Redo and undo share GetValue, so the side effects below run in both directions.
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
            // Gives the assay name, or null for project-level changes, with the property name and
            // the new value text.
            return new List<string>() {_assay != null? _assay.Name : null, this._property, this._value };
        }


        /// <summary>
        /// Change the value
        /// </summary>
        private void GetValue(String value)
        {

            // Check the  assay
            if (_assay != null)
            {
                // search for the assay in the project
                _assay = _project.AssayCollection.FirstOrDefault(x => x.Name == _assay.Name);
                if (_assay != null)
                {
                    // search for the property; a name with a dot names a property of a part of the
                    // assay, as the page binds it (AssayConcentrationParameters.ConcentrationsCount)
                    object owner = _property.Contains(".") ? _assay.GetType().GetProperty(_property.Split('.')[0])?.GetValue(_assay, null) : _assay;
                    PropertyInfo prop = owner?.GetType().GetProperty(_property.Split('.').Last(), BindingFlags.Public | BindingFlags.Instance);

                    // A missing, read-only, or unknown-type property leaves the value unchanged,
                    // but the view refresh and type-specific updates below still run.
                    if (null != prop && prop.CanWrite)
                    {
                        // change the value
                        // Text for a property that holds no text (a temperature, a ligand
                        // concentration) is set by the assay type's branch below.
                        if (_valueType == "string")
                        {
                            if (prop.PropertyType == typeof(string))
                                prop.SetValue(owner, value, null);
                        }
                        else if (_valueType == "double")
                        {
                            prop.SetValue(owner, Convert.ToDouble(value), null);
                        }
                        else if (_valueType == "int")
                        {
                            prop.SetValue(owner, Convert.ToInt32(value), null);
                        }
                        else if (_valueType == "bool")
                        {
                            // Any text other than "true" in any case sets false. The measurement
                            // mode is recorded as "bool" too, with its mode's name.
                            if (prop.PropertyType == typeof(MeasurementMode))
                            {
                                if (Enum.GetNames(typeof(MeasurementMode)).Contains(value))
                                    prop.SetValue(owner, Enum.Parse(typeof(MeasurementMode), value), null);
                            }
                            else
                                prop.SetValue(owner, value.ToLower() == "true", null);
                        }
                        else if (_valueType == "channelnr")
                        {
                            // Channel values go in as Int16; the four IsChannel flags are set so
                            // exactly one is true for 1 to 4, and none for any other number.
                            prop.SetValue(owner, Convert.ToInt16(value), null);
                            _assay.IsChannel1 = Convert.ToInt16(value) == 1;
                            _assay.IsChannel2 = Convert.ToInt16(value) == 2;
                            _assay.IsChannel3 = Convert.ToInt16(value) == 3;
                            _assay.IsChannel4 = Convert.ToInt16(value) == 4;
                            // Renaming the assay changes the key every later lookup by name uses,
                            // and undo then looks up the new name.
                            _assay.Name = "Channel " + value;
                        }
                    }

                    _project.SelectedAssay = _assay; // Update the detail view
                    _project.SelectedAssay.SelectedMainTab = "Properties";

                    if (_assay.GetType() == typeof(WashAssay))
                    {
                         // An assay in the main collection but not in the wash collection gets no
                         // further update.
                         if (_project.WashAssayCollection.Any(x => x.Name == _assay.Name)) // Only for Update (not for Deserialize)
                         {
                            // search for the assay in the tempo collection
                            WashAssay washAssay = _project.WashAssayCollection.First(x => x.Name == _assay.Name);

                            // search for the property
                            prop = washAssay.GetType().GetProperty(_property, BindingFlags.Public | BindingFlags.Instance);

                            if (null != prop && prop.CanWrite)
                            {
                                 // change the value
                                if (_property == "SolutionName")
                                {
                                    // Each solution name is added to the choice list only once, so
                                    // redo does not duplicate it.
                                    if (washAssay.SolutionCollection.All(x => x != value))
                                    {
                                        washAssay.SolutionCollection.Add(value);
                                    }
                                }
                            }

                         }
                    }
                    else if (_assay.GetType() == typeof(KineticSizingAssay))
                    {
                        if (_project.KineticSizingAssayCollection.Any(x => x.Name == _assay.Name)) // Only for Update (not for Deserialize)
                        {
                            // search for the assay in the tempo collection
                            KineticSizingAssay kinAssay = _project.KineticSizingAssayCollection.First(x => x.Name == _assay.Name);

                            // search for the property
                            prop = kinAssay.GetType().GetProperty(_property, BindingFlags.Public | BindingFlags.Instance);

                            if (null != prop && prop.CanWrite)
                            {
                                // change the value
                                if (_valueType == "string")
                                {
                                    // The text is set as the value it stands for when the
                                    // property holds a value with unit.
                                    object newValue = value;
                                    if (_property == "SelectedConcentrationLigandEdit")
                                    {
                                        // A typed ligand concentration (nM) is added to the
                                        // choices once, before the property is set, so the
                                        // selection can match an entry.
                                        var concentration = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = value };
                                        newValue = kinAssay.ConcentrationLigandCollection.FirstOrDefault(x => x.Concentration == concentration.Concentration) ?? concentration;
                                        if (newValue == concentration)
                                        {
                                            kinAssay.ConcentrationLigandCollection.Add(concentration);
                                        }
                                        // For capture kits Chigh is the ligand concentration in nM
                                        // turned into M; for example "500 nM" gives "5.00E-07".
                                        // SelectedKit must not be null.
                                        if (kinAssay.SelectedKit.ToLower().Contains("capture"))
                                            kinAssay.Chigh = (concentration.Concentration * 1e-9).ToString("0.00E+00", CultureInfo.InvariantCulture);
                                         
                                    }
                                    else if (_property == "SelectedTemperature")
                                    {
                                        var temperature = new TemperatureData { TemperatureWithUnit = value };
                                        newValue = kinAssay.TemperatureCollection.FirstOrDefault(x => x.Temperature == temperature.Temperature) ?? temperature;
                                        if (newValue == temperature)
                                        {
                                            kinAssay.TemperatureCollection.Add(temperature);
                                        }
                                    }
                                    // change the string values
                                    prop.SetValue(kinAssay, newValue, null);
                                    //if kit gets changed Regenerate , which concentration , Primary Kinetic , Primary Interaction , Concentration Spacing , Total Concentrations has ro be changed
                                    if (_property == "SelectedKit")
                                    {
                                        //Formatname is sandwich then regenerate = false else = true
                                        kinAssay.IsRegenerate = kinAssay.SelectedKit != "Sandwich Format";
                                        // Concentration collections are refreshed for the project
                                        // currently selected in the main view model.
                                        HelperForConcentrationCollections.UpdateConcentrationCollections(MainViewModel.VMProject.ProjectSelection, GlobalParameters.RunningBuffer);
                                        if (kinAssay.SelectedKit == "Conjugate Hybridization" || kinAssay.SelectedKit == "Sandwich Format")
                                        {
                                            // Conjugate Hybridization and Sandwich use the chip's
                                            // default ligand and a ligand weight of "20"; an
                                            // analyte named like a tagged protein is renamed to
                                            // "Analyte".
                                            kinAssay.LigandSampleName = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultLigand;
                                            kinAssay.MolecularWeightLigand = 20;

                                            if (kinAssay.AnalyteSampleName.ToLower().Contains("tagged protein"))
                                            {
                                                kinAssay.AnalyteSampleName = "Analyte";
                                            }                                           
                                        }
                                        // Redo/undo is turned off on the project before the kit
                                        // defaults are set, and nothing here turns it back on.
                                        _project.IsRedoUndoActive = false;
                                        //set all parameters depending on selected Format 
                                        if (kinAssay.SelectedKit == "Sandwich Format" || kinAssay.SelectedKit.ToLower().Contains("capture"))
                                        {
                                            //settings for 2 assays for Sandwich ==> i didnt changed it for the captures
                                            kinAssay.IsPrimaryInteraction = true;
                                            // Sandwich and capture kits use a single
                                            // association-only concentration with no dissociation
                                            // electrodes.
                                            kinAssay.IsPrimaryKinetic = true;                                            
                                            kinAssay.ConcentrationSpacing = 1;
                                            kinAssay.ConcNumber = "1";
                                            kinAssay.IsAuto = true;
                                            kinAssay.IsAssociationOnly = true;
                                            kinAssay.AssociationDissociation = 0;
                                            kinAssay.IsRegenerate = kinAssay.SelectedKit != "Sandwich Format";
                                            // Only the first element of each slot is zeroed; the
                                            // arrays themselves are kept.
                                            kinAssay.Electrode1Diss[0] = 0;
                                            kinAssay.Electrode2Diss[0] = 0;
                                            kinAssay.Electrode3Diss[0] = 0;
                                            kinAssay.Electrode4Diss[0] = 0;
                                            kinAssay.Electrode5Diss[0] = 0;
                                            kinAssay.Electrode6Diss[0] = 0;
                                            kinAssay.ElectrodeNrDiss.Clear();
                                            // settings for Sandwich =>                                            
                                            if (kinAssay.SelectedKit.ToLower().Contains("capture"))
                                            {
                                                // Irreversible format sets directly the MW of the Species              
                                               
                                                if (kinAssay.SelectedKit == "Capture: His-tag")
                                                {
                                                    // Each capture kit has a fixed default ligand
                                                    // concentration in nM; a capture kit not named here
                                                    // keeps its current value.
                                                    kinAssay.SelectedConcentrationLigand = 500; //500nM  (Bauer et al., 2005,Ramanaviciene et al., 2007) 
                                                    kinAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM" }; //500nM  (Bauer et al., 2005,Ramanaviciene et al., 2007) 
                                                }
                                                else if (kinAssay.SelectedKit == "Capture: Biotin-tag")
                                                {
                                                    kinAssay.SelectedConcentrationLigand = 200; //200nM,  (Satomura,  S.  (2005).Journal of Human Genetics, 50 (10), 493-497) 
                                                    kinAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "200 nM" }; //200nM,  (Satomura,  S.  (2005).Journal of Human Genetics, 50 (10), 493-497)
                                                }
                                                else if (kinAssay.SelectedKit == "Capture: Streptavidin-tag")
                                                {
                                                    kinAssay.SelectedConcentrationLigand = 200; //200nM,  (Satomura,  S.  (2005).Journal of Human Genetics, 50 (10), 493-497) 
                                                    kinAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "200 nM" }; //200nM,  (Satomura,  S.  (2005).Journal of Human Genetics, 50 (10), 493-497) 
                                                }
                                                else if (kinAssay.SelectedKit == "Capture: GFP")
                                                {
                                                    kinAssay.SelectedConcentrationLigand = 5; //Actually: 60-70 pM antibody concentration (Bhattacharyya, Hickman et.al 2014)
                                                    kinAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "5 nM" }; //Actually: 60-70 pM antibody concentration (Bhattacharyya, Hickman et.al 2014)
                                                }
                                                else if (kinAssay.SelectedKit == "Capture: GST")
                                                {
                                                    kinAssay.SelectedConcentrationLigand = 1000; // GST capture uses reversible spotting 250mg/ml, Capacity around 14 ==> 1000nM
                                                    kinAssay.SelectedConcentrationLigandEdit = new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "1000 nM" };// GST capture uses reversible spotting 250mg/ml, Capacity around 14 ==> 1000nM
                                                }
                                                
                                                //recalculate titration series for His tag protein
                                                HelperForFillVialsKineticSizing.CalculateHisTagParameters(kinAssay, true, MainViewModel.VMProject.ProjectSelection.SelectedChip);
                                                // After the His-tag parameters are recalculated, the
                                                // ligand concentration is set to manual so the kit
                                                // value stays.
                                                kinAssay.IsAuto = false;//set Ligandconcentration to manual
                                                // Chigh in M from the nM value; for example "200"
                                                // gives "2.00E-07".
                                                kinAssay.Chigh = (kinAssay.SelectedConcentrationLigandEdit.Concentration * 1e-9).ToString("0.00E+00", CultureInfo.InvariantCulture);
                                                HelperForCalculateLigandsTimePlots.CalculateLigandsTimePlots(kinAssay, _project.IsAutosampler48, GlobalParameters.RunningBuffer);
                                            }
                                            else
                                            {
                                                // settings for Sandwich
                                                MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kinAssay);
                                                // Sandwich fills its plots and vials through the
                                                // shared project commands.
                                                MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(kinAssay);
                                            }
                                            
                                            //settings for 2 assays for Sandwich
                                            kinAssay.SecondaryKineticAssay = new KineticSizingAssay(_project) { Name = kinAssay.Name, Type = kinAssay.Type, SelectedKit = kinAssay.SelectedKit, SelectedFPS = kinAssay.SelectedFPS, IsFps = kinAssay.IsFps, IsPrimaryKinetic = false};
                                        }
                                        else
                                        {
                                            //settings for kinetics
                                            kinAssay.IsPrimaryKinetic = true;
                                            // Other kits reset to three concentrations with
                                            // association and dissociation, on electrode 3.
                                            kinAssay.IsPrimaryInteraction = true;
                                            kinAssay.ConcentrationSpacing = 3;
                                            kinAssay.ConcNumber = "3";
                                            kinAssay.IsAuto = true;
                                            kinAssay.IsAssociationOnly = false;
                                            kinAssay.AssociationDissociation = 1;
                                            // Electrode 3 is set as {3, 0}, the numbered form used
                                            // in the electrode list.
                                            kinAssay.Electrode3Diss = new int[] { 3, 0 };
                                            // The electrode list gets a new reference after the
                                            // add so views bound to it update; repeated kit
                                            // changes can add electrode 3 again.
                                            kinAssay.ElectrodeNrDiss.Add(kinAssay.Electrode3Diss);
                                            kinAssay.ElectrodeNrDiss = new List<int[]>(kinAssay.ElectrodeNrDiss);
                                        }
                                     
                                        // A new collection from the same items gives the plot list
                                        // a new reference to trigger a view refresh.
                                        kinAssay.LigantsTimePlotList = new System.Collections.ObjectModel.ObservableCollection<LigandsTimePlot>(kinAssay.LigantsTimePlotList);
                                    }
                                }
                                else if (_valueType == "double")
                                {
                                    prop.SetValue(kinAssay, Convert.ToDouble(value), null);
                                }
                                else if (_valueType == "bool" && prop.PropertyType == typeof(bool))
                                {
                                    prop.SetValue(kinAssay, value.ToLower() == "true", null);
                                }
                            }
                            //update attribute concentration number
                            if (_property == "ConcentrationSpacing")
                            {
                                // The concentration count text follows the spacing number, for
                                // example a spacing of 3 gives "3".
                                kinAssay.ConcNumber = kinAssay.ConcentrationSpacing.ToString();
                            }
                            

                            // Update the plot and the Autosampler
                            MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerKinetics.Execute(kinAssay);

                        }
                    }
                    else if (_assay.GetType() == typeof(VentAssay))
                    {
                        // Update the plot and the Autosampler
                        MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerVent.Execute(_assay);
                    }
                    else if (_assay.GetType() == typeof(TitrationAssay))
                    {
                        if (_project.TitrationAssayCollection.Any(x => x.Name == _assay.Name)) // Only for Update (not for Deserialize)
                        {
                            // search for the assay in the tempo collection
                            TitrationAssay titAssay = _project.TitrationAssayCollection.First(x => x.Name == _assay.Name);

                            //update attribute concentration number
                            if (_property == "ConcentrationSpacing")
                            {
                                titAssay.ConcNumber = titAssay.ConcentrationSpacing.ToString();
                            }

                            // Update the plot and the Autosampler
                            MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerTitration.Execute(titAssay);

                        }
                    }
                    else if (_assay.GetType() == typeof(SizeAssay))
                    {
                        // Update the plot and the Autosampler
                        MainViewModel.VMProject.CmdUpdatePlotAndAutosamplerSize.Execute(_assay);
                    }
                }
            }
            else
            {
                // search for the property
                PropertyInfo prop = _project.GetType().GetProperty(_property, BindingFlags.Public | BindingFlags.Instance);

                // change the value
                if (_valueType == "string")
                {
                    // Project path: the property must exist, since prop is not checked for null
                    // here.
                    prop.SetValue(_project, value, null);
                }
                else if (_valueType == "double")
                {
                    prop.SetValue(_project, Convert.ToDouble(value), null);
                }
                else if (_valueType == "bool")
                {
                    prop.SetValue(_project, value.ToLower() == "true", null);
                }
                else if (_valueType == "chipname")
                {
                    // Chip and buffer choices turn off redo/undo on the selected project before
                    // setting the object; First throws if no entry matches.
                    MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive = false;
                    ChipName chipname = HelperForUndoRedo.ConvertStringToChipName(value);
                    prop.SetValue(_project, _project.ChipCollection.First(x => x.SelectedChipName == chipname), null);
                }
                else if (_valueType == "bufferclass")
                {
                    MainViewModel.VMProject.ProjectSelection.IsRedoUndoActive = false;
                    BufferClass bufferClass = MainViewModel.VMProject.ProjectSelection.BufferCollection.First(x => x.Type == value);
                    prop.SetValue(_project, bufferClass, null);
                }

                else if (_valueType == "custom")
                {
                    // The custom buffer and the custom thiol-based buffer are two separate buffer
                    // types; only the name of the matching buffer changes.
                    MainViewModel.VMProject.ProjectSelection.BufferCollection.First(x => x.Type == "Custom").Name = value;
                }
                else if (_valueType == "customthiol")
                {
                    MainViewModel.VMProject.ProjectSelection.BufferCollection.First(x => x.Type == BufferType.ThiolBased.ToString()).Name = value;
                }

                // Update the detail view if a scouting exists
                if (_project.AssayCollection.Any(x => x.Type == FileType.ChannelFile))
                {
                    // Project-level changes move the detail view to the first scouting assay when
                    // there is one.
                    _project.SelectedAssay = _project.AssayCollection.First(x => x.Type == FileType.ChannelFile);
                    _project.SelectedAssay.SelectedMainTab = "Properties";
                }
            }
            // Total run time is recalculated after every change, for assay and project paths
            // alike.
            MainViewModel.VMProject.CmdGetTotalTime.Execute(null);
        }
    }
}
