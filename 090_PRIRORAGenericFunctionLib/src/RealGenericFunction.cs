/*
 * Holds a double value in two steps: RestrictValue rounds a requested value to the quantisation
 * size when one is set, and LimitOutputValue clamps a value into the inclusive grouped range
 * before output. The scaled min and max follow the grouped range while they are NaN.
 * SetGroupedMinMax re-checks the current display value against the new range and re-sets it only
 * if clamping changes it; setting a quantisation size re-sets the current display value so it is
 * rounded again.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib;

/// <summary>
/// Generic function that restricts a double value to a
/// specified inclusive interval, with possibly 'nicer'
/// looking numbers to hand off to hardware and enough
/// resolution to scale derived values.
/// Also provides double access to function value for
/// general convenience.
/// </summary>
/// <value>
/// The function value is a double.
/// </value>
public abstract class RealGenericFunction : GenericFunction
{
	private double groupedMin;
	private double groupedMax;
	private double minScaledValue;
	private double maxScaledValue;
	private double? quantisationSize;

	protected RealGenericFunction(RealValueEventArgs initValue, double groupedMin, double groupedMax, 
		double minScaledValue = double.NaN, double maxScaledValue = double.NaN, bool excludeFromLinking = false)
		: base(initValue, excludeFromLinking)
	{
		// The initial value must already lie inside the grouped range; it is not clamped here.
		PriroraAssert.Assert(initValue.RealValue >= groupedMin,
			"RealGenericFunction: initValue < Min");
		PriroraAssert.Assert(initValue.RealValue <= groupedMax,
			"RealGenericFunction: initValue > Max");

		this.groupedMin = groupedMin;
		this.groupedMax = groupedMax;
		this.minScaledValue = minScaledValue;
		this.maxScaledValue = maxScaledValue;
	}

	public double GroupedMin => groupedMin;

	public double GroupedMax => groupedMax;

	public double MinScaledValue => double.IsNaN(minScaledValue) ? groupedMin : minScaledValue;

	public double MaxScaledValue => double.IsNaN(maxScaledValue) ? groupedMax : maxScaledValue;

	protected double? QuantisationSize => quantisationSize;

	public RealValueEventArgs CurrentRealValue => (RealValueEventArgs)CurrentValue;

	public void SetGroupedMinMax(double min, double max, double? minScaledValue = null, double? maxScaledValue = null)
	{
		groupedMin = min;
		groupedMax = max;
		// A null argument keeps the current scaled bound; only passing NaN makes it follow the
		// grouped range again.
		if (minScaledValue != null)
			this.minScaledValue = minScaledValue.Value;
		if (maxScaledValue != null)
			this.maxScaledValue = maxScaledValue.Value;

		RealValueEventArgs cdv = (CurrentDisplayValue as RealValueEventArgs);
		RealValueEventArgs ocdv = LimitOutputValue(cdv) as RealValueEventArgs;
		if (cdv is null || ocdv is null)
			throw new InvalidOperationException("CurrentDisplayValue isn't a RealValueEventArgs. Can't check if it needs limiting.");
		// Example: range narrowed to 0..10 with display value 12 clamps to 10, so the value is
		// re-set to 10; a value of 5 is unchanged and only PrepareAgain runs.
		if (ocdv.RealValue == cdv.RealValue)
			GenericAssignerFunction.PrepareAgain();
		else
		{
			GenericAssignerFunction.PrepareAgainNoDisplay();
			SetValue(LimitOutputValue(CurrentDisplayValue));
		}
	}

	public void SetQuantisationSize(double? quantisationSize, bool noUpdate = false)
	{
		this.quantisationSize = quantisationSize;
		// Clearing quantisation to null does not re-set the value, so an already rounded value
		// stays as it is.
		if (!noUpdate && this.quantisationSize != null)
		{
			SetValue(CurrentDisplayValue);
		}
	}

	/// <summary>
	/// Round the value to the quantisation size, if one is set.
	/// </summary>
	/// <returns>The value quantised if a quantisation size is set.</returns>
	protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
	{
		if (requestedVal is not RealValueEventArgs requestedRealValue)
		{
			throw new ArgumentException(
				"requestedVal isn't a RealValueEventArgs. Can't check if it needs to be restricted.");
		}
		if (double.IsNaN(requestedRealValue.RealValue))
		{
			// NaN is replaced by the grouped minimum before quantising, and the assertion reports
			// it.
			requestedRealValue = new RealValueEventArgs(groupedMin);
			PriroraAssert.Assert(false, "RealGenericFunction.RestrictValue received NaN for " + GenericAssignerFunction.Id);
		}
		RealValueEventArgs restrictedValue;
		if (quantisationSize is not null)
			restrictedValue = new RealValueEventArgs(Math.Round(requestedRealValue.RealValue / quantisationSize.Value, 0) * quantisationSize.Value);
		else
			restrictedValue = requestedRealValue;
		return restrictedValue;
	}

	public override ValueEventArgs LimitOutputValue(ValueEventArgs requestedVal)
	{
		if (requestedVal is not RealValueEventArgs requestedRealValue)
		{
			throw new ArgumentException(
				"requestedVal isn't a RealValueEventArgs. Can't check it's within range.");
		}
		double validValueToOutput = requestedRealValue.RealValue;
		if (validValueToOutput < groupedMin)
		{
			validValueToOutput = groupedMin;
		}
		else if (validValueToOutput > groupedMax)
		{
			validValueToOutput = groupedMax;
		}
		return new RealValueEventArgs(validValueToOutput);
	}
}
