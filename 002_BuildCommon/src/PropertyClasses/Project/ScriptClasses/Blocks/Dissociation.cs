/*
 * Builds the XML script node for a dissociation step, in which buffer runs through the auto
 * channel during a measurement, and estimates its buffer use and run time. WithPeristalticPump and
 * Flow choose one of three layouts: syringe below flow 500, syringe at 500 or more, or peristaltic
 * pump. The syringe layouts first aspirate buffer. Every layout sets the temperature, waits,
 * dispenses and stops the measurement. SetSampleConsumptionValues branches on the same conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Bricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    [Serializable]
    public class Dissociation : AnalysisBlock
    {
        public string ClassName = "Dissociation";

        /// <summary>
        /// Unlike in Association, volume, flow and temperature are integers here.
        /// </summary>
        public int Volume;
        public int Flow;
        public int Temperature;
        public TrmParameters TrmMeasParameters;
        public bool WithPeristalticPump;

        public Dissociation()
        {
            AnalysisName = "Dissociation";
            AnalysisType = "Kinetics";
        }

        public override XElement CreateScript()
        {
            var returnValue = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAnalysisParametersAsXElement(AnalysisName, AnalysisType)
            );

            // A syringe run below flow 500 aspirates the volume plus the channel volume, for
            // example 200 + InjectVolumeChannel; at 500 or more it aspirates only Volume. With the
            // peristaltic pump no aspiration is scripted.
            if (!WithPeristalticPump && Flow < 500)
            {
                returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + (Volume + GlobalParameters.InjectVolumeChannel) + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", (Volume + GlobalParameters.InjectVolumeChannel).ToString(), false, false, false, "Pickup only", "11", "1", false, "None", false, "Syringe")
                ));
            }
            else if (!WithPeristalticPump && Flow >= 500)
            {
                returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + Volume + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", Volume.ToString(), false, false, false, "Pickup only", "11", "1", false, "None", false, "Syringe")
                ));
            }

            returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                                new XAttribute("name", "Set Temperature to " + Temperature + "&#176;C"),
                                ScriptMethods.GetTempRampParamsAsXElement(Temperature.ToString(), "100", true, "1")
                ));

            // Runs before the measurement parameters below are serialized from the same object.
            GlobalParameters.SetLigandsInTrm(TrmMeasParameters);

            // A slow syringe run waits 20 s, pushes the channel volume at a fixed rate of 4000,
            // and then pushes Volume at Flow. Inside this branch the peristaltic checks are always
            // false, so the channel dispense is always present and the pump is always the syringe.
            if (!WithPeristalticPump && Flow < 500)
            {
                returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dissociation"),
                ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmMeasParameters),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Wait 20s"),
                ScriptMethods.GetWaitParametersAsXElement(20, true)),
                !WithPeristalticPump ? new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + GlobalParameters.InjectVolumeChannel + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement("4000", GlobalParameters.InjectVolumeChannel.ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")) : null,
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + Volume + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(Flow.ToString(), Volume.ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, WithPeristalticPump ? "Peristaltic" : "Syringe")),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Stop Measurement"),
                ScriptMethods.GetStopMeasurementParametersAsXElement(true))
                ));
            }
            else
            {
                // A fast syringe run, and any peristaltic run, waits 30 s and dispenses only
                // Volume at Flow, with WithPeristalticPump choosing the pump.
                returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dissociation"),
                ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmMeasParameters),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Wait 30s"),
                ScriptMethods.GetWaitParametersAsXElement(30, true)),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + Volume + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(Flow.ToString(), Volume.ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, WithPeristalticPump ? "Peristaltic" : "Syringe")),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Stop Measurement"),
                ScriptMethods.GetStopMeasurementParametersAsXElement(true)))
                );
            }

            return returnValue;
        }

        /// <summary>
        /// Dissociation has no nested blocks, so there is nothing to create.
        /// </summary>
        public override void CreateScriptInstances()
        {

        }

        public override void SetSampleConsumptionValues()
        {
            // One buffer entry whose volume matches the syringe aspiration: Volume plus
            // InjectVolumeChannel below flow 500, otherwise Volume, and Volume also when the
            // peristaltic pump is used. Samples is appended to, not cleared.
            var aspirateFromCapture = AssaySample.CreateAssaySample("", -3);
            aspirateFromCapture.InjectionVolume = Volume + ((!WithPeristalticPump && Flow < 500) ? GlobalParameters.InjectVolumeChannel : 0);

            Samples.AddRange(new List<AssaySample>
            {
                aspirateFromCapture
            });

            // The time is the fixed 35 and 10 plus one Volume/Flow × 60 term. Syringe runs add 12
            // and a second such term, and slow syringe runs also add the channel volume at Flow.
            // Volume 200, Flow 100 with the syringe gives 35 + 12 + 120 + 0.6 ×
            // InjectVolumeChannel + 10 + 120; with the peristaltic pump it gives 35 + 10 + 120 =
            // 165. Flow is not checked, so Flow 0 makes the double divisions infinite, or NaN when
            // Volume is also 0.
            TimeConsumption = 35 + (!WithPeristalticPump ? 12 + ((Volume / (double)Flow) * 60) : 0) + ((!WithPeristalticPump && Flow < 500) ? (GlobalParameters.InjectVolumeChannel / (double)Flow * 60) : 0) + 10 + ((Volume / (double)Flow) * 60);
        }
    }
}
