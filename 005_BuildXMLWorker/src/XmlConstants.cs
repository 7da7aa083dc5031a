/*
 * Holds the fixed names of elements and values used to write and read project, assay and script
 * XML, as compile-time string constants. Writers such as AssayXmlWriter use the lowercase script
 * names "taskflow" and "tree" as element names. Most values equal their field names, and the few
 * exceptions are marked where they are declared. Changing a value changes the name written and the
 * name looked for, so files written under the old value would no longer match.
 */
namespace Build.XMLWorker
{
	/// <summary>
	/// Holds only const fields. C# copies a const value into every assembly that uses it at compile
	/// time, so after a change, each of those assemblies has to be rebuilt to see the new value.
	/// </summary>
	public class XmlConstants
	{
		public const string Analysis = "Analysis";
		public const string Type = "Type";
		public const string Name = "Name";
		public const string Key = "Key";
		public const string SelectedThiol = "SelectedThiol";
		public const string IsTreeMode = "IsTreeMode";
		public const string AllVialParameters = "AllVialParameters";
		public const string ParentAssayName = "ParentAssayName";
		public const string SwitchControlVersion = "SwitchControlVersion";
		public const string TotalTime = "TotalTime";
		public const string TotalTimeSwitchControl = "TotalTimeSwitchControl";
		public const string SelectGreenLedMode = "SelectGreenLedMode";
		public const string SelectRedLedMode = "SelectRedLedMode";
		public const string SelectedAutosamplerView = "SelectedAutosamplerView";
		public const string ShowLigandTooltip = "ShowLigandTooltip";
		public const string SecondaryKinetic = "SecondaryKinetic";
		public const string IsPrimaryKinetic = "IsPrimaryKinetic";
		public const string SecondaryAssay = "SecondaryAssay";
		public const string IsAutoSorting = "IsAutoSorting";
		public const string ManualOldPositionList = "ManualOldPositionList";
		public const string ManualNewPositionList = "ManualNewPositionList";
		public const string ManualOldPosition = "ManualOldPosition";
		public const string ManualNewPosition = "ManualNewPosition";
		public const string ManualVolume = "ManualVolume";
		public const string ManualDeadVolume = "ManualDeadVolume";
		public const string ManualVolumeWithoutDeadVolume = "ManualVolumeWithoutDeadVolume";
		public const string IsPrimaryInteraction = "IsPrimaryInteraction";
		public const string ConcentrationEdit = "ConcentrationEdit";
		public const string SelectedConcentrationLigandEdit = "SelectedConcentrationLigandEdit";
		public const string IsBareDna = "IsBareDna";
		public const string FlowRate = "FlowRate";
		public const string IsPerformAsSizingActive = "IsPerformAsSizingActive";
		public const string IsDynamicMode = "IsDynamicMode";
		/// <summary>
		/// AssaysAsXElement uses this value as the root element of a switch-control script. XML
		/// names are case-sensitive, so "taskflow" and "TaskFlow" would be different elements.
		/// </summary>
		public const string TaskFlow = "taskflow";
		/// <summary>
		/// TreeAsXElement uses this value as the element that holds one script per channel.
		/// </summary>
		public const string Tree = "tree";
		/// <summary>
		/// This value and the ones through TargetC use lowercase, underscore-separated forms,
		/// unlike the field names. Only the value is written, never the field name.
		/// </summary>
		public const string GeneralParameters = "general_parameters";
		public const string ChannelParameters = "channel_parameters";
		public const string ChannelParameter = "channel_parameter";
		public const string TempRampParameters = "temp_ramp_parameters";
		/// <summary>
		/// The value "target_C" differs in form from the field name TargetC.
		/// </summary>
		public const string TargetC = "target_C";
		public const string Project = "Project";
		public const string CreationDate = "CreationDate";
		public const string LastChangeDate = "LastChangeDate";
		public const string ProjectName = "ProjectName";
		public const string SoftwareVersion = "SoftwareVersion";
		public const string Note = "Note";
		/// <summary>
		/// There is one collection name for each assay kind. Channel and regeneration collections
		/// are included, though CreateNewAssayElement writes only eight other kinds.
		/// </summary>
		public const string AssayCollection = "AssayCollection";
		public const string KineticAssayCollection = "KineticAssayCollection";
		public const string ChannelAssayCollection = "ChannelAssayCollection";
		public const string KineticSizingAssayCollection = "KineticSizingAssayCollection";
		public const string SizeAssayCollection = "SizeAssayCollection";
		public const string TitrationAssayCollection = "TitrationAssayCollection";
		public const string TemperatureAssayCollection = "TemperatureAssayCollection";
		public const string PassivationAssayCollection = "PassivationAssayCollection";
		public const string RegenerationAssayCollection = "RegenerationAssayCollection";
		public const string VentAssayCollection = "VentAssayCollection";
		public const string WashAssayCollection = "WashAssayCollection";
		public const string Assay = "Assay";
		public const string Path = "Path";
		public const string RunTime = "RunTime";
		public const string VolumeTotal = "VolumeTotal";
		public const string AosTotal = "AosTotal";
		public const string MassTotal = "MassTotal";
		public const string TimeTotal = "TimeTotal";
		public const string TimeTotalAssociation = "TimeTotalAssociation";
		public const string TimeTotalDissociation = "TimeTotalDissociation";
		/// <summary>
		/// Names with 48 or 96 in them, like IsAutosampler48, Selected96Plate, AutoSampler96 and
		/// VialName96, are separate values from the names without a number, so the two forms are
		/// never read as each other.
		/// </summary>
		public const string IsAutosampler48 = "IsAutosampler48";
		public const string Selected96Plate = "Selected96Plate";
		public const string PumpRateItem = "PumpRateItem";
		/// <summary>
		/// SelectedTab further down has this same value. Any element written or read through either
		/// field is the same one, and they stay equal only if both are changed together.
		/// </summary>
		public const string SelectedMainTab = "SelectedMainTab";
		public const string ColorForOverlay = "ColorForOverlay";
		public const string IsDeleteable = "IsDeleteable";
		public const string VolumeWithoutDeadVolume = "VolumeWithoutDeadVolume";
		public const string IncubationTime = "IncubationTime";
		public const string IsIncubationTimeManualChanged = "IsIncubationTimeManualChanged";
		public const string IsSerialDilution = "IsSerialDilution";
		public const string ConcentrationType = "ConcentrationType";
		public const string SelectedStockUnit = "SelectedStockUnit";
		public const string IsDRX2 = "IsDRX2";
		public const string SelectedExpPower = "SelectedExpPower";
		public const string SelectedFluidicPump = "SelectedFluidicPump";
		public const string InteractionIndex = "InteractionIndex";
		public const string IsDissRateWarning = "IsDissRateWarning";
		public const string AssocExPoValue = "AssocExPoValue";
		public const string DissocExPoValue = "DissocExPoValue";
		public const string StopFlowExPoValue = "StopFlowExPoValue";
		public const string AssocExPoUnit = "AssocExPoUnit";
		public const string DissocExPoUnit = "DissocExPoUnit";
		public const string StopFlowExPoUnit = "StopFlowExPoUnit";
		public const string AssocDissocLocked = "AssocDissocLocked";
		public const string MeltingExPoValue = "MeltingExPoValue";
		public const string MeltingExPoUnit = "MeltingExPoUnit";
		public const string SamplingRate = "SamplingRate";
		public const string CutOffConcentration = "CutOffConcentration";
		/// <summary>
		/// The value "Kde" differs from the field name Kd. Code that matches on the text "Kd" will
		/// not find what this constant writes.
		/// </summary>
		public const string Kd = "Kde";
		/// <summary>
		/// Kon, Koff and their Fixed forms further down keep values equal to their field names,
		/// unlike Kd.
		/// </summary>
		public const string Kon = "Kon";
		public const string Koff = "Koff";
		public const string DissociationVolume = "DissociationVolume";
		public const string HisTagConcentration = "HisTagConcentration";
		public const string StockConcentration = "StockConcentration";
		public const string ConcentrationMgMl = "ConcentrationMgMl";
		public const string DissociationFlow = "DissociationFlow";
		/// <summary>
		/// The value ends in "Proteine", not "Protein", so the written name is "SelectedProteine".
		/// </summary>
		public const string SelectedProtein = "SelectedProteine";
		public const string SelectedTemperature = "SelectedTemperature";
		public const string SelectedPrimaryTemperature = "SelectedPrimaryTemperature";
		public const string SelectedBufferName = "SelectedBufferName";
		public const string SelectedBufferNameCustom = "SelectedBufferNameCustom";
		public const string SelectedBufferNameCustomThiol = "SelectedBufferNameCustomThiol";
		public const string SelectedBufferType = "SelectedBufferType";
		public const string SelectedKit = "SelectedKit";
		public const string SelectedConcentrationLigand = "SelectedConcentrationLigand";
		public const string TemperatureCollection = "TemperatureCollection";
		public const string TemperatureItem = "TemperatureItem";
		public const string SelectedTemperatureFunctionalization = "SelectedTemperatureFunctionalization";
		public const string SelectedPumpRate = "SelectedPumpRate";
		public const string MolecularWeight = "MolecularWeight";
		public const string MolecularWeightLigand = "MolecularWeightLigand";
		public const string MolecularWeightAnalyte = "MolecularWeightAnalyte";
		public const string ConcentrationSpacing = "ConcentrationSpacing";
		public const string AssociationDissociation = "AssociationDissociation";
		public const string ChannelNr = "ChannelNr";
		/// <summary>
		/// Four channel flags, numbered one to four, each with a value equal to its field name.
		/// </summary>
		public const string IsChannel1 = "IsChannel1";
		public const string IsChannel2 = "IsChannel2";
		public const string IsChannel3 = "IsChannel3";
		public const string IsChannel4 = "IsChannel4";
		/// <summary>
		/// Six electrodes, numbered one to six, appear in seven name families: plain, Ref, Diss,
		/// RefDiss, Size, Sizing and RefSizing. That makes forty-two names, each equal to its field
		/// name. Adding an electrode means adding one name to every family that is meant to cover
		/// it.
		/// </summary>
		public const string Electrode1 = "Electrode1";
		public const string Electrode2 = "Electrode2";
		public const string Electrode3 = "Electrode3";
		public const string Electrode4 = "Electrode4";
		public const string Electrode5 = "Electrode5";
		public const string Electrode6 = "Electrode6";
		public const string Electrode1Ref = "Electrode1Ref";
		public const string Electrode2Ref = "Electrode2Ref";
		public const string Electrode3Ref = "Electrode3Ref";
		public const string Electrode4Ref = "Electrode4Ref";
		public const string Electrode5Ref = "Electrode5Ref";
		public const string Electrode6Ref = "Electrode6Ref";
		public const string Electrode1Diss = "Electrode1Diss";
		public const string Electrode2Diss = "Electrode2Diss";
		public const string Electrode3Diss = "Electrode3Diss";
		public const string Electrode4Diss = "Electrode4Diss";
		public const string Electrode5Diss = "Electrode5Diss";
		public const string Electrode6Diss = "Electrode6Diss";
		public const string Electrode1RefDiss = "Electrode1RefDiss";
		public const string Electrode2RefDiss = "Electrode2RefDiss";
		public const string Electrode3RefDiss = "Electrode3RefDiss";
		public const string Electrode4RefDiss = "Electrode4RefDiss";
		public const string Electrode5RefDiss = "Electrode5RefDiss";
		public const string Electrode6RefDiss = "Electrode6RefDiss";
		/// <summary>
		/// Size and Sizing are separate families, so "Electrode1Size" and "Electrode1Sizing" are
		/// two different names.
		/// </summary>
		public const string Electrode1Size = "Electrode1Size";
		public const string Electrode2Size = "Electrode2Size";
		public const string Electrode3Size = "Electrode3Size";
		public const string Electrode4Size = "Electrode4Size";
		public const string Electrode5Size = "Electrode5Size";
		public const string Electrode6Size = "Electrode6Size";
		public const string Electrode1Sizing = "Electrode1Sizing";
		public const string Electrode2Sizing = "Electrode2Sizing";
		public const string Electrode3Sizing = "Electrode3Sizing";
		public const string Electrode4Sizing = "Electrode4Sizing";
		public const string Electrode5Sizing = "Electrode5Sizing";
		public const string Electrode6Sizing = "Electrode6Sizing";
		public const string Electrode1RefSizing = "Electrode1RefSizing";
		public const string Electrode2RefSizing = "Electrode2RefSizing";
		public const string Electrode3RefSizing = "Electrode3RefSizing";
		public const string Electrode4RefSizing = "Electrode4RefSizing";
		public const string Electrode5RefSizing = "Electrode5RefSizing";
		public const string Electrode6RefSizing = "Electrode6RefSizing";
		public const string MinDissociationX = "MinDissociationX";
		public const string MaxAssociationX = "MaxAssociationX";
		/// <summary>
		/// The value "MaxXe" differs from the field name MaxX.
		/// </summary>
		public const string MaxX = "MaxXe";
		/// <summary>
		/// The value "StepXDis" differs from the field name StepX.
		/// </summary>
		public const string StepX = "StepXDis";
		public const string TimeString = "TimeString";
		public const string IsRegenerate = "IsRegenerate";
		public const string IsIndividualDissociations = "IsIndividualDissociations";
		public const string IsSizing = "IsSizing";
		public const string IsEnabledValues = "IsEnabledValues";
		public const string EditTemperature = "EditTemperature";
		/// <summary>
		/// Eleven tab flags, numbered one to eleven, each equal to its field name.
		/// </summary>
		public const string IsTab1Clicked = "IsTab1Clicked";
		public const string IsTab2Clicked = "IsTab2Clicked";
		public const string IsTab3Clicked = "IsTab3Clicked";
		public const string IsTab4Clicked = "IsTab4Clicked";
		public const string IsTab5Clicked = "IsTab5Clicked";
		public const string IsTab6Clicked = "IsTab6Clicked";
		public const string IsTab7Clicked = "IsTab7Clicked";
		public const string IsTab8Clicked = "IsTab8Clicked";
		public const string IsTab9Clicked = "IsTab9Clicked";
		public const string IsTab10Clicked = "IsTab10Clicked";
		public const string IsTab11Clicked = "IsTab11Clicked";
		/// <summary>
		/// The value is "SelectedMainTab", the same as SelectedMainTab above, not "SelectedTab".
		/// </summary>
		public const string SelectedTab = "SelectedMainTab";
		public const string GridHeight = "GridHeight";
		public const string IsAssociationOnly = "IsAssociationOnly";
		public const string KdFixed = "KdFixed";
		public const string KonFixed = "KonFixed";
		public const string KoffFixed = "KoffFixed";
		public const string IsAuto = "IsAuto";
		public const string Clow = "Clow";
		public const string Chigh = "Chigh";
		public const string ConcNumber = "ConcNumber";
		public const string ConcFactor = "ConcFactor";
		/// <summary>
		/// ManVol and ManVolWithoutDeadVol are short forms that sit alongside ManualVolume and
		/// ManualVolumeWithoutDeadVolume. Their values differ, so they name different elements.
		/// </summary>
		public const string ManVolWithoutDeadVol = "ManVolWithoutDeadVol";
		public const string ManVol = "ManVol";
		/// <summary>
		/// DeadVolume is separate from ManualDeadVolume and from VolumeWithoutDeadVolume, so each
		/// of the three is its own name.
		/// </summary>
		public const string DeadVolume = "DeadVolume";
		public const string TimeDissoc = "TimeDissoc";
		public const string TimeAssoc = "TimeAssoc";
		public const string AnalyteSampleName = "AnalyteSampleName";
		public const string LigandSampleName = "LigandSampleName";
		public const string SelectedAnalysisMode = "SelectedAnalysisMode";
		public const string AddExtraBuffer = "AddExtraBuffer";
		public const string AddExtraBufferAssociation = "AddExtraBufferAssociation";
		public const string AddExtraBufferDissociation = "AddExtraBufferDissociation";
		public const string SelectedMeasurement = "SelectedMeasurement";
		public const string IsBufferDissociation = "IsBufferDissociation";
		public const string AutosamplerOrderRegular = "AutosamplerOrderRegular";
		public const string SelectedAssocConcOrder = "SelectedAssocConcOrder";
		public const string IsReference = "IsReference";
		public const string AssociationTime = "AssociationTime";
		public const string SelectedSampleNumber = "SelectedSampleNumber";
		public const string SelectedChip = "SelectedChip";
		/// <summary>
		/// Four numbered ligand weights and, after them, four numbered ligand concentrations, each
		/// separate from the unnumbered MolecularWeightLigand and SelectedConcentrationLigand.
		/// </summary>
		public const string MolecularWeightLigand1 = "MolecularWeightLigand1";
		public const string MolecularWeightLigand2 = "MolecularWeightLigand2";
		public const string MolecularWeightLigand3 = "MolecularWeightLigand3";
		public const string MolecularWeightLigand4 = "MolecularWeightLigand4";
		public const string SelectedConcentrationLigand1 = "SelectedConcentrationLigand1";
		public const string SelectedConcentrationLigand2 = "SelectedConcentrationLigand2";
		public const string SelectedConcentrationLigand3 = "SelectedConcentrationLigand3";
		public const string SelectedConcentrationLigand4 = "SelectedConcentrationLigand4";
		/// <summary>
		/// Size and melting samples each have a collection name paired with an item name:
		/// SizeSamples with SampleInSize, and MeltingSamples with SampleInMelting.
		/// </summary>
		public const string SizeSamples = "SizeSamples";
		public const string SampleInSize = "SampleInSize";
		public const string TemperatureRamp = "TemperatureRamp";
		public const string IsRegeneration = "IsRegeneration";
		public const string EstMeltingPoint = "EstMeltingPoint";
		public const string LowTemperature = "LowTemperature";
		public const string HighTemperature = "HighTemperature";
		public const string SelectedRampSpeed = "SelectedRampSpeed";
		public const string MeltingSamples = "MeltingSamples";
		public const string SampleInMelting = "SampleInMelting";
		public const string SampleNr = "SampleNr";
		/// <summary>
		/// VialParameters pairs with VialParametersItem in the same way. AllVialParameters, near
		/// the top, is another separate name.
		/// </summary>
		public const string VialParameters = "VialParameters";
		public const string VialParametersItem = "VialParametersItem";
		public const string MeltingBuffer = "MeltingBuffer";
		public const string IsPassivationXXL = "IsPassivationXXL";
		public const string WithStatus = "WithStatus";
		public const string IsResetSurface = "IsResetSurface";
		public const string IsPassivateSurface = "IsPassivateSurface";
		public const string IsOnlyNeedle = "IsOnlyNeedle";
		public const string WithChannel = "WithChannel";
		public const string WithRunningBuffer = "WithRunningBuffer";
		public const string SolutionName = "SolutionName";
		public const string AutoSampler = "AutoSampler";
		public const string AutoSampler96 = "AutoSampler96";
		public const string ParametersList = "ParametersList";
		public const string Color = "Color";
		public const string BorderColor = "BorderColor";
		public const string BorderThickness = "BorderThickness";
		public const string Tooltip = "Tooltip";
		public const string AssaysNameList = "AssaysNameList";
		public const string AssayName = "AssayName";
		/// <summary>
		/// From here to the end, the values are plain names equal to their field names. The "Old"
		/// forms, such as VolumeOld, are separate from the names without the suffix.
		/// </summary>
		public const string Sample = "Sample";
		public const string Concentration = "Concentration";
		public const string ConcentrationAnalyte = "ConcentrationAnalyte";
		public const string Volume = "Volume";
		public const string SelectedType = "SelectedType";
		public const string IsUsed = "IsUsed";
		public const string Opacity = "Opacity";
		public const string VolumeOld = "VolumeOld";
		public const string VialName = "VialName";
		public const string VialName96 = "VialName96";
		public const string Aos = "Aos";
		public const string Mass = "Mass";
		public const string Time = "Time";
		/// <summary>
		/// Vial and VialName are different names, so one can't stand in for the other.
		/// </summary>
		public const string Vial = "Vial";
		public const string Inset = "Inset";
		public const string IsSampleNameReadOnly = "IsSampleNameReadOnly";
	}
}
