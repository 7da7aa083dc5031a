/*
 * Wraps an AssaySample so that it can be counted as several pickups. Nearly every member reads and
 * writes straight through to RawAssaySample, while Volume, InjectionVolume and DeadVolume are
 * scaled by RepeatedPickups. The Required* methods return those scaled values. PropertyChanged
 * events from the wrapped sample are raised again with the wrapper as sender, so listeners see the
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Build.Common.PropertyClasses.Project.SampleClasses.Interfaces;

namespace Build.Common.PropertyClasses.Project.SampleClasses
{
    public class WrappedAssaySample : IAssaySample, IStoredSample, ISubstance, ICloneable, IEquatable<ISubstance>, INotifyPropertyChanged
    {
        public AssaySample RawAssaySample { get; }
        /// <summary>
        /// This count lives only on the wrapper and scales the volume properties; it is separate
        /// from RepeatedPickup, which is stored on the wrapped sample. It starts at 0, so until it
        /// is set the volume getters return 0 and the setters divide by zero. Because that is
        /// double division, the result is infinity or NaN rather than an exception.
        /// </summary>
        public int RepeatedPickups { get; set; }

        public WrappedAssaySample(AssaySample assaySample)
        {
            RawAssaySample = assaySample;
            // The handler is attached once here and never removed, so the wrapped sample holds a
            // reference to this wrapper for as long as it exists.
            RawAssaySample.PropertyChanged += RawAssaySample_PropertyChanged;
        }

        public object Clone()
        {
            // Wraps a clone of the raw sample. RepeatedPickups is not carried over, so the copy
            // starts at 0.
            return new WrappedAssaySample(RawAssaySample.Clone() as AssaySample);
        }

        public bool Equals(ISubstance other)
        {
            // Equality is decided by the raw sample compared with other.
            return RawAssaySample.Equals(other);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RawAssaySample_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes raised by the raw sample are forwarded; setting RepeatedPickups raises
            // no event.
            PropertyChanged?.Invoke(this, e);
        }

        public Guid Id
        {
            get => RawAssaySample.Id;
            set => RawAssaySample.Id = value;
        }

        public string Name
        {
            get => RawAssaySample.Name;
            set => RawAssaySample.Name = value;
        }

        public string Description
        {
            get => RawAssaySample.Description;
            set => RawAssaySample.Description = value;
        }

        public Solution Solution
        {
            get => RawAssaySample.Solution;
            set => RawAssaySample.Solution = value;
        }

        public List<Ingredient> Sample
        {
            get => RawAssaySample.Sample;
            set => RawAssaySample.Sample = value;
        }

        public bool IsHybridizeable
        {
            get => RawAssaySample.IsHybridizeable;
            set => RawAssaySample.IsHybridizeable = value;
        }

        public int MainSampleIndex
        {
            get => RawAssaySample.MainSampleIndex;
            set => RawAssaySample.MainSampleIndex = value;
        }

        public bool IsReference
        {
            get => RawAssaySample.IsReference;
            set => RawAssaySample.IsReference = value;
        }

        public bool IsAutosamplerLoopIterationItem
        {
            get => RawAssaySample.IsAutosamplerLoopIterationItem;
            set => RawAssaySample.IsAutosamplerLoopIterationItem = value;
        }

        public int RepeatedPickup
        {
            get => RawAssaySample.RepeatedPickup;
            set => RawAssaySample.RepeatedPickup = value;
        }

        public string ColorForOverlay
        {
            get => RawAssaySample.ColorForOverlay;
            set => RawAssaySample.ColorForOverlay = value;
        }

        public string TransferVolume
        {
            get => RawAssaySample.TransferVolume;
            set => RawAssaySample.TransferVolume = value;
        }

        public string BufferVolume
        {
            get => RawAssaySample.BufferVolume;
            set => RawAssaySample.BufferVolume = value;
        }

        public bool IsHighlighted
        {
            get => RawAssaySample.IsHighlighted;
            set => RawAssaySample.IsHighlighted = value;
        }

        public double Volume
        {
            // Example: a raw Volume of 50 with RepeatedPickups 3 reads as 150, and writing 150
            // stores 50 on the raw sample.
            get => RawAssaySample.Volume * RepeatedPickups; 
            set => RawAssaySample.Volume = value / RepeatedPickups;
        }

        public SampleType Type 
        {
            get => RawAssaySample.Type;
            set => RawAssaySample.Type = value;
        }

        public double InjectionVolume 
        {
            get => RawAssaySample.InjectionVolume * RepeatedPickups;
            set => RawAssaySample.InjectionVolume = value / RepeatedPickups;
        }

        public double DeadVolume 
        {
            get => RawAssaySample.DeadVolume * RepeatedPickups; 
            set => RawAssaySample.DeadVolume = value / RepeatedPickups;
        }

        public Assay SourceAssay
        {
            get => RawAssaySample.SourceAssay;
            set => RawAssaySample.SourceAssay = value;
        }

        public string PredictedSampleDestination
        {
            get => RawAssaySample.PredictedSampleDestination;
            set => RawAssaySample.PredictedSampleDestination = value;
        }

        public Container Container
        {
            get => RawAssaySample.Container;
            set => RawAssaySample.Container = value;
        }

        /// <summary>
        /// Returns the DeadVolume property, so the result already includes the RepeatedPickups
        /// factor; the same holds for the two methods below.
        /// </summary>
        public double RequiredDeadVolume()
        {
            return DeadVolume;
        }

        public double RequiredInjectionVolume()
        {
            return InjectionVolume;
        }

        public double RequiredTotalVolume()
        {
            return Volume;
        }
    }
}
