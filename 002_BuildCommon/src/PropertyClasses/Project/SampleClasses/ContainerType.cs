/*
 * Holds one container kind's id, name, maximum and dead volume, and whether it is part of a well
 * plate.
 */
using System;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    [Serializable]
    public class ContainerType
    {
        public ContainerType()
        {
            
        }


        public int Id { get; set; }
        public string Name { get; set; }
        public int MaximumVolume { get; set; }
        public int DeadVolume { get; set; }
        public bool IsWellplatePart { get; set; }
    }
}
