using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Build.Common.PropertyClasses.Project.TriangularData
{
	/// <summary>
	/// Serializable base class for triangular data whose values are kept within limits.
	/// </summary>
	/// <remarks>
	/// There's also a public property: ThrowExceptionUponLimitViolation (the default value is false)
	/// </remarks>
	[Serializable]
	public abstract class LimitedTriangularData : TriangularData
	{
		#region Fields

		/// <summary>
		/// Caps how many times in a row UpdateAutoValue may call UpdateSetStatus after its
		/// calculated value fell outside the limits.
		/// </summary>
		private const Int32 ITERATIONS_OF_UPDATE_VALUE_MAXIMUM = 10;

		/// <summary>
		/// One entry per triangular value, indexed by property index. Infinity means the value has
		/// no lower bound.
		/// </summary>
		private readonly List<Double> _minimumDoubles = new List<Double> {
			Double.NegativeInfinity,
			Double.NegativeInfinity,
			Double.NegativeInfinity
		};

		/// <summary>
		/// Infinity means the value has no upper bound. Each maximum is kept at or above the
		/// minimum with the same index by SetLimits.
		/// </summary>
		private readonly List<Double> _maximumDoubles = new List<Double> {
			Double.PositiveInfinity,
			Double.PositiveInfinity,
			Double.PositiveInfinity
		};

		private Int32 _iterationsOfUpdateValue;

		#endregion

		#region Properties

		/// <summary>
		/// Indicates behavior of value restoration. If true, routine stops with Exception (ValidationException). If false, new value will be limited to the closest border.
		/// </summary>
		public Boolean ThrowExceptionUponLimitViolation { get; set; }

		#endregion

		#region Value

		protected sealed override void SetValue(Int32 index, Double newValue)
		{
			// The range is checked on the unclamped value. NaN fails every comparison, so it
			// counts as out of range and throws when ThrowExceptionUponLimitViolation is true.
			if (!IsValueInLimits(index, newValue) && ThrowExceptionUponLimitViolation)
				throw new ValidationException(ValueValidationExceptionMessage(index));

			// Reached only when the value is in range or throwing is off, so an out-of-range value
			// is stored clamped.
			newValue = LimitedValue(index, newValue);

			base.SetValue(index, newValue);
		}

		/// <summary>
		/// Updating Set Status and Value when changes are in process.
		/// </summary>
		protected sealed override void UpdateAutoValue()
		{
			Int32 autoStatusIndex = GetSetStatusIndex(TriangularDataSetStatus.Auto);
			Double value = CalculateValue(autoStatusIndex);

			// The clamped value is always stored, even when the repeat cap below throws
			// afterwards.
			SetValueSilent(autoStatusIndex, LimitedValue(autoStatusIndex, value));

			// Uses the raw calculated value, so only a value that actually needed clamping leads
			// to a set-status update.
			if (!IsValueInLimits(autoStatusIndex, value))
			{
				_iterationsOfUpdateValue++;

				Boolean iterationLessThanMax = _iterationsOfUpdateValue < ITERATIONS_OF_UPDATE_VALUE_MAXIMUM;
				if (iterationLessThanMax)
					UpdateSetStatus(autoStatusIndex);

				// The counter is reset before the throw, so a later call starts again from zero.
				if (_iterationsOfUpdateValue > 0)
					_iterationsOfUpdateValue = 0;

				if (!iterationLessThanMax)
					throw new OperationCanceledException(String.Format("Maximum number of repeated updates reached (max = {0})", ITERATIONS_OF_UPDATE_VALUE_MAXIMUM));
			}
		}

		#endregion

		#region Limits

		private Boolean IsValueInLimits(Int32 index, Double value)
		{
			// Both bounds are inclusive. NaN returns false.
			return value >= _minimumDoubles[index] && value <= _maximumDoubles[index];
		}

		/// <summary>
		/// Checks if given value is located within the limits for specified property.
		/// </summary>
		/// <returns></returns>
		public Boolean IsValueInLimits(String propertyName, Double value)
		{
			return IsValueInLimits(GetPropertyIndex(propertyName), value);
		}

		/// <summary>
		/// Returns new value of 'base.Value' property from constrained 'value' if 'value' is out of range.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="newValue">proposed new value of <see cref="Value"/></param>
		/// <returns></returns>
		private Double LimitedValue(Int32 index, Double newValue)
		{
			Double maximum = _maximumDoubles[index],
			       minimum = _minimumDoubles[index];

			// Written as !(x < max) so NaN also maps to the maximum. For limits [0, 10], 12
			// returns 10, -3 returns 0 and 5 stays 5.
			if (!(newValue < maximum))
				return maximum;

			return newValue <= minimum ? minimum : newValue;
		}

		/// <summary>
		/// Sets limits for the specified property. Revalidates existing property values.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="limit1">One of the limits</param>
		/// <param name="limit2">The other limit</param>
		public void SetLimits(String propertyName, Double limit1, Double limit2)
		{
			Int32 index = GetPropertyIndex(propertyName);

			// The limits may be passed in either order. SetLimits("x", 10, 0) stores min 0 and max
			// 10.
			_minimumDoubles[index] = Math.Min(limit1, limit2);
			_maximumDoubles[index] = Math.Max(limit1, limit2);

			// The new limits are already stored before this call. If throwing is enabled, it
			// raises ValidationException for a current value that is now out of range.
			ReconfineValueInLimits(index);
		}

		/// <summary>
		/// Gets the minimum &amp; maximum limits for the specified property.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public Double[] GetLimits(String propertyName)
		{
			Int32 index = GetPropertyIndex(propertyName);
			return new[] { _minimumDoubles[index], _maximumDoubles[index] };
		}

		/// <summary>
		/// Gets the minimum limit for the specified property.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public Double GetMinimum(String propertyName)
		{
			return _minimumDoubles[GetPropertyIndex(propertyName)];
		}

		/// <summary>
		/// Gets the maximum limit for the specified property.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public Double GetMaximum(String propertyName)
		{
			return _maximumDoubles[GetPropertyIndex(propertyName)];
		}

		/// <summary>
		/// Updates 'Value' so it fits in the new limit. This method is used with <see cref="SetLimits"/>
		/// </summary>
		/// <param name="index"></param>
		private void ReconfineValueInLimits(Int32 index)
		{
			Double value = GetValue(index);
			if (!IsValueInLimits(index, value))
				SetValue(index, value);
		}

		#endregion

		#region Validation

		private String ValueValidationExceptionMessage(Int32 index)
		{
			// The message wording depends on which bound is infinite.
			if (Double.IsNegativeInfinity(_minimumDoubles[index]))
				return String.Format("Value must be smaller than {0} {1}",
				                     _maximumDoubles[index], GetUnit(index));

			if (Double.IsPositiveInfinity(_maximumDoubles[index]))
				return String.Format("Value must be greater than {0} {1}",
				                     _minimumDoubles[index], GetUnit(index));

			return String.Format("Value must be between {0} and {1} {2}",
			                     _minimumDoubles[index], _maximumDoubles[index], GetUnit(index));
		}

		/// <summary>
		/// Gets value validation exception message for the property specified as "propertyName"
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		/// <returns>String with the exception message.</returns>
		public String ValueValidationExceptionMessage(String propertyName)
		{
			return ValueValidationExceptionMessage(GetPropertyIndex(propertyName));
		}

		#endregion
	}
}
