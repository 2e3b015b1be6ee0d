#region Using directives.

using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	///     General purpose Switch assigner function.
	/// </summary>
	public class SwitchGenericAssignerFunction : GenericAssignerFunction
	{
		#region Construction and destruction.

        public SwitchGenericAssignerFunction(FunctionId functionId, string[] legends, GenericFunction genFunc)
			: base(functionId, DisplayAs.PushSwitch, legends, genFunc)
		{
			m_onLedValue = s_defaultOnLedValue;
			m_offLedValue = s_defaultOffLedValue;
			// On-due-to-group defaults to Unknown, which ConvertToOutput treats as "show the
			// normal on state".
			m_onDueToGroupLedValue = s_defaultOnDueToGroupValue;
		}

        public SwitchGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
            GenericFunction genFunc)
			: this(new FunctionId(name, regularity, regular, index), legends, genFunc)
		{
		}

		#endregion

		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(SwitchGenericAssignerFunction));

		/// <summary>
		///     Value components for single LED.
		/// </summary>
		public class LedValue
		{
			public LedValue(LedStatus ledStatus, LedColourType mainColour = LedColourType.Unspecified, LedColourType altColour = LedColourType.Unspecified)
			{
				m_ledStatus = ledStatus;
				m_mainColour = mainColour;
				m_altColour = altColour;
			}

			public LedStatus LedStatus => m_ledStatus;

			public LedColourType MainColour => m_mainColour;

			public LedColourType AltColour => m_altColour;

			private readonly LedStatus m_ledStatus;
			private readonly LedColourType m_mainColour;
			private readonly LedColourType m_altColour;
		}

		/// <summary>
		/// These defaults are shared by every instance, so LedValue stays immutable.
		/// </summary>
		protected static readonly LedValue s_defaultOnLedValue = new LedValue(LedStatus.On);
		protected static readonly LedValue s_defaultOffLedValue = new LedValue(LedStatus.Off);
		protected static readonly LedValue s_defaultOnDueToGroupValue = new LedValue(LedStatus.Unknown);

		public static LedValue DefaultOnLedValue => s_defaultOnLedValue;

		public static LedValue DefaultOffLedValue => s_defaultOffLedValue;

		public static LedValue DefaultOnDueToGroupLedValue => s_defaultOnDueToGroupValue;

		/// <summary>
		///     Sets the LED states for each of the three Switch states.
		/// </summary>
		/// <param name="onLedValue">value used when output is on and ungrouped output is on.</param>
		/// <param name="offLedValue">value used when output is off.</param>
		/// <param name="onDueToGroupLedValue">value used when output is on due to ungrouped output being off.</param>
		public void SetLedStates(LedValue onLedValue = null, LedValue offLedValue = null, LedValue onDueToGroupLedValue = null)
		{
			// Unknown is kept for the on-due-to-group state, where it means "use the on value"; on
			// and off must name a real status.
			PriroraAssert.Assert(onLedValue == null || onLedValue.LedStatus != LedStatus.Unknown, "SwitchGenericAssignerFunction.SetLedStates passed invalid onLedValue");
			PriroraAssert.Assert(offLedValue == null || offLedValue.LedStatus != LedStatus.Unknown, "SwitchGenericAssignerFunction.SetLedStates passed invalid offLedValue");
			// A null argument leaves that state unchanged, so callers can set one state alone.
			if (onLedValue != null)
			{
				m_onLedValue = onLedValue;
			}
			if (offLedValue != null)
			{
				m_offLedValue = offLedValue;
			}
			if (onDueToGroupLedValue != null)
			{
				m_onDueToGroupLedValue = onDueToGroupLedValue;
			}
			// The display is refreshed at once so the new LED values appear without waiting for
			// the next input.
			CallUpdateDisplay();
		}

		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
			ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "processing an input {0} current is {1}, {2}",
				linkedRawInputVal, currentDisplayValue, currentUngroupedValue);

			ignoreAction = false;

			var currentUngroupedOutput = currentUngroupedValue as BoolValueEventArgs;
			// Press toggles this ungrouped value, so a non-bool here breaks the toggle below.
			PriroraAssert.Assert(currentUngroupedOutput != null, "SwitchGenericAssignerFunction.AssignerAction: currentUngroupedValue is invalid type");

			bool newInput;
			if (linkedRawInputVal is SwitchValueEventArgs)
			{
				var switchVal = linkedRawInputVal as SwitchValueEventArgs;
				if (switchVal.SwitchValue == SwitchEventType.Press)
				{
					// Toggle the ungrouped output
					newInput = !currentUngroupedOutput.BoolValue;
				}
				else if (switchVal.SwitchValue == SwitchEventType.Insert)
				{
					// Insert and Remove force the state regardless of the current one, unlike
					// Press.
					newInput = true;
				}
				else if (switchVal.SwitchValue == SwitchEventType.Remove)
				{
					newInput = false;
				}
				else
				{
					// Any other switch event is dropped; the false value is only a placeholder.
					newInput = false;
					ignoreAction = true;
				}
			}
			else
			{
				// Normal SWITCH by user
				var rawInputBool = linkedRawInputVal as BoolValueEventArgs;
				if (rawInputBool != null)
					newInput = rawInputBool.BoolValue;
				else
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SwitchGenericAssignerFunction {0} passed value of type {1}", Name, linkedRawInputVal.GetType());
					// An unexpected value type is logged and ignored rather than thrown, unlike
					// the other assigners.
					ignoreAction = true;
					newInput = false;
				}
			}

			return BoolValueEventArgs.GetBoolValueEventArgs(newInput);
		}

		public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			// Both values must be bools; any other type makes these casts throw.
			var switchDisplayVal = (currentDisplayVal as BoolValueEventArgs).BoolValue;
			var switchUngroupedVal = (currentUngroupedVal as BoolValueEventArgs).BoolValue;

			LedValue valueToUse;

			// Off wins over grouping, so a switch that is off always shows the off LED whatever
			// the ungrouped state.
			if (!switchDisplayVal)
			{
				// Output is off, display offLedValue
				valueToUse = m_offLedValue;
			}
			else if (!switchUngroupedVal)
			{
				// ungroupedOutput is off but output is on, use onDueToGroupLedValue unless it's unknown in which case use 'on'
				valueToUse = m_onDueToGroupLedValue.LedStatus != LedStatus.Unknown ? m_onDueToGroupLedValue : m_onLedValue;
			}
			else
			{
				// ungroupedOutput is on and output is on, use onLedValue
				valueToUse = m_onLedValue;
			}

			return LedValueEventArgs.Create(valueToUse.LedStatus, valueToUse.MainColour, valueToUse.AltColour);
		}

		protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue,
			ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
		{
			bool newOutput;
			var rawInputValueSwitch = rawInputValue as SwitchValueEventArgs;
			// Explicit On/Off switch values are taken as they are; everything else is derived from
			// the upstream ungrouped output.
			if (rawInputValueSwitch != null &&
				(rawInputValueSwitch == SwitchValueEventArgs.On || rawInputValueSwitch == SwitchValueEventArgs.Off))
			{
				newOutput = rawInputValueSwitch == SwitchValueEventArgs.On;
			}
			else
			{
				// The downstream function output has changed in response to an input to the upstream function. Call the input handler
				// to determine whether the linked downstream function should be updated to mimic the upstream function output or 
				// (for context-sensitive functions) set to a rational, context-dependent value.
				var newUngroupedOutput = inputFunctionNewUngroupedValue as BoolValueEventArgs;
				if (!(inputFunctionNewUngroupedValue is BoolValueEventArgs))
					throw new ArgumentOutOfRangeException(nameof(inputFunctionNewUngroupedValue), "not a BoolValueEventArgs");
				newOutput = newUngroupedOutput.BoolValue;
			}

			// Only On or Off is ever sent down the link, so linked switches follow state and are
			// not toggled by a forwarded Press.
			return newOutput ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
		}

		/// <summary>
		///     LED value to use when output is on and ungrouped output is on.
		/// </summary>
		private LedValue m_onLedValue;

		/// <summary>
		///     LED value to use when output is off.
		/// </summary>
		private LedValue m_offLedValue;

		/// <summary>
		///     LED value to use when output is on and ungrouped output is off.
		/// </summary>
		private LedValue m_onDueToGroupLedValue;
	}
}
