/*
 * Builds the XML run script and the time and sample totals for a kinetics assay block, with
 * optional sizing, stopped-flow, sandwich-capture and dissociation steps. CreateScriptInstances
 * must run first, because it creates the private sub-blocks that both CreateScript and
 * SetSampleConsumptionValues set up from the public fields and then call. CreateScript nests the
 * sub-block scripts under an autosampler element and picks one of two layouts, depending on
 * whether SelectedKit is "Capture: His-tag". SetSampleConsumptionValues repeats the same setup,
 * then adds up each sub-block's TimeConsumption, scaled by the size of the sample list it runs
 * over, and gathers the sub-blocks' samples.
 */
namespace Build.Common.PropertyClasses.Project.ScriptClasses.Assays {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using Build.Common.DataAccessLayer;
    using Build.Common.PropertyClasses.Project.AnalyteClasses;
    using Build.Common.PropertyClasses.Project.SampleClasses;
    using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
    using Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks;
    using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
    using FirstFloor.ModernUI.Presentation;
    using T_S.WPF.CustomControls.Converter;

    /// <summary>
    /// Marked [Serializable], so every field is part of the serialized state, including the private
    /// sub-block instances. The sub-block types must therefore be serializable as well.
    /// </summary>
    [Serializable]
    public class CopyOfKineticSizing : SwitchBuildScriptBlock {
        /// <summary>
        /// The private sub-blocks below are null until CreateScriptInstances runs. Calling
        /// CreateScript or SetSampleConsumptionValues before that dereferences them and fails.
        /// </summary>
        private PumpTempDefault pumpTempDefault;
        /// <summary>
        /// functionalization is used only when WithSizing is set. functionalization2 is the ligand
        /// functionalization that every layout emits.
        /// </summary>
        private Functionalization functionalization;
        private Functionalization functionalization2;
        /// <summary>
        /// stoppedFlow belongs to the sizing stage. stoppedFlow1 follows the ligand
        /// functionalization (and, for the His-tag kit, the His-tag capture as well). stoppedFlow2
        /// follows the association and each sandwich capture.
        /// </summary>
        private StoppedFlow stoppedFlow;
        private StoppedFlow stoppedFlow1;
        private StoppedFlow stoppedFlow2;
        private Association association;
        /// <summary>
        /// Holds one Association per SandwichSampleList entry, created in CreateScriptInstances and
        /// accessed by index afterwards. SandwichSampleList must therefore not grow after instances
        /// are created, or association2[i] goes out of range.
        /// </summary>
        private List<Association> association2;
        /// <summary>
        /// Used only in the "Capture: His-tag" layout, where it runs between the ligand
        /// functionalization and the main association.
        /// </summary>
        private AssociationHisTag associationHisTag;
        private Dissociation dissociation;
        public string UseControlAs;
        public string UseTargetAs;
        /// <summary>
        /// Searched by name and Type.Id. If no entry matches, a copy of a GlobalParameters template
        /// sample is used instead, so null or no match is allowed here.
        /// </summary>
        public List<AssaySample> LigandSamples;
        /// <summary>
        /// SampleList drives the outer autosampler element and its name. The His-tag layout also
        /// picks its single functionalization sample from it.
        /// </summary>
        public List<AssaySample> SampleList;
        public List<AssaySample> AssociationList;
        public List<AssaySample> DissociationList;
        /// <summary>
        /// FuncSampleList sets the repeat count for the functionalization, the sandwich captures
        /// and the His-tag capture in the time totals. Every layout calls First() on it, so it must
        /// be non-empty.
        /// </summary>
        public List<AssaySample> FuncSampleList;
        /// <summary>
        /// Each entry becomes its own capture Association with a one-sample list. Sandwich captures
        /// are emitted only when SelectedKit is not "Conjugate Hybridization".
        /// </summary>
        public List<AssaySample> SandwichSampleList;
        public AssaySample HisTaggedProtein;
        public TrmParameters TrmParametersForAssociation;
        public TrmParameters TrmParametersForDissociation;
        public TrmParameters TrmParametersForFunctionalization;
        /// <summary>
        /// Assigned to functionalization when WithSizing is set. TrmStatusParametersForSizing goes
        /// to the sizing stopped-flow step.
        /// </summary>
        public TrmParameters TrmParametersForSizing;
        /// <summary>
        /// Shared by stoppedFlow1 and stoppedFlow2. Only their calibration flag differs:
        /// WithCalibrationForLigand for the first and WithCalibrationForAnalyte for the second.
        /// </summary>
        public TrmParameters TrmStatusParametersForAnalyte;
        public VrmParameters VrmStatusParametersForAnalyte;
        public TrmParameters TrmStatusParametersForSizing;
        public VrmParameters VrmStatusParametersForSizing;
        public bool WithCalibrationForAnalyte;
        public bool WithCalibrationForLigand;
        public bool WithCalibrationForSizing;
        /// <summary>
        /// Turns on the extra sizing functionalization and stopped-flow stage. It also renames both
        /// other stopped-flow steps to "Sizing" with analysis type "Size", instead of "Stopped
        /// Flow" and "Other".
        /// </summary>
        public bool WithSizing;
        public bool WithStoppedFlow;
        public bool WithDissociation;
        /// <summary>
        /// Temperature applies to the main association, the stopped-flow steps and dissociation.
        /// PrimaryTemperature applies to the His-tag capture and the sandwich captures.
        /// FuncTemperature applies to functionalization2.
        /// </summary>
        public int Temperature;
        public Chip SelectedChip;
        /// <summary>
        /// Used for the functionalization time unless the kit name contains "capture" but not
        /// "custom". In that case CaptureConcentration is used instead.
        /// </summary>
        public double SelectedConcentrationLigand;
        /// <summary>
        /// The main association uses AssociationSecondaryFlow and AssociationSecondaryVolume unless
        /// SelectedKit is exactly "Conjugate Hybridization". The sandwich captures always use
        /// AssociationFlow and AssociationVolume.
        /// </summary>
        public int AssociationFlow;
        public int AssociationSecondaryFlow;
        public int DissociationFlow;
        public int AssociationVolume;
        public int AssociationSecondaryVolume;
        public int DissociationVolume;
        /// <summary>
        /// Compared against exact strings ("Capture: His-tag", "Conjugate Hybridization") for
        /// layout choices, and checked case-insensitively for "capture" and "custom" when picking a
        /// concentration. It must be non-null whenever functionalization2 stops by time.
        /// </summary>
        public string SelectedKit;
        public string Name;
        public string Type;
        public TrmParameters TrmParametersForRegenerationNta;
        /// <summary>
        /// Flow and volume for the His-tag capture step only.
        /// </summary>
        public int AssociationFlowNta;
        public int AssociationVolumeNta;
        /// <summary>
        /// Passed with FuncSampleList to GlobalParameters.FuncElc to build the functionalization's
        /// calibration sample list.
        /// </summary>
        public string Mode;
        public bool WithPeristalticPump;
        /// <summary>
        /// In the His-tag layout, true selects the SampleList entry with the highest main-sample
        /// concentration and false selects the lowest.
        /// </summary>
        public bool IsDilutionFactor1;
        public BufferClass RunningBuffer;
        public double CaptureConcentration;
        /// <summary>
        /// Only the exact value "Ascending" turns on the ordering flag passed to every
        /// GetAutoSampleParamsAsXElement call. Any other value, including null, turns it off.
        /// </summary>
        public string ConcOrder;
        public double FuncTemperature;
        public int PrimaryTemperature;
        /// <summary>
        /// Both the lookup key for the ligand sample (Type.Id 3) and the name written onto
        /// whichever sample functionalization2 ends up with.
        /// </summary>
        public string LigandName;
        public List<AssaySample> HelperSamplesList;

