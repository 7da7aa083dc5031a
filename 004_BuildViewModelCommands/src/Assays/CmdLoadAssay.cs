/*
 * Loads an assay template into the currently selected project as an ICommand. Execute branches on
 * the assay's Type. Every type except Common is worked on as a clone, which most cases rename with
 * a generated name, give vials and record in the shared autosampler slots of VialsData and
 * VialsData96. Every step reads and writes MainViewModel.VMProject.ProjectSelection, so the
 * project must already hold the slot keys used and, for every case that looks it up, a Common
 * assay in AssayCollection. A shared slot is seeded from a parentless vial template only while no
 * assay uses it, and each load then appends its name to it. After the switch, shared steps set the
 * Properties tab, refresh the concentration collections, compute IsCompleted and sum TotalTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Build.Common;
using Build.Common.Enums;
using Build.Common.PropertyClasses;
using Build.Common.PropertyClasses.Project;
using Build.Common.PropertyClasses.Project.Kinetics;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;
using Build.Common.PropertyClasses.Project.Channel;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Regeneration;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Vent;
using Build.Common.PropertyClasses.Project.Wash;
using Build.ViewModel.Commands.Project;

namespace Build.ViewModel.Commands.Assays
{
    /// <summary>
    /// The command's parameter is the assay template to load. It keeps no state of its own and
    /// reaches the project through MainViewModel.VMProject.ProjectSelection, so it acts on
    /// whichever project is selected when Execute runs.
    /// </summary>
    public class CmdLoadAssay : ICommand
    {
        #region Fields

        #endregion

        #region Implementation of ICommand

        #region CanExecute

        /// <summary>
        /// Check if it is possible to execute a command
        /// </summary>
        /// <param name="parameter"><see cref="Object" />Parameter</param>
        /// <returns><see cref="Boolean" /> of the state</returns>
        public bool CanExecute(object parameter)
        {
            // A null parameter and one that is not an Assay both disable the command. Any Assay
            // subclass enables it, whatever its Type, so a type the switch in Execute has no case
            // for still runs the shared steps after the switch.
            if (parameter == null)
            {
                return false;
            }
            
            var parentAssay = parameter as Assay;

            if (parentAssay == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Action to execute when the CanExecute event is set to true
        /// </summary>
        public event EventHandler CanExecuteChanged;
        #endregion

        #region Execute

        /// <summary>
        /// Execute command to add an assay to the regarding collection
        /// </summary>
        /// <param name="parameter"><see cref="Object" />Parameter</param>
        public void Execute(object parameter)
        {
            // Same guard as CanExecute, because Execute can be called without CanExecute having
            // been asked. A parameter that is not an Assay returns before anything in the project
            // changes.
            var commonAssay = parameter as Assay;
            if (commonAssay == null)
            {
                return;
            }
            // The selected element is cleared before any assay is added.
            MainViewModel.VMProject.SelectedAssayElement = null;
            // The scripts read the device and the autosampler through the assay's Project, which
            // the clones below take over from the template.
            commonAssay.Project = MainViewModel.VMProject.ProjectSelection;

            // Four vial templates with no parent assay. They serve only as input to
            // GetVialDataFromTable when a shared slot is empty and must be seeded. Each case
            // reuses them, so one item may seed several slots: the waste item seeds both A1 and
            // a13.
            var cmdPassivationVialItem = GetPassivationVialItem(null);
            var cmdWaterVialItem = GetWaterVialItem(null);
            var cmdWasteVialItem = GetWasteVialItem(null);
            var cmdRegenerationVialItem = GetRegenerationVialItem(null);

            // Every case except Common works on a clone of the parameter, so the template object
            // itself is not added to the project. The casts in each case rely on the runtime class
            // matching Type and throw InvalidCastException when it does not.
            switch (commonAssay.Type)
            {
                case FileType.Common:
                    // Common's vial list is replaced by the waste, water and passivation items
                    // before it joins the project. It is inserted at index 0 rather than appended.
                    // Later loads find it with First(x => x.Type == FileType.Common), which throws
                    // InvalidOperationException if no Common assay is present.
                    AddVialsToCommonAssay(commonAssay);
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Insert(0, commonAssay);

                    // Seeding rule used by every case. A slot whose assay list is empty is
                    // replaced with fresh data built from the matching template, and a slot some
                    // assay already uses is kept as it is. Reading a missing key throws
                    // KeyNotFoundException, so the maps must already contain A1, B1, C1 and a13,
                    // b13, c13, plus A5 and a15 for the cases that regenerate.
                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["C1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["B1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    // VialsData96 repeats the same three roles under other keys: a13 waste, b13
                    // water, c13 passivation. These match the VialName96 values set in
                    // AddVialsToCommonAssay.
                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["b13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["c13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    // Each name is appended after seeding, so a slot's list records every assay
                    // that uses it. Example: if A1's list is empty, it is seeded and gets one
                    // name; on the next load it holds one name, is kept, and gets a second. The
                    // Common assay's name is added as it comes, without HelperForAssayName.
                    MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Add(
                        commonAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Add(
                        commonAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Add(
                        commonAssay.Name);
                    // The dictionary is rebuilt from itself and assigned back. The property
                    // therefore receives a new instance with the same keys and the same entries,
                    // including the names just added.
                    MainViewModel.VMProject.ProjectSelection.VialsData =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData);

                    MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Add(
                        commonAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Add(
                        commonAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Add(
                        commonAssay.Name);
                    // Same reassignment for the second map, done only after its three names are
                    // in.
                    MainViewModel.VMProject.ProjectSelection.VialsData96 =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData96);

                    break;
                case FileType.KineticSizingFile:
                    // kineticSizingAssay and commonAssay are the same object; the cast only
                    // exposes the kinetic sizing members.
                    var kineticSizingAssay = (KineticSizingAssay) parameter;
                    // Everything below changes the clone. The template passed in keeps its state,
                    // apart from the Project assigned at the start of Execute.
                    var kdAssay = (KineticSizingAssay) kineticSizingAssay.Clone(false);
                    // The clone is given the project it is loaded into.
                    kdAssay.Project = MainViewModel.VMProject.ProjectSelection;
                    // The name is derived from the template's name. HelperForAssayName returns it
                    // with a number added when that name is already in use. The name produced here
                    // is the one written into every slot list below.
                    kdAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(commonAssay.Name);
                    // When IsAutosampler48 is false, the clone gets a fixed protein preset. The
                    // three numbers agree with each other: Koff / Kon = 0.079 / 3e+06 ≈ 2.63e-08,
                    // the value given to Kd.
                    if (!MainViewModel.VMProject.ProjectSelection.IsAutosampler48 )
                    {
                        kdAssay.SelectedProtein =
                            "Kd =  25 nM | Acetazolamide – CAII  | Strong interaction of a small molecule with a protein (carbonic anhydrase)";
                        kdAssay.Kd = 2.63e-08;
                        kdAssay.Kon = 3e+06;
                        kdAssay.Koff = 0.079;
                    }

                    // Cleared so the kit's vials are not stacked on top of the vials the clone
                    // brought from the template.
                    kdAssay.VialParameters.Clear();

                    // The kit's vials, as both fills make them: the ligand vial of 40 = 25 + 15, and
                    // EDTA and Loading of 50 for one analyte vial.
                    HelperForFillVialsKineticSizing.InsertKitVials(kdAssay.VialParameters, kdAssay, kdAssay.LigandSampleName, MainViewModel.VMProject.ProjectSelection.SelectedChip, "40", "25", "15", "50");

                    // This regeneration vial belongs to the Common assay, not to the kinetic
                    // sizing clone. It is built with Common as parent, typed DefaultRegeneration
                    // and named A5 / a15. It is added to Common's list only while that list has no
                    // vial whose Sample is "Regeneration", so repeated loads leave just one.
                    var cmd = GetRegenerationVialItem(MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common));
                    cmd.SelectedType = VialType.DefaultRegeneration;
                    cmd.VialName = "A5";
                    cmd.VialName96 = "a15";

                    if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.All(x => x.Sample != "Regeneration"))
                    {
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.Add(cmd);
                    }

                    // Same seeding as in the Common case, plus A5 and a15 for regeneration. The
                    // regeneration slots are seeded from the parentless cmdRegenerationVialItem,
                    // not from the Common-owned item built above.
                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["C1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["B1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A5"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Any()
                    )
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Any()
                    )
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["b13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Any()
                    )
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["c13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a15"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
                    }

                    // The clone's name goes into all eight slots it uses: four in each map.
                    MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Add(kdAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Add(kdAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Add(kdAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Add(kdAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData);

                    MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Add(kdAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Add(kdAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Add(kdAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Add(kdAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96 =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData96);

                    // Applies to a default assay only. A project whose thiol setting is "Yes"
                    // switches the clone to FPS and turns sizing off; a Custom buffer also turns
                    // sizing off. Both conditions can hold together, and either one leaves
                    // IsSizing false.
                    if (kdAssay.IsDefaultAssay)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedThiol == "Yes")
                        {
                            kdAssay.SelectedFPS = "Yes";
                            kdAssay.IsFps = true;
                            kdAssay.IsSizing = false;
                        }
                        if (MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == "Custom")
                        {
                            kdAssay.IsSizing = false;
                        }
                    }

                    // Sandwich Format turns regeneration off whether or not the assay is a default
                    // one. The A5 and a15 registration above has already been made by this point.
                    if (kdAssay.SelectedKit == "Sandwich Format")
                    {
                        kdAssay.IsRegenerate = false;
                    }
                    // The clone joins both the kinetic sizing collection and AssayCollection and
                    // becomes the selected assay in both. This happens before the commands below
                    // are executed on it.
                    MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.Add(kdAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedKineticSizingAssay = kdAssay;
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(kdAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay = kdAssay;
                    // The plots command runs first and the vial fill second, each given the clone
                    // directly. Afterwards the plot list is replaced by a new ObservableCollection
                    // of the same items, so the property receives a new instance once both
                    // commands have run.
                    MainViewModel.VMProject.CmdCalculateLigandsTimePlotsSizing.Execute(kdAssay);
                    MainViewModel.VMProject.CmdFillVialsKineticSizing.Execute(kdAssay);
                    kdAssay.LigantsTimePlotList = new System.Collections.ObjectModel.ObservableCollection<LigandsTimePlot>(kdAssay.LigantsTimePlotList);

                    // Run with an empty string as its parameter, after the assay is already part
                    // of the project.
                    MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
                    break;
                case FileType.ThermalMeltingFile:
                    var temperatureAssay = (TemperatureAssay) parameter;
                    // Unlike the kinetic sizing case, this case does not assign the clone's
                    // Project.
                    var tempAssay = (TemperatureAssay) temperatureAssay.Clone();

                    tempAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(commonAssay.Name);
                    // The vial list is rebuilt in this order: buffer vial, chip ligand vial, then
                    // either a default analyte vial or one vial per melting sample.
                    tempAssay.VialParameters.Clear();
                    // The default buffer vial takes its sample name from the template's
                    // MeltingBuffer. With IsAutosampler48 it is a small vial of 195 = 180 usable +
                    // 15 dead. Otherwise it is a large vial of 5000, with 0 usable and 5000 dead.
                    if (commonAssay.IsDefaultAssay)
                    {
                        tempAssay.VialParameters.Add(new VialParametersItem(tempAssay) {
                            Concentration = "0",
                            SelectedType = VialType.Buffer,
                            Sample = temperatureAssay.MeltingBuffer,
                            Aos = "0.0E+00",
                            Volume = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "195" : "5000",
                            VolumeWithoutDeadVolume = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "180" : "0",
                            DeadVolume = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "15" : "5000",
                            Mass = "0.0E+00",
                            Time = "0",
                            IsUsed = false,
                            DeleteActive = false,
                            Vial = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "large",
                            Inset = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "no" });
                    }
                    else
                    {

                        // A non-default buffer vial holds 90 per sample plus one more 90. For
                        // SelectedSampleNumber 3, totalValue = 4 × 90 = 360, which is not above
                        // 1265, so Volume is 375 with 15 dead. For 14, totalValue = 1350 is above
                        // 1265, so Volume is 2850 with 1500 dead. These figures apply only with
                        // IsAutosampler48; otherwise the vial is 5000 / 0 / 5000.
                        var totalValue = (tempAssay.SelectedSampleNumber+1)*90;
                        var volume = totalValue; 
                        var deadvolume = "15";
                        if (totalValue <= 1265)
                        {
                            volume = totalValue + 15;
                            deadvolume = "15";

                        } else if (totalValue > 1265)
                        {
                            volume = totalValue + 1500;
                            deadvolume = "1500";
                        }
                        tempAssay.VialParameters.Add(new VialParametersItem(tempAssay)
                        {
                            Concentration = "0",
                            SelectedType = VialType.Buffer,
                            Sample = "Melting Buffer",
                            Aos = "0.0E+00",
                            Volume = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? volume.ToString() : "5000",
                            VolumeWithoutDeadVolume = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? totalValue.ToString() : "0",
                            DeadVolume = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? deadvolume : "5000",
                            Mass = "0.0E+00",
                            Time = "0",
                            IsUsed = false,
                            DeleteActive = false,
                            Vial = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "large",
                            Inset = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "no"
                        });
                    }

                    // The chip's default cNL is the ligand vial in both paths: 5.00E-07, a small
                    // vial of 40 = 25 usable + 15 dead. It is marked IsUsed, unlike the buffer
                    // vial.
                    tempAssay.VialParameters.Add(new VialParametersItem(tempAssay)
                    {
                        Concentration = "5.00E-07",
                        SelectedType = VialType.Ligand,
                        Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultcNL,
                        Aos = "0.0E+00",
                        Mass = "0.0E+00",
                        Time = "0",
                        Volume = "40",
                        VolumeWithoutDeadVolume = "25",
                        DeadVolume = "15",
                        IsUsed = true,
                        DeleteActive = false,
                        Vial = "small",
                        Inset = "small"
                    });
                                      
                    // Default thermal assays: a thiol setting of "Yes" selects FPS and static
                    // measurement and disables sizing and the value fields; a Custom buffer
                    // disables sizing and the value fields. The buffer block further down assigns
                    // these properties again, and its values are the ones that remain.
                    if (commonAssay.IsDefaultAssay)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedThiol == "Yes")
                        {
                            tempAssay.SelectedFPS = "Yes";
                            tempAssay.IsFps = true;
                            tempAssay.SelectedMeasurement = MeasurementMode.StaticMode;
                            tempAssay.IsSizing = false;
                            tempAssay.IsEnabledValues = false;
                        }
                        if (MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == "Custom")
                        {
                            tempAssay.IsSizing = false;
                            tempAssay.IsEnabledValues = false;
                        }
                        tempAssay.VialParameters.Add(new VialParametersItem(tempAssay)
                        {
                            Concentration = "5.00E-07",
                            SelectedType = VialType.Analyte,
                            Sample = "Conjugate cNL",
                            Volume = "40",
                            VolumeWithoutDeadVolume = "25",
                            DeadVolume = "15",
                            Aos = "0.0E+00",
                            Mass = "0.0E+00",
                            Time = "0",
                            IsUsed = false,
                            DeleteActive = false,
                            Vial = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "",
                            Inset = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "",
                            SampleNr = 1
                        });
                    }
                    else
                    {
                        // Non-default assays get one vial per melting sample from
                        // CmdAddSampleTemperature.GetSampleVial, in the order of
                        // SamplesInTemperature. An empty sample list adds no vials.
                        foreach (var smpl in tempAssay.SamplesInTemperature)
                        {
                            tempAssay.VialParameters.Add(CmdAddSampleTemperature.GetSampleVial(tempAssay, smpl));
                        }
                    }

                    // Same Common-owned regeneration vial and the same slot seeding as the kinetic
                    // sizing case, here registered with the temperature clone's name.
                    var cmdRegenVialItem = GetRegenerationVialItem(MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common));
                    cmdRegenVialItem.SelectedType = VialType.DefaultRegeneration;
                    cmdRegenVialItem.VialName = "A5";
                    cmdRegenVialItem.VialName96 = "a15";

                    if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.All(x => x.Sample != "Regeneration"))
                    {
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.Add(cmdRegenVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["C1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["B1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A5"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["b13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["c13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }


                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Any()
                    )
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a15"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
                    }

                    // The temperature clone's name goes into the same eight slots, four per map.
                    MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Add(tempAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Add(tempAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Add(tempAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Add(tempAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData);

                    MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Add(tempAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Add(tempAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Add(tempAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Add(tempAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96 =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData96);

                    // A default thermal assay gets a fixed electrode layout: electrode 3 alone for
                    // measuring, and 2 and 4 for sizing. Each is a two-element array whose first
                    // element matches the number in its property name. ElectrodeNr and
                    // ElectrodeNrSizing are cleared first, so they hold only these arrays.
                    if (tempAssay.IsDefaultAssay)
                    {
                        tempAssay.Electrode1 = new int[2];
                        tempAssay.Electrode2 = new int[2];
                        tempAssay.Electrode3 = new[] { 3, 0 };
                        tempAssay.Electrode4 = new int[2];
                        tempAssay.Electrode5 = new int[2];
                        tempAssay.Electrode6 = new int[2];
                        tempAssay.ElectrodeNr.Clear();
                        tempAssay.ElectrodeNr.Add(tempAssay.Electrode3);
                        //In Sizing nur die folgenden Electrodes zulassen: 2,4

                        tempAssay.Electrode1Sizing = new int[2];
                        tempAssay.Electrode2Sizing = new[] { 2, 0 };
                        tempAssay.Electrode3Sizing = new int[2];
                        tempAssay.Electrode4Sizing = new[] { 4, 0 };
                        tempAssay.Electrode5Sizing = new int[2];
                        tempAssay.Electrode6Sizing = new int[2];
                       tempAssay.ElectrodeNrSizing.Clear();
                       tempAssay.ElectrodeNrSizing.Add(tempAssay.Electrode2Sizing);
                       tempAssay.ElectrodeNrSizing.Add(tempAssay.Electrode4Sizing);

                        // The default melting sample is 500 on MPC481, MPC482 and MPC2482 chips
                        // and 200 on any other chip. It is added after the vials were built, so it
                        // enters SampleList below without a GetSampleVial vial; the default path
                        // added its analyte vial explicitly.
                        tempAssay.SamplesInTemperature.Add(new SampleSize()
                        {
                            Sample = "Conjugate cNL",
                            MolecularWeight = "20",
                            Concentration = MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC481 || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC482 || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC2482 ? 500 : 200,
                            SampleNr = 1,
                            ConcentrationType = "High"
                        });
                    }
                    // The script reads the melting buffer and the samples from SampleList: the
                    // buffer first, then one entry per melting sample.
                    tempAssay.SampleList.Clear();
                    // The buffer entry is given zeros for concentration and weight, and its fourth
                    // argument differs from the samples' (8 against 3). Sample concentrations are
                    // multiplied by 1E-9, so a concentration of 500 becomes 5E-07.
                    tempAssay.SampleList.Add(AssaySample.CreateAssaySample(tempAssay.MeltingBuffer, 0, 0, 8, tempAssay));
                    foreach (var sampleTM in tempAssay.SamplesInTemperature)
                        tempAssay.SampleList.Add(AssaySample.CreateAssaySample(sampleTM.Sample, sampleTM.ConcentrationEdit.Concentration * 1E-9, sampleTM.MolecularWeightSample, 3, tempAssay));
                    // Called after SampleList and the vial list are rebuilt, and before the buffer
                    // block changes the FPS and sizing flags.
                    HelperForRunTime.GetRunTimeTemperature(tempAssay, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);


                    // Three buffer types are told apart here: "Custom", the custom thiol-based
                    // buffer, and anything else. Only "Custom" keeps the FPS setting made above.
                    // Every other value, except the thiol-based one, resets FPS to "No"
                    // and turns on the value fields, which overrides the thiol choice made
                    // earlier.
                    if (MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == "Custom")
                    {
                       tempAssay.IsSizing = false;
                       tempAssay.IsEnabledValues = false;
                    }
                    else if (MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == BufferType.ThiolBased.ToString())
                    {
                        tempAssay.SelectedFPS = "Yes";
                        tempAssay.IsFps = true;
                        tempAssay.IsSizing = false;
                        tempAssay.IsEnabledValues = false;
                    }
                    else if (MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type != BufferType.ThiolBased.ToString())
                    {
                       tempAssay.SelectedFPS = "No";
                        tempAssay.IsFps = false;
                        tempAssay.IsEnabledValues = true;
                    }
                    // The last step of the case: the clone is added to the temperature collection
                    // and to AssayCollection and becomes the selected assay in both.
                    MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.Add(tempAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedTemperatureAssay = tempAssay;
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(tempAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay = tempAssay;
                    break;

                case FileType.SizingFile:
                    var sizeassay = (SizeAssay) parameter;
                    var sAssay = (SizeAssay) sizeassay.Clone();
                    sAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(commonAssay.Name);

                    // Rebuilt here too: the chip ligand vial first, then the analyte vials.
                    sAssay.VialParameters.Clear();

                    sAssay.VialParameters.Add(new VialParametersItem(sAssay)
                    {
                        Concentration = "5.00E-07",
                        SelectedType = VialType.Ligand,
                        Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultcNL,
                        Aos = "0.0E+00",
                        Mass = "0.0E+00",
                        Time = "0",
                        Volume = "40",
                        VolumeWithoutDeadVolume = "25",
                        DeadVolume = "15",
                        IsUsed = true,
                        DeleteActive = false,
                        Vial = "small",
                        Inset = "small"
                    });

                    // A default sizing assay gets a single "Conjugate cNL" analyte vial of 40 = 25
                    // + 15 with SampleNr 1. ShowLigandTooltip is true only for the Conjugate
                    // Hybridization kit.
                    if (commonAssay.IsDefaultAssay)
                    {
                        sAssay.VialParameters.Add(new VialParametersItem(sAssay)
                        {
                            Concentration = "5.00E-07",
                            SelectedType = VialType.Analyte,
                            Sample = "Conjugate cNL",
                            Volume = "40",
                            VolumeWithoutDeadVolume = "25",
                            DeadVolume = "15",
                            Aos = "0.0E+00",
                            Mass = "0.0E+00",
                            Time = "0",
                            IsUsed = false,
                            DeleteActive = false,
                            Vial = "small",
                            Inset = "small",
                            SampleNr = 1,
                            ShowLigandTooltip = sAssay.SelectedKit == "Conjugate Hybridization"
                        });
                    }
                    else
                    {
                        // Non-default size samples take the same nM-to-M conversion of the
                        // concentration that the script draws (ConcentrationEdit), for example 500
                        // becomes 5.00E-07. With the His-tag capture kit each vial is larger,
                        // 110 = 95 usable + 15 dead, instead of 40 = 25 + 15.
                        foreach (var smpl in sAssay.SamplesInSize)
                        {
                            var newVialDt = new VialParametersItem(sAssay)
                            {
                                Concentration = (smpl.ConcentrationEdit.Concentration * 1e-09).ToString("0.00E+00"),
                                SelectedType = VialType.Analyte,
                                Sample = smpl.Sample,
                                Aos = "0.0E+00",
                                Volume = sAssay.SelectedKit != "Capture: His-tag" ? "40" : "110",
                                VolumeWithoutDeadVolume = sAssay.SelectedKit != "Capture: His-tag" ? "25" : "95",
                                DeadVolume = "15",
                                DeleteActive = false,
                                Mass = "0.0E+00",
                                Time = "0",
                                Vial = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "",
                                Inset = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "small" : "",
                                SampleNr = smpl.SampleNr,
                                ShowLigandTooltip = sAssay.SelectedKit == "Conjugate Hybridization"
                            };

                            // One vial per entry of SamplesInSize, in list order, each keeping the
                            // sample's SampleNr. Without IsAutosampler48, Vial and Inset are empty
                            // strings.
                            sAssay.VialParameters.Add(newVialDt);
                        }
                    }

                    // Same Common-owned regeneration vial and A5 / a15 handling as in the kinetic
                    // sizing and thermal cases.
                    var cmdRegenerationVial = GetRegenerationVialItem(MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common));
                    cmdRegenerationVial.SelectedType = VialType.DefaultRegeneration;
                    cmdRegenerationVial.VialName = "A5";
                    cmdRegenerationVial.VialName96 = "a15";

                    if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.All(x => x.Sample != "Regeneration"))
                    {
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.Add(cmdRegenerationVial);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["C1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["B1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (!MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A5"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["b13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["c13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Any()
                    )
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a15"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
                    }

                    // The sizing clone's name goes into the same eight slots.
                    MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Add(sAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Add(sAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Add(sAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Add(sAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData);

                    MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Add(sAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Add(sAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Add(sAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Add(sAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96 =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData96);

                    // The default sample follows the thermal case: 500 on MPC481, MPC482 and
                    // MPC2482, 200 on any other chip. It is added after its vial was created
                    // above.
                    if (commonAssay.IsDefaultAssay)
                    {
                        sAssay.SamplesInSize.Add(new SampleSize()
                        {
                            Sample = "Conjugate cNL",
                            Concentration = MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC481 || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC482 || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC2482 ? 500 : 200,
                            MolecularWeight = "20",
                            SampleNr = 1,
                            ConcentrationType = "High"
                        });
                    }
                    // The script reads the samples from SampleList, one entry per sample.
                    sAssay.SampleList.Clear();
                    // The fourth argument is 7 for the Capture: His-tag kit and 3 for any other
                    // kit. Concentrations are scaled by 1E-9 as in the thermal case.
                    foreach (var sampleSizing in sAssay.SamplesInSize)
                        sAssay.SampleList.Add(AssaySample.CreateAssaySample(sampleSizing.Sample, sampleSizing.ConcentrationEdit.Concentration * 1E-9, sampleSizing.MolecularWeightSample, sAssay.SelectedKit == "Capture: His-tag" ? 7 : 3, sAssay));
                    // The run time is computed only once SampleList holds every sample.
                    HelperForRunTime.GetRunTimeSize(sAssay, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);


                    MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.Add(sAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedSizeAssay = sAssay;
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(sAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay = sAssay;

                    break;
                case FileType.PassivationFile:
                    // The passivation clone keeps the vials it came with. Only the passivation,
                    // water and waste slots of each map are seeded and registered, with no A5 or
                    // a15.
                    var passivationAssay = (PassivationAssay) parameter;
                    var pAssay = (PassivationAssay) passivationAssay.Clone();
                    pAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(commonAssay.Name);

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["C1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["C1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["B1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["b13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["c13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    // Six slots in all: A1, B1, C1 and a13, b13, c13.
                    MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Add(pAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Add(pAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Add(pAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData);

                    MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Add(pAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Add(pAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Add(pAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96 =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData96);

                    // The fixed flag and run time string are set before the clone joins the
                    // collections. TotalTime at the end of Execute is computed from
                    // AssayCollection afterwards.
                    pAssay.IsPassivationXXL = true;
                    pAssay.RunTime = "0:14";
                    MainViewModel.VMProject.ProjectSelection.PassivationAssayCollection.Add(pAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedPassivationAssay = pAssay;
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(pAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay = pAssay;
                    break;
                case FileType.ChannelFile:

                    var channelssay = (ChannelAssay) parameter;
                    var chAssay = (ChannelAssay) channelssay.Clone();
                    // A channel assay gets a key that no channel of the project has, so the undo
                    // steps, which find a channel by its key, find this one.
                    chAssay.Key = HelperForAssayName.GenerateChannelKey();
                    MainViewModel.VMProject.ProjectSelection.ChannelAssayCollection.Add(chAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedChannelAssay = chAssay;

                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(chAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay = chAssay;
                    // A channel assay keeps the name it comes with, so an undo step gives it back
                    // with the name it had; no uniqueness check and no vial registration.

                    break;

                case FileType.WashFile:
                    // The wash clone gets a generated name and a fixed run time string of "0:04".
                    var washassay = (WashAssay) parameter;
                    var wAssay = (WashAssay) washassay.Clone();
                    wAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(commonAssay.Name);
                    wAssay.RunTime = "0:04";
                    // The cleaning solution that the script picks up when the wash is not done
                    // with running buffer; the page renames it with the solution.
                    wAssay.SampleList.Clear();
                    wAssay.SampleList.Add(AssaySample.CreateAssaySample(wAssay.SolutionName, 0, 0, 1, wAssay));

                    // The solution vial is typed DefaultRegeneration and named after SolutionName.
                    // With IsAutosampler48 it holds 240 = 200 usable + 40 dead; otherwise 1725 =
                    // 200 + 1525. It is appended to the clone's current vials, and no shared slot
                    // is registered for a wash.
                    wAssay.VialParameters.Add(new VialParametersItem(wAssay)
                    {
                        Concentration = "",
                        SelectedType = VialType.DefaultRegeneration,
                        Sample = wAssay.SolutionName,
                        Volume = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "240" : "1725",
                        VolumeWithoutDeadVolume = "200",
                        DeadVolume = MainViewModel.VMProject.ProjectSelection.IsAutosampler48 ? "40" : "1525",
                        Aos = "0.0E+00",
                        Mass = "0.0E+00",
                        Time = "0",
                        IsUsed = false,
                        DeleteActive = false
                    });

                    MainViewModel.VMProject.ProjectSelection.WashAssayCollection.Add(wAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedWashAssay = wAssay;
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(wAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay = wAssay;
                    break;

                case FileType.RegenerationFile:
                    // The cast and the clone happen in one step. The name is generated before the
                    // vial helper runs, because that helper writes assay.Name into the A5 and a15
                    // lists.
                    var regenerationAssay = (RegenerationAssay) ((RegenerationAssay) parameter).Clone();
                    regenerationAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(commonAssay.Name);
                    // A Reset functionalizes with the chip's cNL and regenerates, as a Vent with
                    // regeneration does.
                    AddCnlAndRegenerationVials(regenerationAssay);

                    // This case sets only SelectedRegenerationAssay and adds the assay to
                    // AssayCollection; it adds it to no typed collection.
                    MainViewModel.VMProject.ProjectSelection.SelectedRegenerationAssay = regenerationAssay;
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(regenerationAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay = regenerationAssay;
                    break;

                case FileType.VentFile:
                    var ventAssay = (VentAssay) parameter;
                    var vAssay = (VentAssay) ventAssay.Clone();
                    // As for a Reset, the name is final before any slot registration reads it.
                    vAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(commonAssay.Name);
                    vAssay.RunTime = "0:02";

                    // Only a non-default Vent whose IsRegeneration is set gets the cNL and
                    // regeneration vials. A default Vent, or one without regeneration, registers
                    // no slot.
                    if (!commonAssay.IsDefaultAssay && vAssay.IsRegeneration)
                    {
                        AddCnlAndRegenerationVials(vAssay);
                    }
           
                    
                    MainViewModel.VMProject.ProjectSelection.VentAssayCollection.Add(vAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedVentAssay = vAssay;
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(vAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay = vAssay;
                    break;

                case FileType.TitrationFile:
                    var titrationAssay = (TitrationAssay) parameter;
                    // The titration clone gets a generated name from the template's name.
                    var titAssay = (TitrationAssay) titrationAssay.Clone(false);
                    titAssay.Name = HelperForAssayName.GenerateNameNumberIfAlreadyExists(commonAssay.Name);
                    // The ligand concentration choices depend on the chip. MPC481, MPC482 and
                    // MPC2482 get 100, 200 and 500 nM with 500 selected; any other chip gets 50,
                    // 100 and 200 nM with 50 selected. The collection is cleared and then replaced
                    // by a new instance.
                    if (MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC481 || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC482 || MainViewModel.VMProject.ProjectSelection.SelectedChip.SelectedChipName == ChipName.MPC2482)
                    {
                        titAssay.ConcentrationLigandCollection.Clear();
                        titAssay.ConcentrationLigandCollection = new System.Collections.ObjectModel.ObservableCollection<ConcentrationData> { new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "100 nM" }, new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "200 nM" }, new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "500 nM" } };
                        titAssay.SelectedConcentrationLigand = 500;
                    }
                    else
                    {
                        titAssay.ConcentrationLigandCollection.Clear();
                        titAssay.ConcentrationLigandCollection = new System.Collections.ObjectModel.ObservableCollection<ConcentrationData> { new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "50 nM" }, new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "100 nM" }, new ConcentrationData { SelectedStandardUnit = "nM", ConcentrationWithUnit = "200 nM" } };
                        titAssay.SelectedConcentrationLigand = 50;
                    }
                    titAssay.VialParameters.Clear();

                    // The analyte vial's concentration comes from the template titrationAssay's
                    // SelectedConcentrationLigand. It is printed with the invariant culture, so
                    // the decimal separator is a point, and passed through
                    // ConvertNanoMolarToMolar. The vial is small, 40 = 25 + 15, and not marked
                    // used.
                    titAssay.VialParameters.Add(new VialParametersItem(titAssay)
                    {
                        Concentration =
                            HelperForFillVialsTitration.ConvertNanoMolarToMolar(titrationAssay.SelectedConcentrationLigand.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                        SelectedType = VialType.Analyte,
                        Sample = titAssay.LigandSampleName,
                        Aos = "0.0E+00",
                        Mass = "0.0E+00",
                        Time = "0",
                        Volume = "40",
                        VolumeWithoutDeadVolume = "25",
                        DeadVolume = "15",
                        IsUsed = false,
                        DeleteActive = false,
                        Vial = "small",
                        Inset = "small"
                    });

                    // Same Common-owned regeneration vial and A5 / a15 slot handling as in the
                    // other regenerating cases.
                    var cmdTitrationRegenerationVial = GetRegenerationVialItem(MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common));
                    cmdTitrationRegenerationVial.SelectedType = VialType.DefaultRegeneration;
                    cmdTitrationRegenerationVial.VialName = "A5";
                    cmdTitrationRegenerationVial.VialName96 = "a15";

                    if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.All(x => x.Sample != "Regeneration"))
                    {
                        MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.Add(cmdTitrationRegenerationVial);
                    }

                    

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["C1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["B1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A1"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData["A5"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWasteVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["b13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdWaterVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["c13"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdPassivationVialItem);
                    }

                    if (
                        !MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Any())
                    {
                        MainViewModel.VMProject.ProjectSelection.VialsData96["a15"] =
                            HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
                    }

                    // The titration clone's name goes into the same eight slots.
                    MainViewModel.VMProject.ProjectSelection.VialsData["A1"].ParametersList.AssaysList.Add(titAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["B1"].ParametersList.AssaysList.Add(titAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["C1"].ParametersList.AssaysList.Add(titAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Add(titAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData);

                    MainViewModel.VMProject.ProjectSelection.VialsData96["a13"].ParametersList.AssaysList.Add(titAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["b13"].ParametersList.AssaysList.Add(titAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["c13"].ParametersList.AssaysList.Add(titAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Add(titAssay.Name);
                    MainViewModel.VMProject.ProjectSelection.VialsData96 =
                        new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData96);

                    // Same default-only thiol and Custom buffer rules as the kinetic sizing case.
                    if (titAssay.IsDefaultAssay)
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SelectedThiol == "Yes")
                        {
                            titAssay.SelectedFPS = "Yes";
                            titAssay.IsFps = true;
                            titAssay.IsSizing = false;
                        }
                        if (MainViewModel.VMProject.ProjectSelection.SelectedBuffer.Type == "Custom")
                        {
                            titAssay.IsSizing = false;
                        }
                    }

                    // Here AssayCollection is filled and selected before the titration collection,
                    // the reverse of the other cases. The concentration plots command then runs on
                    // the clone before the incubation time is set.
                    MainViewModel.VMProject.ProjectSelection.AssayCollection.Add(titAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedAssay = titAssay;
                    MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.Add(titAssay);
                    MainViewModel.VMProject.ProjectSelection.SelectedTitrationAssay = titAssay;
                    MainViewModel.VMProject.CmdCalculateLigandsConcentrationPlots.Execute(titAssay);
                    // A new titration's incubation time, which caps the script's waits, starts as
                    // three time constants at the lowest concentration, as the automatic mode sets
                    // it, never below the 10 s the assay accepts.
                    if (titAssay.IsDefaultAssay)
                        titAssay.IncubationTime = Math.Max(TitrationAssay.TEN_SECONDS_IN_MINUTES, 3 / (titAssay.AssayKineticsParameters.OnRate * titAssay.AssayConcentrationParameters.ConcentrationLowest + titAssay.AssayKineticsParameters.OffRate) / 60);
                    // The vial fill runs after the incubation time is set. The run time is then
                    // computed with SelectedAssay, which is the titration clone selected above,
                    // and the serial dilution command follows with an empty parameter.
                    MainViewModel.VMProject.CmdFillVialsTitration.Execute(titAssay);
                    HelperForRunTime.GetRunTimeTitration(MainViewModel.VMProject.ProjectSelection.SelectedAssay, titAssay, MainViewModel.VMProject.ProjectSelection.SelectedChip, MainViewModel.VMProject.ProjectSelection);
                    MainViewModel.VMProject.CmdIsSerialDilutionActive.Execute("");
                    break;
                // An Assay whose Type has no case changes nothing inside the switch, but the
                // shared steps below still run.
                default:
                    break;
            }

            // The Common case does not set SelectedAssay, so this check covers a project with no
            // selection. Otherwise the assay selected at this point is switched to the Properties
            // tab.
            if(MainViewModel.VMProject.ProjectSelection.SelectedAssay != null)
                MainViewModel.VMProject.ProjectSelection.SelectedAssay.SelectedMainTab = "Properties";

            // Runs after the new assay is already in its collections.
            HelperForConcentrationCollections.UpdateConcentrationCollections(MainViewModel.VMProject.ProjectSelection);
            // IsCompleted is true only when every assay in the kinetic sizing, titration,
            // temperature and size collections is saveable. All returns true on an empty
            // collection, so a project with none of these assays counts as completed. Passivation,
            // channel, wash, regeneration and vent assays are not checked.
            if (MainViewModel.VMProject.ProjectSelection.KineticSizingAssayCollection.All(x => x.IsSaveable))
            {
                if (MainViewModel.VMProject.ProjectSelection.TitrationAssayCollection.All(x => x.IsSaveable))
                {
                    if (MainViewModel.VMProject.ProjectSelection.TemperatureAssayCollection.All(x => x.IsSaveable))
                    {
                        if (MainViewModel.VMProject.ProjectSelection.SizeAssayCollection.All(x => x.IsSaveable))
                        {
                            MainViewModel.VMProject.ProjectSelection.IsCompleted = true;
                        }
                        else
                        {
                            MainViewModel.VMProject.ProjectSelection.IsCompleted = false;
                        }
                    }
                    else
                    {
                        MainViewModel.VMProject.ProjectSelection.IsCompleted = false;
                    }
                }
                else
                {
                    MainViewModel.VMProject.ProjectSelection.IsCompleted = false;
                }
            }
            else
            {
                MainViewModel.VMProject.ProjectSelection.IsCompleted = false;
            }

            // Recomputed last, from the whole AssayCollection, so the run times set in the cases
            // above are included.
            MainViewModel.VMProject.ProjectSelection.TotalTime =
                HelperForRunTime.GetTotalTime(MainViewModel.VMProject.ProjectSelection.AssayCollection);
        }

        /// <summary>
        /// The chip's cNL vial of an assay that functionalizes and regenerates (a Vent with
        /// regeneration, a Reset), unless it holds one already, as one put back by undo does, and
        /// the shared A5 and a15 regeneration slots with Common's Regeneration vial.
        /// </summary>
        private static void AddCnlAndRegenerationVials(Assay assay)
        {
            // The test compares sample names against the chip's DefaultcNL. The vial added is
            // 5.00E-07, typed Analyte, small, 40 = 25 usable + 15 dead, and not marked used.
            if (assay.VialParameters.All(x => x.Sample != MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultcNL))
            {
                assay.VialParameters.Add(new VialParametersItem(assay)
                {
                    Concentration = "5.00E-07",
                    SelectedType = VialType.Analyte,
                    Sample = MainViewModel.VMProject.ProjectSelection.SelectedChip.DefaultcNL,
                    Volume = "40",
                    VolumeWithoutDeadVolume = "25",
                    DeadVolume = "15",
                    Aos = "0.0E+00",
                    Mass = "0.0E+00",
                    Time = "0",
                    IsUsed = false,
                    DeleteActive = false,
                    Vial = "small",
                    Inset = "small",
                });
            }

            // Registration comes after the cNL check. assay.Name must already be final, because
            // that is the name the slots record.
            AddRegenerationVial(assay);
        }

        /// <summary>
        /// Common's Regeneration vial, unless it holds one already, and the shared A5 and a15
        /// regeneration slots, seeded when empty, listing the assay: for an assay that regenerates
        /// when it is loaded, pasted, or when a Vent's reset box is ticked.
        /// </summary>
        internal static void AddRegenerationVial(Assay assay)
        {
            // The first item is parentless and only seeds an empty A5 or a15 slot. The second,
            // parented to Common and named A5 / a15, is the one Common's list may receive.
            var cmdRegenerationVialItem = GetRegenerationVialItem(null);
            var regenerationVial = GetRegenerationVialItem(
                MainViewModel.VMProject.ProjectSelection.AssayCollection.First(
                    x => x.Type == FileType.Common));
            regenerationVial.SelectedType = VialType.DefaultRegeneration;
            regenerationVial.VialName = "A5";
            regenerationVial.VialName96 = "a15";

            // Added only once: any vial named "Regeneration" already in Common's list, for example
            // from an earlier load, blocks the add.
            if (MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.All(x => x.Sample != "Regeneration"))
            {
                MainViewModel.VMProject.ProjectSelection.AssayCollection.First(x => x.Type == FileType.Common).VialParameters.Add(regenerationVial);
            }

            if (
                !MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Any())
            {
                MainViewModel.VMProject.ProjectSelection.VialsData["A5"] =
                    HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
            }

            if (
                !MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList
                    .Any())
            {
                MainViewModel.VMProject.ProjectSelection.VialsData96["a15"] =
                    HelperForAutosampler.GetVialDataFromTable(cmdRegenerationVialItem);
            }

            // Unlike the load cases, this helper touches only the regeneration slots. A1, B1, C1
            // and a13, b13, c13 are left as they are.
            MainViewModel.VMProject.ProjectSelection.VialsData["A5"].ParametersList.AssaysList.Add(
                assay.Name);
            MainViewModel.VMProject.ProjectSelection.VialsData =
                new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData);

            MainViewModel.VMProject.ProjectSelection.VialsData96["a15"].ParametersList.AssaysList.Add(
                assay.Name);
            MainViewModel.VMProject.ProjectSelection.VialsData96 =
                new Dictionary<string, VialData>(MainViewModel.VMProject.ProjectSelection.VialsData96);
        }

        /// <summary>
        /// Builds a new Regeneration item on each call, so a caller can change VialName or
        /// SelectedType without affecting any other item. It has a volume of 1500, a small vial, no
        /// inset and a read-only sample name. It is called with null for seeding and with the
        /// Common assay for the vial Common keeps.
        /// </summary>
        private static VialParametersItem GetRegenerationVialItem(Assay parentAssay)
        {
            var item = new VialParametersItem(parentAssay)
            {
                Concentration = "",
                SelectedType = VialType.Regeneration,
                Sample = "Regeneration",
                Aos = "",
                Mass = "",
                Time = "0",
                IsUsed = false,
                Volume = "1500",
                DeleteActive = false,
                Vial = "small",
                Inset = "no",
                IsSampleNameReadOnly = true
            };

            return item;
        }

        /// <summary>
        /// The waste, water and passivation builders differ only in type and sample name. Each
        /// makes a large vial with no inset and sets no volume, unlike the regeneration item.
        /// </summary>
        private static VialParametersItem GetWasteVialItem(Assay parentAssay)
        {
            var item = new VialParametersItem(parentAssay)
            {
                Concentration = "",
                SelectedType = VialType.Waste,
                Sample = "Waste",
                Aos = "",
                Mass = "",
                Time = "0",
                IsUsed = false,
                DeleteActive = false,
                Vial = "large",
                Inset = "no",
                IsSampleNameReadOnly = true
            };

            return item;
        }

        private static VialParametersItem GetWaterVialItem(Assay parentAssay)
        {
            var item = new VialParametersItem(parentAssay)
            {
                Concentration = "",
                SelectedType = VialType.H2O,
                Sample = "Water",
                Aos = "",
                Mass = "",
                Time = "0",
                IsUsed = false,
                DeleteActive = false,
                Vial = "large",
                Inset = "no",
                IsSampleNameReadOnly = true
            };

            return item;
        }

        /// <summary>
        /// Used both as the C1 / c13 seeding template and, retyped and named, as the Common assay's
        /// third vial.
        /// </summary>
        private static VialParametersItem GetPassivationVialItem(Assay parentAssay)
        {
            var item = new VialParametersItem(parentAssay)
            {
                Concentration = "",
                SelectedType = VialType.Passivation,
                Sample = "Passivation",
                Aos = "",
                Mass = "",
                Time = "0",
                IsUsed = false,
                DeleteActive = false,
                Vial = "large",
                Inset = "no",
                IsSampleNameReadOnly = true
            };

            return item;
        }

        /// <summary>
        /// Gives a Common assay its three fixed vials: waste at A1 / a13, water at B1 / b13 and
        /// passivation at C1 / c13, each retyped as DefaultRegeneration. Any other Type returns
        /// without changes.
        /// </summary>
        public void AddVialsToCommonAssay(Assay commonAssay)
        {
            if (commonAssay.Type != FileType.Common)
            {
                return;
            }
            var waste = GetWasteVialItem(commonAssay);
            waste.SelectedType = VialType.DefaultRegeneration;
            waste.VialName = "A1";
            waste.VialName96 = "a13";

            var water = GetWaterVialItem(commonAssay);
            water.SelectedType = VialType.DefaultRegeneration;
            water.VialName = "B1";
            water.VialName96 = "b13";

            var passivation = GetPassivationVialItem(commonAssay);
            passivation.SelectedType = VialType.DefaultRegeneration;
            passivation.VialName = "C1";
            passivation.VialName96 = "c13";

            // A new collection replaces the old one instead of extending it, so any vials the
            // Common assay held before, including a Regeneration vial, are dropped. The order is
            // waste, water, passivation.
            commonAssay.VialParameters = new System.Collections.ObjectModel.ObservableCollection<VialParametersItem>
            {
                waste,
                water,
                passivation
            };
        }


        #endregion

        #endregion
    }
}
