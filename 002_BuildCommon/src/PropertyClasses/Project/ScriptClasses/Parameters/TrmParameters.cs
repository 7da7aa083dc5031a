/*
 * Serializable settings bag for one TRM measurement step, built and copied by GlobalParameters.
 * The ExcitationPower setter reads AutoExcitationPower, so assignment order matters, and IsStatic
 * is derived from the two potentials rather than stored.
 */
using System;
using System.Collections.Generic;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Parameters
{
    [Serializable]
    public class TrmParameters // trm은 excitation power를 0.1 이 아니라 정수로 받음
    {
        #region Previous Parameters
        public bool AutoIntegrationTime { get; set; }

        public string StoppingMode { get; set; }

        public int StoppingValue { get; set; }
        public bool BackgroundMeasurement { get; set; }

        public bool Repositioning { get; set; }

        public bool ParametersFromVr { get; set; }

        public bool AutoExcitationPower { get; set; }

        public string BindingType { get; set; }
        #endregion

        #region Current Parameters
        public double RepulsivePotential { get; set; }

        public double AttractivePotential { get; set; }

        public double Frequency { get; set; }

        public List<double> ExcitationPower
        {
            get => _excitationPower;

            set
            {
                // When automatic power is off, every nonzero entry below 1, negatives included, is
                // replaced by 1 inside the given list, so the caller's list changes too; e.g.
                // {0.3, 0, 2} becomes {1, 0, 2}. The check reads AutoExcitationPower at the moment
                // of assignment, so that flag must be set first.
                if (!AutoExcitationPower)
                {
                    for (int i = 0; i < value.Count; i++)
                        if (value[i] < 1 && Math.Abs(value[i]) > LED_OFF_VALUE) value[i] = 1; // 웹에서 실시간으로 쓰일 때를 방지하기 위해 0.1 혹은 0.3 과 같은 강제적인 조치
                }

                _excitationPower = value;
            }
        }

        public double IntegrationTime { get; set; }

        public int Cycles { get; set; }

        public double DutyCycle { get; set; }

        public int ParameterVrPosition { get; set; }

        public bool ItemFolded { get; set; }
        #endregion

        /// <summary>
        /// double.Epsilon is the smallest positive double, so this is true only when the two
        /// potentials are exactly equal, as with -0.1 and -0.1 from TrmStopFlowParameters(true).
        /// </summary>
        public bool IsStatic => Math.Abs(RepulsivePotential - AttractivePotential) < LED_OFF_VALUE;

        public void SetExcitationPowerValue(bool isDrx2, string selectGreenLedMode, string selectRedLedMode, double powerGreen, double powerRed)
        {
            // Outside DRX2 both powers pass through. On DRX2 a colour keeps its power only if its
            // LED mode contains "Green" or "Red" respectively, and is otherwise 0; e.g. a red mode
            // lacking "Red" gives {powerGreen, 0}. Assigning through the property applies the
            // clamping above.
            double green = !isDrx2 || (isDrx2 && selectGreenLedMode.Contains("Green")) ? powerGreen : 0;
            double red = !isDrx2 || (isDrx2 && selectRedLedMode.Contains("Red")) ? powerRed : 0;
            ExcitationPower = new List<double> { green, red };
        }

        // 언제든지 값을 변경해도 그에 맞게 수행되는 메소드들은 주소를 받아오게 만들어둔 상태. (run)
        #region IList 변수
        public List<int> TimeTags { get; set; } = new List<int>();

        public List<bool> ObserveElectrodeList { get; set; } = new List<bool>();

        public List<bool> ConnectElectrodeList { get; set; } = new List<bool>();

        private List<double> _excitationPower = new List<double>();

        public List<string> Color1LigandList { get; set; } = new List<string>();

        public List<string> Color2LigandList { get; set; } = new List<string>();

        public List<string> Color1ReferenceList { get; set; } = new List<string>();
        public List<string> Color2ReferenceList { get; set; } = new List<string>();

        #endregion

        public string Task { get; set; } = "TRM";

        /// <summary>
        /// Serves as the nonzero test: any magnitude above double.Epsilon counts as nonzero.
        /// </summary>
        private const double LED_OFF_VALUE = double.Epsilon;
    }
}
