/*
 * Extends the stored-sample contract with assay settings: volumes, display and overlay state, the
 * source assay and the container, plus three methods that report required volumes.
 */
using Build.Common.PropertyClasses.Project.SampleClasses.Interfaces;
using System;

namespace Build.Common.PropertyClasses.Project.SampleClasses {
	public interface IAssaySample : IStoredSample {
		bool IsReference { get; set; }
		bool IsAutosamplerLoopIterationItem { get; set; }
		int RepeatedPickup { get; set; }
		string ColorForOverlay { get; set; }
		/// <summary>
		/// TransferVolume and BufferVolume are strings, while Volume, InjectionVolume and
		/// DeadVolume are doubles, so these two must be parsed before any arithmetic.
		/// </summary>
		string TransferVolume { get; set; }
		string BufferVolume { get; set; }
		bool IsHighlighted { get; set; }
		double Volume { get; set; }
		SampleType Type { get; set; }
		double InjectionVolume { get; set; }
		double DeadVolume { get; set; }
		Assay SourceAssay { get; set; }
		string PredictedSampleDestination { get; set; }
		Container Container { get; set; }

		double RequiredDeadVolume();

		double RequiredInjectionVolume();

		double RequiredTotalVolume();
	}
}