        /// <summary>
        /// Stopped-flow and dissociation are on by default. All other flags start false and numeric
        /// fields start at zero.
        /// </summary>
        public CopyOfKineticSizing() {
            this.WithDissociation = true;
            this.WithStoppedFlow = true;
            this.UseControlAs = "Ref";
            this.UseTargetAs = "0";
        }

        public override XElement CreateScript() {
            // The root element takes its node name from ScriptMethods.GetNextSequentialNodeName
            // and its "name" attribute from Name. The pump/temperature default script is always
            // its first child.
            XElement result = new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", this.Name), ScriptMethods.GetAssayLoopParametersAsXElement(false, true, this.Type));
            result.Add(this.pumpTempDefault.CreateScript());
            
            // The sizing stage is added directly under the root, before the autosampler element.
            // It therefore runs ahead of every per-sample loop.
            if (this.WithSizing) {
                if (this.LigandSamples != null) {
                    // Uses the first LigandSamples entry named after the selected chip's
                    // DefaultcNL with Type.Id 4; otherwise it falls back to a fresh template copy.
                    // Either way, the name is then overwritten with DefaultcNL.
                    this.functionalization.Sample = this.LigandSamples.Any(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4) ? this.LigandSamples.First(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4) : GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
                } else {
                    this.functionalization.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
                }

                this.functionalization.Sample.Name = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;
                this.functionalization.TrmMeasParameters = this.TrmParametersForSizing;
                // The stopping value comes from the template sample's main concentration scaled by
                // 1e9, not from the chosen sample. For example, a template concentration of 1e-7
                // passes 100 to GetFuntionalizationTime.
                this.functionalization.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(this.SelectedChip, Convert.ToDouble(GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna).Sample[GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna).MainSampleIndex].Concentration) * 1e9, this.SelectedKit);
                // The ligand setup and the CreateScript call come after all property assignments,
                // so the emitted XML reflects the values set just above.
                GlobalParameters.SetLigandsInTrm(this.functionalization.TrmMeasParameters);
                result.Add(this.functionalization.CreateScript());
                this.stoppedFlow.WithCalibration = this.WithCalibrationForSizing;
                this.stoppedFlow.TrmMeasParameters = this.TrmStatusParametersForSizing;
                this.stoppedFlow.RunningBuffer = this.RunningBuffer;
                GlobalParameters.SetLigandsInTrm(this.stoppedFlow.TrmMeasParameters);
                result.Add(this.stoppedFlow.CreateScript());
            }

