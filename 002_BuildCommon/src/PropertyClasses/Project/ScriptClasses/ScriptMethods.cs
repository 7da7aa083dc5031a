/*
 * Builds the XML fragments that make up a script: each public method turns plain values or a
 * parameter object into one `XElement` for a step such as a loop, wait, channel, measurement,
 * autosampler, fluidic or temperature-ramp step. Most step elements end with the same trailer of
 * `Tasks`, `child-only`, an empty `Comment` and often `item_folded`, so the caller can nest them
 * uniformly. The only shared state is the static `NodeNumber` counter, which names channel nodes
 * and grows across every call in the process. The VRM and TRM builders expand a parameter object
 * into six per-electrode children through `GetElectrodeVrmAsXElement` and
 * `GetElectrodeKmAsXElement`.
 */
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses
{
    /// <summary>
    /// Stateless apart from `NodeNumber`, so callers can assemble a script tree by nesting the
    /// returned elements in any order; only channel creation depends on call order, because each
    /// call consumes the next node name.
    /// </summary>
    public static class ScriptMethods
    {
        /// <summary>
        /// Public and static, so every caller in the process shares one sequence and any code may
        /// reset or change it; it starts at 0 and nothing here resets it.
        /// </summary>
        public static int NodeNumber;

        /// <summary>
        /// Increments before formatting, so with `NodeNumber` at 0 the first call returns "node_1"
        /// and the second "node_2"; names stay unique only while nobody lowers the counter.
        /// </summary>
        public static string GetNextSequentialNodeName()
        {
            NodeNumber++;
            return "node_" + NodeNumber;
        }

        /// <summary>
        /// Indexes `autoLed` from 0 to 5 directly, so the list needs at least six entries or an
        /// `ArgumentOutOfRangeException` is thrown; entries beyond the sixth are ignored, and
        /// `Channel_from_1` is written inside the `autoLED` child, after E1–E6.
        /// </summary>
        public static XElement GetAutoLedLoopParametersAsXElement(bool childOnly, bool itemFolded, List<bool> autoLed, string channelFrom1)
        {
            return new XElement("loop_parameters",
                new XElement("Tasks", "autoLED"),
                new XElement("child-only", childOnly),
                new XElement("Comment"),
                new XElement("item_folded", itemFolded),
                new XElement("autoLED",
                    new XElement("autoLED-E1", autoLed[0]),
                    new XElement("autoLED-E2", autoLed[1]),
                    new XElement("autoLED-E3", autoLed[2]),
                    new XElement("autoLED-E4", autoLed[3]),
                    new XElement("autoLED-E5", autoLed[4]),
                    new XElement("autoLED-E6", autoLed[5]),
                    new XElement("Channel_from_1", channelFrom1)
                ));
        }

        /// <summary>
        /// Every field except the name and type is a fixed default; booleans passed to `XElement`
        /// are written in XML form ("false", "true"), and the analysis step is always written
        /// folded and not child-only.
        /// </summary>
        public static XElement GetAnalysisParametersAsXElement(string name, string type)
        {
            return new XElement("analysis_parameters",
                new XElement("global_excitation_", false),
                new XElement("global_excitation_power", "0"),
                new XElement("analysis_type", type),
                new XElement("disable_autofocus", false),
                new XElement("analysis_name", name),
                new XElement("Tasks", "Analysis"),
                new XElement("child-only", false),
                new XElement("Comment"),
                new XElement("item_folded", true)
            );
        }

        /// <summary>
        /// Same body as `GetLoopParametersAsXElement` plus a trailing `assay_type` child, with
        /// `Loop_parameter` fixed at "1"; when no assay type is given, the element holds the
        /// default empty string instead of being left out.
        /// </summary>
        public static XElement GetAssayLoopParametersAsXElement(bool childOnly, bool itemFolded, string assayType = "")
        {
            return new XElement("loop_parameters",
                new XElement("Loop_parameter", "1"),
                new XElement("Tasks", "Loop"),
                new XElement("child-only", childOnly),
                new XElement("Comment"),
                new XElement("item_folded", itemFolded),
                new XElement("assay_type", assayType)
            );
        }

        /// <summary>
        /// Builds a label from the count and the first sample's name: three samples whose first is
        /// named "S1" give "3x S1". An empty list yields an empty string rather than throwing on
        /// `First()`.
        /// </summary>
        public static string GetAutoSamplerNameMultiSamples(List<AssaySample> samplesList)
        {
            if (samplesList.Count > 0)
            {
                return $"{samplesList.Count}x {samplesList.First().Name}";
            }

            return "";
        }

        /// <summary>
        /// True only for an exact, case-sensitive match of the selected buffer's name; a null
        /// `SelectedBuffer` throws instead of returning false.
        /// </summary>
        public static bool WithCalibration(ProjectSettings projectSettings)
        {
            return projectSettings.SelectedBuffer.Name == "X40";
        }

        /// <summary>
        /// Counts the `true` entries, so [true, false, true, true, false, false] gives 4; an empty
        /// list gives 0.
        /// </summary>
        public static int NumberOfElectrodes(List<bool> electrodes)
        {
            return electrodes.Count(x => x);
        }

        /// <summary>
        /// Treats `ConcentrationList` and `HybridizationList` as parallel lists: the concentration
        /// is turned to text with `ToString` under the current culture, and its first position in
        /// `ConcentrationList` selects the entry from `HybridizationList`. For example, if "0.5"
        /// sits at index 2, the result is `HybridizationList[2]`. List entries must be written
        /// exactly as `ToString` prints the number, or the lookup falls through to 360.
        /// `selectedKit` is not read.
        /// </summary>
        public static int GetFuntionalizationTime(Chip selectedChip, double concentration, string selectedKit)
        {
            if (selectedChip.ConcentrationList.Any(x => x == concentration.ToString()))
            {
                return selectedChip.HybridizationList[selectedChip.ConcentrationList.IndexOf(concentration.ToString())];
            }

            return 360;
        }

        /// <summary>
        /// Consumes one node name from the shared counter, so calling this changes the names of all
        /// later channels. The visible label is one-based and the stored parameter zero-based:
        /// channel 3 becomes name "C3" with `channel_parameter` 2.
        /// </summary>
        public static XElement GetBasicChannelAsXElement(int channelNumber)
        {
            var element = new XElement(GetNextSequentialNodeName(), new XAttribute("name", "C" + channelNumber));
            element.Add(new XElement("channel_parameters",
                new XElement("channel_parameter", channelNumber - 1),
                new XElement("Tasks", "Channel"),
                new XElement("child-only", false),
                new XElement("Comment"),
                new XElement("item_folded", false)
            ));

            return element;
        }

        /// <summary>
        /// The int overload is chosen for integer arguments and requires `childOnly`; neither wait
        /// overload writes `item_folded`.
        /// </summary>
        public static XElement GetWaitParametersAsXElement(int wait, bool childOnly)
        {
            return new XElement("wait_parameters",
                new XElement("wait_parameter", wait),
                new XElement("Tasks", "Wait"),
                new XElement("child-only", childOnly),
                new XElement("Comment")
            );
        }

        /// <summary>
        /// The double overload defaults `childOnly` to true; a value of 1.5 is written as "1.5"
        /// because `XElement` formats numbers in XML form, independent of culture.
        /// </summary>
        public static XElement GetWaitParametersAsXElement(double wait, bool childOnly = true)
        {
            return new XElement("wait_parameters",
                new XElement("wait_parameter", wait),
                new XElement("Tasks", "Wait"),
                new XElement("child-only", childOnly),
                new XElement("Comment")
            );
        }

        /// <summary>
        /// If either reference list is empty, a bare element named "return" is given back instead
        /// of measurement parameters, so callers get a placeholder rather than an exception.
        /// Otherwise the method indexes `TimeTags` from 0 to 3, `ExcitationPower` at 0 and 1, and
        /// the observe and reference lists from 0 to 5, so each of these lists must be at least
        /// that long. Ligand descriptions are used only when their list has exactly six entries;
        /// any other count leaves every description empty. `runs` and `time` both carry
        /// `StoppingValue`. `child-only` is the negation of `BackgroundMeasurement`, which is also
        /// written directly as `Continue_measurement`.
        /// </summary>
        public static XElement GetVrmMeasurementsParamsAsXElement(VrmParameters vrmParameters)
        {
            if (!vrmParameters.Color1ReferenceList.Any()
                || !vrmParameters.Color2ReferenceList.Any())
            {
                return new XElement("return");
            }
            return new XElement("VRM_measurement_parameters",
                new XElement("auto_integration_time", vrmParameters.AutoIntegrationTime),
                new XElement("onoff_binding", vrmParameters.BindingType),
                new XElement("time_tags_s", vrmParameters.TimeTags[0]),
                new XElement("time_tags_s", vrmParameters.TimeTags[1]),
                new XElement("time_tags_s", vrmParameters.TimeTags[2]),
                new XElement("time_tags_s", vrmParameters.TimeTags[3]),
                new XElement("auto-excitation", vrmParameters.AutoExcitationPower),
                new XElement("re-focus", vrmParameters.Repositioning),
                new XElement("Stop_Method", vrmParameters.StoppingMode),
                new XElement("runs", vrmParameters.StoppingValue),
                new XElement("time", vrmParameters.StoppingValue),
                new XElement("use_autoparameters", vrmParameters.ParametersFromVr),
                new XElement("Continue_measurement", vrmParameters.BackgroundMeasurement),
                new XElement("Electrodes_Config",
                    GetElectrodeVrmAsXElement("econfVR1", vrmParameters.ObserveElectrodeList[0], vrmParameters.ExcitationPower[0].ToString(), vrmParameters.ExcitationPower[1].ToString(), vrmParameters.Color1ReferenceList[0], vrmParameters.Color2ReferenceList[0], vrmParameters.Color1LigandList.Count == 6 ? vrmParameters.Color1LigandList[0] : "", vrmParameters.Color2LigandList.Count == 6 ? vrmParameters.Color2LigandList[0] : ""),
                    GetElectrodeVrmAsXElement("econfVR2", vrmParameters.ObserveElectrodeList[1], vrmParameters.ExcitationPower[0].ToString(), vrmParameters.ExcitationPower[1].ToString(), vrmParameters.Color1ReferenceList[1], vrmParameters.Color2ReferenceList[1], vrmParameters.Color1LigandList.Count == 6 ? vrmParameters.Color1LigandList[1] : "", vrmParameters.Color2LigandList.Count == 6 ? vrmParameters.Color2LigandList[1] : ""),
                    GetElectrodeVrmAsXElement("econfVR3", vrmParameters.ObserveElectrodeList[2], vrmParameters.ExcitationPower[0].ToString(), vrmParameters.ExcitationPower[1].ToString(), vrmParameters.Color1ReferenceList[2], vrmParameters.Color2ReferenceList[2], vrmParameters.Color1LigandList.Count == 6 ? vrmParameters.Color1LigandList[2] : "", vrmParameters.Color2LigandList.Count == 6 ? vrmParameters.Color2LigandList[2] : ""),
                    GetElectrodeVrmAsXElement("econfVR4", vrmParameters.ObserveElectrodeList[3], vrmParameters.ExcitationPower[0].ToString(), vrmParameters.ExcitationPower[1].ToString(), vrmParameters.Color1ReferenceList[3], vrmParameters.Color2ReferenceList[3], vrmParameters.Color1LigandList.Count == 6 ? vrmParameters.Color1LigandList[3] : "", vrmParameters.Color2LigandList.Count == 6 ? vrmParameters.Color2LigandList[3] : ""),
                    GetElectrodeVrmAsXElement("econfVR5", vrmParameters.ObserveElectrodeList[4], vrmParameters.ExcitationPower[0].ToString(), vrmParameters.ExcitationPower[1].ToString(), vrmParameters.Color1ReferenceList[4], vrmParameters.Color2ReferenceList[4], vrmParameters.Color1LigandList.Count == 6 ? vrmParameters.Color1LigandList[4] : "", vrmParameters.Color2LigandList.Count == 6 ? vrmParameters.Color2LigandList[4] : ""),
                    GetElectrodeVrmAsXElement("econfVR6", vrmParameters.ObserveElectrodeList[5], vrmParameters.ExcitationPower[0].ToString(), vrmParameters.ExcitationPower[1].ToString(), vrmParameters.Color1ReferenceList[5], vrmParameters.Color2ReferenceList[5], vrmParameters.Color1LigandList.Count == 6 ? vrmParameters.Color1LigandList[5] : "", vrmParameters.Color2LigandList.Count == 6 ? vrmParameters.Color2LigandList[5] : "")
                ),
                new XElement("Tasks", vrmParameters.Task),
                new XElement("child-only", !vrmParameters.BackgroundMeasurement),
                new XElement("Comment"),
                new XElement("item_folded", vrmParameters.ItemFolded)
            );
        }

        /// <summary>
        /// Writes the children in a fixed order that differs from the parameter order:
        /// `Reference_2`, from `reference_red`, comes last, after both descriptions. The VRM caller
        /// passes the same two excitation powers as `LED` and `LED2` for every electrode.
        /// </summary>
        public static XElement GetElectrodeVrmAsXElement(string electrodeName, bool select, string ledGreen, string ledRed, string reference, string reference_red, string descriptionColor1, string descriptionColor2)
        {
            var element = new XElement(electrodeName);
            element.Add(new XElement("Electrode_Select", select));
            element.Add(new XElement("LED", ledGreen));
            element.Add(new XElement("LED2", ledRed));
            element.Add(new XElement("Reference", reference));
            element.Add(new XElement("Description", descriptionColor1));
            element.Add(new XElement("Description_2", descriptionColor2));
            element.Add(new XElement("Reference_2", reference_red));
            return element;
        }

        /// <summary>
        /// Same early "return" placeholder and length requirements as the VRM builder, plus
        /// `ConnectElectrodeList` needs six entries. The potentials, frequency, integration time,
        /// cycles, duty cycle and both excitation powers are single values copied into all six
        /// electrodes; only the select flag, connect flag, references and ligand descriptions vary
        /// per electrode. The container is spelled `electrodes_config` here, unlike
        /// `Electrodes_Config` in the VRM builder, and `previous_VR_to_use` is written just before
        /// `item_folded`.
        /// </summary>
        public static XElement GetTrmMeasurementsParamsAsXElement(TrmParameters trmParameters)
        {
            if (!trmParameters.Color1ReferenceList.Any()
                || !trmParameters.Color2ReferenceList.Any())
            {
                return new XElement("return");
            }
            return new XElement("KM_measurement_parameters",
                new XElement("auto_integration_time", trmParameters.AutoIntegrationTime),
                new XElement("onoff_binding", trmParameters.BindingType),
                new XElement("time_tags_s", trmParameters.TimeTags[0]),
                new XElement("time_tags_s", trmParameters.TimeTags[1]),
                new XElement("time_tags_s", trmParameters.TimeTags[2]),
                new XElement("time_tags_s", trmParameters.TimeTags[3]),
                new XElement("auto-excitation", trmParameters.AutoExcitationPower),
                new XElement("re-focus", trmParameters.Repositioning),
                new XElement("Stop_Method", trmParameters.StoppingMode),
                new XElement("runs", trmParameters.StoppingValue),
                new XElement("time", trmParameters.StoppingValue),
                new XElement("use_autoparameters", trmParameters.ParametersFromVr),
                new XElement("Continue_measurement", trmParameters.BackgroundMeasurement),
                new XElement("electrodes_config",
                    GetElectrodeKmAsXElement("econfKM1", trmParameters.ObserveElectrodeList[0], trmParameters.RepulsivePotential.ToString(), trmParameters.AttractivePotential.ToString(), trmParameters.Frequency.ToString(), trmParameters.ExcitationPower[0].ToString(), trmParameters.ExcitationPower[1].ToString(), trmParameters.IntegrationTime.ToString(), trmParameters.Cycles.ToString(), trmParameters.ConnectElectrodeList[0], trmParameters.Color1ReferenceList[0], trmParameters.Color2ReferenceList[0], trmParameters.DutyCycle.ToString(), trmParameters.Color1LigandList.Count == 6 ? trmParameters.Color1LigandList[0] : "", trmParameters.Color2LigandList.Count == 6 ? trmParameters.Color2LigandList[0] : ""),
                    GetElectrodeKmAsXElement("econfKM2", trmParameters.ObserveElectrodeList[1], trmParameters.RepulsivePotential.ToString(), trmParameters.AttractivePotential.ToString(), trmParameters.Frequency.ToString(), trmParameters.ExcitationPower[0].ToString(), trmParameters.ExcitationPower[1].ToString(), trmParameters.IntegrationTime.ToString(), trmParameters.Cycles.ToString(), trmParameters.ConnectElectrodeList[1], trmParameters.Color1ReferenceList[1], trmParameters.Color2ReferenceList[1], trmParameters.DutyCycle.ToString(), trmParameters.Color1LigandList.Count == 6 ? trmParameters.Color1LigandList[1] : "", trmParameters.Color2LigandList.Count == 6 ? trmParameters.Color2LigandList[1] : ""),
                    GetElectrodeKmAsXElement("econfKM3", trmParameters.ObserveElectrodeList[2], trmParameters.RepulsivePotential.ToString(), trmParameters.AttractivePotential.ToString(), trmParameters.Frequency.ToString(), trmParameters.ExcitationPower[0].ToString(), trmParameters.ExcitationPower[1].ToString(), trmParameters.IntegrationTime.ToString(), trmParameters.Cycles.ToString(), trmParameters.ConnectElectrodeList[2], trmParameters.Color1ReferenceList[2], trmParameters.Color2ReferenceList[2], trmParameters.DutyCycle.ToString(), trmParameters.Color1LigandList.Count == 6 ? trmParameters.Color1LigandList[2] : "", trmParameters.Color2LigandList.Count == 6 ? trmParameters.Color2LigandList[2] : ""),
                    GetElectrodeKmAsXElement("econfKM4", trmParameters.ObserveElectrodeList[3], trmParameters.RepulsivePotential.ToString(), trmParameters.AttractivePotential.ToString(), trmParameters.Frequency.ToString(), trmParameters.ExcitationPower[0].ToString(), trmParameters.ExcitationPower[1].ToString(), trmParameters.IntegrationTime.ToString(), trmParameters.Cycles.ToString(), trmParameters.ConnectElectrodeList[3], trmParameters.Color1ReferenceList[3], trmParameters.Color2ReferenceList[3], trmParameters.DutyCycle.ToString(), trmParameters.Color1LigandList.Count == 6 ? trmParameters.Color1LigandList[3] : "", trmParameters.Color2LigandList.Count == 6 ? trmParameters.Color2LigandList[3] : ""),
                    GetElectrodeKmAsXElement("econfKM5", trmParameters.ObserveElectrodeList[4], trmParameters.RepulsivePotential.ToString(), trmParameters.AttractivePotential.ToString(), trmParameters.Frequency.ToString(), trmParameters.ExcitationPower[0].ToString(), trmParameters.ExcitationPower[1].ToString(), trmParameters.IntegrationTime.ToString(), trmParameters.Cycles.ToString(), trmParameters.ConnectElectrodeList[4], trmParameters.Color1ReferenceList[4], trmParameters.Color2ReferenceList[4], trmParameters.DutyCycle.ToString(), trmParameters.Color1LigandList.Count == 6 ? trmParameters.Color1LigandList[4] : "", trmParameters.Color2LigandList.Count == 6 ? trmParameters.Color2LigandList[4] : ""),
                    GetElectrodeKmAsXElement("econfKM6", trmParameters.ObserveElectrodeList[5], trmParameters.RepulsivePotential.ToString(), trmParameters.AttractivePotential.ToString(), trmParameters.Frequency.ToString(), trmParameters.ExcitationPower[0].ToString(), trmParameters.ExcitationPower[1].ToString(), trmParameters.IntegrationTime.ToString(), trmParameters.Cycles.ToString(), trmParameters.ConnectElectrodeList[5], trmParameters.Color1ReferenceList[5], trmParameters.Color2ReferenceList[5], trmParameters.DutyCycle.ToString(), trmParameters.Color1LigandList.Count == 6 ? trmParameters.Color1LigandList[5] : "", trmParameters.Color2LigandList.Count == 6 ? trmParameters.Color2LigandList[5] : "")
                ),
                new XElement("Tasks", trmParameters.Task),
                new XElement("child-only", !trmParameters.BackgroundMeasurement),
                new XElement("Comment"),
                new XElement("previous_VR_to_use", trmParameters.ParameterVrPosition),
                new XElement("item_folded", trmParameters.ItemFolded)
            );
        }

        /// <summary>
        /// Numeric settings arrive already converted to strings by the caller, so their format
        /// comes from `ToString` under the current culture, not XML formatting; only `select` and
        /// `connect` are written as XML booleans.
        /// </summary>
        public static XElement GetElectrodeKmAsXElement(string electrodeName, bool select, string vR, string vA, string frequency, string ledGreen, string ledRed, string time, string cycles, bool connect, string reference, string reference_red, string dutyCycle, string descriptionColor1, string descriptionColor2)
        {
            var element = new XElement(electrodeName);
            element.Add(new XElement("Electrode_Select", select));
            element.Add(new XElement("V_r_V", vR));
            element.Add(new XElement("V_a_V", vA));
            element.Add(new XElement("frequency_kHz", frequency));
            element.Add(new XElement("LED", ledGreen));
            element.Add(new XElement("LED2", ledRed));
            element.Add(new XElement("int_time_s", time));
            element.Add(new XElement("cycles", cycles));
            element.Add(new XElement("connect", connect));
            element.Add(new XElement("Reference", reference));
            element.Add(new XElement("Description", descriptionColor1));
            element.Add(new XElement("Description_2", descriptionColor2));
            element.Add(new XElement("Reference_2", reference_red));
            element.Add(new XElement("duty_cycle", dutyCycle));
            return element;
        }

        /// <summary>
        /// Same as `GetAssayLoopParametersAsXElement` without the `assay_type` child;
        /// `Loop_parameter` is fixed at "1".
        /// </summary>
        public static XElement GetLoopParametersAsXElement(bool childOnly, bool itemFolded)
        {
            return new XElement("loop_parameters",
                new XElement("Loop_parameter", "1"),
                new XElement("Tasks", "Loop"),
                new XElement("child-only", childOnly),
                new XElement("Comment"),
                new XElement("item_folded", itemFolded));
        }

        /// <summary>
        /// Reuses the `loop_parameters` element name but carries only `Tasks` and `child-only`: no
        /// `Comment` or `item_folded`.
        /// </summary>
        public static XElement GetStopMeasurementParametersAsXElement(bool childOnly)
        {
            return new XElement("loop_parameters",
                new XElement("Tasks", "Stop Measurement"),
                new XElement("child-only", childOnly));
        }

        /// <summary>
        /// Writes the fixed header (tray type and three cleaning flags set to false), then one
        /// `used_tray_vials` child per sample in list order, then the fixed trailer. An empty list
        /// yields no `used_tray_vials` children at all. Each sample's `Container.Position` is
        /// converted by a fresh `Autosampler` configured with the same tray type, so the index
        /// depends on `isWithWellPlate`. `autosamplerOrder` true writes "Regular", false writes
        /// "Inverted".
        /// </summary>
        public static XElement GetAutoSampleParamsAsXElement(bool isWithWellPlate, List<AssaySample> sampleList, bool autosamplerOrder, bool conditionalSample = false)                   
        {
            var element = new XElement("autosampler_parameters");
            element.Add(GetTrayTypeAsXElement(isWithWellPlate),
                    new XElement("Pre-clean", false),
                    new XElement("post-clean", false),
                    new XElement("DI-dip", false));

            // Child order matters to readers of the element, so all vial entries are added after
            // the header and before `vial_number`.
            for (int i = 0; i < sampleList.Count; i++)
            {
                var usedTrayElement = new XElement("used_tray_vials");

                usedTrayElement.Add(new Autosampler { IsWithWellplate = isWithWellPlate }.GetIndexFromPosition(sampleList[i].Container.Position));
                element.Add(usedTrayElement);
            }

            // `vial_number` is always 0 and `item_folded` always false in this overload, unlike
            // the single-key overload below, which takes `itemFolded`.
            element.Add(new XElement("vial_number", 0),
                    new XElement("Tasks", "Autosampler"),
                    new XElement("child-only", false),
                    new XElement("Comment"),
                    new XElement("item_folded", false),
                    new XElement("autosampler_order", autosamplerOrder ? "Regular" : "Inverted"),
                    new XElement("Conditional_sample", conditionalSample));
            return element;
        }

        /// <summary>
        /// Single-position form: exactly one `used_tray_vials` child from `key`, in the same child
        /// order as the list overload, with the fold state supplied by the caller.
        /// </summary>
        public static XElement GetAutoSampleParamsAsXElement(bool isWithWellPlate, string key, bool itemFolded, bool autosamplerOrder, bool conditionalSample = false)
        {
            return new XElement("autosampler_parameters",
                GetTrayTypeAsXElement(isWithWellPlate),
                new XElement("Pre-clean", false),
                new XElement("post-clean", false),
                new XElement("DI-dip", false),
                new XElement("used_tray_vials", new Autosampler { IsWithWellplate = isWithWellPlate }.GetIndexFromPosition(key)),
                new XElement("vial_number", 0),
                new XElement("Tasks", "Autosampler"),
                new XElement("child-only", false),
                new XElement("Comment"),
                new XElement("item_folded", itemFolded),
                new XElement("autosampler_order", autosamplerOrder ? "Regular" : "Inverted"),
                new XElement("Conditional_sample", conditionalSample));
        }

        /// <summary>
        /// Maps the well-plate flag to one of two fixed tray names; both autosampler builders share
        /// it, so both agree on the tray label.
        /// </summary>
        private static XElement GetTrayTypeAsXElement(bool isWithWellPlate)
        {
            if (isWithWellPlate)
            {
                return  new XElement("Tray_type", "wellplate tray");
            }
            return new XElement("Tray_type", "big tray");
        }

        /// <summary>
        /// The one `flowRate` is written to both the pickup and the dispense flow, so the two can't
        /// differ through this method. `child-only` is always true, `goToVol` defaults to false and
        /// `pumpType` to "Syringe", and no `item_folded` child is written.
        /// </summary>
        public static XElement GetFluidicParamsAsXElement(string flowRate, string volume, bool preCleanDeadVol, bool separateWAirBubble, bool speedPumpToArea, string type, string from, string to, bool continuePumping, string position, bool goToVol = false, string pumpType = "Syringe")
        {
            return new XElement("fluidic_parameters",
                new XElement("Autofluidics_pickup_flow_ulmin", flowRate),
                new XElement("Autofluidics_dispense_flow_ulmin", flowRate),
                new XElement("Autofluidics_volume_ul", volume),
                new XElement("Pre-Clean_Dead_Volume", preCleanDeadVol),
                new XElement("Separate_w_air_bubble", separateWAirBubble),
                new XElement("Speed_pump_to_area", speedPumpToArea),
                new XElement("Autofluidics_Flow_Type", type),
                new XElement("Aspirate_from", from),
                new XElement("Dispense_to", to),
                new XElement("Continue_pumping", continuePumping),
                new XElement("Autosampler_position", position),
                new XElement("goto_volume", goToVol),
                new XElement("Tasks", "Fluidic control"),
                new XElement("child-only", true),
                new XElement("Comment"),
                new XElement("Pump_type", pumpType));
        }

        /// <summary>
        /// Temperature values are passed through as strings without checks; `wait` is written as an
        /// XML boolean, the step is always child-only, and `which_peltier` comes last, after the
        /// empty `Comment`.
        /// </summary>
        public static XElement GetTempRampParamsAsXElement(string target, string rate, bool wait, string peltier)
        {
            return new XElement("temp_ramp_parameters",
                new XElement("target_C", target),
                new XElement("rate_Cmin", rate),
                new XElement("wait", wait),
                new XElement("Tasks", "Temperature ramp"),
                new XElement("child-only", true),
                new XElement("Comment"),
                new XElement("which_peltier", peltier));
        }
    }
}
