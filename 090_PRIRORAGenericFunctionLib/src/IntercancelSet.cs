using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib;

/// <summary>
/// Provides intercancelling so that no more than one function may be true
/// in a set.
///
/// If MasterSlaveGenericGroupings are used in conjunction with an
/// IntercancelSet, care must be taken to make the Master nested deeper than
/// the MasterSlaveGroup, otherwise the Master will be cancelled to false
/// (after it updates the Slave).
/// </summary>
public class IntercancelSet
{
	/// <summary>
	/// Guards against re-entry when cancelling other functions sends changes back here.
	/// </summary>
	private bool updateInProgress;
	private IntercancellingBoolGenericFunction defaultFunction; // Set to true when no other function in set is true
	/// <summary>
	/// should defaultFunction be set to true
	/// when no other function in set is true
	/// </summary>
	private bool allowSwitchOff;

	private readonly List<IntercancellingBoolGenericFunction> functions =
		[];

	public IntercancelSet(bool allowSwitchOff = false)
	{
		this.allowSwitchOff = allowSwitchOff;
	}

	public IEnumerable<IntercancellingBoolGenericFunction> IntercancellingFunctions => functions;

	public void AllowSwitchOff()
	{
		allowSwitchOff = true;
	}

	public void AddFunction(IntercancellingBoolGenericFunction newFunction)
	{
		functions.Add(newFunction);
	}

	public void SetDefaultFunction(IntercancellingBoolGenericFunction defaultFunction)
	{
		this.defaultFunction = defaultFunction;
		AllowSwitchOff();
	}

	internal void FormatPciture(IntercancellingBoolGenericFunction function,
		bool newFunctionNewValue, out bool canUpdateValue)
	{
		CanUpdate canUpdate = new();
		canUpdate.function = function;

		// if an update it already in progress then an event from
		// it's downstream has come back to us.
		if(updateInProgress)
		{
			// During a running update, a nested change to true is refused but a change to false is
			// allowed.
			if (newFunctionNewValue)
			{
				canUpdateValue = false;
			}
			else
			{
				canUpdateValue = true;
			}
		}
		// an update is not already in progress
		// a change has been received
		else
		{
			updateInProgress = true;
			if (newFunctionNewValue)
			{
				// If the newFunction is going true, make sure
				// all the others go false.
				foreach (IntercancellingBoolGenericFunction f in functions)
				{
					// need to ensure the orginal func doesn't
					// toggle if it's a master-slave chain
					BoolValueEventArgs bvea = f.CurrentBoolValue;
					// Other true functions are forced false; the function being set is skipped so
					// it does not cancel itself.
					if (!ReferenceEquals(f, canUpdate.function) 
					    && bvea.BoolValue)
					{
						f.SetValue(BoolValueEventArgs.False, true);
					}
				}
				canUpdateValue = true;
				updateInProgress = false;
				return;
			} // if (newValue)
			// the new function is going false and is not the default function.
			else if (allowSwitchOff && !ReferenceEquals(canUpdate.function, this.defaultFunction))
			{
				// Cleared before setting the default so that change is handled as a new update.
				updateInProgress = false;
				// Only update default function if it's not already
				// set, and if we're the only true function in the
				// group.
				if (this.defaultFunction != null &&
					!functions.Any(canUpdate.IsTrue))
				{
					this.defaultFunction.SetValue(BoolValueEventArgs.True, true);
				}
				canUpdateValue = true;
				return;
			} // update is going false and switching off
			  // is not allowed.
			else
			{
				// Without allowSwitchOff the last true function cannot go false.
				canUpdateValue = false;
				updateInProgress = false;
			}
		}
	} // FormatPicture()
	private sealed class CanUpdate
	{
		public IntercancellingBoolGenericFunction function;

		public bool IsTrue(IntercancellingBoolGenericFunction f)
		{
			// The function being changed is excluded, since its value has not changed yet.
			return !ReferenceEquals(f, function) && f.CurrentBoolValue.BoolValue;
		}
	}
}
