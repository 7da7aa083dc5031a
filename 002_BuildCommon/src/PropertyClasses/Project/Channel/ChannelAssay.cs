/*
 * Holds the timing and sample results of a channel assay, which it takes from the Channel script
 * tool that works them out. SetSampleConsumptionValues asks that tool to compute and then copies
 * its total time and sample list into this object's public fields, and Clone copies the whole
 * object through binary serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Build.Common.PropertyClasses.Project.SampleClasses;

namespace Build.Common.PropertyClasses.Project.Channel
{
    [Serializable]
    public class ChannelAssay : Assay
    {
        public double TotalTime;
        public List<AssaySample> AllSamples;

        public ChannelAssay()
        {
            TotalTime = 0;
            // The base class's script tool is set to a Channel tool here, which the cast in
            // SetSampleConsumptionValues depends on.
            _scriptClass = new ScriptClasses.Tools.Channel();

            AllSamples = new List<AssaySample>();
        }

        public void SetSampleConsumptionValues()
        {
            // Throws InvalidCastException if ScriptClass has been replaced with a tool of another
            // type.
            ScriptClasses.Tools.Channel scriptClass = (ScriptClasses.Tools.Channel)ScriptClass;

            scriptClass.SetSampleConsumptionValues();

            // The fields keep their earlier values until this method is called, which is why
            // TotalTime starts at 0 and the list starts empty.
            TotalTime = scriptClass.TotalTime;
            AllSamples = scriptClass.AllSamples;
        }

        public object Clone()
        {
            // Serializing and deserializing the whole object graph gives a deep copy, so every
            // object reachable from this assay must be marked serializable or Serialize throws.
            var formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }
    }
}
