/*
 * Builds the XML script node for an association step and estimates the buffer and time the step
 * consumes. SetSampleConsumptionValues has to run first, because it calls CreateScriptInstances,
 * which creates the SamplePickup that CreateScript fills with the samples and nests first in its
 * output. The script then aspirates a correction volume of buffer and sets the temperature. Next
 * it runs a measurement while dispensing into the auto channel, and then aspirates and dispenses
 * to waste up to three times the volume. Last, it passes the first sample to AddNewLigand.
 */
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Bricks;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Blocks
{
    [Serializable]
    public class Association : LigandChangerBlock
    {
        public string ClassName = "Association";

        public List<AssaySample> SamplesList;

        public double Volume;
        public int Flow;
        public double Temperature;
        public TrmParameters TrmMeasParameters;

        public bool AddLigand;
        public bool IsIndependent = true;
        public bool WithPeristalticPump;

        public Association()
        {
            AnalysisName = "Association";
            AnalysisType = "Kinetics";

            // A stand-alone Association does not change the ligand; the instance embedded in
            // AssociationHisTag sets this to true.
            CanChangeLigand = false;
            IsIndependent = true;
        }

        private SamplePickup associationPickup;

        /// <summary>
        /// Computed once per instance from the global parameters when the object is constructed.
        /// The 25 is the same constant SetSampleConsumptionValues assigns as each sample's dead
        /// volume. For example, InjectVolumeChannel 200 and LoadVolumeAutosampler 100 would give
        /// 75.
        /// </summary>
        private double CorrectionVolume = GlobalParameters.InjectVolumeChannel - (GlobalParameters.LoadVolumeAutosampler + 25);

        public override XElement CreateScript()
        {
            var returnValue = new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", ClassName),
                ScriptMethods.GetAnalysisParametersAsXElement(AnalysisName, AnalysisType)
            );

            // A null or empty list, or one holding a null entry, yields a node with only the
            // analysis parameters, with no fluidics and no ligand change.
            if (SamplesList == null || !SamplesList.Any() || SamplesList.Any(x => x == null))
            {
                return returnValue;
            }

            // associationPickup is only assigned in CreateScriptInstances, so that must have run
            // before this point.
            associationPickup.WithCleaning = true;
            associationPickup.SamplesList = SamplesList;
            associationPickup.IsIndependent = IsIndependent;

            returnValue.Add(associationPickup.CreateScript());

            returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + CorrectionVolume + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", CorrectionVolume.ToString(), false, false, false, "Pickup only", "11", "1", false, "None", false, "Syringe")
            ));

            returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Set Temperature to " + Temperature + "&#176;C"),
                ScriptMethods.GetTempRampParamsAsXElement(Temperature.ToString(), "100", true, "1")
            ));

            // Runs before GetTrmMeasurementsParamsAsXElement serializes the same TrmMeasParameters
            // below.
            GlobalParameters.SetLigandsInTrm(TrmMeasParameters);

            // Below flow 440, the syringe pushes the channel volume at a fixed rate of 500 and
            // then only the sample volume at Flow. From 440 up, one dispense moves both volumes at
            // Flow, and only in that case does WithPeristalticPump choose the pump.
            if (Flow < 440)
            {
                returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Association"),
                ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmMeasParameters),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + GlobalParameters.InjectVolumeChannel + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement("500", GlobalParameters.InjectVolumeChannel.ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + Volume + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(Flow.ToString(), Volume.ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, "Syringe")),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Stop Measurement"),
                ScriptMethods.GetStopMeasurementParametersAsXElement(true)))
                );
            }
            else
            {
                returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Association"),
                ScriptMethods.GetTrmMeasurementsParamsAsXElement(TrmMeasParameters),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + (Volume + GlobalParameters.InjectVolumeChannel) + "&#181;l to Auto Channel"),
                ScriptMethods.GetFluidicParamsAsXElement(Flow.ToString(), (Volume + GlobalParameters.InjectVolumeChannel).ToString(), false, false, false, "Dispense only", "10", "0", false, "None", false, WithPeristalticPump ? "Peristaltic" : "Syringe")),
                new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Stop Measurement"),
                ScriptMethods.GetStopMeasurementParametersAsXElement(true)))
                );
            }

            // The waste volume is three times the sample volume, capped at the syringe maximum:
            // Volume 100 gives 300 unless the syringe holds less.
            var aspirateFromCapture = 3 * Volume > FluidicPump.SyringePump.GetMaximumVolume() ? FluidicPump.SyringePump.GetMaximumVolume() : 3 * Volume;

            returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Aspirate " + aspirateFromCapture + "&#181;l from Pump: Buffer"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", aspirateFromCapture.ToString(), false, false, false, "Pickup only", "11", "1", false, "None", false, "Syringe")
            ));

            returnValue.Add(new XElement(ScriptMethods.GetNextSequentialNodeName(),
                new XAttribute("name", "Dispense " + aspirateFromCapture + "&#181;l to Waste"),
                ScriptMethods.GetFluidicParamsAsXElement("8000", aspirateFromCapture.ToString(), false, false, false, "Dispense only", "11", "1", false, "None", false, "Syringe")
            ));

            // First cannot throw here because the guard above already returned on an empty list.
            AddNewLigand(SamplesList.First());

            return returnValue;
        }

        public override void CreateScriptInstances()
        {
            associationPickup = new SamplePickup
            {
                WithCleaning = true
            };
        }

        public override void SetSampleConsumptionValues()
        {
            // Each call replaces associationPickup with a fresh instance, so pickup settings from
            // earlier calls do not carry over.
            CreateScriptInstances();

            if (SamplesList == null || !SamplesList.Any() || SamplesList.Any(x => x == null))
            {
                return;
            }

            // Every sample gets the block volume as its injection volume and a fixed dead volume
            // of 25.
            foreach (var assaySample in SamplesList)
            {
                assaySample.InjectionVolume = Volume;
                assaySample.DeadVolume = 25;
            }

            associationPickup.Samples.Clear();
            associationPickup.WithCleaning = true;
            associationPickup.SamplesList = SamplesList;
            associationPickup.IsIndependent = IsIndependent;

            associationPickup.SetSampleConsumptionValues();

            // One buffer entry covers both buffer aspirations in CreateScript: the correction
            // volume plus three times the sample volume. It is listed before the pickup's samples.
            // Samples is appended to, not cleared, so callers clear it before recomputing.
            var aspirateFromCapture = AssaySample.CreateAssaySample("", -3);
            aspirateFromCapture.InjectionVolume = CorrectionVolume + (3 * Volume);

            Samples.AddRange(new List<AssaySample>
            {
                aspirateFromCapture  //Automatically added volume for correction volume after Association step
            });

            // With Flow 0, TimeConsumption is left unchanged and no division by zero happens.
            // Otherwise the time is the pickup time, plus 3 × Volume × 0.0225, plus 50, plus the
            // dispense term. For Volume 100 and Flow 200 that is pickup + 6.75 + 50 + (60 + 0.5 ×
            // 60) = pickup + 146.75.
            if (Flow > 0)
            {
                TimeConsumption = associationPickup.TimeConsumption + (3 * Volume * 0.000375 * 60.0d) + 50 + //automatic addition of sample volume from capture flow cell after Association step 
                   (Flow < 500 ? 60.0d + (Volume / (double)Flow * 60.0d) : (Volume / (double)Flow * 40.0d));
            }
            
            Samples.AddRange(associationPickup.Samples);
        }
    }
}
