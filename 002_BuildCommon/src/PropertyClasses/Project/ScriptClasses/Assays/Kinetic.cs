/*
 * Builds the XML script for one kinetic assay loop and works out the run time and sample use it
 * adds up to. CreateScriptInstances must run first because it creates the pump, functionalization,
 * kinetic, His-tag association, association and sandwich-capture blocks, and CreateScript and
 * SetSampleConsumptionValues dereference them. Both later methods copy the public settings into
 * those blocks in the same way, and they choose the functionalization sample and stopping value by
 * the same rules. CreateScript then nests each block's script under autosampler elements.
 * SetSampleConsumptionValues instead sums each block's TimeConsumption, scaled by the number of
 * samples that block serves, and gathers their samples.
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
    /// <summary>
    /// Kinetic assay block whose public fields are set from outside and are read only when
    /// CreateScript or SetSampleConsumptionValues runs. Changing a field after those calls has no
    /// effect until they are called again.
    /// </summary>
    [Serializable]
    public class Kinetic : SwitchBuildScriptBlock
    {
        public string UseControlAs;
        public string UseTargetAs;
        /// <summary>
        /// Used as the functionalization sample only when its Name equals LigandName and its
        /// Type.Id is 3. Otherwise a copy of the NtaComlementaryDna template is used, and in both
        /// cases the sample is renamed to LigandName.
        /// </summary>
        public AssaySample LigandSample;
        /// <summary>
        /// Must hold at least one sample, since First() is called on it for the outer autosampler
        /// element. In the His-tag script one of its samples is also chosen by main-sample
        /// concentration.
        /// </summary>
        public List<AssaySample> SampleList;
        /// <summary>
        /// Must be non-empty because First() supplies the wellplate flag. Its count multiplies the
        /// kinetic block's time and sets each kinetic sample's RepeatedPickup.
        /// </summary>
        public List<AssaySample> KineticSampleList;
        /// <summary>
        /// May be empty. The association element, its ligand setup and its time are then left out.
        /// </summary>
        public List<AssaySample> AssociationSampleList;
        /// <summary>
        /// Must be non-empty. Its count scales the time of the functionalization, the His-tag
        /// association and each sandwich capture, and it sets their RepeatedPickup.
        /// </summary>
        public List<AssaySample> FuncSampleList;
        /// <summary>
        /// Its count fixes how many capture Association blocks CreateScriptInstances creates. It
        /// must not grow afterwards, because association2 is indexed by its positions.
        /// </summary>
        public List<AssaySample> SandwichSampleList;
        public AssaySample HisTaggedProtein;
        public TrmParameters TrmParametersForKinetics;
        public TrmParameters TrmParametersForAssociation;
        public TrmParameters TrmParametersForFunctionalization;

        public int Temperature;

        public Chip SelectedChip;

        /// <summary>
        /// Sets the functionalization time unless SelectedKit contains "capture" but not "custom",
        /// ignoring case. In that case CaptureConcentration is used instead: "Capture: His-tag"
        /// uses CaptureConcentration, while a kit with both words uses this value.
        /// </summary>
        public double SelectedConcentrationLigand;

        public int KineticsFlow;
        public int AssociationSecondaryFlow;
        /// <summary>
        /// Used for the kinetic block and the association only when SelectedKit is exactly
        /// "Conjugate Hybridization", where it replaces AssociationSecondaryVolume. Each sandwich
        /// capture always uses it.
        /// </summary>
        public int AssociationVolume;

        public int AssociationSecondaryVolume;

        public int DissociationVolume;

        /// <summary>
        /// Compared by exact text against "Capture: His-tag" and "Conjugate Hybridization". It must
        /// not be null when the functionalization stopping mode is "Time", because ToLower is
        /// called on it.
        /// </summary>
        public string SelectedKit;

        public string Name;
        public string Type;

        public TrmParameters TrmParametersForRegenerationNta;
        public int AssociationFlowPrimary;
        public int AssociationVolumeNta;
        public string Mode;

        public bool WithPeristalticPump;

        /// <summary>
        /// When true, the His-tag script functionalizes with the SampleList entry of highest main
        /// concentration; when false, the lowest.
        /// </summary>
        public bool IsDilutionFactor1;

        public BufferClass RunningBuffer;

        public double CaptureConcentration;
        /// <summary>
        /// Only the exact text "Ascending" gives true to every autosampler parameter call; any
        /// other value gives false.
        /// </summary>
        public string ConcOrder;


        public double FuncTemperature;

        /// <summary>
        /// Temperature for the His-tag association and the sandwich captures, while Temperature
        /// serves the kinetic block and the association.
        /// </summary>
        public int PrimaryTemperature;

        public string LigandName;

        public List<AssaySample> HelperSamplesList;

        /// <summary>
        /// These blocks stay null until CreateScriptInstances assigns them.
        /// </summary>
        private PumpTempDefault pumpTempDefault;
        private Functionalization functionalization;
        private KineticBlock kineticBlock;
        private AssociationHisTag associationHisTag;
        private Association association;
        /// <summary>
        /// One capture Association per SandwichSampleList entry, matched by index.
        /// </summary>
        private List<Association> association2;

        public Kinetic()
        {
            UseControlAs = "Ref";
            UseTargetAs = "0";
        }

        /// <summary>
        /// Fills the child blocks from the current fields and returns the assay loop element. The
        /// His-tag kit gets a different child layout from all other kits.
        /// </summary>
        public override XElement CreateScript()
        {
            XElement assayLoop = new XElement
                (
                 ScriptMethods.GetNextSequentialNodeName(),
                 new XAttribute("name", Name),
                 ScriptMethods.GetAssayLoopParametersAsXElement(false, true, "KineticSizingFile")
                );

            assayLoop.Add(pumpTempDefault.CreateScript());
            functionalization.FuncTemperature = FuncTemperature;
            functionalization.TrmMeasParameters = TrmParametersForFunctionalization;

            // Type.Id 3 is the condition the code uses to accept the given ligand sample; any
            // other case falls back to the template copy.
            if (LigandSample != null && LigandSample.Name == LigandName && LigandSample.Type.Id == 3)
            {                
                functionalization.Sample = LigandSample;
            }
            else
            {
                functionalization.Sample =
                    GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna);
            }

            // Runs after either branch, so even the template copy carries the configured ligand
            // name.
            functionalization.Sample.Name = LigandName;

            functionalization.SampleElCalibrationList =
                GlobalParameters.FuncElc(FuncSampleList, Mode);

            // For "Time" stopping the value comes from GetFuntionalizationTime; every other
            // stopping mode gets a fixed value of 3.
            if(functionalization.TrmMeasParameters.StoppingMode == "Time")
            {
                functionalization.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip, SelectedKit.ToLower().Contains("capture") && !SelectedKit.ToLower().Contains("custom") ? CaptureConcentration : SelectedConcentrationLigand, SelectedKit);
            }
            else
            {
                functionalization.TrmMeasParameters.StoppingValue = 3;
            }

            kineticBlock.SampleList = KineticSampleList;
            // The same kit test that picks the association volume below.
            kineticBlock.AssociationVolume = SelectedKit != "Conjugate Hybridization"
                ? AssociationSecondaryVolume
                : AssociationVolume;
            kineticBlock.DissociationVolume = DissociationVolume;
            kineticBlock.KineticsFlow = KineticsFlow;
            kineticBlock.Temperature = Temperature;
            kineticBlock.TrmParametersForKinetics = TrmParametersForKinetics;
            kineticBlock.WithPeristalticPump = WithPeristalticPump;

            associationHisTag.HelperSamplesList = HelperSamplesList;
            associationHisTag.Sample = HisTaggedProtein;
            associationHisTag.Temperature = PrimaryTemperature;
            associationHisTag.TrmMeasParameters = TrmParametersForAssociation;
            associationHisTag.Flow = AssociationFlowPrimary;
            associationHisTag.Volume = AssociationVolumeNta;
            associationHisTag.TrmParametersForRegenerationNta = TrmParametersForRegenerationNta;
            
            association.SamplesList = AssociationSampleList;
            association.Temperature = Temperature;            
            // The association gets BindingType "1" on the object returned by GetTrmParameterCopy,
            // not on TrmParametersForKinetics itself.
            association.TrmMeasParameters = GlobalParameters.GetTrmParameterCopy(TrmParametersForKinetics);
            association.TrmMeasParameters.BindingType = "1";
            association.Flow = KineticsFlow;
            association.Volume = SelectedKit != "Conjugate Hybridization"
                ? AssociationSecondaryVolume
                : AssociationVolume;
            association.WithPeristalticPump = WithPeristalticPump;

            // Ligands are set for functionalization and kinetics always, for the association only
            // when it has samples, and for the His-tag association only with that kit.
            GlobalParameters.SetLigandsInTrm(functionalization.TrmMeasParameters);            
            GlobalParameters.SetLigandsInTrm(kineticBlock.TrmParametersForKinetics);

            if (AssociationSampleList.Any())
            {
                GlobalParameters.SetLigandsInTrm(association.TrmMeasParameters);
            }

            if (SelectedKit == "Capture: His-tag")
            {
                GlobalParameters.SetLigandsInTrm(associationHisTag.TrmMeasParameters);

                // The His-tag layout puts four children under the SampleList autosampler element,
                // in order. First comes functionalization on a single SampleList entry picked by
                // IsDilutionFactor1, using FuncSampleList's wellplate flag. Then the His-tag
                // association over FuncSampleList, the association when AssociationSampleList is
                // non-empty, and the kinetic block last. A null child is skipped by the XElement
                // constructor, so an empty association list just drops that element.
                assayLoop.Add(new XElement
                (
                 ScriptMethods.GetNextSequentialNodeName(),
                 new XAttribute("name", "Autosampler " + ScriptMethods.GetAutoSamplerNameMultiSamples(SampleList)),
                 ScriptMethods.GetAutoSampleParamsAsXElement(SampleList.First().Container.Autosampler.IsWithWellplate,
                                                             SampleList, ConcOrder == "Ascending"),
                 new XElement
                 (
                  ScriptMethods.GetNextSequentialNodeName(),
                  new XAttribute("name", ""),
                  ScriptMethods.GetAutoSampleParamsAsXElement(FuncSampleList.First().Container.Autosampler.IsWithWellplate,
                                                              new List<AssaySample>
                                                                  {
                                                                      IsDilutionFactor1 ? 
                                                                      SampleList.Where(x => x.Sample.Any()).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).ToList().Last() : 
                                                                      SampleList.Where(x => x.Sample.Any()).OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).ToList().First()
                                                                  }, ConcOrder == "Ascending", true),

                  functionalization.CreateScript()
                 ),

                 new XElement
                 (
                  ScriptMethods.GetNextSequentialNodeName(),
                  new XAttribute("name", ""),
                  ScriptMethods.GetAutoSampleParamsAsXElement(FuncSampleList.First().Container.Autosampler.
                                                              IsWithWellplate, FuncSampleList, ConcOrder == "Ascending", true),
                  associationHisTag.CreateScript()
                 ),

            AssociationSampleList.Any() ? new XElement
                 (
                  ScriptMethods.GetNextSequentialNodeName(),
                  new XAttribute("name", ""),
                  ScriptMethods.GetAutoSampleParamsAsXElement(AssociationSampleList.First().Container.Autosampler.
                                                              IsWithWellplate, AssociationSampleList, ConcOrder == "Ascending", true),
                  association.CreateScript()
                 ) : null,

                 new XElement
                     (
                      ScriptMethods.GetNextSequentialNodeName(),
                      new XAttribute("name", ""),
                      ScriptMethods.GetAutoSampleParamsAsXElement(KineticSampleList.First().Container.Autosampler.
                                                                  IsWithWellplate, KineticSampleList, ConcOrder == "Ascending", true),
                      kineticBlock.CreateScript()
                     )
                )
                );
            }
            else
            {
                // Other kits run functionalization over all of FuncSampleList, with the sandwich
                // captures added inside that same element after it unless the kit is "Conjugate
                // Hybridization". The association and kinetic elements follow, as in the His-tag
                // layout.
                assayLoop.Add(new XElement
                (
                 ScriptMethods.GetNextSequentialNodeName(),
                 new XAttribute("name", "Autosampler " + ScriptMethods.GetAutoSamplerNameMultiSamples(SampleList)),
                 ScriptMethods.GetAutoSampleParamsAsXElement(SampleList.First().Container.Autosampler.IsWithWellplate,
                                                             SampleList, ConcOrder == "Ascending"),
                 new XElement
                 (
                  ScriptMethods.GetNextSequentialNodeName(),
                  new XAttribute("name", ""),
                  ScriptMethods.GetAutoSampleParamsAsXElement(FuncSampleList.First().Container.Autosampler.
                  IsWithWellplate, FuncSampleList, ConcOrder == "Ascending", true),
                  functionalization.CreateScript(),
                  SelectedKit != "Conjugate Hybridization" ? CreateSandwichScript() : null
                 ),

            AssociationSampleList.Any() ? new XElement
                 (
                  ScriptMethods.GetNextSequentialNodeName(),
                  new XAttribute("name", ""),
                  ScriptMethods.GetAutoSampleParamsAsXElement(AssociationSampleList.First().Container.Autosampler.
                                                              IsWithWellplate, AssociationSampleList, ConcOrder == "Ascending", true),
                  association.CreateScript()
                 ) : null,

                 new XElement
                     (
                      ScriptMethods.GetNextSequentialNodeName(),
                      new XAttribute("name", ""),
                      ScriptMethods.GetAutoSampleParamsAsXElement(KineticSampleList.First().Container.Autosampler.
                                                                  IsWithWellplate, KineticSampleList, ConcOrder == "Ascending", true),
                      kineticBlock.CreateScript()
                     )
                )
                );
            }
            // Each block has already been configured and scripted by the time the loop element is
            // returned.
            return assayLoop;
        }

        /// <summary>
        /// Configures association2 entry i for sandwich sample i and returns their scripts in list
        /// order. Adding the list to an XElement adds each element as a child.
        /// </summary>
        public List<XElement> CreateSandwichScript()
        {
            List<XElement> sandwichSamples = new List<XElement>();

            for (int i = 0; i < SandwichSampleList.Count; i += 1)
            {
                AssaySample assaySample = SandwichSampleList[i];
                // Each capture gets a one-sample list, so every sandwich sample becomes its own
                // Association script.
                association2[i].SamplesList = new List<AssaySample> {assaySample};
                association2[i].Temperature = PrimaryTemperature;
                // All captures get the same TrmParametersForAssociation reference, which
                // SetLigandsInTrm is then passed once per capture.
                association2[i].TrmMeasParameters = TrmParametersForAssociation;
                association2[i].Flow = AssociationFlowPrimary;
                association2[i].Volume = AssociationVolume;

                GlobalParameters.SetLigandsInTrm(association2[i].TrmMeasParameters);

                sandwichSamples.Add(association2[i].CreateScript());
            }

            return sandwichSamples;
        }

        /// <summary>
        /// Must run before CreateScript and SetSampleConsumptionValues, and after
        /// SandwichSampleList is set, because its count sizes association2.
        /// </summary>
        public override void CreateScriptInstances()
        {
            pumpTempDefault = new PumpTempDefault();

            // Functionalization is set up with LED calibration, "Overlay" analysis and
            // IsIndependent true.
            functionalization = new Functionalization
            {
                WithLedCalibration = true,
                AnalysisName = "Functionalization",
                AnalysisType = "Overlay",
                IsIndependent = true
            };
            kineticBlock = new KineticBlock();
            associationHisTag = new AssociationHisTag();

            association2 = new List<Association>();

            // With an empty SandwichSampleList no captures are created and CreateSandwichScript
            // returns an empty list.
            for (var i = 0; i < SandwichSampleList.Count; i +=1)
            {
                association2.Add(new Association
                {
                    AnalysisName = "Capture",
                    AnalysisType = "Kinetics",
                    CanChangeLigand = true,
                    IsIndependent = true
                });
            }

            // Unlike the captures, the main association has IsIndependent set to false.
            association = new Association
            {
                AnalysisName = "Association",
                AnalysisType = "Kinetics",
                IsIndependent = false
            };
        }

        /// <summary>
        /// Repeats the child setup from CreateScript, then adds up time and samples. Each child is
        /// cleared and recomputed, its time is multiplied by the count of samples it serves, and
        /// its samples are marked with that count as RepeatedPickup.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            associationHisTag.HelperSamplesList = HelperSamplesList;
            associationHisTag.Sample = HisTaggedProtein;
            associationHisTag.Temperature = PrimaryTemperature;
            associationHisTag.TrmMeasParameters = TrmParametersForAssociation;
            associationHisTag.Flow = AssociationFlowPrimary;
            associationHisTag.Volume = AssociationVolumeNta;
            associationHisTag.TrmParametersForRegenerationNta = TrmParametersForRegenerationNta;

            functionalization.FuncTemperature = FuncTemperature;

            functionalization.TrmMeasParameters = TrmParametersForFunctionalization;

            if (LigandSample != null && LigandSample.Name == LigandName && LigandSample.Type.Id == 3)
            {
                functionalization.Sample = LigandSample;
            }
            else
            {
                functionalization.Sample = GlobalParameters.GetCopyFromAssaySampleTemplate(GlobalParameters.NtaComlementaryDna);
            }

            functionalization.Sample.Name = LigandName;

            functionalization.SampleElCalibrationList = GlobalParameters.FuncElc(FuncSampleList, Mode);

            if(functionalization.TrmMeasParameters.StoppingMode == "Time")
            {
                functionalization.TrmMeasParameters.StoppingValue = ScriptMethods.GetFuntionalizationTime(SelectedChip, SelectedKit.ToLower().Contains("capture") && !SelectedKit.ToLower().Contains("custom") ? CaptureConcentration : SelectedConcentrationLigand, SelectedKit);
            }
            else
            {
                functionalization.TrmMeasParameters.StoppingValue = 3;
            }

            kineticBlock.AssociationVolume = SelectedKit != "Conjugate Hybridization"
                ? AssociationSecondaryVolume
                : AssociationVolume;
            kineticBlock.DissociationVolume = DissociationVolume;
            kineticBlock.KineticsFlow = KineticsFlow;
            kineticBlock.Temperature = Temperature;
            kineticBlock.TrmParametersForKinetics = TrmParametersForKinetics;
            kineticBlock.WithPeristalticPump = WithPeristalticPump;

            association.SamplesList = AssociationSampleList;
            association.Temperature = Temperature;
            association.TrmMeasParameters = GlobalParameters.GetTrmParameterCopy(TrmParametersForKinetics);
            association.TrmMeasParameters.BindingType = "1";
            association.Flow = KineticsFlow;
            association.Volume = SelectedKit != "Conjugate Hybridization"? AssociationSecondaryVolume : AssociationVolume;
            association.WithPeristalticPump = WithPeristalticPump;

            // Resetting here keeps repeated calls from adding time on top of earlier results.
            TimeConsumption = 0;

            // Child sample lists are cleared so each child's SetSampleConsumptionValues rebuilds
            // them from scratch.
            pumpTempDefault.Samples.Clear();

            pumpTempDefault.SetSampleConsumptionValues();

            TimeConsumption += pumpTempDefault.TimeConsumption;
            Samples.AddRange(pumpTempDefault.Samples);

            functionalization.Samples.Clear();

            functionalization.SetSampleConsumptionValues();

            // Functionalization runs once per FuncSampleList entry. For example, 3 entries at 120
            // each add 360, and each functionalization sample gets RepeatedPickup 3.
            TimeConsumption += FuncSampleList.Count * functionalization.TimeConsumption;

            foreach (AssaySample sample in functionalization.Samples)
            {
                sample.RepeatedPickup = FuncSampleList.Count;
            }

            Samples.AddRange(functionalization.Samples);

            // Matches the script: with no association samples neither time nor samples are counted
            // for it.
            if (AssociationSampleList.Any())
            {
                association.Samples.Clear();
                association.SetSampleConsumptionValues();
                TimeConsumption += AssociationSampleList.Count * association.TimeConsumption;

                foreach (AssaySample sample in association.Samples)
                {
                    sample.RepeatedPickup = AssociationSampleList.Count;
                }

                Samples.AddRange(association.Samples);
            }

            kineticBlock.Samples.Clear();
            // The sample list is assigned just before the kinetic block computes its consumption.
            kineticBlock.SampleList = KineticSampleList;
            kineticBlock.SetSampleConsumptionValues();

            // As with functionalization, for example 4 kinetic samples at 200 each add 800.
            TimeConsumption += KineticSampleList.Count * kineticBlock.TimeConsumption;

            foreach (AssaySample sample in kineticBlock.Samples)
            {
                sample.RepeatedPickup = KineticSampleList.Count;
            }

            Samples.AddRange(kineticBlock.Samples);

            // Sandwich captures are counted only for kits other than the His-tag and "Conjugate
            // Hybridization" kits, which matches where CreateScript includes them.
            if (SelectedKit != "Capture: His-tag" && SelectedKit != "Conjugate Hybridization")
            {
                for (int i = 0; i < SandwichSampleList.Count; i += 1)
                {
                    AssaySample assaySample = SandwichSampleList[i];
                    association2[i].Samples.Clear();
                    association2[i].SamplesList = new List<AssaySample> { assaySample };
                    association2[i].Temperature = PrimaryTemperature;
                    association2[i].TrmMeasParameters = TrmParametersForAssociation;
                    association2[i].Flow = AssociationFlowPrimary;
                    association2[i].Volume = AssociationVolume;
                    association2[i].SetSampleConsumptionValues();

                    // Capture time is scaled by FuncSampleList.Count, not by the number of
                    // sandwich samples. For example, 2 sandwich samples with 3 functionalization
                    // samples at 50 each add 2 × 3 × 50 = 300.
                    TimeConsumption += FuncSampleList.Count * association2[i].TimeConsumption;

                    foreach (AssaySample sample in association2[i].Samples)
                    {
                        sample.RepeatedPickup = FuncSampleList.Count;
                    }

                    Samples.AddRange(association2[i].Samples);
                }
            }

            // Only the His-tag kit counts the His-tag association, again once per FuncSampleList
            // entry.
            if (SelectedKit == "Capture: His-tag")
            {
                associationHisTag.Samples.Clear();
                associationHisTag.SetSampleConsumptionValues();

                TimeConsumption += FuncSampleList.Count * associationHisTag.TimeConsumption;

                foreach (AssaySample sample in associationHisTag.Samples)
                {
                    sample.RepeatedPickup = FuncSampleList.Count;
                }

                Samples.AddRange(associationHisTag.Samples);
            }
        }
    }
}
