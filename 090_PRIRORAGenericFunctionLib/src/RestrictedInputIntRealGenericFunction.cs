using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib;

/// <summary>
/// Add constraint that input values are discrete in set defined by
/// validValues, and that outputs are a (subset if not equal) of validValues.
/// </summary>
public class RestrictedInputIntRealGenericFunction : IntRealGenericFunction
{
	public RestrictedInputIntRealGenericFunction(RealValueEventArgs initValue, double groupedMin, double groupedMax, HashSet<double> validValues = null, double minScaledValue = double.NaN, double maxScaledValue = double.NaN) :
		base(initValue, groupedMin, groupedMax, minScaledValue, maxScaledValue)
	{
		// With null, ValidInputValues stays null.
		if (validValues != null)
			ValidInputValues = validValues;
	}

	public HashSet<double> ValidInputValues { get; private set; }

	protected override void UpdateHardware()
	{
	}

	public void SetValidValues(IEnumerable<int> validValues)
	{
		// Ints are converted to doubles and duplicates removed before the set is built.
		SetValidValues(validValues.Select(value => (double)value).Distinct().ToList());
	}

	public void SetValidValues(IEnumerable<double> validValues)
	{
		HashSet<double> newValidValues =  [];
		foreach (double item in validValues)
		{
			newValidValues.Add(item);
		}

		ValidInputValues = newValidValues;
		// Prepares the assigner function again so the new set is taken into account.
		GenericAssignerFunction.PrepareAgain();
	}
}
