/*
 * Maps lists of entries to XML elements and back by reflection, so each list defines both how an
 * object is written and how it is read. Write resolves each entry to an owning object and property
 * through GetOwner, converts the value and adds one element per non-null value. Read finds each
 * entry's element by name, converts its text to the property's type through FromXElement and sets
 * it. Because both split entries the same way, an entry added to a list is written and read alike.
 * The formats produced by Write's conversions and parsed by FromXElement must mirror each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.ValueWithUnitData;

namespace Build.XMLWorker
{
    /// <summary>
    /// The properties that the project and assay XML hold, one element each, written and read by
    /// the same lists. An entry is the element name, or "element=property" where the property is
    /// named otherwise; the property may be a path into a part of the assay, e.g.
    /// "Kon=AssayKineticsParameters.OnRate".
    /// </summary>
    internal static class XmlProperties
    {
        /// <summary>
        /// Project entries name project properties directly, so each element's name equals its
        /// property's name.
        /// </summary>
        internal static readonly string[] Project =
        {
            XmlConstants.ProjectName, XmlConstants.CreationDate, XmlConstants.IsAutosampler48, XmlConstants.Selected96Plate,
            XmlConstants.IsDRX2, XmlConstants.SelectedThiol, XmlConstants.SelectGreenLedMode, XmlConstants.SelectRedLedMode,
            XmlConstants.SelectedAutosamplerView, XmlConstants.TotalTime, XmlConstants.TotalTimeSwitchControl
        };

        /// <summary>
        /// The chip and the buffer, which the reader chooses by these from the project's lists.
        /// </summary>
        internal static readonly string[] ProjectChoices =
        {
            XmlConstants.SelectedChip + "=SelectedChip.SelectedChipName", XmlConstants.SelectedBufferName + "=SelectedBuffer.Name",
            XmlConstants.SelectedBufferType + "=SelectedBuffer.Type"
        };

        /// <summary>
        /// Written for every assay. Only the volume without dead volume is stored under an element
        /// name that differs from its property name.
        /// </summary>
        internal static readonly string[] Assay =
        {
            XmlConstants.Name, XmlConstants.Type, XmlConstants.Key, XmlConstants.Path, XmlConstants.RunTime, XmlConstants.IsDeleteable,
            XmlConstants.ChannelNr, XmlConstants.IsChannel1, XmlConstants.IsChannel2, XmlConstants.IsChannel3, XmlConstants.IsChannel4,
            XmlConstants.SelectedMainTab, XmlConstants.TimeTotal, XmlConstants.AosTotal, XmlConstants.MassTotal, XmlConstants.VolumeTotal,
            XmlConstants.TimeTotalAssociation, XmlConstants.TimeTotalDissociation, XmlConstants.DeadVolume, XmlConstants.MolecularWeight,
            XmlConstants.VolumeWithoutDeadVolume + "=VolumeTotalWithoutDeadVolume", XmlConstants.SelectedPumpRate, XmlConstants.SelectedKit,
            XmlConstants.SelectedMeasurement, XmlConstants.SelectedConcentrationLigand, XmlConstants.MolecularWeightLigand,
            XmlConstants.LigandSampleName, XmlConstants.AnalyteSampleName, XmlConstants.Electrode1, XmlConstants.Electrode2,
            XmlConstants.Electrode3, XmlConstants.Electrode4, XmlConstants.Electrode5, XmlConstants.Electrode6
        };

        /// <summary>
        /// The concentration range and rate constants; the dependent third value of each follows
        /// from the two read.
        /// </summary>
        private static readonly string[] Ranges =
        {
            XmlConstants.ConcNumber + "=AssayConcentrationParameters.ConcentrationsCount",
            XmlConstants.Clow + "=AssayConcentrationParameters.ConcentrationLowest",
            XmlConstants.Chigh + "=AssayConcentrationParameters.ConcentrationHighest",
            XmlConstants.Kon + "=AssayKineticsParameters.OnRate", XmlConstants.Koff + "=AssayKineticsParameters.OffRate"
        };

        /// <summary>
        /// Ranges must be declared above this field. Static initializers run in textual order, and
        /// Concat on a still-null Ranges would throw while the class initializes. Concat keeps
        /// Ranges first, so its elements come first when written.
        /// </summary>
        private static readonly string[] Kinetics = Ranges.Concat(new[]
        {
            XmlConstants.SelectedFluidicPump, XmlConstants.FlowRate + "=AssociationFlow", XmlConstants.DissociationFlow,
            XmlConstants.TimeAssoc + "=AssociationFluidicParameters.Time", XmlConstants.TimeDissoc + "=DissociationFluidicParameters.Time",
            XmlConstants.HisTagConcentration, XmlConstants.AddExtraBufferAssociation, XmlConstants.AddExtraBufferDissociation,
            XmlConstants.InteractionIndex, XmlConstants.IsDissRateWarning, XmlConstants.AssocDissocLocked, XmlConstants.AssocExPoValue,
            XmlConstants.DissocExPoValue, XmlConstants.StopFlowExPoValue, XmlConstants.AssocExPoUnit, XmlConstants.DissocExPoUnit,
            XmlConstants.StopFlowExPoUnit, XmlConstants.SelectedAssocConcOrder, XmlConstants.IsPrimaryKinetic,
            XmlConstants.IsPerformAsSizingActive, XmlConstants.IsDynamicMode, XmlConstants.SelectedStockUnit,
            XmlConstants.StockConcentration, XmlConstants.ConcentrationMgMl, XmlConstants.MolecularWeightAnalyte, XmlConstants.CutOffConcentration,
            XmlConstants.SelectedConcentrationLigandEdit + "=SelectedConcentrationLigandEdit.ConcentrationWithUnit",
            XmlConstants.IsBufferDissociation, XmlConstants.IsIndividualDissociations, XmlConstants.IsAuto, XmlConstants.IsRegenerate,
            XmlConstants.TimeString, XmlConstants.MaxX + "=MaxX", XmlConstants.AssociationDissociation,
            XmlConstants.SelectedProtein + "=SelectedProtein", XmlConstants.SelectedTemperature, XmlConstants.SelectedPrimaryTemperature,
            XmlConstants.SelectedTemperatureFunctionalization
        }).ToArray();

        /// <summary>
        /// An entry such as StepX + "=StepX" names the same element and property, so it behaves
        /// exactly as the bare name would.
        /// </summary>
        internal static readonly string[] KineticAssay = Kinetics.Concat(new[]
        {
            XmlConstants.SamplingRate, XmlConstants.StepX + "=StepX"
        }).ToArray();

        /// <summary>
        /// Kinetic sizing takes every kinetics entry plus the sizing settings. StepX appears here
        /// as a bare name, with the same effect as in KineticAssay.
        /// </summary>
        internal static readonly string[] KineticSizingAssay = Kinetics.Concat(new[]
        {
            XmlConstants.StepX, XmlConstants.IsAssociationOnly, XmlConstants.IsSizing, XmlConstants.MaxAssociationX,
            XmlConstants.MinDissociationX, XmlConstants.Electrode1Diss, XmlConstants.Electrode2Diss, XmlConstants.Electrode3Diss,
            XmlConstants.Electrode4Diss, XmlConstants.Electrode5Diss, XmlConstants.Electrode6Diss, XmlConstants.Electrode1Size,
            XmlConstants.Electrode2Size, XmlConstants.Electrode3Size, XmlConstants.Electrode4Size, XmlConstants.Electrode5Size,
            XmlConstants.Electrode6Size, XmlConstants.ConcentrationSpacing, XmlConstants.ManualVolume,
            XmlConstants.ManualVolumeWithoutDeadVolume, XmlConstants.ManualDeadVolume, XmlConstants.IsPrimaryInteraction
        }).ToArray();

        internal static readonly string[] SizeAssay =
        {
            XmlConstants.StopFlowExPoValue, XmlConstants.StopFlowExPoUnit, XmlConstants.SelectedTemperatureFunctionalization,
            XmlConstants.IsSizing, XmlConstants.SelectedTemperature, XmlConstants.SelectedSampleNumber
        };

        /// <summary>
        /// The six Electrode*Sizing entries are distinct from the Electrode*Size entries of the
        /// kinetic sizing and titration lists, so each pair is a separate element.
        /// </summary>
        internal static readonly string[] TemperatureAssay =
        {
            XmlConstants.StopFlowExPoValue, XmlConstants.StopFlowExPoUnit, XmlConstants.MeltingExPoValue, XmlConstants.MeltingExPoUnit,
            XmlConstants.IsPerformAsSizingActive, XmlConstants.IsDynamicMode, XmlConstants.SelectedTemperatureFunctionalization,
            XmlConstants.MeltingBuffer, XmlConstants.IsEnabledValues, XmlConstants.IsSizing, XmlConstants.SelectedSampleNumber,
            XmlConstants.LowTemperature, XmlConstants.HighTemperature, XmlConstants.SelectedRampSpeed, XmlConstants.Electrode1Sizing,
            XmlConstants.Electrode2Sizing, XmlConstants.Electrode3Sizing, XmlConstants.Electrode4Sizing, XmlConstants.Electrode5Sizing,
            XmlConstants.Electrode6Sizing
        };

        /// <summary>
        /// Titration reuses Ranges but none of the other kinetics entries.
        /// </summary>
        internal static readonly string[] TitrationAssay = Ranges.Concat(new[]
        {
            XmlConstants.StopFlowExPoValue, XmlConstants.StopFlowExPoUnit, XmlConstants.SelectedStockUnit,
            XmlConstants.StockConcentration, XmlConstants.ConcentrationMgMl, XmlConstants.IsSizing, XmlConstants.IncubationTime,
            XmlConstants.IsIncubationTimeManualChanged, XmlConstants.IsSerialDilution, XmlConstants.MolecularWeightAnalyte,
            XmlConstants.SelectedConcentrationLigandEdit + "=SelectedConcentrationLigandEdit.ConcentrationWithUnit",
            XmlConstants.AddExtraBuffer, XmlConstants.IsAuto, XmlConstants.StepX + "=StepX", XmlConstants.MaxX + "=MaxX",
            XmlConstants.SelectedProtein + "=SelectedProtein", XmlConstants.SelectedTemperature,
            XmlConstants.SelectedTemperatureFunctionalization, XmlConstants.Electrode1Size, XmlConstants.Electrode2Size,
            XmlConstants.Electrode3Size, XmlConstants.Electrode4Size, XmlConstants.Electrode5Size, XmlConstants.Electrode6Size,
            XmlConstants.ConcentrationSpacing
        }).ToArray();

        internal static readonly string[] PassivationAssay = { XmlConstants.WithStatus, XmlConstants.IsPassivationXXL };

        internal static readonly string[] VentAssay = { XmlConstants.IsPassivateSurface, XmlConstants.IsResetSurface };

        /// <summary>
        /// IsOnlyNeedle is the element name; the property read and written is WithNeedle.
        /// </summary>
        internal static readonly string[] WashAssay =
        {
            XmlConstants.WithRunningBuffer, XmlConstants.WithChannel, XmlConstants.IsOnlyNeedle + "=WithNeedle", XmlConstants.SolutionName
        };

        internal static readonly string[] RegenerationAssay = { XmlConstants.WithStatus };

        /// <summary>
        /// The ligand concentration, which the chip's list raises to its floor.
        /// </summary>
        internal static readonly string[] LigandConcentration =
        {
            XmlConstants.SelectedConcentrationLigand,
            XmlConstants.SelectedConcentrationLigandEdit + "=SelectedConcentrationLigandEdit.ConcentrationWithUnit"
        };

        /// <summary>
        /// The exposure of the phases, which the kinetics, kinetic sizing and titration updates set
        /// to their measurement mode's defaults.
        /// </summary>
        internal static readonly string[] Exposure =
        {
            XmlConstants.AssocExPoValue, XmlConstants.AssocExPoUnit, XmlConstants.DissocExPoValue, XmlConstants.DissocExPoUnit,
            XmlConstants.StopFlowExPoValue, XmlConstants.StopFlowExPoUnit
        };

        /// <summary>
        /// The samples of a sizing or melting assay; the concentration that the page edits and the
        /// script reads is the text with unit of ConcentrationEdit.
        /// </summary>
        internal static readonly string[] SampleSize =
        {
            XmlConstants.SampleNr, XmlConstants.Sample, XmlConstants.Concentration, XmlConstants.ConcentrationType,
            XmlConstants.IsReference, XmlConstants.ShowLigandTooltip, XmlConstants.MolecularWeight + "=MolecularWeightSample",
            XmlConstants.ConcentrationEdit + "=ConcentrationEdit.ConcentrationWithUnit"
        };

        /// <summary>
        /// The vial's assay names are held in the AssaysList property and written under the
        /// AssaysNameList element.
        /// </summary>
        internal static readonly string[] VialParametersItem =
        {
            XmlConstants.ColorForOverlay, XmlConstants.Sample, XmlConstants.SampleNr, XmlConstants.Concentration,
            XmlConstants.ConcentrationAnalyte, XmlConstants.Volume, XmlConstants.VolumeWithoutDeadVolume, XmlConstants.DeadVolume,
            XmlConstants.SelectedType, XmlConstants.IsUsed, XmlConstants.Opacity, XmlConstants.VolumeOld, XmlConstants.VialName,
            XmlConstants.VialName96, XmlConstants.Aos, XmlConstants.Mass, XmlConstants.Time, XmlConstants.Vial, XmlConstants.Inset,
            XmlConstants.IsSampleNameReadOnly, XmlConstants.ShowLigandTooltip, XmlConstants.AssaysNameList + "=AssaysList"
        };

        /// <summary>
        /// A vial of the autosampler trays; its colours are written beside these.
        /// </summary>
        internal static readonly string[] VialData = { XmlConstants.BorderThickness, XmlConstants.Tooltip };

        /// <summary>
        /// A null value writes no element, and a missing element leaves the property as it is.
        /// </summary>
        internal static XElement Write(string elementName, object source, IEnumerable<string> names)
        {
            // Int arrays become comma-separated text, TemperatureData becomes its Temperature, a
            // string set becomes one AssayName child per item, and enums become their names. Other
            // values are left to XElement, which formats numbers, booleans and dates in the XML
            // schema forms that FromXElement parses. For example, new[] {3, 7} is written as
            // "3,7".
            var element = new XElement(elementName);
            foreach (string entry in names)
            {
                object owner = GetOwner(source, entry, out PropertyInfo property);
                // A null owner anywhere on the path yields no value, so the entry writes nothing
                // instead of failing.
                object value = owner == null ? null : property.GetValue(owner);
                // The checks run in this order and the first match wins; a null value matches none
                // of them.
                if (value is int[])
                {
                    value = string.Join(",", (int[])value);
                }
                else if (value is TemperatureData)
                {
                    value = ((TemperatureData)value).Temperature;
                }
                else if (value is HashSet<string>)
                {
                    value = ((HashSet<string>)value).Select(x => new XElement(XmlConstants.AssayName, x)).ToList();
                }
                else if (value is Enum)
                {
                    value = value.ToString();
                }
                if (value != null)
                {
                    // The element takes the part before '=', so for
                    // "Kon=AssayKineticsParameters.OnRate" the element is Kon, whatever the
                    // property is called.
                    element.Add(new XElement(entry.Split('=')[0], value));
                }
            }
            return element;
        }

        internal static void Read(XElement element, object target, IEnumerable<string> names)
        {
            foreach (string entry in names)
            {
                // Element looks only at direct children and takes the first one with that name. A
                // null owner on the path also skips the entry.
                XElement child = element.Element(entry.Split('=')[0]);
                object owner = GetOwner(target, entry, out PropertyInfo property);
                if (child != null && owner != null)
                {
                    // Conversion failures are not caught. Text that does not parse, or a property
                    // type FromXElement does not handle, throws out of Read, and properties set
                    // earlier in the loop stay changed.
                    property.SetValue(owner, FromXElement(child, property.PropertyType));
                }
            }
        }

        /// <summary>
        /// The object that holds the last property of the entry's path, or null where a part of the
        /// path is null.
        /// </summary>
        private static object GetOwner(object source, string entry, out PropertyInfo property)
        {
            // For "Kon=AssayKineticsParameters.OnRate" the path is AssayKineticsParameters,
            // OnRate. For a bare name such as "Name" the path is just Name, the loop never runs,
            // and the owner is the source itself.
            string[] path = entry.Split('=').Last().Split('.');
            object owner = source;
            // With ProjectChoices, "SelectedChip=SelectedChip.SelectedChipName" writes the name of
            // the project's SelectedChip under the element SelectedChip. On Read, it sets
            // SelectedChipName on whatever chip object SelectedChip holds at that moment.
            for (int i = 0; i < path.Length - 1 && owner != null; i++)
            {
                // Each step reads a public instance property of the current object by name. A name
                // that does not exist yields a null PropertyInfo and a NullReferenceException
                // here. A null intermediate value ends the loop and makes the owner null.
                owner = owner.GetType().GetProperty(path[i]).GetValue(owner);
            }
            // property stays null when the owner is null; callers check the owner before they use
            // it.
            property = owner?.GetType().GetProperty(path.Last());
            return owner;
        }

        private static object FromXElement(XElement element, Type type)
        {
            // element.Value concatenates all descendant text, so an empty element reads as "" and
            // a string property gets the empty string.
            string text = element.Value;
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(bool))
            {
                // XmlConvert reads the XML schema forms, such as "true" or "1" for bool and "1.5"
                // for double with '.' regardless of culture. It throws FormatException on anything
                // else.
                return XmlConvert.ToBoolean(text);
            }
            if (type == typeof(int))
            {
                return XmlConvert.ToInt32(text);
            }
            if (type == typeof(double))
            {
                return XmlConvert.ToDouble(text);
            }
            if (type == typeof(DateTime))
            {
                // RoundtripKind keeps the DateTime kind (local, UTC or unspecified) that the
                // written text encodes.
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (type.IsEnum)
            {
                // Enum.Parse matches the member name that Write stored; an unknown name throws.
                return Enum.Parse(type, text);
            }
            if (type == typeof(int[]))
            {
                // An empty array is written as empty text, which Split would turn into one empty
                // item that int.Parse rejects, hence the length check. "3,7" reads back as {3, 7}.
                return text.Length == 0 ? new int[0] : text.Split(',').Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            }
            if (type == typeof(TemperatureData))
            {
                return new TemperatureData { Temperature = XmlConvert.ToDouble(text) };
            }
            if (type == typeof(HashSet<string>))
            {
                // All child elements are read whatever their name, and duplicates collapse into
                // one entry in the set.
                return new HashSet<string>(element.Elements().Select(x => x.Value));
            }
            // Only the types above round-trip. Any other property type, including nullable ones,
            // stops Read with this exception.
            throw new NotSupportedException(type.Name);
        }
    }
}
