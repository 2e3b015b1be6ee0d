/*
 * Makes the real-valued function hold whole numbers: quantisation is fixed at 1 on construction,
 * so requested values round to integers, and the value can be read back as an int.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib;

/// <summary>
/// RealGenericFunction where only the integer part is valid.
/// </summary>
public abstract class IntRealGenericFunction : RealGenericFunction
{
	protected IntRealGenericFunction(RealValueEventArgs initValue, double groupedMin, double groupedMax, double minScaledValue = double.NaN, double maxScaledValue = double.NaN) : base(initValue, groupedMin, groupedMax, minScaledValue, maxScaledValue, excludeFromLinking: false)
	{
		// noUpdate skips re-setting the value while the object is still being built.
		SetQuantisationSize(1, noUpdate: true);
	}

	public int CurrentIntValue => Convert.ToInt32(CurrentRealValue.RealValue);

	public void SetQuantisationSize(int quantisationSize, bool noUpdate = false)
	{
		SetQuantisationSize(Convert.ToDouble(quantisationSize), noUpdate);
	}
}
