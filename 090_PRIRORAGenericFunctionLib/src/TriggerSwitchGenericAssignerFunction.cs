/*
 * Push-switch assigner that fires its trigger generic function on Insert or Press events and
 * returns the switch event itself as the new value. The LED is driven from that stored ungrouped
 * value: Press shows the pressed status and anything else shows the released status. Changing
 * either status refreshes the assigner through the generic function. Linked functions receive the
 * raw input unchanged, and an input that turns invalid forces a Release into the generic function.
 */
#region Using directives.

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GenericFunctionLib
{
	public class TriggerSwitchGenericAssignerFunction : GenericAssignerFunction
	{
		#region Construction and destruction.

		public TriggerSwitchGenericAssignerFunction(FunctionId functionId, string[] legends, TriggerSwitchGenericFunction genFunc,
			LedStatus pressedLedStatus = LedStatus.On, LedStatus releasedLedStatus = LedStatus.Off)
			: base(functionId, DisplayAs.PushSwitch, legends, genFunc)
		{
			m_triggerGenericFunction = genFunc;
			m_pressedLedStatus = pressedLedStatus;
			m_releasedLedStatus = releasedLedStatus;
		}

		#endregion

		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			// Handle press(input true) and release (input false) switch events
			SwitchEventType switchAction = SwitchEventType.NoAction;

			var rawSwithVal = linkedRawInputVal as SwitchValueEventArgs;

			if (rawSwithVal != null)
			{
				if (rawSwithVal.SwitchValue == SwitchEventType.Insert || rawSwithVal.SwitchValue == SwitchEventType.Press)
				{
					// The trigger fires here as a side effect, before the caller acts on
					// ignoreAction; Release and Reset do not fire it.
					m_triggerGenericFunction.TriggerInput();
				}
				switchAction = rawSwithVal.SwitchValue;
				// Only Reset is ignored; Press, Insert, Release and any other switch event are
				// returned to be applied.
				ignoreAction = (switchAction == SwitchEventType.Reset);
			}
			else
			{
				ignoreAction = true;
			}

			return switchAction.ToSwitchValueEventArgs();
		}

		public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			LedValueEventArgs ledValue;

			var switchUngroupedVal = currentUngroupedVal as SwitchValueEventArgs;
			// Insert fires the trigger but still displays the released status, because only Press
			// selects the pressed status.
			if (switchUngroupedVal != null && switchUngroupedVal.SwitchValue == SwitchEventType.Press)
				ledValue = LedValueEventArgs.Create(m_pressedLedStatus);
			else
				ledValue = LedValueEventArgs.Create(m_releasedLedStatus);

			return ledValue;
		}

		protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue,
			ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
		{
			// Linked functions get the same press or release event that arrived here.
			return rawInputValue;
		}

		public void SetPressedLedStatus(LedStatus pressedLedStatus)
		{
			m_pressedLedStatus = pressedLedStatus;
			// The refresh makes the new status appear without waiting for the next input.
			GenericFunction.RefreshAssignerFunction();
		}

		public void SetReleasedLedStatus(LedStatus releasedLedStatus)
		{
			m_releasedLedStatus = releasedLedStatus;
			GenericFunction.RefreshAssignerFunction();
		}

		protected override void OnInputValidityChanged(InputValidity newInputValidity)
		{
			if (newInputValidity == InputValidity.Invalid)
			{
				// A Release is pushed when input becomes invalid, so the LED falls back to the
				// released status instead of staying pressed.
				GenericFunction.SetValue(SwitchValueEventArgs.Release, false, FunctionNewValueOrigin.Unknown);
			}
		}

		private LedStatus m_pressedLedStatus;
		private LedStatus m_releasedLedStatus;

		private readonly TriggerSwitchGenericFunction m_triggerGenericFunction;
	}
}
