using System;
using System.Collections.Generic;
using Build.Common.Enums;
using Build.Common.PropertyClasses.Project.Kinetic;
using Build.Common.PropertyClasses.Project.KineticSizing;
using Build.Common.PropertyClasses.Project.Regeneration;
using Build.Common.PropertyClasses.Project.SampleClasses;
using Build.Common.PropertyClasses.Project.ScriptClasses.Assays;
using Build.Common.PropertyClasses.Project.ScriptClasses.Blocks;
using Build.Common.PropertyClasses.Project.ScriptClasses.MiniBricks;
using Build.Common.PropertyClasses.Project.ScriptClasses.Parameters;
using Build.Common.PropertyClasses.Project.Size;
using Build.Common.PropertyClasses.Project.Temperature;
using Build.Common.PropertyClasses.Project.Titration;
using Build.Common.PropertyClasses.Project.Wash;
using Build.Common.PropertyClasses.Project.Passivation;
using Build.Common.PropertyClasses.Project.Vent;
using System.Xml.Linq;

namespace Build.Common.PropertyClasses.Project.ScriptClasses.Tools
{
    /// <summary>
    /// One measurement channel: an ordered list of assays and tools whose scripts are written in
    /// list order and whose run time and samples are summed per channel.
    /// </summary>
    [Serializable]
    public class Channel : SwitchBuildScriptBlock
    {
        public int ChannelNumber;
        public List<Assay> AssaysAndToolsList;
        public double TotalTime;
        public List<AssaySample> AllSamples;
        public PumpTempDefault pumpTempDefault;

        /// <summary>
        /// Defaults give channel 1 with an empty list, zero run time and no samples.
        /// </summary>
        public Channel()
        {
            pumpTempDefault = new PumpTempDefault();
            TotalTime = 0;
            AllSamples = new List<AssaySample>();
            ChannelNumber = 1;
            AssaysAndToolsList = new List<Assay>();
        }

        /// <summary>
        /// Nothing to prepare here; each assay builds its own script instances during its
        /// consumption pass.
        /// </summary>
        public override void CreateScriptInstances()
        {
            return;
        }

