/*
 * Lets a bool function be overridden on two sides: an output override replaces the value sent out,
 * and a forced input state replaces each requested value before it is kept. While either override
 * is set, the reported input validity is NotGreyed in place of the externally applied one, which
 * is stored so it returns once both overrides are cleared.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib;

/// <summary>
/// Overridable value of a BoolGenericFunction.
/// </summary>
public abstract class OverridableBoolGenericFunction : BoolGenericFunction, IAppliesValidity
{
	private bool? outputOverride;
	private bool? inputOverride;
	private InputValidity internalInputValidity;

	protected OverridableBoolGenericFunction(BoolValueEventArgs initValue, bool excludeFromLinking = false) : base(initValue, excludeFromLinking)
	{
		internalInputValidity = GenericAssignerFunction.DefaultInputValidity;
	}

	public override ValueEventArgs LimitOutputValue(ValueEventArgs requestedVal)
	{
		bool? oo = outputOverride;
		if (oo == null)
			return base.LimitOutputValue(requestedVal);
		return BoolValueEventArgs.GetBoolValueEventArgs(oo.Value);
	}

	protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
	{
		bool? io = inputOverride;
		if (io == null)
			return base.RestrictValue(requestedVal);
		return BoolValueEventArgs.GetBoolValueEventArgs(io.Value);
	}

	/// <summary>
	/// A null overrideValue instructs the default to be used.
	/// </summary>
	/// <param name="overrideState"></param>
	public void SetOverrideState(bool? overrideState)
	{
		// Outputs refresh only on a change, but validity is reapplied on every call so it tracks
		// the override state.
		if (outputOverride != overrideState)
		{
			outputOverride = overrideState;
			RefreshOutputs();
		}
		MassageInputValidities();
	}

	/// <summary>
	/// A null overrideValue instructs the default to be used.
	/// </summary>
	/// <param name="forcedState"></param>
	public void SetForcedState(bool? forcedState)
	{
		if (inputOverride != forcedState)
		{
			inputOverride = forcedState;
			// Only forcing to true re-sets the current display value; forcing false or clearing
			// leaves the value as it is.
			if(inputOverride == true) // on, forced
				SetValue(CurrentDisplayValue);
		}
		MassageInputValidities();
	}

	private void MassageInputValidities()
	{
		GenericAssignerFunction.SetInputValidity(GetApparentValidity(), true);
	}

	void IAppliesValidity.ApplyExternalValidity(bool validity)
	{
		((IAppliesValidity)this).ApplyExternalValidity(validity ? InputValidity.Enabled : InputValidity.NotGreyed, validity ? OutputValidity.Enabled : OutputValidity.NotGreyed);
	}

	void IAppliesValidity.ApplyExternalValidity(InputValidity? validity, OutputValidity? outputValidity)
	{
		if(validity is not null)
			internalInputValidity = (InputValidity)validity;
		// A null input validity keeps the stored one and passes null on; otherwise the apparent
		// validity, which an override can mask, is sent.
		GenericAssignerFunction.SetValidity(validity is null ? null : GetApparentValidity(), outputValidity is not null ? outputValidity : null);
	}

	private InputValidity GetApparentValidity()
	{
		if (inputOverride is not null || outputOverride is not null)
			return InputValidity.NotGreyed;
		return internalInputValidity;
	}
}
