/*
 * Central static store for fixed volumes and pump rates, preset TRM and VRM measurement parameter
 * objects, and ligand state that the whole project shares and can change. The solution properties
 * build a new Solution from the current ProjectSettings on every access. The two complementary DNA
 * samples read the settings only once, when the class initializes. Ligand names and per-position
 * ligand types sit in shared static lists, which SetLigandsInTrm and GetTrmParameterCopy turn into
 * six-entry ligand and reference string lists on a TrmParameters object. Preset parameter objects
 * are single shared instances, and GetTrmParameterCopy produces a separate copy whose lists can be
 * edited without altering the preset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Build.Common.Device;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Parameters
{
    /// <summary>
    /// 전역적으로 사용되는 정적 파라미터, 함수 정의
    /// </summary>
    public static class GlobalParameters
    {
        /// <summary>
        /// 프로젝트 저장
        /// </summary>
        public static ProjectSettings MyProjectSettings => ProjectContainer.GetProjectSettings();

        /// <summary>
        /// 프로젝트에서 사용되는 항상 일정한 Needle Cleaning Volume
        /// </summary>
        public const int NeedleCleaningVolume = 100;

        /// <summary>
        /// SerialPump, Pump1 aspirate speed (ul/min)
        /// </summary>
        public const double PumpRateAspirateFromPump = 8000.0;
        /// <summary>
        /// SerialPump, Autosampler aspirate speed (ul/min)
        /// </summary>
        public const double PumpRateAspirateFromAutosampler = 2000.0;
        /// <summary>
        /// SerialPump, Air aspirate speed (ul/min)
        /// </summary>
        public const double PumpRateAspirateFromAir = 4000.0;
        /// <summary>
        /// SerialPump, Buffer aspirate speed (ul/min)
        /// </summary>
        public const double PumpRateAspirateFromBuffer = 4000.0;
        /// <summary>
        /// SerialPump, Aux aspirate speed (ul/min)
        /// </summary>
        public const double PumpRateAspirateFromAux = 4000.0;
        /// <summary>
        /// SerialPump, Waste dispense speed (ul/min)
        /// </summary>
        public const double PumpRateDispenseToWaste = 8000.0;
        /// <summary>
        /// SerialPump, Pump1 dispense speed (ul/min)
        /// </summary>
        public const double PumpRateDispenseToPump = 8000.0;
        /// <summary>
        /// SerialPump, Autosampler dispense speed (ul/min)
        /// </summary>
        public const double PumpRateDispenseToAutosampler = 4000.0;
        /// <summary>
        /// SerialPump, Channel1 dispense speed (ul/min)
        /// </summary>
        public const double PumpRateDispenseToAutoChannel = 4000.0;
        /// <summary>
        /// SerialPump, passivation (ul/min)
        /// </summary>
        public const double PumpRatePassivation = 20.0;
        /// <summary>
        /// SerialPump, (ul/min)
        /// </summary>
        public const double PumpRateMelting = 3.0;
        /// <summary>
        /// SerialPump, (ul/min)
        /// </summary>
        public const double PumpRateAutosamplerdip = 500.0;

        /// <summary>
        /// Solution of cleaning solution (contains 40% ethanol)
        /// </summary>
        public const string CleaningSolutionName = "X40";

        /// <summary>
        /// 부족할까봐 넉넉히 만들어둔 Running Buffer volume
        /// </summary>
        public const double PrecautionVolumeSystem = 25;

        /// <summary>
        /// 부족할까봐 넉넉히 만들어둔 Running Buffer volume
        /// </summary>
        public const double DeadVolumeAutosampler = 195; // 160 + 35 = 195
        /// <summary>
        /// 부족할까봐 넉넉히 만들어둔 Running Buffer volume
        /// </summary>
        public const double PrecautionVolumeAutosampler = 5;

        /// <summary>
        /// 부족할까봐 넉넉히 만들어둔 Running Buffer volume
        /// </summary>
        public const double DeadVolumeChannel = 220;

        /// <summary>
        /// OneShotKinetic_DRX2 부족할까봐 넉넉히 만들어둔 111 volume
        /// </summary>
        public const double OneShotKineticAirBubbleVolume = 15;

        /// <summary>
        /// 어느정도의 air bubble 용량 (이것도 전역으로)
        /// </summary>
        public static readonly double AirBubbleVolume = 25;

        /// <summary>
        /// Unlike the const values above, this and the following static readonly volumes are read
        /// at run time, so referencing assemblies see a changed value without recompiling, whereas
        /// const values are copied into callers when they compile.
        /// </summary>
        public static readonly double DiscrepancyVolume = 25;

        /// <summary>
        /// 200 ul
        /// </summary>
        public static readonly double LoadVolumeAutosampler = 200;

        /// <summary>
        /// supposed to 220 ul 이지만 air 한방울 synctagma의 특성상 앞에 같이 흡인해서 left right 구분하는 기준점 확실하게 하기위해서 여유 20 ul 있는거임
        /// </summary>
        public static readonly double PrepVolumeAutosampler = 220;

        /// <summary>
        /// Must stay declared above the three derived channel volumes below: static field
        /// initializers run in textual order, so if this line moved below them they would read it
        /// as 0 and, for example, InjectVolumeChannel would become 220 instead of 240.
        /// </summary>
        public static readonly double PrecautionVolumeChannel = 20;

        /// <summary>
        /// 220 dead volume plus 20 precaution gives 240; DeadVolumeChannel is const, so only
        /// PrecautionVolumeChannel depends on declaration order.
        /// </summary>
        public static readonly double InjectVolumeChannel = DeadVolumeChannel + PrecautionVolumeChannel;

        /// <summary>
        /// The injection volume plus 10 more: 220 + 20 + 10 = 250.
        /// </summary>
        public static readonly double DeepInjectVolumeChannel = DeadVolumeChannel + PrecautionVolumeChannel + 10;

        /// <summary>
        /// Subtracts rather than adds the precaution margin: 220 - 20 = 200, which is 40 below
        /// InjectVolumeChannel while both inputs keep their values.
        /// </summary>
        public static readonly double PrejectVolumeChannel = DeadVolumeChannel - PrecautionVolumeChannel;

        #region

        /// <summary>
        /// Auxiliary Running buffer
        /// </summary>
        public static Solution AuxiliaryBuffer => new Solution { Name = MyProjectSettings.SelectedAux };

        /// <summary>
        /// Needle Cleaning Solution (일단은 aux buffer)
        /// </summary>
        public static Solution NeedleCleaningSolution => new Solution { Name = MyProjectSettings.SelectedAux };

        /// <summary>
        /// Running Buffer (low or high salt)
        /// </summary>
        public static Solution RunningBuffer => new Solution { Name = MyProjectSettings.SelectedBuffer.Name };
        #endregion

        #region Autosampler용 Ligand 넣어줄 Ligand list 따로 두기

        /// <summary>
        /// 컨트롤 Ligand 이름을 Control List에 수정 또는 추후 기억할 수 있도록 전역으로 하나
        /// </summary>
        public static List<AssaySample> ControlLigandList = new List<AssaySample> { new AssaySample { Name = ""} };

        /// <summary>
        /// 타겟 Ligand 이름을 Target List에 수정 또는 추후 기억할 수 있도록 전역으로 하나
        /// </summary>
        public static List<AssaySample> TargetLigandList = new List<AssaySample> { new AssaySample { Name = ""} };

        /// <summary>
        /// LigandTypeList 는 이제 sample panel 에서 사용되는 리스트도 되어버려서 그냥 따로 여기에 넣어두도록 하기로
        /// LigandType, VRM, DRX1, DRX1의 경우 Control 값
        /// DRX1, DRX2, ONCE, NO 의 경우 Target 값
        /// </summary>
        public static ObservableCollection<LigandType> LigandTypeList = new ObservableCollection<LigandType> { LigandType.Target, LigandType.Target, LigandType.Target, LigandType.Target, LigandType.Target, LigandType.Target };

        /// <summary>
        /// 코드가 느려지는 것 방지를 위해 전역변수 DRX2인지에 대한 값
        /// </summary>
        public static bool IsDrx2 = false;

        /// <summary>
        /// 템플릿 샘플의 복사본 생성
        /// </summary>
        public static AssaySample GetCopyFromAssaySampleTemplate(AssaySample assaySampleTemplate)
        {
            // Builds a new sample rather than changing the template. NameForAutosampler is taken
            // from the template's Name, not from its NameForAutosampler, so an
            // autosampler-specific name on the template is dropped. The Sample ingredient list is
            // assigned by reference, so the copy and the template share one list, and editing
            // ingredients through either changes both. A null template throws
            // NullReferenceException.
            return new AssaySample
            {
                Name = assaySampleTemplate.Name,
                NameForAutosampler = assaySampleTemplate.Name,
                Sample = assaySampleTemplate.Sample,
                Solution = assaySampleTemplate.Solution,
                Type = assaySampleTemplate.Type
            };
        }

        /// <summary>
        /// Overwrites both ligand lists of the passed object with new six-entry lists, one string
        /// per position of LigandTypeList, built from the current ControlLigandList,
        /// TargetLigandList and IsDrx2. Because it reads indices 0 to 5 directly, LigandTypeList
        /// must hold at least six entries, or an ArgumentOutOfRangeException is thrown. Later
        /// changes to the static lists or the flag are not reflected until this is called again.
        /// </summary>
        public static void SetLigandsInTrm(TrmParameters trmParameters)
        {
            // Colour 1 rule per position: Control gives the joined control names and Target gives
            // the joined target names. Any other type gives the control names when IsDrx2 is set,
            // otherwise the control string followed by the target string. Example with control
            // {"A"} and target {"B","C"}: Control yields "A", Target yields "B-C", and
            // ControlTarget on DRX2 yields "A".
            trmParameters.Color1LigandList = new List<string> { LigandTypeList[0] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[0] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(ControlLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList) , 
                                                               LigandTypeList[1] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[1] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(ControlLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList),
                                                               LigandTypeList[2] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[2] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(ControlLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList),
                                                               LigandTypeList[3] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[3] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(ControlLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList),
                                                               LigandTypeList[4] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[4] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(ControlLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList),
                                                               LigandTypeList[5] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[5] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(ControlLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList)};
            // Identical to the colour 1 list except in the last branch: for a type that is neither
            // Control nor Target with IsDrx2 set, colour 2 takes the target names. On DRX2 a
            // ControlTarget position therefore splits into control on colour 1 and target on
            // colour 2 (with the example above, "A" and "B-C").
            trmParameters.Color2LigandList = new List<string> { LigandTypeList[0] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[0] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(TargetLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList) , 
                                                               LigandTypeList[1] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[1] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(TargetLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList),
                                                               LigandTypeList[2] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[2] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(TargetLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList),
                                                               LigandTypeList[3] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[3] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(TargetLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList),
                                                               LigandTypeList[4] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[4] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(TargetLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList),
                                                               LigandTypeList[5] == LigandType.Control ? GetLigandName(ControlLigandList) : LigandTypeList[5] == LigandType.Target ? GetLigandName(TargetLigandList) : IsDrx2 ? GetLigandName(TargetLigandList) : GetLigandName(ControlLigandList) + GetLigandName(TargetLigandList)};
        }

        /// <summary>
        /// IList 요소를 하이픈으로 나눈 문자열로 변환
        /// </summary>
        private static string GetLigandName(List<AssaySample> ligandList) // NA-NA1-NA2...
        {
            // A null or empty list yields an empty string instead of throwing, so an unset ligand
            // list adds nothing to the joined names.
            if (ligandList == null || !ligandList.Any()) return "";
            // The first name is used without a leading hyphen, and the loop then puts one before
            // every later name, e.g. names "X", "Y", "Z" give "X-Y-Z".
            string str = ligandList.First().Name;
            for (int i = 1; i < ligandList.Count; i++)
                str += $"-{ligandList[i].Name}";
            // A one-entry list returns that entry's Name unchanged, since the loop body never
            // runs.
            return str;
        }



        /// <summary>
        /// Functionalization과 KM Measurement 수행시 Xva 정보 (Xva는 realtime으로 Function에서 수정하므로 당연히 Xis는 상관없음)
        /// </summary>
        public static TrmParameters TrmFunctionalizationParameters(bool IsPureDna)
        {
            // Returns a new object on every call, so callers may edit it freely. The only input
            // changes DutyCycle: 0.9 when true, 0.7 otherwise. Observation is enabled at index 2
            // only while all six positions are connected, and StoppingMode is "Time" with value
            // 360. ExcitationPower is left at its empty default list, so the clamping in its
            // setter never runs here.
            return new TrmParameters
            {
                AutoIntegrationTime = false,
                BindingType = "0",
                TimeTags = new List<int> { 0, 0, 0, 0 },
                AutoExcitationPower = false,
                Repositioning = false,
                StoppingMode = "Time",
                StoppingValue = 360,
                ParametersFromVr = false,
                BackgroundMeasurement = true,
                ObserveElectrodeList = new List<bool> { false, false, true, false, false, false },
                ConnectElectrodeList = new List<bool> { true, true, true, true, true, true },
                RepulsivePotential = -0.1,
                AttractivePotential = 0.4,
                Frequency = 0.2,
                IntegrationTime = 2,
                DutyCycle = IsPureDna ? 0.9 : 0.7,
                Cycles = 0,
                Task = "KM Measurement",
                ParameterVrPosition = 0,
                ItemFolded = true
            };
        }

        /// <summary>
        /// 사용되는 TRM 파라미터 6가지 사용하는 함수
        /// </summary>
        public static TrmParameters TrmStopFlowParameters(bool isStaticMode)
        {
            // Also new on each call. In static mode both potentials are -0.1, so the result's
            // IsStatic is true; otherwise they are -0.3 and 0.50 and IsStatic is false.
            // ObserveElectrodeList, AutoExcitationPower, ParametersFromVr and ExcitationPower keep
            // their defaults (empty lists and false), and StoppingMode is "Runs" with value 1.
            return new TrmParameters
            {
                AutoIntegrationTime = false,
                BindingType = "0",
                TimeTags = new List<int> { 0, 0, 0, 0 },
                Repositioning = false,
                StoppingMode = "Runs",
                StoppingValue = 1,
                BackgroundMeasurement = false,
                ConnectElectrodeList = new List<bool> { false, false, false, false, false, false },
                RepulsivePotential = isStaticMode ? -0.1 : -0.3,
                AttractivePotential = isStaticMode ? -0.1 : 0.50,
                IntegrationTime = 2,
                Frequency = 5,
                Cycles = 20,
                DutyCycle = 0.7,
                Task = "KM Measurement",
                ParameterVrPosition = 0,
                ItemFolded = false
            };

        }



        /// <summary>
        /// Funcionalization 샘플에서 메인만 뽑아내주는 함수
        /// </summary>
        public static List<AssaySample> FuncElc(List<AssaySample> samples, string mode)
        {
            // Only the mode "static" (exact, case-sensitive match) filters; any other string,
            // including null, returns the input list itself.
            List<AssaySample> funcSamples = new List<AssaySample>();
            if (mode == "static")
            {
                // Picks one sample: among samples whose Sample list is non-empty, the one whose
                // entry at MainSampleIndex has the lowest Concentration; ties keep input order
                // because OrderBy is stable. E.g. main concentrations 2e-7, 5e-8 and 1e-6 select
                // the 5e-8 sample. MainSampleIndex must be in range for every non-empty sample. If
                // none qualify, FirstOrDefault gives null and the returned list holds a single
                // null entry.
                funcSamples.Add(
                    samples.Where(x => x.Sample.Any())
                        .OrderBy(x => x.Sample[x.MainSampleIndex].Concentration).FirstOrDefault());
            }
            else
            {
                // No copy is made: the caller's list is returned, so adding or removing items in
                // the result changes the original.
                funcSamples = samples;
            }
            return funcSamples;

        }



        /// <summary>
        /// 실제 TRM element에 들어갈 파라미터, 참조군 파라미터 설정하는 함수
        /// </summary>
        public static TrmParameters GetTrmParameterCopy(TrmParameters trmParameters, bool isReference = false)
        {
            // 항상 예외없이 있는 항목만 새로 내부에서 생성해주고, 나머지는 기존의 것을 복사. 어차피 KM Measurement에 정의된 항목만 뽑으니 별일 없다
            var useDna1 = MyProjectSettings.SelectGreenLedMode.Contains("Ref") ? "100" : "0";
            // A LED mode containing "Ref" (case-sensitive) maps to "100" and anything else to "0";
            // green feeds useDna1 and red feeds useDna2. Both mode strings must be non-null, or
            // Contains throws.
            var useDna2 = MyProjectSettings.SelectRedLedMode.Contains("Ref") ? "100" : "0";
            // Presets in this class are single shared static instances, and copying them here
            // gives an object whose edits do not reach the preset. Scalars are copied and every
            // list is rebuilt as a new List with the same items, so all source lists must be
            // non-null. The reference lists are not copied but rebuilt below. ExcitationPower is
            // assigned after AutoExcitationPower, so its setter sees the copied flag and, when it
            // is false, raises nonzero values below 1 to 1 in the new list only.
            TrmParameters result = new TrmParameters
            {
                AutoIntegrationTime = trmParameters.AutoIntegrationTime,
                BindingType = trmParameters.BindingType,
                TimeTags = new List<int>(trmParameters.TimeTags),
                AutoExcitationPower = trmParameters.AutoExcitationPower,
                Repositioning = trmParameters.Repositioning,
                StoppingMode = trmParameters.StoppingMode,
                StoppingValue = trmParameters.StoppingValue,
                ParametersFromVr = trmParameters.ParametersFromVr,
                BackgroundMeasurement = trmParameters.BackgroundMeasurement,
                ObserveElectrodeList = new List<bool>(trmParameters.ObserveElectrodeList),
                ConnectElectrodeList = new List<bool>(trmParameters.ConnectElectrodeList),
                RepulsivePotential = trmParameters.RepulsivePotential,
                AttractivePotential = trmParameters.AttractivePotential,
                Frequency = trmParameters.Frequency,
                IntegrationTime = trmParameters.IntegrationTime,
                Cycles = trmParameters.Cycles,
                DutyCycle = trmParameters.DutyCycle,
                Task = trmParameters.Task,
                ParameterVrPosition = trmParameters.ParameterVrPosition,
                ItemFolded = trmParameters.ItemFolded,
                Color1LigandList = new List<string>(trmParameters.Color1LigandList),
                Color2LigandList = new List<string>(trmParameters.Color2LigandList),
                ExcitationPower = new List<double>(trmParameters.ExcitationPower),
            };

            // A reference step marks all six positions of both colours with "100", whatever the
            // LED modes and ligand types.
            if (isReference)
            {
                result.Color1ReferenceList = new List<string> { "100", "100", "100", "100", "100", "100" };
                result.Color2ReferenceList = new List<string> { "100", "100", "100", "100", "100", "100" };
            }
            else
            {
                // Colour 1 per position: Control or ControlTarget takes the green value (useDna1),
                // and any other type takes the red value (useDna2). Example with the green mode
                // containing "Ref" and the red one not: Control gives "100" and Target gives "0".
                // Like SetLigandsInTrm, this needs at least six LigandTypeList entries.
                result.Color1ReferenceList = new List<string> { LigandTypeList[0] == LigandType.Control || LigandTypeList[0] == LigandType.ControlTarget ? useDna1 : useDna2,
                                                                                LigandTypeList[1] == LigandType.Control || LigandTypeList[1] == LigandType.ControlTarget ? useDna1 : useDna2,
                                                                                LigandTypeList[2] == LigandType.Control || LigandTypeList[2] == LigandType.ControlTarget ? useDna1 : useDna2,
                                                                                LigandTypeList[3] == LigandType.Control || LigandTypeList[3] == LigandType.ControlTarget ? useDna1 : useDna2,
                                                                                LigandTypeList[4] == LigandType.Control || LigandTypeList[4] == LigandType.ControlTarget ? useDna1 : useDna2,
                                                                                LigandTypeList[5] == LigandType.Control || LigandTypeList[5] == LigandType.ControlTarget ? useDna1 : useDna2};
                // Colour 2 mirrors this: Target or ControlTarget takes the red value and any other
                // type the green value. In the same example Control gives "100" and Target "0",
                // while ControlTarget gives "0" here but "100" on colour 1.
                result.Color2ReferenceList = new List<string> { LigandTypeList[0] == LigandType.Target || LigandTypeList[0] == LigandType.ControlTarget ? useDna2 : useDna1,
                                                                                LigandTypeList[1] == LigandType.Target || LigandTypeList[1] == LigandType.ControlTarget ? useDna2 : useDna1,
                                                                                LigandTypeList[2] == LigandType.Target || LigandTypeList[2] == LigandType.ControlTarget ? useDna2 : useDna1,
                                                                                LigandTypeList[3] == LigandType.Target || LigandTypeList[3] == LigandType.ControlTarget ? useDna2 : useDna1,
                                                                                LigandTypeList[4] == LigandType.Target || LigandTypeList[4] == LigandType.ControlTarget ? useDna2 : useDna1,
                                                                                LigandTypeList[5] == LigandType.Target || LigandTypeList[5] == LigandType.ControlTarget ? useDna2 : useDna1 };
            }

            // The source's own reference lists are never read, so only isReference, the current
            // LED modes and the ligand types decide them.
            return result;
        }

        /// <summary>
        /// Built once, when GlobalParameters first initializes, from the settings and RunningBuffer
        /// at that moment, so later changes to the chip or buffer do not update it. By then
        /// ProjectContainer.GetProjectSettings() must return settings with a non-null SelectedChip,
        /// and DefinedParameters.SampleTypeList needs at least five entries. Otherwise the type
        /// initializer fails with TypeInitializationException and the class cannot be used. This is
        /// one shared instance, so edits to its fields are seen everywhere.
        /// </summary>
        public static readonly AssaySample DefaultComlementaryDna = new AssaySample
        {
                Name = MyProjectSettings.SelectedChip.DefaultcNL,
                NameForAutosampler = MyProjectSettings.SelectedChip.DefaultcNL,
                Sample = new List<Ingredient>(){ new Ingredient { Concentration = 0.5e-6, MolecularWeight = 0.0 }},
                Solution = RunningBuffer,
                Type = DefinedParameters.SampleTypeList[4]
        };

        /// <summary>
        /// Same pattern with the chip's DefaultLigand name, concentration 0.2e-6, molecular weight
        /// 1.0 and sample type index 3, also fixed at type initialization. RunningBuffer is a
        /// property rather than a field, so it reads the settings at that point instead of
        /// depending on field order.
        /// </summary>
        public static readonly AssaySample NtaComlementaryDna = new AssaySample
        {
            Name = MyProjectSettings.SelectedChip.DefaultLigand,
            NameForAutosampler = MyProjectSettings.SelectedChip.DefaultLigand,
            Sample = new List<Ingredient>() { new Ingredient { Concentration = 0.2e-6, MolecularWeight = 1.0 }},
            Solution = RunningBuffer,
            Type = DefinedParameters.SampleTypeList[3]
        };

        #endregion

        #region Solution Lists
        /// <summary>
        /// Six low-salt names in the same order as the high-salt list below: each entry there has
        /// the same prefix with 140 in place of 40, e.g. index 0 is "P40" here and "P140" there.
        /// </summary>
        public static readonly List<string> LowSaltBufferList = new List<string>{"P40", "PE40", "T40", "TE40", "H40", "HE40"};
        /// <summary>
        /// Static readonly only fixes the reference; the list itself can still be changed and is
        /// shared by every caller.
        /// </summary>
        public static readonly List<string> HighSaltBufferList = new List<string>{"P140", "PE140", "T140", "TE140", "H140", "HE140"};
        #endregion

        #region Pre-defined Ligand Immobilization Parameters (TRM Measurement Pro)

        /// <summary>
        /// Add DNAs, Ligands 전의 TRM parameters (static)
        /// </summary>
        public static readonly TrmParameters TrmStatusParameters = new TrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "0",
            TimeTags = new List<int> { 0, 0, 0, 0 },
            AutoExcitationPower = false,
            Repositioning = true,
            StoppingMode = "Runs",
            StoppingValue = 1,
            ParametersFromVr = true,
            BackgroundMeasurement = false,
            ObserveElectrodeList = new List<bool> { true, true, true, true, true, true },
            ConnectElectrodeList = new List<bool> { false, false, false, false, false, false },
            RepulsivePotential = -0.3,
            AttractivePotential = 0.50,
            Frequency = 5,
            IntegrationTime = 2,
            Cycles = 5,
            DutyCycle = 0.5,
            Task = "KM Measurement",
            ParameterVrPosition = 0,
            ItemFolded = false
        };


        /// <summary>
        /// Sizing check 용 TRM 파라미터 6가지 (반복문을 돌릴떄 condition dna)
        /// </summary>
        public static readonly TrmParameters TrmStatusParametersForSizing = new TrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "0",
            TimeTags = new List<int> { 0, 0, 0, 0 },
            Repositioning = false,
            StoppingMode = "Runs",
            StoppingValue = 1,
            BackgroundMeasurement = false,
            ConnectElectrodeList = new List<bool> { false, false, false, false, false, false },
            RepulsivePotential = -0.3,
            AttractivePotential = 0.50,
            IntegrationTime = 2,
            Frequency = 5,
            Cycles = 20,
            DutyCycle = 0.7,
            Task = "KM Measurement",
            ParameterVrPosition = 0,
            ItemFolded = false
        };

        /// <summary>
        /// Surface Passivation에 사용되는 TRM parameters
        /// </summary>
        public static readonly TrmParameters TrmPassivationParameters = new TrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "0",
            TimeTags = new List<int> { 0, 0, 0, 0 },
            AutoExcitationPower = false,
            Repositioning = true,
            StoppingMode = "Run until stop",
            StoppingValue = 0,
            ParametersFromVr = false,
            BackgroundMeasurement = true,
            ObserveElectrodeList = new List<bool> { false, false, true, false, false, false },
            ConnectElectrodeList = new List<bool> { true, true, true, true, true, true },
            RepulsivePotential = -0.4,
            AttractivePotential = 0.4,
            Frequency = 0.2,
            IntegrationTime = 2,
            Cycles = 0,
            DutyCycle = 0.5,
            Task = "KM Measurement",
            ParameterVrPosition = 0,
            ItemFolded = false
        };

        /// <summary>
        /// 실제로 amine-SAM 상태의 다이에 Functionalize를 시작할때 사용되는 TRM parameters
        /// </summary>
        public static readonly TrmParameters TrmFunctionalizationParametersForAssociationNta = new TrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "1",
            TimeTags = new List<int> { 0, 0, 0, 0 },
            AutoExcitationPower = true,
            Repositioning = false,
            StoppingMode = "Run until stop",
            StoppingValue = 0,
            ParametersFromVr = false,
            BackgroundMeasurement = true,
            ConnectElectrodeList = new List<bool> { false, false, false, false, false, false },
            RepulsivePotential = -0.3,
            AttractivePotential = 0.50,
            IntegrationTime = 1,
            Cycles = 0,
            DutyCycle = 0.65,
            Task = "KM Measurement",
            ParameterVrPosition = 0,
            ItemFolded = true
        };

        /// <summary>
        /// Ligand functionalization후 불안정했던 것 안정화(picoTRM에서 Function전 Catch per cycle)
        /// </summary>
        public static readonly TrmParameters TrmParametersForRegenerationNta = new TrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "0",
            TimeTags = new List<int> { 0, 0, 0, 0 },
            AutoExcitationPower = false,
            Repositioning = false,
            StoppingMode = "Run until stop",
            StoppingValue = 3,
            ParametersFromVr = false,
            BackgroundMeasurement = true,
            ConnectElectrodeList = new List<bool> { true, true, true, true, true, true },
            RepulsivePotential = -0.1,
            AttractivePotential = 0.45,
            Frequency = 0.2,
            IntegrationTime = 2,
            Cycles = 0,
            DutyCycle = 0.5,
            Task = "KM Measurement",
            ParameterVrPosition = 0,
            ItemFolded = true
        };

        /// <summary>
        /// binding buffer trm
        /// </summary>
        public static readonly TrmParameters TrmParametersForAssociation = new TrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "1",
            TimeTags = new List<int> { 0, 0, 0, 0 },
            Repositioning = false,
            StoppingMode = "Run until stop",
            StoppingValue = 1,
            BackgroundMeasurement = true,
            ConnectElectrodeList = new List<bool> { false, false, false, false, false, false },
            IntegrationTime = 1,
            Cycles = 0,
            DutyCycle = 0.65,
            Task = "KM Measurement",
            ParameterVrPosition = 0,
            ItemFolded = true
        };

        /// <summary>
        /// kinetics buffer trm
        /// </summary>
        public static readonly TrmParameters TrmParametersForKinetics = new TrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "3",
            TimeTags = new List<int> { 0, 0, 0, 0 },
            Repositioning = false,
            StoppingMode = "Run until stop",
            StoppingValue = 1,
            BackgroundMeasurement = true,
            ConnectElectrodeList = new List<bool> { false, false, false, false, false, false },
            IntegrationTime = 1,
            Cycles = 0,
            DutyCycle = 0.65,
            Task = "KM Measurement",
            ParameterVrPosition = 0,
            ItemFolded = true
        };

        /// <summary>
        /// dissociation buffer trm
        /// </summary>
        public static readonly TrmParameters TrmParametersForDissociation = new TrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "2",
            TimeTags = new List<int> { 0, 0, 15, 0 }, // 15초 후부터 dissociation 되니까
            Repositioning = false,
            StoppingMode = "Run until stop",
            StoppingValue = 1,
            BackgroundMeasurement = true,
            ConnectElectrodeList = new List<bool> { false, false, false, false, false, false },
            IntegrationTime = 1,
            DutyCycle = 0.65,
            Task = "KM Measurement",
            ParameterVrPosition = 0,
            ItemFolded = true
        };

        /// <summary>
        /// Melting curve
        /// </summary>
        public static readonly TrmParameters TrmMeltParameters = new TrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "0",
            TimeTags = new List<int> { 0, 0, 0, 0 },
            Repositioning = false,
            StoppingMode = "Run until stop",
            StoppingValue = 600,
            ParametersFromVr = false,
            BackgroundMeasurement = true,
            ConnectElectrodeList = new List<bool> { false, false, false, false, false, false },
            Frequency = 10,
            IntegrationTime = 2,
            Cycles = 0,
            DutyCycle = 0.5,
            Task = "KM Measurement",
            ParameterVrPosition = 0,
            ItemFolded = false
        };

        #endregion

        #region Pre-defined Voltammogram Measurement Parameters (VRM Measurement Pro)

        /// <summary>
        /// 프리셋
        /// </summary>
        public static readonly VrmParameters VrmParametersTemplate = new VrmParameters
        {
            AutoIntegrationTime = false,
            BindingType = "0",
            TimeTags = new List<int> { 0, 0, 0, 0 },
            AutoExcitationPower = true,
            Repositioning = true,
            StoppingMode = "Runs",
            StoppingValue = 1,
            ParametersFromVr = true,
            BackgroundMeasurement = false,
            Task = "VRM Measurement",
            ExcitationPower = new List<double> { 1.5, 1.5 },
            ItemFolded = false
        };

        #endregion
    }
}