            // This block sets up all remaining sub-blocks before either layout runs.
            // SetSampleConsumptionValues repeats it line for line, so a change here needs the same
            // change there.
            this.functionalization2.FuncTemperature = this.FuncTemperature;
            this.functionalization2.TrmMeasParameters = this.TrmParametersForFunctionalization;
            if (this.LigandSamples != null && this.LigandSamples.Any(x => x.Name == this.LigandName && x.Type.Id == 3)) {
                this.functionalization2.Sample = this.LigandSamples.First(x => x.Name == this.LigandName && x.Type.Id == 3);
            } else {
                this.functionalization2.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna);
            }

            this.functionalization2.Sample.Name = this.LigandName;
            this.functionalization2.SampleElCalibrationList = GlobalParameters.FuncElc(this.FuncSampleList, this.Mode);
            // Only the stopping mode "Time" gets a computed duration; any other mode gets a fixed
            // stopping value of 3. For example, SelectedKit "Capture: His-tag" contains "capture"
            // and not "custom", so CaptureConcentration is used.
            if (this.functionalization2.TrmMeasParameters.StoppingMode == "Time") {
                this.functionalization2.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(this.SelectedChip, this.SelectedKit.ToLower().Contains("capture") && !this.SelectedKit.ToLower().Contains("custom") ? this.CaptureConcentration : this.SelectedConcentrationLigand, this.SelectedKit);
            } else {
                this.functionalization2.TrmMeasParameters.StoppingValue = 3;
            }

            this.stoppedFlow1.AnalysisName = this.WithSizing ? "Sizing" : "Stopped Flow";
            this.stoppedFlow1.AnalysisType = this.WithSizing ? "Size" : "Other";
            this.stoppedFlow1.WithCalibration = this.WithCalibrationForLigand;
            this.stoppedFlow1.Temperature = this.Temperature;
            this.stoppedFlow1.TrmMeasParameters = this.TrmStatusParametersForAnalyte;
            this.stoppedFlow1.RunningBuffer = this.RunningBuffer;

            this.associationHisTag.HelperSamplesList = this.HelperSamplesList;
            this.associationHisTag.Sample = this.HisTaggedProtein;
            this.associationHisTag.Temperature = this.PrimaryTemperature;
            this.associationHisTag.TrmMeasParameters = this.TrmParametersForAssociation;
            this.associationHisTag.Flow = this.AssociationFlowNta;
            this.associationHisTag.Volume = this.AssociationVolumeNta;
            this.associationHisTag.TrmParametersForRegenerationNta = this.TrmParametersForRegenerationNta;
            this.association.SamplesList = this.AssociationList;
            this.association.Temperature = this.Temperature;
            this.association.TrmMeasParameters = this.TrmParametersForAssociation;
            // Exact comparison: any kit other than "Conjugate Hybridization", including null or
            // different casing, selects the secondary flow and volume.
            this.association.Flow = this.SelectedKit != "Conjugate Hybridization" ? this.AssociationSecondaryFlow : this.AssociationFlow;
            this.association.Volume = this.SelectedKit != "Conjugate Hybridization" ? this.AssociationSecondaryVolume : this.AssociationVolume;

            this.stoppedFlow2.AnalysisName = this.WithSizing ? "Sizing" : "Stopped Flow";
            this.stoppedFlow2.AnalysisType = this.WithSizing ? "Size" : "Other";
            this.stoppedFlow2.WithCalibration = this.WithCalibrationForAnalyte;
            this.stoppedFlow2.Temperature = this.Temperature;
            this.stoppedFlow2.TrmMeasParameters = this.TrmStatusParametersForAnalyte;
            this.stoppedFlow2.RunningBuffer = this.RunningBuffer;

            this.dissociation.Temperature = this.Temperature;
            this.dissociation.TrmMeasParameters = this.TrmParametersForDissociation;
            this.dissociation.Flow = this.DissociationFlow;
            this.dissociation.Volume = this.DissociationVolume;
            this.dissociation.WithPeristalticPump = this.WithPeristalticPump;

            // For the His-tag kit, the per-sample loop has four stages: ligand functionalization
            // on one sample, His-tag capture over FuncSampleList, association over
            // AssociationList, and optional dissociation over DissociationList.
            if (this.SelectedKit == "Capture: His-tag") {
                GlobalParameters.SetLigandsInTrm(this.functionalization2.TrmMeasParameters);
                if (this.WithStoppedFlow) {
                    GlobalParameters.SetLigandsInTrm(this.stoppedFlow1.TrmMeasParameters);
                }

                GlobalParameters.SetLigandsInTrm(this.associationHisTag.TrmMeasParameters);
                if (this.WithStoppedFlow) {
                    GlobalParameters.SetLigandsInTrm(this.stoppedFlow1.TrmMeasParameters);
                }

                GlobalParameters.SetLigandsInTrm(this.association.TrmMeasParameters);
                if (this.WithStoppedFlow) {
                    GlobalParameters.SetLigandsInTrm(this.stoppedFlow2.TrmMeasParameters);
                }

                if (this.WithDissociation) {
                    GlobalParameters.SetLigandsInTrm(this.dissociation.TrmMeasParameters);
                }

                // C# evaluates arguments left to right, so the outer node name is requested before
                // its children's names and before their CreateScript calls run. The null
                // placeholders for disabled steps are ignored by XElement.
                result.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Autosampler " + ScriptMethods.GetAutoSamplerNameMultiSamples(this.SampleList)),
                        ScriptMethods.GetAutoSampleParamsAsXElement(this.SampleList.First().Container.Autosampler.IsWithWellplate, this.SampleList, this.ConcOrder == "Ascending", false),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", string.Empty),
                            ScriptMethods.GetAutoSampleParamsAsXElement(this.SampleList.First().Container.Autosampler.IsWithWellplate, new List<AssaySample> { this.IsDilutionFactor1 ? this.SampleList.Where(x => x.Sample.Any()).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).ToList().Last() : this.SampleList.Where(x => x.Sample.Any()).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).ToList().First() }, this.ConcOrder == "Ascending", true),
                            this.functionalization2.CreateScript(), 
                            this.WithStoppedFlow ? this.stoppedFlow1.CreateScript() : null),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", string.Empty),
                            ScriptMethods.GetAutoSampleParamsAsXElement(this.FuncSampleList.First().Container.Autosampler.IsWithWellplate, this.FuncSampleList, this.ConcOrder == "Ascending", true),
                            this.associationHisTag.CreateScript(),
                            this.WithStoppedFlow ? this.stoppedFlow1.CreateScript() : null),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", string.Empty),
                            ScriptMethods.GetAutoSampleParamsAsXElement(this.AssociationList.First().Container.Autosampler.IsWithWellplate, this.AssociationList, this.ConcOrder == "Ascending", true),
                            this.association.CreateScript(),
                            this.WithStoppedFlow ? this.stoppedFlow2.CreateScript() : null),
                        this.WithDissociation ? new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", string.Empty),
                            ScriptMethods.GetAutoSampleParamsAsXElement(this.DissociationList.First().Container.Autosampler.IsWithWellplate, this.DissociationList, this.ConcOrder == "Ascending", true),
                            this.dissociation.CreateScript()) : null));
            } else {
                // In the non-His-tag layout, functionalization, any sandwich captures and their
                // stopped-flow steps share the FuncSampleList loop. Association and dissociation
                // get their own loops.
                GlobalParameters.SetLigandsInTrm(this.functionalization2.TrmMeasParameters);
                if (this.WithStoppedFlow) {
                    GlobalParameters.SetLigandsInTrm(this.stoppedFlow1.TrmMeasParameters);
                }

                GlobalParameters.SetLigandsInTrm(this.association.TrmMeasParameters);
                if (this.WithStoppedFlow) {
                    GlobalParameters.SetLigandsInTrm(this.stoppedFlow2.TrmMeasParameters);
                }

                if (this.WithDissociation) {
                    GlobalParameters.SetLigandsInTrm(this.dissociation.TrmMeasParameters);
                }

                // Here the dissociation element also needs DissociationList to be non-empty, so an
                // empty list just drops it. The His-tag layout instead calls First() on
                // DissociationList whenever WithDissociation is set.
                result.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", "Autosampler " + ScriptMethods.GetAutoSamplerNameMultiSamples(this.SampleList)),
                        ScriptMethods.GetAutoSampleParamsAsXElement(this.SampleList.First().Container.Autosampler.IsWithWellplate, this.SampleList, this.ConcOrder == "Ascending", false),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", string.Empty),
                            ScriptMethods.GetAutoSampleParamsAsXElement(this.FuncSampleList.First().Container.Autosampler.IsWithWellplate, this.FuncSampleList, this.ConcOrder == "Ascending", true),
                            this.functionalization2.CreateScript(),
                            this.WithStoppedFlow ? this.stoppedFlow1.CreateScript() : null,
                            this.SelectedKit != "Conjugate Hybridization" ? this.CreateSandwichScript(this.stoppedFlow2) : null),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", string.Empty),
                            ScriptMethods.GetAutoSampleParamsAsXElement(this.AssociationList.First().Container.Autosampler.IsWithWellplate, this.AssociationList, this.ConcOrder == "Ascending", true),
                            this.association.CreateScript(),
                            this.WithStoppedFlow ? this.stoppedFlow2.CreateScript() : null),
                            this.WithDissociation && this.DissociationList.Any() ? new XElement(ScriptMethods.GetNextSequentialNodeName(), new XAttribute("name", string.Empty),
                            ScriptMethods.GetAutoSampleParamsAsXElement(this.DissociationList.First().Container.Autosampler.IsWithWellplate, this.DissociationList, this.ConcOrder == "Ascending", true),
                            this.dissociation.CreateScript()) : null));
            }

            // The caller receives the whole tree; nothing in this class keeps a reference to it.
            return result;
        }

        /// <summary>
        /// For each sandwich sample, sets up association2[i] with just that sample,
        /// PrimaryTemperature and the primary flow and volume, then adds its script followed by a
        /// script from the given stopped-flow block. For example, two sandwich samples give four
        /// entries.
        /// </summary>
        public List<XElement> CreateSandwichScript(StoppedFlow mystoppedFlow2) {
            List<XElement> result = new List<XElement>();
            for (int i = 0; i < this.SandwichSampleList.Count; i++) {
                AssaySample myAssaySample = this.SandwichSampleList[i];
                this.association2[i].SamplesList = new List<AssaySample> { myAssaySample };
                this.association2[i].Temperature = this.PrimaryTemperature;
                this.association2[i].TrmMeasParameters = this.TrmParametersForAssociation;
                this.association2[i].Flow = this.AssociationFlow;
                this.association2[i].Volume = this.AssociationVolume;
                GlobalParameters.SetLigandsInTrm(this.association2[i].TrmMeasParameters);
                result.Add(this.association2[i].CreateScript());
                // When stopped flow is off, a null entry is added. Passing the list as XElement
                // content skips such nulls, so only the capture scripts remain.
                result.Add(this.WithStoppedFlow ? mystoppedFlow2.CreateScript() : null);
            }

            return result;
        }

        /// <summary>
        /// Must run before CreateScript and SetSampleConsumptionValues, and again whenever
        /// SandwichSampleList changes length. Each call replaces all sub-blocks, dropping any state
        /// they held.
        /// </summary>
        public override void CreateScriptInstances() {
            this.pumpTempDefault = new PumpTempDefault();
            // The sizing functionalization is fixed at 25 degrees here. functionalization2 gets
            // its temperature later from FuncTemperature.
            this.functionalization = new Functionalization() { FuncTemperature = 25, WithLedCalibration = true, AnalysisName = "Functionalization", AnalysisType = "Overlay", IsIndependent = true };
            this.functionalization2 = new Functionalization() { WithLedCalibration = true, AnalysisName = "Functionalization", AnalysisType = "Overlay", IsIndependent = true };
            this.stoppedFlow = new StoppedFlow() { Temperature = 25, AnalysisName = "Sizing", AnalysisType = "Size" };
            this.stoppedFlow1 = new StoppedFlow();
            this.associationHisTag = new AssociationHisTag();
            this.association = new Association() { AnalysisName = "Association", AnalysisType = "Kinetics", IsIndependent = false };
            this.stoppedFlow2 = new StoppedFlow();
            this.dissociation = new Dissociation() { AnalysisName = "Dissociation", AnalysisType = "Kinetics" };
            
            this.association2 = new List<Association>();
            // Reads SandwichSampleList.Count, so the list must be non-null when instances are
            // created.
            for (int i = 0; i < this.SandwichSampleList.Count; i++) {
                this.association2.Add(new Association() { AnalysisName = "Capture", AnalysisType = "Kinetics", CanChangeLigand = true, IsIndependent = true });
            }
        }

        /// <summary>
        /// Repeats the setup from CreateScript, so the totals can be computed without generating
        /// XML. It then rebuilds TimeConsumption from zero. this.Samples is only appended to in
        /// this method.
        /// </summary>
        public override void SetSampleConsumptionValues() {
            this.functionalization2.FuncTemperature = this.FuncTemperature;
            this.functionalization2.TrmMeasParameters = this.TrmParametersForFunctionalization;
            if (this.LigandSamples != null && this.LigandSamples.Any(x => x.Name == this.LigandName && x.Type.Id == 3)) {
                this.functionalization2.Sample = this.LigandSamples.First(x => x.Name == this.LigandName && x.Type.Id == 3);
            } else {
                this.functionalization2.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna);
            }

            this.functionalization2.Sample.Name = this.LigandName;
            this.functionalization2.SampleElCalibrationList = GlobalParameters.FuncElc(this.FuncSampleList, this.Mode);
            if (this.functionalization2.TrmMeasParameters.StoppingMode == "Time") {
                this.functionalization2.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(this.SelectedChip, this.SelectedKit.ToLower().Contains("capture") && !this.SelectedKit.ToLower().Contains("custom") ? this.CaptureConcentration : this.SelectedConcentrationLigand, this.SelectedKit);
            } else {
                this.functionalization2.TrmMeasParameters.StoppingValue = 3;
            }

            this.stoppedFlow1.AnalysisName = this.WithSizing ? "Sizing" : "Stopped Flow";
            this.stoppedFlow1.AnalysisType = this.WithSizing ? "Size" : "Other";
            this.stoppedFlow1.WithCalibration = this.WithCalibrationForLigand;
            this.stoppedFlow1.Temperature = this.Temperature;
            this.stoppedFlow1.TrmMeasParameters = this.TrmStatusParametersForAnalyte;
            this.stoppedFlow1.RunningBuffer = this.RunningBuffer;

            this.associationHisTag.HelperSamplesList = this.HelperSamplesList;
            this.associationHisTag.Sample = this.HisTaggedProtein;
            this.associationHisTag.Temperature = this.PrimaryTemperature;
            this.associationHisTag.TrmMeasParameters = this.TrmParametersForAssociation;
            this.associationHisTag.Flow = this.AssociationFlowNta;
            this.associationHisTag.Volume = this.AssociationVolumeNta;
            this.associationHisTag.TrmParametersForRegenerationNta = this.TrmParametersForRegenerationNta;
            this.association.SamplesList = this.AssociationList;
            this.association.Temperature = this.Temperature;
            this.association.TrmMeasParameters = this.TrmParametersForAssociation;
            this.association.Flow = this.SelectedKit != "Conjugate Hybridization" ? this.AssociationSecondaryFlow : this.AssociationFlow;
            this.association.Volume = this.SelectedKit != "Conjugate Hybridization" ? this.AssociationSecondaryVolume : this.AssociationVolume;

            this.stoppedFlow2.AnalysisName = this.WithSizing ? "Sizing" : "Stopped Flow";
            this.stoppedFlow2.AnalysisType = this.WithSizing ? "Size" : "Other";
            this.stoppedFlow2.WithCalibration = this.WithCalibrationForAnalyte;
            this.stoppedFlow2.Temperature = this.Temperature;
            this.stoppedFlow2.TrmMeasParameters = this.TrmStatusParametersForAnalyte;
            this.stoppedFlow2.RunningBuffer = this.RunningBuffer;

            this.dissociation.Temperature = this.Temperature;
            this.dissociation.TrmMeasParameters = this.TrmParametersForDissociation;
            this.dissociation.Flow = this.DissociationFlow;
            this.dissociation.Volume = this.DissociationVolume;
            this.dissociation.WithPeristalticPump = this.WithPeristalticPump;

            this.TimeConsumption = 0;

            // Each sub-block's own Samples list is cleared before it recalculates. Without this,
            // its samples would pile up across repeated calls and be added to this.Samples more
            // than once.
            this.pumpTempDefault.Samples.Clear();
            this.pumpTempDefault.SetSampleConsumptionValues();
            this.TimeConsumption += this.pumpTempDefault.TimeConsumption;
            this.Samples.AddRange(this.pumpTempDefault.Samples);
            
            if (this.WithSizing) {
                this.functionalization.Samples.Clear();
                this.functionalization.TrmMeasParameters = this.TrmParametersForSizing;

                if (this.LigandSamples != null) {
                    this.functionalization.Sample = this.LigandSamples.Any(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4) ? this.LigandSamples.First(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4) : GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
                } else {
                    this.functionalization.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
                }

                this.functionalization.Sample.Name = GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;
                this.functionalization.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(this.SelectedChip, GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna).Sample[GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna).MainSampleIndex].Concentration * 1e9, this.SelectedKit);
                this.functionalization.SetSampleConsumptionValues();
                this.stoppedFlow.Samples.Clear();
                this.stoppedFlow.WithCalibration = this.WithCalibrationForSizing;
                this.stoppedFlow.TrmMeasParameters = this.TrmStatusParametersForSizing;
                this.stoppedFlow.RunningBuffer = this.RunningBuffer;
                this.stoppedFlow.SetSampleConsumptionValues();
                this.TimeConsumption += this.functionalization.TimeConsumption + this.stoppedFlow.TimeConsumption;
                this.Samples.AddRange(this.functionalization.Samples);
                this.Samples.AddRange(this.stoppedFlow.Samples);
            }

            // Outside the His-tag layout, functionalization and its stopped-flow step repeat once
            // per FuncSampleList entry. For example, with 3 entries and a functionalization time
            // of 120, this adds 360, and each collected sample gets RepeatedPickup 3.
            if (this.SelectedKit != "Capture: His-tag") {
                this.functionalization2.Samples.Clear();
                this.functionalization2.SetSampleConsumptionValues();
                this.TimeConsumption += this.FuncSampleList.Count * this.functionalization2.TimeConsumption;
                foreach (AssaySample sample in this.functionalization2.Samples) {
                    sample.RepeatedPickup = this.FuncSampleList.Count;
                }

                this.Samples.AddRange(this.functionalization2.Samples);
                if (this.WithStoppedFlow) {
                    this.stoppedFlow1.Samples.Clear();
                    this.stoppedFlow1.SetSampleConsumptionValues();
                    this.TimeConsumption += this.FuncSampleList.Count * this.stoppedFlow1.TimeConsumption;
                    foreach (AssaySample sample in this.stoppedFlow1.Samples) {
                        sample.RepeatedPickup = this.FuncSampleList.Count;
                    }

                    this.Samples.AddRange(this.stoppedFlow1.Samples);
                }

                // Mirrors the CreateScript condition for adding CreateSandwichScript. Each capture
                // is counted FuncSampleList.Count times, because the sandwich steps sit inside the
                // functionalization loop.
                if (this.SelectedKit != "Conjugate Hybridization") {
                    for (int i = 0; i < this.SandwichSampleList.Count; i++) {
                        AssaySample myAssaySample = this.SandwichSampleList[i];
                        this.association2[i].Samples.Clear();
                        this.association2[i].SamplesList = new List<AssaySample> { myAssaySample };
                        this.association2[i].Temperature = this.PrimaryTemperature;
                        this.association2[i].TrmMeasParameters = this.TrmParametersForAssociation;
                        this.association2[i].Flow = this.AssociationFlow;
                        this.association2[i].Volume = this.AssociationVolume;
                        this.association2[i].SetSampleConsumptionValues();
                        this.TimeConsumption += this.FuncSampleList.Count * this.association2[i].TimeConsumption;
                        foreach (AssaySample sample in this.association2[i].Samples) {
                            sample.RepeatedPickup = this.FuncSampleList.Count;
                        }

                        this.Samples.AddRange(this.association2[i].Samples);
                        // With stopped flow enabled, stoppedFlow2 is recalculated for every
                        // sandwich sample, so its samples are added once per capture.
                        if (this.WithStoppedFlow) {
                            this.stoppedFlow2.Samples.Clear();
                            this.stoppedFlow2.SetSampleConsumptionValues();
                            this.TimeConsumption += this.FuncSampleList.Count * this.stoppedFlow2.TimeConsumption;
                            foreach (AssaySample sample in this.stoppedFlow2.Samples) {
                                sample.RepeatedPickup = this.FuncSampleList.Count;
                            }

                            this.Samples.AddRange(this.stoppedFlow2.Samples);
                        }
                    }
                }

                // The main association and its stopped-flow step scale with AssociationList.Count.
                // Dissociation scales with DissociationList.Count.
                this.association.Samples.Clear();
                this.association.SetSampleConsumptionValues();
                this.TimeConsumption += this.AssociationList.Count * this.association.TimeConsumption;
                foreach (AssaySample sample in this.association.Samples) {
                    sample.RepeatedPickup = this.AssociationList.Count;
                }

                this.Samples.AddRange(this.association.Samples);
                if (this.WithStoppedFlow) {
                    this.stoppedFlow2.Samples.Clear();
                    this.stoppedFlow2.SetSampleConsumptionValues();
                    this.TimeConsumption += this.AssociationList.Count * this.stoppedFlow2.TimeConsumption;
                    foreach (AssaySample sample in this.stoppedFlow2.Samples) {
                        sample.RepeatedPickup = this.AssociationList.Count;
                    }

                    this.Samples.AddRange(this.stoppedFlow2.Samples);
                }

                if (this.WithDissociation) {
                    this.dissociation.Samples.Clear();
                    this.dissociation.SetSampleConsumptionValues();
                    this.TimeConsumption += this.DissociationList.Count * this.dissociation.TimeConsumption;
                    foreach (AssaySample sample in this.dissociation.Samples) {
                        sample.RepeatedPickup = this.DissociationList.Count;
                    }

                    this.Samples.AddRange(this.dissociation.Samples);
                } 
            } else {
                this.functionalization2.Samples.Clear();
                this.functionalization2.SetSampleConsumptionValues();
                this.TimeConsumption += this.functionalization2.TimeConsumption;

                this.Samples.AddRange(this.functionalization2.Samples);
                if (this.WithStoppedFlow) {
                    this.stoppedFlow1.Samples.Clear();
                    this.stoppedFlow1.SetSampleConsumptionValues();
                    this.TimeConsumption += this.stoppedFlow1.TimeConsumption;

                    this.Samples.AddRange(this.stoppedFlow1.Samples);
                }

                // The His-tag capture and the stoppedFlow1 step after it repeat once per
                // FuncSampleList entry.
                this.associationHisTag.Samples.Clear();
                this.associationHisTag.SetSampleConsumptionValues();
                this.TimeConsumption += this.FuncSampleList.Count * this.associationHisTag.TimeConsumption;
                foreach (AssaySample sample in this.associationHisTag.Samples) {
                    sample.RepeatedPickup = this.FuncSampleList.Count;
                }

                this.Samples.AddRange(this.associationHisTag.Samples);
                if (this.WithStoppedFlow) {
                    // stoppedFlow1 is recalculated a second time, so its samples are appended
                    // twice: once for the single functionalization and once scaled by
                    // FuncSampleList.Count.
                    this.stoppedFlow1.Samples.Clear();
                    this.stoppedFlow1.SetSampleConsumptionValues();
                    this.TimeConsumption += this.FuncSampleList.Count * this.stoppedFlow1.TimeConsumption;
                    foreach (AssaySample sample in this.stoppedFlow1.Samples) {
                        sample.RepeatedPickup = this.FuncSampleList.Count;
                    }

                    this.Samples.AddRange(this.stoppedFlow1.Samples);
                }

                // From here on the steps match the non-His-tag layout: association and stopped
                // flow scale with AssociationList.Count, and dissociation with
                // DissociationList.Count.
                this.association.Samples.Clear();
                this.association.SetSampleConsumptionValues();
                this.TimeConsumption += this.AssociationList.Count * this.association.TimeConsumption;
                foreach (AssaySample sample in this.association.Samples) {
                    sample.RepeatedPickup = this.AssociationList.Count;
                }

                this.Samples.AddRange(this.association.Samples);
                if (this.WithStoppedFlow) {
                    this.stoppedFlow2.Samples.Clear();
                    this.stoppedFlow2.SetSampleConsumptionValues();
                    this.TimeConsumption += this.AssociationList.Count * this.stoppedFlow2.TimeConsumption;
                    foreach (AssaySample sample in this.stoppedFlow2.Samples) {
                        sample.RepeatedPickup = this.AssociationList.Count;
                    }

                    this.Samples.AddRange(this.stoppedFlow2.Samples);
                }

                if (this.WithDissociation) {
                    this.dissociation.Samples.Clear();
                    this.dissociation.SetSampleConsumptionValues();
                    this.TimeConsumption += this.DissociationList.Count * this.dissociation.TimeConsumption;
                    foreach (AssaySample sample in this.dissociation.Samples) {
                        sample.RepeatedPickup = this.DissociationList.Count;
                    }

                    this.Samples.AddRange(this.dissociation.Samples);
                }
            }
        }
    }
}