        /// <summary>
        /// Recomputes the channel totals from scratch, so calling it again does not double count
        /// time or samples.
        /// </summary>
        public override void SetSampleConsumptionValues()
        {
            TotalTime = 0;
            AllSamples.Clear();

            // Each assay refreshes its own values before its script class is read, so the totals
            // match the current settings.
            for (int i = 0; i < AssaysAndToolsList.Count; i++)
            {
                Assay assay = AssaysAndToolsList[i];
                FileType assayType = assay.Type;

                

                        // Types not listed fall through without adding time or samples; a new
                        // assay type must get its own case here or it is silently left out of the
                        // totals.
                        switch (assayType)
                        {
                            case FileType.WashFile:
                                            // The cast must match the script class stored for this
                                            // file type, otherwise it throws InvalidCastException.
                                            Rinse script7 = (Rinse)((WashAssay)assay).ScriptClass;        //Cast assay script to the needed script type
                                            ((WashAssay)assay).SetSampleConsumptionValues();//Call reset function for values written to the script class of the assay
                                            TotalTime = TotalTime + script7.TimeConsumption;              //Calculate channel run time
                                            AllSamples.AddRange(script7.Samples);                         //Add samples to channel list
                                            continue;
                            case FileType.VentFile:
                                            Standby script8 = (Standby)((VentAssay)assay).ScriptClass;        //Cast assay script to the needed script type
                                            ((VentAssay)assay).SetSampleConsumptionValues();//Call reset function for values written to the script class of the assay
                                            TotalTime = TotalTime + script8.TimeConsumption;              //Calculate channel run time
                                            AllSamples.AddRange(script8.Samples);                         //Add samples to channel list
                                            continue;
                            case FileType.PassivationFile:
                                            Passivation script9 = (Passivation)((PassivationAssay)assay).ScriptClass;        //Cast assay script to the needed script type
                                            ((PassivationAssay)assay).SetSampleConsumptionValues();//Call reset function for values written to the script class of the assay
                                            TotalTime = TotalTime + script9.TimeConsumption;
                                            AllSamples.AddRange(script9.Samples);
                                            continue;
                            case FileType.RegenerationFile:
                                            Reset script1 = (Reset)((RegenerationAssay)assay).ScriptClass;//Cast assay script to the needed script type
                                            ((RegenerationAssay)assay).SetSampleConsumptionValues();      //Call reset function for values written to the script class of the assay
                                            TotalTime = TotalTime + script1.TimeConsumption;              //Calculate channel run time
                                            AllSamples.AddRange(script1.Samples);                         //Add samples to channel list
                                            continue;
                            // Assays.Kinetic is qualified to keep it apart from the Kinetic
                            // namespace imported above.
                            case FileType.KineticFile:
                                            Assays.Kinetic script2 = (Assays.Kinetic)((KineticAssay)assay).ScriptClass; //Cast assay script to the needed script type
                                            ((KineticAssay)assay).SetSampleConsumptionValues();           //Call reset function for values written to the script class of the assay
                                            TotalTime = TotalTime + script2.TimeConsumption;              //Calculate channel run time
                                            AllSamples.AddRange(script2.Samples);                         //Add samples to channel list
                                            continue;
                            case FileType.KineticSizingFile:
                                            Assays.KineticSizing script3 = (Assays.KineticSizing)((KineticSizingAssay)assay).ScriptClass;//Cast assay script to the needed script type
                                            ((KineticSizingAssay)assay).SetSampleConsumptionValues();     //Call reset function for values written to the script class of the assay
                                            TotalTime = TotalTime + script3.TimeConsumption;              //Calculate channel run time
                                            AllSamples.AddRange(script3.Samples);                         //Add samples to channel list
                                            continue;
                            case FileType.TitrationFile:
                                            Assays.Titration script4 = (Assays.Titration)((TitrationAssay)assay).ScriptClass;
                                            ((TitrationAssay)assay).SetSampleConsumptionValues();
                                            TotalTime = TotalTime + script4.TimeConsumption;
                                            AllSamples.AddRange(script4.Samples);
                                            continue;
                            case FileType.ThermalMeltingFile:
                                            Melting script5 = (Melting)((TemperatureAssay)assay).ScriptClass;
                                            ((TemperatureAssay)assay).SetSampleConsumptionValues();
                                            TotalTime = TotalTime + script5.TimeConsumption;
                                            AllSamples.AddRange(script5.Samples);
                                            continue;
                            case FileType.SizingFile:
                                            Sizing script6= (Sizing)((SizeAssay)assay).ScriptClass;
                                            ((SizeAssay)assay).SetSampleConsumptionValues();
                                            TotalTime = TotalTime + script6.TimeConsumption;
                                            AllSamples.AddRange(script6.Samples);
                                            continue;
                        }
            }
        }

        /// <summary>
        /// Writes the channel node, then each assay script in list order, then a closing pump and
        /// temperature step.
        /// </summary>
        public override XElement CreateScript()
        {
            XElement root = ScriptMethods.GetBasicChannelAsXElement(ChannelNumber);
            // Assay order is the run order on the instrument.
            for (int i = 0; i < AssaysAndToolsList.Count; i++)
            {
                Assay currentAssay = AssaysAndToolsList[i];
                root.Add(currentAssay.ScriptClass.CreateScript());
            }
            // A fresh instance is used so the "Deinitialize" class name never leaks into the field
            // set by the constructor.
            pumpTempDefault = new PumpTempDefault();
            pumpTempDefault.ClassName = "Deinitialize";
            root.Add(pumpTempDefault.CreateScript());
            return root;
        }
    }
}
