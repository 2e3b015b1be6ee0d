/*
 * Bool function that, when it has an IntercancelSet, asks the set before applying each display
 * value whether the change may go through; with no set every value is applied.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib;

public abstract class IntercancellingBoolGenericFunction : BoolGenericFunction
{
	private readonly IntercancelSet intercancelSet;

	protected IntercancellingBoolGenericFunction(IntercancelSet intercancelSet, BoolValueEventArgs initValue) : base(initValue, excludeFromLinking: false)
	{
		this.intercancelSet = intercancelSet;
		if(this.intercancelSet != null)
			this.intercancelSet.AddFunction(this);
	}

	internal override void ApplyDisplayValue(ValueEventArgs value)
	{
		bool canUpdateValue;
		if (intercancelSet is null)
			canUpdateValue = true;
		else
		{
			BoolValueEventArgs bValue = (BoolValueEventArgs) value;
			MasterSlaveGenericGrouping mg = GenericGrouping as MasterSlaveGenericGrouping;
			// A slave with at least one master, while not suspended, bypasses the set so the
			// master's value passes through unchecked.
			if (mg is not null && mg.GetMasterFunctions().Count > 0 &&
			    !mg.SuspendAsSlave)
			{
				canUpdateValue = true;
			}
			else
			{
				intercancelSet.FormatPciture(this, bValue.BoolValue, out canUpdateValue);
			}
		}
		if (canUpdateValue)
			base.ApplyDisplayValue(value);
	}
}
