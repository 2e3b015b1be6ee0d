using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// Makes a function whos real value changes what state its switch function is in
	/// </summary>
	public class RealToSwitch
	{
		private readonly RealControl realControl;

		/// <summary>
		/// Actual switch function
		/// </summary>
		private readonly RealSwitchFunction switchFunction;

		#region Local variables

		/// <summary>
		/// Tolerance to use when deciding whether LED should be set
		/// </summary>
		public const double DefaultLedTolerance = 0.0000001;

		/// <summary>
		/// Which real value to set led switch on
		/// </summary>
		private readonly double onValue;

		/// <summary>
		/// Which real value to set led switch off (or null to feed back the real value)
		/// </summary>
		private readonly double? offValue;
		/// <summary>
		/// The match test is strict. The value counts as on only when |value - onValue| &lt;
		/// ledTolerance, so a tolerance of 0 never lights the LED.
		/// </summary>
		private readonly double ledTolerance;
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(RealToSwitch));

		/// <summary>Whether to pass base colour through to switch</summary>
		private readonly bool passBaseColourThrough;

		/// <summary>Colour to set LED when led is lit</summary>
		private readonly LedValueEventArgs onLedState;

		/// <summary>Colour to set LED when led is unlit</summary>
		private readonly LedValueEventArgs offLedState;

		/// <summary>Whether we only generate prepare and isn't actually registered</summary>
		private readonly bool displayOnly;

		#endregion

		// Constructors

		#region String-based constructors

		/// <summary>
		/// Construct a real to led switch
		/// </summary>
		/// <param name="realFunctionName">Name of real button function</param>
		/// <param name="realFunctionRegularity">Regularity of real button function</param>
		/// <param name="realFunctionRegular">Regular of real button function</param>
		/// <param name="realFunctionIndex">Index of real button function</param>
		/// <param name="switchFunctionName">Name of the switch function to create </param>
		/// <param name="switchFunctionLegends">Legends to apply to created switch (can be empty string but not null</param>
		/// <param name="realValue">Real value to set switch on.</param>
		/// <param name="onLedValue">LED value to set the switch's backing LED to when switch is 'on' (as specified by realValue being
		/// returned from real button function). Pass null to use LedValueEventArgs.On</param>
		/// <param name="offLedValue">LED value to set the switch's backing LED to when switch is 'off'. Pass null to use LedValueEventArgs.Off</param>
		/// <param name="realFunctionLocation">If realFunctionName referes to more than one extant real control then must specify
		/// this. Otherwise none needed</param>
		/// <param name="ledTolerance">Tolerance to use when deciding when 'on' and 'off' states. Defaults to 0.0000001 which is plenty close for real-world systems.</param>
		/// <param name="switchFunctionBaseColour">Indication of what colour legends on switch should be. Typically leave at its default.</param>
		/// <param name="switchOffValue">Value that real function should be set to when 'switch' is off (you hit the button for the
		/// second time). If not specified switch will feed back the realValue on/off state, so client of this class must deal
		/// with changing the real button state</param>
		/// <param name="displayOnly">Whether to make this a function only (no switch state)</param>
		public RealToSwitch(string realFunctionName, AssignerRegularity realFunctionRegularity, int realFunctionRegular, int realFunctionIndex, string switchFunctionName, string[] switchFunctionLegends, double realValue, LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null, AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Default, double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null, bool displayOnly = false)
			: this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
			       new FunctionId(switchFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
			       switchFunctionLegends, realValue, onLedValue, offLedValue, realFunctionLocation, ledTolerance, switchFunctionBaseColour, switchOffValue, displayOnly)
		{
		}
		
		/// <summary>
		/// Construct a real to led switch
		/// </summary>
		/// <param name="realFunctionName">Name of real button function</param>
		/// <param name="realFunctionRegularity">Regularity of real button function</param>
		/// <param name="realFunctionRegular">Regular of real button function</param>
		/// <param name="realFunctionIndex">Index of real button function</param>
		/// <param name="switchFunctionId">Name/Id of the switch function to create </param>
		/// <param name="switchFunctionLegends">Legends to apply to created switch (can be empty string but not null</param>
		/// <param name="realValue">Real value to set switch on.</param>
		/// <param name="onLedValue">LED value to set the switch's backing LED to when switch is 'on' (as specified by realValue being
		/// returned from real button function). Pass null to use LedValueEventArgs.On</param>
		/// <param name="offLedValue">LED value to set the switch's backing LED to when switch is 'off'. Pass null to use LedValueEventArgs.Off</param>
		/// <param name="realFunctionLocation">If realFunctionName referes to more than one extant real control then must specify
		/// this. Otherwise none needed</param>
		/// <param name="ledTolerance">Tolerance to use when deciding when 'on' and 'off' states. Defaults to 0.0000001 which is plenty close for real-world systems.</param>
		/// <param name="switchFunctionBaseColour">Indication of what colour legends on switch should be. Typically leave at its default.</param>
		/// <param name="switchOffValue">Value that real function should be set to when 'switch' is off (you hit the button for the
		/// second time). If not specified switch will feed back the realValue on/off state, so client of this class must deal
		/// with changing the real button state</param>
		/// <param name="displayOnly">Whether to make this a function only (no switch state)</param>
		public RealToSwitch(string realFunctionName, AssignerRegularity realFunctionRegularity, int realFunctionRegular, int realFunctionIndex, FunctionId switchFunctionId, string[] switchFunctionLegends, double realValue, LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null, AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Default, double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null, bool displayOnly = false)
			: this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
			       switchFunctionId,
			       switchFunctionLegends, realValue, onLedValue, offLedValue, realFunctionLocation, ledTolerance, switchFunctionBaseColour, switchOffValue, displayOnly)
		{
		}
		
		/// <summary>
		/// Construct a real to led switch
		/// </summary>
		/// <param name="realFunctionId"></param>
		/// <param name="switchFunctionName">Name of the switch function to create (Regularity will be same as for real function</param>
		/// <param name="switchFunctionLegends">Legends to apply to created switch (can be empty string but not null</param>
		/// <param name="realValue">Real value to set switch on.</param>
		/// <param name="onLedValue">LED value to set the switch's backing LED to when switch is 'on' (as specified by realValue being
		/// returned from real button function). Pass null to use LedValueEventArgs.On</param>
		/// <param name="offLedValue">LED value to set the switch's backing LED to when switch is 'off'. Pass null to use LedValueEventArgs.Off</param>
		/// <param name="realFunctionLocation">If realFunctionName referes to more than one extant real control then must specify
		/// this. Otherwise none needed</param>
		/// <param name="ledTolerance">Tolerance to use when deciding when 'on' and 'off' states. Defaults to 0.0000001 which is plenty close for real-world systems.</param>
		/// <param name="switchFunctionBaseColour">Indication of what colour legends on switch should be. Typically leave at its default.</param>
		/// <param name="switchOffValue">Value that real function should be set to when 'switch' is off (you hit the button for the
		/// second time). If not specified switch will feed back the realValue on/off state, so client of this class must deal
		/// with changing the real button state</param>
		/// <param name="displayOnly">Whether to make this a function only (no switch state)</param>
		public RealToSwitch(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends, double realValue, LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null, AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Default, double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null, bool displayOnly = false)
			: this(realFunctionId,
			       new FunctionId(switchFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index),
			       switchFunctionLegends, realValue, onLedValue, offLedValue, realFunctionLocation, ledTolerance, switchFunctionBaseColour, switchOffValue, displayOnly)
		{
		}
		
		#endregion
		
		#region FunctionId based constructors

		/// <summary>
		/// Construct a real to led switch
		/// </summary>
		/// <param name="realFunctionId"></param>
		/// <param name="switchFunctionId">Name/Id of the switch function to create </param>
		/// <param name="switchFunctionLegends">Legends to apply to created switch (can be empty string but not null</param>
		/// <param name="realValue">Real value to set switch on.</param>
		/// <param name="onLedValue">LED value to set the switch's backing LED to when switch is 'on' (as specified by realValue being
		/// returned from real button function). Pass null to use LedValueEventArgs.On</param>
		/// <param name="offLedValue">LED value to set the switch's backing LED to when switch is 'off'. Pass null to use LedValueEventArgs.Off</param>
		/// <param name="realFunctionLocation">If realFunctionName referes to more than one extant real control then must specify
		/// this. Otherwise none needed</param>
		/// <param name="ledTolerance">Tolerance to use when deciding when 'on' and 'off' states. Defaults to 0.0000001 which is plenty close for real-world systems.</param>
		/// <param name="switchFunctionBaseColour">Indication of what colour legends on switch should be. Typically leave at its default.</param>
		/// <param name="switchOffValue">Value that real function should be set to when 'switch' is off (you hit the button for the
		/// second time). If not specified switch will feed back the realValue on/off state, so client of this class must deal
		/// with changing the real button state</param>
		/// <param name="displayOnly">Whether to make this a function only (no switch state)</param>
		public RealToSwitch(FunctionId realFunctionId, FunctionId switchFunctionId, string[] switchFunctionLegends, double realValue, LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null, AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Default, double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null, bool displayOnly = false)
		{
			onLedState = onLedValue ?? LedValueEventArgs.On;
			offLedState = offLedValue ?? LedValueEventArgs.Off;
			onValue = realValue;
			offValue = switchOffValue;
			this.ledTolerance = ledTolerance;
			// The legend base colour is passed through only when no explicit colour is given.
			// Otherwise the given colour is used as backingColour. When null, GetValueOrDefault
			// passes the enum's default value.
			passBaseColourThrough = switchFunctionBaseColour == null;
			this.displayOnly = displayOnly;

			// The control name comes from the switch id, not the real id, and the control takes
			// the switch's regularity, regular and index.
			string controlName = switchFunctionId.Name + "RealToSwitchControl";
			realControl = new RealControl(controlName, switchFunctionId.Regularity, switchFunctionId.Regular, switchFunctionId.Index, this);
			switchFunction = new RealSwitchFunction(switchFunctionId, switchFunctionLegends, this, switchFunctionBaseColour.GetValueOrDefault());

			// This assignment must stay after realControl and switchFunction exist, because
			// callbacks go through owner to reach both.
			Assigner.TheAssigner.AssignById(realControl, realFunctionId, realFunctionLocation);
		}

		#endregion
		
		/// <summary>
		/// The switch to display to users. Don't add a control to this function
		/// </summary>
		public AssignerFunction SwitchFunction
		{
			get { return switchFunction; }
		}
		
		/// <summary>Whether to pass base colour through to switch</summary>
		private bool PassBaseColourThrough
		{
			get { return passBaseColourThrough; }
		}

		/// <summary>Whether this is only a display</summary>
		private bool DisplayOnly
		{
			get  { return displayOnly; }
		}

		/// <summary>
		/// Set new LED state
		/// </summary>
		private void UpdateLedState(double realValue)
		{
			// For example, with onValue 2 and the default tolerance, a value of 2.00000005 lights
			// the LED and 2.0001 does not.
			bool newLedState = Math.Abs(realValue - onValue) < ledTolerance;
			switchFunction.SetLedState(newLedState);
		}

		/// <summary>
		/// Set the real function to the appropriate value on toggle
		/// </summary>
		private void SendRealValue(double realValue, short surfaceId)
		{
			// surfaceId is carried along, so the real function can tell which surface pressed.
			var argsToSend = new RealValueEventArgs(realValue, surfaceId);
			realControl.Send(argsToSend);
		}
		#region Inner classes

		/// <summary>
		/// Real function that's the target for this (i.e. what what gets set on a button press).
		/// </summary>
		protected class RealControl : AssignerControl
		{
			private readonly RealToSwitch owner;

			public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToSwitch adaptor)
				: base(controlName, controlRegularity, controlRegular, controlIndex)
			{
				owner = adaptor;
			}

			#region Base-class overridden methods

			/// <summary>
			/// Set led state when real value is given
			/// </summary>
			/// <param name="e">The event the server has sent</param>
			public override void Display(ValueEventArgs e)
			{
				if (!(e is RealValueEventArgs realValue))
				{
					// A null e throws on GetType here.
					s_trace.TraceEvent(TraceEventType.Error, 0, "RealToSwitch.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());
				}
				else
				{
					owner.UpdateLedState(realValue.RealValue);
				}
			}
			
			public override void Prepare(PrepareEventArgs e)
			{
				// Just pass it on to the function
				HelperFunctions.PassOnPrepareData(e, owner.switchFunction, passLegendsThrough:false, passBaseColoursThrough:owner.PassBaseColourThrough, bufferOutput: true, disableDestruction: !owner.DisplayOnly);
			}
			#endregion
		}

		/// <summary>
		/// Actual switch function
		/// </summary>
		protected class RealSwitchFunction : AssignerFunction
		{
			public const int ShortLegendLength = 4;

			private readonly RealToSwitch owner;

			/// <summary>
			/// Whether the switch is currently on
			/// </summary>
			private bool isOn;

			public RealSwitchFunction(FunctionId functionToCreateId, string[] legends, RealToSwitch adaptor, LedColourType baseColour)
				: base(functionToCreateId, DisplayAs.Switch, baseColour:baseColour)
			{
				owner = adaptor;
				AddLegends(legends);
			}

			#region Base-class overridden methods
			/// <summary>
			/// Send on button state to real function
			/// </summary>
			/// <param name="e">The event to the switch</param>
			protected internal override void Input(ValueEventArgs e)
			{
				if (!(e is SwitchValueEventArgs switchPress))
					s_trace.TraceEvent(TraceEventType.Error, 0, "RealToSwitch.Function received invalid input {0}", e);
				else
				{
					double? realValueToSetTo = null;

					switch (switchPress.SwitchValue)
					{
						case SwitchEventType.On:
							realValueToSetTo = owner.onValue;
							break;

						case SwitchEventType.Off:
							// A null offValue leaves realValueToSetTo null, so with no off value
							// an Off event sends nothing.
							realValueToSetTo = owner.offValue;
							break;

						// The toggle reads isOn, which only changes when the real value comes back
						// through Display. Pressing again before that echo arrives sends the same
						// value again.
						case SwitchEventType.Press:
							// Toggle. If no off value specified then always set the on value
							if (!owner.offValue.HasValue)
								realValueToSetTo = owner.onValue;
							else
								realValueToSetTo = isOn ? owner.offValue : owner.onValue;

							break;
					}

					// When no off value is set, GetValueOrDefault never yields 0 here, because it
					// runs only after the null check above.
					if (realValueToSetTo != null)
					{
						owner.SendRealValue(realValueToSetTo.GetValueOrDefault(), switchPress.SurfaceId);
					}
				}
			}
			#endregion

			/// <summary>
			/// Set whether or not led is on
			/// </summary>
			public void SetLedState(bool newLedState)
			{
				// isOn reflects the last reported real value, not the last press, which keeps the
				// toggle in step with external changes.
				isOn = newLedState;

				// Only set backing LED state. Switch state is driven by external source
				SendToDisplays(isOn ? owner.onLedState : owner.offLedState);
			}
		}
		#endregion
	}
}
