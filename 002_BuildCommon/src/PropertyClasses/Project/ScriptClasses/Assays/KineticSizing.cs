/*
 * Builds the XML run script and the matching time and sample-use estimate for a kinetic assay that
 * can also include a sizing step. It does this by configuring a set of child script blocks from
 * its public settings: pump and temperature defaults, two functionalizations, three stopped-flow
 * steps, association, His-tag association, dissociation and per-sample captures.
 * CreateScriptInstances must run first, because it creates those blocks and sizes association2
 * from SandwichSampleList. CreateScript then nests the child scripts under autosampler loop nodes.
 * SetSampleConsumptionValues copies the same settings into the children and sums their
 * TimeConsumption, each multiplied by the number of samples its loop visits. The kit string
 * chooses between a His-tag capture layout, a plain conjugate hybridization layout and a layout
 * with sandwich captures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Assays
{
    [Serializable]
    public class KineticSizing : SwitchBuildScriptBlock
    {
        public string UseControlAs;
        public string UseTargetAs;

        //Sample Info
        public List<AssaySample> LigandSamples;
        /// <summary>
        /// Names the outer autosampler node and supplies its loop parameters; in the His-tag layout
        /// one of its samples also feeds the ligand functionalization loop. Both methods call
        /// First() on it, so it must not be empty.
        /// </summary>
        public List<AssaySample> SampleList;
        /// <summary>
        /// Drives the association loop; its Count multiplies association and stoppedFlow2 time, and
        /// First() is called on it, so it must not be empty.
        /// </summary>
        public List<AssaySample> AssociationList;
        /// <summary>
        /// In the His-tag layout First() is called whenever WithDissociation is set, while the
        /// other layout skips dissociation for an empty list; in the estimate an empty list adds
        /// zero time.
        /// </summary>
        public List<AssaySample> DissociationList;
        /// <summary>
        /// The functionalization (or His-tag capture) loop runs over these samples; its Count
        /// multiplies the time of every step nested in that loop, and it is passed to FuncElc with
        /// Mode to build the calibration list.
        /// </summary>
        public List<AssaySample> FuncSampleList;
        /// <summary>
        /// Must be set before CreateScriptInstances, which reads its Count to create one capture
        /// block per entry in association2; indexes line up one to one.
        /// </summary>
        public List<AssaySample> SandwichSampleList;
        /// <summary>
        /// Used only by associationHisTag, which is emitted only for the "Capture: His-tag" kit.
        /// </summary>
        public AssaySample HisTaggedProtein;
        /// <summary>
        /// Assigned to association, associationHisTag and every sandwich capture alike, so all of
        /// them run with the same measurement settings.
        /// </summary>
        public TrmParameters TrmParametersForAssociation;
        public TrmParameters TrmParametersForDissociation;
        /// <summary>
        /// Its StoppingValue is overwritten by both CreateScript and SetSampleConsumptionValues: a
        /// computed time when StoppingMode is "Time", otherwise 3.
        /// </summary>
        public TrmParameters TrmParametersForFunctionalization;
        /// <summary>
        /// Its StoppingValue is replaced with a computed functionalization time whenever WithSizing
        /// is set.
        /// </summary>
        public TrmParameters TrmParametersForSizing;
        /// <summary>
        /// Shared by stoppedFlow1 and stoppedFlow2.
        /// </summary>
        public TrmParameters TrmStatusParametersForAnalyte;
        public VrmParameters VrmStatusParametersForAnalyte;
        public TrmParameters TrmStatusParametersForSizing;
        public VrmParameters VrmStatusParametersForSizing;

        /// <summary>
        /// Each calibration flag feeds one stopped-flow block: Analyte goes to stoppedFlow2, Ligand
        /// to stoppedFlow1 and Sizing to the sizing stoppedFlow.
        /// </summary>
        public bool WithCalibrationForAnalyte;
        public bool WithCalibrationForLigand;
        public bool WithCalibrationForSizing;
        /// <summary>
        /// Adds a sizing functionalization plus stopped-flow pair before the main loops, and
        /// relabels stoppedFlow1 and stoppedFlow2 as "Sizing"/"Size" instead of "Stopped
        /// Flow"/"Other".
        /// </summary>
        public bool WithSizing;
        /// <summary>
        /// Gates every stopped-flow step that follows a functionalization, capture or association;
        /// when false those slots are left null and drop out of the XML.
        /// </summary>
        public bool WithStoppedFlow;
        public bool WithDissociation;
        /// <summary>
        /// Used for association, both status stopped-flow blocks and dissociation; the His-tag
        /// capture and sandwich captures use PrimaryTemperature instead.
        /// </summary>
        public int Temperature;
        /// <summary>
        /// Passed to GetFuntionalizationTime, while the sizing sample name comes from the chip in
        /// GlobalParameters.MyProjectSettings.
        /// </summary>
        public Chip SelectedChip;
        /// <summary>
        /// Concentration used for the ligand functionalization time unless the kit name contains
        /// "capture" but not "custom", in which case CaptureConcentration is used.
        /// </summary>
        public double SelectedConcentrationLigand;
        /// <summary>
        /// For any kit except "Conjugate Hybridization" the association uses the Secondary flow and
        /// volume; the primary pair is used for conjugate hybridization and for every sandwich
        /// capture.
        /// </summary>
        public int AssociationFlow;
        public int AssociationSecondaryFlow;
        public int DissociationFlow;
        public int AssociationVolume;
        public int AssociationSecondaryVolume;
        public int DissociationVolume;
        /// <summary>
        /// Compared exactly against "Capture: His-tag" and "Conjugate Hybridization", and
        /// case-insensitively for "capture" and "custom". ToLower is called on it, so it must not
        /// be null.
        /// </summary>
        public string SelectedKit;
        public string Name;

        /// <summary>
        /// Passed to GetAssayLoopParametersAsXElement for the root node.
        /// </summary>
        public string Type;

        // V3 Instrument
        public TrmParameters TrmParametersForRegenerationNta;
        /// <summary>
        /// Flow and volume for the His-tag capture only.
        /// </summary>
        public int AssociationFlowNta;
        public int AssociationVolumeNta;

        /// <summary>
        /// Passed with FuncSampleList to FuncElc to build the functionalization calibration list.
        /// </summary>
        public string Mode;
        public bool WithPeristalticPump;
        /// <summary>
        /// In the His-tag layout, true picks the highest-concentration sample from SampleList for
        /// the ligand functionalization loop and false picks the lowest.
        /// </summary>
        public bool IsDilutionFactor1;

        // New stopped flow
        public BufferClass RunningBuffer;
        public double CaptureConcentration;
        /// <summary>
        /// Only the exact value "Ascending" sends true to each autosampler node; any other value,
        /// including null, sends false.
        /// </summary>
        public string ConcOrder;
        /// <summary>
        /// Applies to functionalization2 only; the sizing functionalization is fixed at 25 by
        /// CreateScriptInstances.
        /// </summary>
        public double FuncTemperature;
        public int PrimaryTemperature;
        /// <summary>
        /// Selects the ligand sample (Type.Id 3) by name, and is written onto whichever sample
        /// functionalization2 ends up with.
        /// </summary>
        public string LigandName;

        // Helper samples
        public List<AssaySample> HelperSamplesList;

        //Scripts
        private PumpTempDefault pumpTempDefault;
        /// <summary>
        /// The child blocks stay null until CreateScriptInstances runs. functionalization is the
        /// sizing step; functionalization2 is the ligand step.
        /// </summary>
        private Functionalization functionalization;
        private Functionalization functionalization2;
        /// <summary>
        /// stoppedFlow follows the sizing step; stoppedFlow1 follows functionalization2 and the
        /// His-tag capture; stoppedFlow2 follows the association and each sandwich capture.
        /// </summary>
        private StoppedFlow stoppedFlow;
        private StoppedFlow stoppedFlow1;
        private StoppedFlow stoppedFlow2;
        private Association association;
        /// <summary>
        /// One capture block per SandwichSampleList entry, at the same index.
        /// </summary>
        private List<Association> association2;
        private AssociationHisTag associationHisTag;
        private Dissociation dissociation;

        /// <summary>
        /// Dissociation and stopped flow are on by default; the other flags start false and the
        /// lists null until the caller fills them.
        /// </summary>
        public KineticSizing()
        {
            WithDissociation = true;
            WithStoppedFlow = true;
            UseControlAs = "Ref";
            UseTargetAs = "0";
        }
        
        /// <summary>
        /// Requires CreateScriptInstances to have run and every list reached through First() to be
        /// non-empty. C# evaluates constructor arguments left to right, so
        /// GetNextSequentialNodeName hands out node names in the order the nodes appear in the
        /// document.
        /// </summary>
        public override XElement CreateScript()
        {
            var script = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name", Name),
                        ScriptMethods.GetAssayLoopParametersAsXElement(false, true, Type));
            // The pump and temperature defaults are added first, so they precede every assay step.
            script.Add(pumpTempDefault.CreateScript());
            if (WithSizing)
            {
                // Prefers a ligand sample named like the chip's default cNL with Type.Id 4; if
                // there is none, or no ligand list at all, a template copy of
                // DefaultComlementaryDna is used instead.
                if (LigandSamples != null)
                {
                    if (LigandSamples.Any(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL &&
                                               x.Type.Id == 4))
                    {
                        functionalization.Sample = LigandSamples.First(x =>
                            x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4);
                    }
                    else
                    {
                        functionalization.Sample =
                            GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters
                                .DefaultComlementaryDna);
                    }
                }
                else
                {
                    functionalization.Sample =
                        GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
                }

                // Renaming matters only for the template copy; a matched sample already carries
                // this name.
                functionalization.Sample.Name =
                    GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;
                functionalization.TrmMeasParameters = TrmParametersForSizing;
                // The time comes from the template's main-sample concentration scaled by 1e9, not
                // from the chosen sample. For example, 2.5e-8 is passed as 25.
                functionalization.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(
                    SelectedChip,
                    Convert.ToDouble(
                        GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters
                            .DefaultComlementaryDna).Sample[
                            GlobalParameters
                                .GetCopyFromAssaySampleTemplate(GlobalParameters
                                    .DefaultComlementaryDna).MainSampleIndex].Concentration) * 1000000000,
                    SelectedKit);
                // Ligand settings are applied to the measurement parameters after the stopping
                // value is set and before the block's script is built.
                GlobalParameters.SetLigandsInTrm(functionalization.TrmMeasParameters);
                script.Add(functionalization.CreateScript());
                stoppedFlow.WithCalibration = WithCalibrationForSizing;
                stoppedFlow.TrmMeasParameters = TrmStatusParametersForSizing;
                stoppedFlow.RunningBuffer = RunningBuffer;
                GlobalParameters.SetLigandsInTrm(stoppedFlow.TrmMeasParameters);
                script.Add(stoppedFlow.CreateScript());
            }

            // This configuration block is repeated in SetSampleConsumptionValues; the two copies
            // must stay identical or the estimate will no longer describe the script.
            functionalization2.FuncTemperature = FuncTemperature;
            functionalization2.TrmMeasParameters = TrmParametersForFunctionalization;
            if (LigandSamples != null && LigandSamples.Any(x => x.Name == LigandName && x.Type.Id == 3))
            {
                functionalization2.Sample = LigandSamples.First(x => x.Name == LigandName && x.Type.Id == 3);
            }
            else
            {
                functionalization2.Sample =
                    GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna);
            }

            functionalization2.Sample.Name = LigandName;
            functionalization2.SampleElCalibrationList = GlobalParameters.FuncElc(FuncSampleList, Mode);
            // Kit "Capture: His-tag" lowercases to "capture: his-tag", contains "capture" and not
            // "custom", so CaptureConcentration is used. "Conjugate Hybridization" contains
            // neither, so SelectedConcentrationLigand is used.
            if (functionalization2.TrmMeasParameters.StoppingMode == "Time")
            {
                functionalization2.TrmMeasParameters.StoppingValue =
                    ScriptMethods.GetFuntionalizationTime(SelectedChip,
                        (SelectedKit.ToLower().Contains("capture") &&
                         !SelectedKit.ToLower().Contains("custom"))
                            ? CaptureConcentration
                            : SelectedConcentrationLigand,
                        SelectedKit);
            }
            else
            {
                functionalization2.TrmMeasParameters.StoppingValue = 3;
            }

            stoppedFlow1.AnalysisName = WithSizing ? "Sizing" : "Stopped Flow";
            stoppedFlow1.AnalysisType = WithSizing ? "Size" : "Other";
            stoppedFlow1.WithCalibration = WithCalibrationForLigand;
            stoppedFlow1.Temperature = Temperature;
            stoppedFlow1.TrmMeasParameters = TrmStatusParametersForAnalyte;
            stoppedFlow1.RunningBuffer = RunningBuffer;

            // The His-tag capture is configured for every kit but emitted only in the His-tag
            // layout.
            associationHisTag.HelperSamplesList = HelperSamplesList;
            associationHisTag.Sample = HisTaggedProtein;
            associationHisTag.Temperature = PrimaryTemperature;
            associationHisTag.TrmMeasParameters = TrmParametersForAssociation;
            associationHisTag.Flow = AssociationFlowNta;
            associationHisTag.Volume = AssociationVolumeNta;
            associationHisTag.TrmParametersForRegenerationNta = TrmParametersForRegenerationNta;

            association.SamplesList = AssociationList;
            association.Temperature = Temperature;
            association.TrmMeasParameters = TrmParametersForAssociation;
            // For example, kit "Capture: His-tag" differs from "Conjugate Hybridization", so
            // AssociationSecondaryFlow and AssociationSecondaryVolume are used.
            association.Flow = SelectedKit != "Conjugate Hybridization"
                ? AssociationSecondaryFlow
                : AssociationFlow;
            association.Volume = SelectedKit != "Conjugate Hybridization"
                ? AssociationSecondaryVolume
                : AssociationVolume;

            stoppedFlow2.AnalysisName = WithSizing ? "Sizing" : "Stopped Flow";
            stoppedFlow2.AnalysisType = WithSizing ? "Size" : "Other";
            stoppedFlow2.WithCalibration = WithCalibrationForAnalyte;
            stoppedFlow2.Temperature = Temperature;
            stoppedFlow2.TrmMeasParameters = TrmStatusParametersForAnalyte;
            stoppedFlow2.RunningBuffer = RunningBuffer;

            dissociation.Temperature = Temperature;
            dissociation.TrmMeasParameters = TrmParametersForDissociation;
            dissociation.Flow = DissociationFlow;
            dissociation.Volume = DissociationVolume;
            dissociation.WithPeristalticPump = WithPeristalticPump;

            // Ligands are applied in the order the steps appear in the script; in the His-tag
            // layout stoppedFlow1 is handled after both the functionalization and the His-tag
            // capture because it follows both.
            if (SelectedKit == "Capture: His-tag")
            {
                GlobalParameters.SetLigandsInTrm(functionalization2.TrmMeasParameters);
                if (WithStoppedFlow)
                {
                    GlobalParameters.SetLigandsInTrm(stoppedFlow1.TrmMeasParameters);
                }

                GlobalParameters.SetLigandsInTrm(associationHisTag.TrmMeasParameters);
                if (WithStoppedFlow)
                {
                    GlobalParameters.SetLigandsInTrm(stoppedFlow1.TrmMeasParameters);
                }
                GlobalParameters.SetLigandsInTrm(association.TrmMeasParameters);
                if (WithStoppedFlow)
                {
                    GlobalParameters.SetLigandsInTrm(stoppedFlow2.TrmMeasParameters);
                }
                if (WithDissociation)
                {
                    GlobalParameters.SetLigandsInTrm(dissociation.TrmMeasParameters);
                }
            }
            else
            {
                GlobalParameters.SetLigandsInTrm(functionalization2.TrmMeasParameters);
                if (WithStoppedFlow)
                {
                    GlobalParameters.SetLigandsInTrm(stoppedFlow1.TrmMeasParameters);
                }
                GlobalParameters.SetLigandsInTrm(association.TrmMeasParameters);
                if (WithStoppedFlow)
                {
                    GlobalParameters.SetLigandsInTrm(stoppedFlow2.TrmMeasParameters);
                }
                if (WithDissociation)
                {
                    GlobalParameters.SetLigandsInTrm(dissociation.TrmMeasParameters);
                }
            }

            if (SelectedKit == "Capture: His-tag")
            {
                // His-tag layout: under the outer SampleList node come one ligand
                // functionalization on a single sample, then a His-tag capture loop over
                // FuncSampleList, then the association loop, then an optional dissociation loop.
                // The single sample is taken from SampleList entries with a non-empty Sample,
                // ordered by main concentration. With concentrations 1, 5 and 10,
                // IsDilutionFactor1 picks 10 and otherwise 1; if every entry is empty, First/Last
                // throws. Null content, such as a disabled stopped flow, is ignored by XElement.
                script.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                        new XAttribute("name",
                            "Autosampler " +
                            ScriptMethods.GetAutoSamplerNameMultiSamples(SampleList)),
                        ScriptMethods.GetAutoSampleParamsAsXElement(
                            SampleList.First().Container.Autosampler.IsWithWellplate, SampleList,
                            ConcOrder == "Ascending", false),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(),
                            new XAttribute("name", ""),
                            ScriptMethods.GetAutoSampleParamsAsXElement(
                                SampleList.First().Container.Autosampler.IsWithWellplate,
                                new List<AssaySample>()
                                {
                                    IsDilutionFactor1
                                        ? SampleList.Where(x => x.Sample.Any()).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).ToList().Last()
                                        : SampleList.Where(x => x.Sample.Any()).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration)
                                            .ToList().First()
                                }, ConcOrder == "Ascending", true),
                            functionalization2.CreateScript(),
                            WithStoppedFlow ? stoppedFlow1.CreateScript() : null),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(),
                            new XAttribute("name", ""),
                            ScriptMethods.GetAutoSampleParamsAsXElement(
                                FuncSampleList.First().Container.Autosampler.IsWithWellplate,
                                FuncSampleList, ConcOrder == "Ascending", true),
                            associationHisTag.CreateScript(),
                            WithStoppedFlow ? stoppedFlow1.CreateScript() : null),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(),
                            new XAttribute("name", ""),
                            ScriptMethods.GetAutoSampleParamsAsXElement(
                                AssociationList.First().Container.Autosampler.IsWithWellplate,
                                AssociationList, ConcOrder == "Ascending", true),
                            association.CreateScript(),
                            WithStoppedFlow ? stoppedFlow2.CreateScript() : null),
                        WithDissociation
                            ? new XElement(ScriptMethods.GetNextSequentialNodeName(),
                                new XAttribute("name", ""),
                                ScriptMethods.GetAutoSampleParamsAsXElement(
                                    DissociationList.First().Container.Autosampler.IsWithWellplate,
                                    DissociationList, ConcOrder == "Ascending", true),
                                dissociation.CreateScript())
                            : null));
            }
            else
            {
                // Other kits: the functionalization loop over FuncSampleList holds
                // functionalization2, an optional stoppedFlow1 and, unless the kit is "Conjugate
                // Hybridization", the sandwich captures. The returned List<XElement> is added as a
                // sequence of child nodes. Dissociation is added only when enabled and
                // DissociationList has items.
                script.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                    new XAttribute("name",
                        "Autosampler " +
                        ScriptMethods.GetAutoSamplerNameMultiSamples(SampleList)),
                        ScriptMethods.GetAutoSampleParamsAsXElement(
                            SampleList.First().Container.Autosampler.IsWithWellplate, SampleList,
                            ConcOrder == "Ascending", false),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(),
                            new XAttribute("name", ""),
                            ScriptMethods.GetAutoSampleParamsAsXElement(
                                FuncSampleList.First().Container.Autosampler.IsWithWellplate,
                                FuncSampleList, ConcOrder == "Ascending", true),
                            functionalization2.CreateScript(),
                            WithStoppedFlow ? stoppedFlow1.CreateScript() : null,
                            SelectedKit != "Conjugate Hybridization"
                                ? CreateSandwichScript(stoppedFlow2)
                                : null),
                        new XElement(ScriptMethods.GetNextSequentialNodeName(),
                            new XAttribute("name", ""),
                            ScriptMethods.GetAutoSampleParamsAsXElement(
                                AssociationList.First().Container.Autosampler.IsWithWellplate,
                                AssociationList, ConcOrder == "Ascending", true),
                            association.CreateScript(),
                            WithStoppedFlow ? stoppedFlow2.CreateScript() : null),
                        WithDissociation && DissociationList.Any()
                            ? new XElement(ScriptMethods.GetNextSequentialNodeName(),
                                new XAttribute("name", ""),
                                ScriptMethods.GetAutoSampleParamsAsXElement(
                                    DissociationList.First().Container.Autosampler.IsWithWellplate,
                                    DissociationList,
                                    ConcOrder == "Ascending", true),
                                dissociation.CreateScript())
                            : null));
            }

            return script;
        }

        /// <summary>
        /// Needs association2 to have at least SandwichSampleList.Count entries, so
        /// SandwichSampleList must not grow after CreateScriptInstances. With two sandwich samples
        /// and stopped flow on, the result is capture, stop, capture, stop; with it off, nulls take
        /// the stop slots and XElement skips them.
        /// </summary>
        public List<XElement> CreateSandwichScript(StoppedFlow mystoppedFlow2)
        {
            var script = new List<XElement>();
            for (int i = 0; i < SandwichSampleList.Count; i++)
            {
                var sandwichsample = SandwichSampleList[i];
                // Each capture runs on exactly one sandwich sample, using PrimaryTemperature and
                // the primary association flow and volume.
                association2[i].SamplesList = new List<AssaySample>() { sandwichsample };
                association2[i].Temperature = PrimaryTemperature;
                association2[i].TrmMeasParameters = TrmParametersForAssociation;
                association2[i].Flow = AssociationFlow;
                association2[i].Volume = AssociationVolume;
                // Ligand settings are applied before each capture's script is built, because the
                // capture blocks are marked CanChangeLigand.
                GlobalParameters.SetLigandsInTrm(association2[i].TrmMeasParameters);
                script.Add(association2[i].CreateScript());
                // The same stopped-flow block is serialized again after every capture.
                script.Add(WithStoppedFlow ? mystoppedFlow2.CreateScript() : null);
            }

            return script;

        }

        /// <summary>
        /// Reads SandwichSampleList.Count, so that list must be non-null and final before this
        /// runs. Calling it again replaces every child block and drops the settings copied into
        /// them earlier.
        /// </summary>
        public override void CreateScriptInstances()
        {
            pumpTempDefault = new PumpTempDefault();
            // The sizing functionalization and its stopped flow are fixed at 25, independent of
            // Temperature and FuncTemperature.
            functionalization = new Functionalization()
            {
                FuncTemperature = 25,
                WithLedCalibration = true,
                AnalysisName = "Functionalization",
                AnalysisType = "Overlay",
                IsIndependent = true
            };

            functionalization2 = new Functionalization()
            {
                WithLedCalibration = true,
                AnalysisName = "Functionalization",
                AnalysisType = "Overlay",
                IsIndependent = true
            };
            
            stoppedFlow = new StoppedFlow()
            {
                Temperature = 25,
                AnalysisName = "Sizing",
                AnalysisType = "Size"
            };
            stoppedFlow1 = new StoppedFlow();
            associationHisTag = new AssociationHisTag();
            association = new Association()
            {
                AnalysisName = "Association",
                AnalysisType = "Kinetics",
                IsIndependent = false
            };
            stoppedFlow2 = new StoppedFlow();
            dissociation = new Dissociation()
            {
                AnalysisName = "Dissociation",
                AnalysisType = "Kinetics"
            };

            // Capture blocks are independent analyses, unlike the main association, and may change
            // ligand.
            association2 = new List<Association>();
            for (int i = 0; i < SandwichSampleList.Count; i++)
            {
                association2.Add(new Association()
                {
                    AnalysisName = "Capture",
                    AnalysisType = "Kinetics",
                    CanChangeLigand = true,
                    IsIndependent = true
                });
            }
        }
        
        /// <summary>
        /// Mirrors CreateScript's configuration and layout to estimate run time and sample pickups.
        /// Each child's Samples list is cleared before it recomputes, and time or pickups for steps
        /// nested in a loop are multiplied by that loop's sample count.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            functionalization2.FuncTemperature = FuncTemperature;
            functionalization2.TrmMeasParameters = TrmParametersForFunctionalization;
            if (LigandSamples != null && LigandSamples.Any(x => x.Name == LigandName && x.Type.Id == 3))
            {
                functionalization2.Sample = LigandSamples.First(x => x.Name == LigandName && x.Type.Id == 3);
            }
            else
            {
                functionalization2.Sample =
                    GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna);
            }

            functionalization2.Sample.Name = LigandName;
            functionalization2.SampleElCalibrationList = GlobalParameters.FuncElc(FuncSampleList, Mode);
            if (functionalization2.TrmMeasParameters.StoppingMode == "Time")
            {
                functionalization2.TrmMeasParameters.StoppingValue =
                    ScriptMethods.GetFuntionalizationTime(SelectedChip,
                        (SelectedKit.ToLower().Contains("capture") &&
                         !SelectedKit.ToLower().Contains("custom"))
                            ? CaptureConcentration
                            : SelectedConcentrationLigand,
                        SelectedKit);
            }
            else
            {
                functionalization2.TrmMeasParameters.StoppingValue = 3;
            }

            stoppedFlow1.AnalysisName = WithSizing ? "Sizing" : "Stopped Flow";
            stoppedFlow1.AnalysisType = WithSizing ? "Size" : "Other";
            stoppedFlow1.WithCalibration = WithCalibrationForLigand;
            stoppedFlow1.Temperature = Temperature;
            stoppedFlow1.TrmMeasParameters = TrmStatusParametersForAnalyte;
            stoppedFlow1.RunningBuffer = RunningBuffer;

            associationHisTag.HelperSamplesList = HelperSamplesList;
            associationHisTag.Sample = HisTaggedProtein;
            associationHisTag.Temperature = PrimaryTemperature;
            associationHisTag.TrmMeasParameters = TrmParametersForAssociation;
            associationHisTag.Flow = AssociationFlowNta;
            associationHisTag.Volume = AssociationVolumeNta;
            associationHisTag.TrmParametersForRegenerationNta = TrmParametersForRegenerationNta;

            association.SamplesList = AssociationList;
            association.Temperature = Temperature;
            association.TrmMeasParameters = TrmParametersForAssociation;
            association.Flow = SelectedKit != "Conjugate Hybridization"
                ? AssociationSecondaryFlow
                : AssociationFlow;
            association.Volume = SelectedKit != "Conjugate Hybridization"
                ? AssociationSecondaryVolume
                : AssociationVolume;

            stoppedFlow2.AnalysisName = WithSizing ? "Sizing" : "Stopped Flow";
            stoppedFlow2.AnalysisType = WithSizing ? "Size" : "Other";
            stoppedFlow2.WithCalibration = WithCalibrationForAnalyte;
            stoppedFlow2.Temperature = Temperature;
            stoppedFlow2.TrmMeasParameters = TrmStatusParametersForAnalyte;
            stoppedFlow2.RunningBuffer = RunningBuffer;

            dissociation.Temperature = Temperature;
            dissociation.TrmMeasParameters = TrmParametersForDissociation;
            dissociation.Flow = DissociationFlow;
            dissociation.Volume = DissociationVolume;
            dissociation.WithPeristalticPump = WithPeristalticPump;

            
            // Time is rebuilt from zero on each call.
            TimeConsumption =  0;

            // Pump defaults run once, so their time is not multiplied.
            pumpTempDefault.Samples.Clear();
            pumpTempDefault.SetSampleConsumptionValues();
            TimeConsumption += pumpTempDefault.TimeConsumption;
            Samples.AddRange(pumpTempDefault.Samples);

            // The sizing prelude runs once outside the loops, so its time is added unmultiplied.
            if (WithSizing)
            {
                functionalization.Samples.Clear();
                functionalization.TrmMeasParameters = TrmParametersForSizing;
                if (LigandSamples != null)
                {
                    if (LigandSamples.Any(x => x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL &&
                                               x.Type.Id == 4))
                    {
                        functionalization.Sample = LigandSamples.First(x =>
                            x.Name == GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL && x.Type.Id == 4);
                    }
                    else
                    {
                        functionalization.Sample =
                            GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters
                                .DefaultComlementaryDna);
                    }
                }
                else
                {
                    functionalization.Sample =
                        GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.DefaultComlementaryDna);
                }

                functionalization.Sample.Name =
                    GlobalParameters.MyProjectSettings.SelectedChip.DefaultcNL;
                // Uses the same template-based stopping time as CreateScript, so both compute the
                // same value.
                functionalization.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(
                    SelectedChip,
                    GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters
                        .DefaultComlementaryDna).Sample[
                        GlobalParameters
                            .GetCopyFromAssaySampleTemplate(GlobalParameters
                                .DefaultComlementaryDna).MainSampleIndex].Concentration * 1000000000, 
                    SelectedKit);
                functionalization.SetSampleConsumptionValues();
                stoppedFlow.Samples.Clear();
                stoppedFlow.WithCalibration = WithCalibrationForSizing;
                stoppedFlow.TrmMeasParameters = TrmStatusParametersForSizing;
                stoppedFlow.RunningBuffer = RunningBuffer;
                stoppedFlow.SetSampleConsumptionValues();

                TimeConsumption += functionalization.TimeConsumption + stoppedFlow.TimeConsumption;
                Samples.AddRange(functionalization.Samples);
                Samples.AddRange(stoppedFlow.Samples);
            }

            if (SelectedKit != "Capture: His-tag")
            {
                functionalization2.Samples.Clear();
                functionalization2.SetSampleConsumptionValues();
                // For example, 3 functionalization samples with a step time of 600 add 1800, and
                // each of the step's samples gets RepeatedPickup 3.
                TimeConsumption += FuncSampleList.Count * functionalization2.TimeConsumption;
                foreach (var sample in functionalization2.Samples)
                {
                    sample.RepeatedPickup = FuncSampleList.Count;
                }

                Samples.AddRange(functionalization2.Samples);

                if (WithStoppedFlow)
                {
                    stoppedFlow1.Samples.Clear();
                    stoppedFlow1.SetSampleConsumptionValues();
                    TimeConsumption += FuncSampleList.Count * stoppedFlow1.TimeConsumption;
                    foreach (var sample in stoppedFlow1.Samples)
                    {
                        sample.RepeatedPickup = FuncSampleList.Count;
                    }

                    Samples.AddRange(stoppedFlow1.Samples);
                }

                if (SelectedKit != "Conjugate Hybridization")
                {
                    // The captures sit inside the functionalization loop in the script, so they
                    // are multiplied by FuncSampleList.Count rather than by their own count.
                    for (int i = 0; i < SandwichSampleList.Count; i++)
                    {
                        var sandwichsample = SandwichSampleList[i];
                        association2[i].Samples.Clear();
                        association2[i].SamplesList = new List<AssaySample>() { sandwichsample };
                        association2[i].Temperature = PrimaryTemperature;
                        association2[i].TrmMeasParameters = TrmParametersForAssociation;
                        association2[i].Flow = AssociationFlow;
                        association2[i].Volume = AssociationVolume;
                        association2[i].SetSampleConsumptionValues();
                        TimeConsumption += FuncSampleList.Count * association2[i].TimeConsumption;
                        foreach (var sample in association2[i].Samples)
                        {
                            sample.RepeatedPickup = FuncSampleList.Count;
                        }

                        Samples.AddRange(association2[i].Samples);

                        // stoppedFlow2 is estimated once per sandwich sample here, only when
                        // WithStoppedFlow is set. CreateSandwichScript emits it only when the flag
                        // is on.
                        if (WithStoppedFlow)
                        {
                            stoppedFlow2.Samples.Clear();
                            stoppedFlow2.SetSampleConsumptionValues();
                            TimeConsumption += FuncSampleList.Count * stoppedFlow2.TimeConsumption;
                            foreach (var sample in stoppedFlow2.Samples)
                            {
                                sample.RepeatedPickup = FuncSampleList.Count;
                            }

                            Samples.AddRange(stoppedFlow2.Samples);
                        }
                    }
                }

                association.Samples.Clear();
                association.SetSampleConsumptionValues();
                // The association loop runs once per AssociationList entry, and so does the
                // stopped flow that follows it.
                TimeConsumption += AssociationList.Count * association.TimeConsumption;
                foreach (var sample in association.Samples)
                {
                    sample.RepeatedPickup = AssociationList.Count;
                }

                Samples.AddRange(association.Samples);

                if (WithStoppedFlow)
                {
                    stoppedFlow2.Samples.Clear();
                    stoppedFlow2.SetSampleConsumptionValues();
                    TimeConsumption += AssociationList.Count * stoppedFlow2.TimeConsumption;
                    foreach (var sample in stoppedFlow2.Samples)
                    {
                        sample.RepeatedPickup = AssociationList.Count;
                    }

                    Samples.AddRange(stoppedFlow2.Samples);
                }

                if (WithDissociation)
                {
                    dissociation.Samples.Clear();
                    dissociation.SetSampleConsumptionValues();
                    // An empty DissociationList adds zero time here.
                    TimeConsumption += DissociationList.Count * dissociation.TimeConsumption;
                    foreach (var sample in dissociation.Samples)
                    {
                        sample.RepeatedPickup = DissociationList.Count;
                    }

                    Samples.AddRange(dissociation.Samples);
                }
            }
            else
            {
                // In the His-tag layout the functionalization and its first stopped flow run on
                // one picked sample, so neither is multiplied.
                functionalization2.Samples.Clear();
                functionalization2.SetSampleConsumptionValues();
                TimeConsumption += functionalization2.TimeConsumption;
                Samples.AddRange(functionalization2.Samples);

                if (WithStoppedFlow)
                {
                    stoppedFlow1.Samples.Clear();
                    stoppedFlow1.SetSampleConsumptionValues();
                    TimeConsumption += stoppedFlow1.TimeConsumption;
                    Samples.AddRange(stoppedFlow1.Samples);
                }

                associationHisTag.Samples.Clear();
                associationHisTag.SetSampleConsumptionValues();
                // The His-tag capture and the stopped flow after it run inside the FuncSampleList
                // loop, so both are multiplied by its Count.
                TimeConsumption += FuncSampleList.Count * associationHisTag.TimeConsumption;
                foreach (var sample in associationHisTag.Samples)
                {
                    sample.RepeatedPickup = FuncSampleList.Count;
                }

                Samples.AddRange(associationHisTag.Samples);

                if (WithStoppedFlow)
                {
                    // stoppedFlow1 is recomputed for its second place in the script, after the
                    // His-tag capture.
                    stoppedFlow1.Samples.Clear();
                    stoppedFlow1.SetSampleConsumptionValues();
                    TimeConsumption += FuncSampleList.Count * stoppedFlow1.TimeConsumption;
                    foreach (var sample in stoppedFlow1.Samples)
                    {
                        sample.RepeatedPickup = FuncSampleList.Count;
                    }

                    Samples.AddRange(stoppedFlow1.Samples);
                }

                association.Samples.Clear();
                association.SetSampleConsumptionValues();
                // Association and dissociation are counted the same way as in the other layout.
                TimeConsumption += AssociationList.Count * association.TimeConsumption;
                foreach (var sample in association.Samples)
                {
                    sample.RepeatedPickup = AssociationList.Count;
                }

                Samples.AddRange(association.Samples);

                if (WithStoppedFlow)
                {
                    stoppedFlow2.Samples.Clear();
                    stoppedFlow2.SetSampleConsumptionValues();
                    TimeConsumption += AssociationList.Count * stoppedFlow2.TimeConsumption;
                    foreach (var sample in stoppedFlow2.Samples)
                    {
                        sample.RepeatedPickup = AssociationList.Count;
                    }

                    Samples.AddRange(stoppedFlow2.Samples);
                }

                if (WithDissociation)
                {
                    dissociation.Samples.Clear();
                    dissociation.SetSampleConsumptionValues();
                    TimeConsumption += DissociationList.Count * dissociation.TimeConsumption;
                    foreach (var sample in dissociation.Samples)
                    {
                        sample.RepeatedPickup = DissociationList.Count;
                    }

                    Samples.AddRange(dissociation.Samples);
                }
            }
        }

    }
}
