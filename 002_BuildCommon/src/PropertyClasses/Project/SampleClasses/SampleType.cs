using System;
using System.Collections.Generic;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    /// <summary>
    /// The kind of a sample; DefinedParameters.SampleTypeList holds them by Id. Two types are
    /// equal when their Ids are.
    /// </summary>
    [Serializable]
    public class SampleType : IEquatable<SampleType>
    {
        public SampleType()
        {
            Name = "";
            Group = "";
            ContainerPreference = new List<ContainerType>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Group { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// The container types the sample may go into, the preferred one first.
        /// </summary>
        public List<ContainerType> ContainerPreference { get; set; }

        public bool Equals(SampleType other)
        {
            return !ReferenceEquals(null, other) && Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SampleType);
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }
}
