/*
 * Base contract for substances: a Guid id, a name and a description, together with cloning,
 * equality against other substances, and property change notification.
 */
using System;
using System.ComponentModel;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    public interface ISubstance : ICloneable, IEquatable<ISubstance>, INotifyPropertyChanged
    {
        Guid Id { get; set; }

        string Name { get; set; }

        string Description { get; set; }
    }
}
