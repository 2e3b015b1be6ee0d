using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// Base class for switch functions to delta-switch real controls
	/// </summary>
	public abstract class RealToDeltaSwitchBase
	{
		/// <summary>
		/// Control for version of control (value event) that we latch onto
		/// </summary>
		private readonly RealControl realControl;

		/// <summary>
		/// Delta switch with LEG attribute
		/// </summary>
		private readonly DeltaSwitchFunction deltaSwitchFunction;

		/// <summary>
		/// Set only when no legends were given. It then decides whether legends from the real
		/// control's prepare data are passed through to the switch.
		/// </summary>
		private readonly bool displayOnly;

		/// <summary>Default legends to use if none specifed for the delta switch</summary>
		static string[] s_defaultLegends = {"RtoD"};

		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(RealToDeltaSwitchBase));

		/// <summary>
		/// Construct a real to delta switch
		/// </summary>
		/// <param name="realFunctionId">Id of real function we'll read values from. The control for this function won't be visible to client code</param>
		/// <param name="switchFunctionName">Name of function to create that'll be a delta switch to adjust real real value</param>
		/// <param name="switchFunctionLegends">Legends to apply to delta switch buttons. Array length must lie in range 1..2 if specified. 
		/// If not specified then display-only switch is created.</param>
		/// <param name="realFunctionLocation">Only need to specify this if realFunctionName refers to more than one Assigner control. If
		/// only one control then use default as it'll always be correct</param>
		protected RealToDeltaSwitchBase(
			FunctionId realFunctionId,
			string switchFunctionName,
			string[] switchFunctionLegends = null,
			AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Default)
		{
			// A null legend array means display-only, and the switch then falls back to the "RtoD"
			// default legends below. An empty array is not null, so it still counts as a real
			// switch.
			displayOnly = switchFunctionLegends == null;

			// The hidden control name is derived from the switch name. For example "Gain" gives
			// "GainRealToDeltaSwitchControl", so two adaptors with the same switch name produce
			// the same control name.
			string controlName = switchFunctionName + "RealToDeltaSwitchControl";
			realControl = new RealControl(controlName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);
			deltaSwitchFunction = new DeltaSwitchFunction(switchFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, switchFunctionLegends ?? s_defaultLegends, this);

			// Assign last, after both inner objects exist. Prepare or Display callbacks reach
			// deltaSwitchFunction through owner, and that field must already be set.
			Assigner.TheAssigner.AssignById(realControl, realFunctionId, realFunctionLocation);
		}

		/// <summary>
		/// Delta switch function to add value to real source control
		/// </summary>
		public AssignerFunction SwitchFunction
		{
			get { return deltaSwitchFunction; }
		}

		/// <summary>
		/// Whether we're only displaying (so no switch function present)
		/// </summary>
		protected bool PassLegendsThrough
		{
			get { return displayOnly; }
		}

		/// <summary>
		/// Latest prepare args received from underlying real function
		/// </summary>
		private void OnControlPrepared()
		{
			ApplyControlPrepareData(realControl.LatestPrepareEventArgs);
			// Validity is recomputed after the derived class has seen the prepare data, because
			// SwitchInputShouldBeValid may depend on state set in ApplyControlPrepareData.
			UpdateInputValidity();
		}

		/// <summary>
		/// Latest value args received from underlying real function
		/// </summary>
		private void OnControlDisplayed()
		{
			ApplyControlDisplayData(realControl.LatestValueEventArgs);
		}

		/// <summary>
		/// Derived classes should override if necessary to edit and handle PrepareEventArgs received from the control. Default impl
		/// does nothing.
		/// </summary>
		/// <param name="e">PrepareEventArgs recieved from the control, </param>
		protected virtual void ApplyControlPrepareData(PrepareEventArgs e)
		{
		}

		/// <summary>
		/// Derived classes should override if necessary to edit and handle ValueEventArgs received from control. Default impl does nothing.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void ApplyControlDisplayData(ValueEventArgs e)
		{
		}

		/// <summary>
		/// Set the input validity from our rules
		/// </summary>
		protected void UpdateInputValidity()
		{
			deltaSwitchFunction.SetInputValidity(SwitchInputShouldBeValid() ? InputValidity.Valid : InputValidity.Invalid);
		}

		/// <summary>
		/// Derived classes can override if necessary to specify what to do with input validity. Default impl mirrors underlying real value's
		/// input validity into switch function.
		/// </summary>
		protected virtual bool SwitchInputShouldBeValid()
		{
			// This is false until the first Prepare arrives, because LatestPrepareEventArgs is
			// null until then, so the switch starts out invalid.
			return realControl.LatestPrepareEventArgs?.InputValid == InputValidity.Valid;
		}

		/// <summary>
		/// Derived classes should specify what ValueEventArgs new value to send to our underlying Real function when switch function gets a
		/// value. Return null for no new value.
		/// </summary>
		protected abstract ValueEventArgs GetSwitchActionValue(short surfaceId);

		/// <summary>
		/// A switch action has occurred, get real value to set into real control
		/// </summary>
		private void OnSwitchAction(short surfaceId)
		{
			// A null return means the press does nothing. No value is sent to the real function.
			ValueEventArgs e = GetSwitchActionValue(surfaceId);
			if (e != null)
			{
				realControl.Send(e);
			}
		}

		#region Inner classes

		/// <summary>
		/// Real control used as data 'store'
		/// </summary>
		protected class RealControl : AssignerControl
		{
			private readonly RealToDeltaSwitchBase owner;
			private ValueEventArgs latestValueEventArgs;
			private PrepareEventArgs latestPrepareEventArgs;

			public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToDeltaSwitchBase adaptor)
				: base(controlName, controlRegularity, controlRegular, controlIndex)
			{
				owner = adaptor;
			}

			/// <summary>
			/// The most recently received value event args
			/// </summary>
			public ValueEventArgs LatestValueEventArgs
			{
				get { return latestValueEventArgs; }
				private set { latestValueEventArgs = value; }
			}

			/// <summary>
			/// The most recent prepare event args
			/// </summary>
			public PrepareEventArgs LatestPrepareEventArgs
			{
				get { return latestPrepareEventArgs; }
				private set { latestPrepareEventArgs = value; }
			}

			#region Base-class overrides

			public override void Display(ValueEventArgs e)
			{
				LatestValueEventArgs = e;
				owner.OnControlDisplayed();
			}

			public override void Prepare(PrepareEventArgs e)
			{
				// Prepare data goes to the switch before it is stored and before OnControlPrepared
				// runs. Validity set there then overrides whatever validity was passed on here.
				HelperFunctions.PassOnPrepareData(e, owner.deltaSwitchFunction, owner.PassLegendsThrough, passBaseColoursThrough:true, bufferOutput:true, disableDestruction:false);
				LatestPrepareEventArgs = e;
				owner.OnControlPrepared();
			}

			#endregion
		}

		/// <summary>
		/// Delta button function
		/// </summary>
		protected class DeltaSwitchFunction : AssignerFunction
		{
			private readonly RealToDeltaSwitchBase owner;

			public DeltaSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, string[] legends, RealToDeltaSwitchBase adaptor)
				: base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Switch, baseColour:LedColourType.Black)
			{
				owner = adaptor;
				AddLegends(legends);
			}

			#region Base-class overrides

			protected internal override void Input(ValueEventArgs e)
			{
				// Anything that is not a switch event is only traced and otherwise ignored.
				if (!(e is SwitchValueEventArgs pressedEvent))
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "RealToDeltaSwitch.DeltaSwitchFunction received invalid input {0}", e);
				}
				else
				{
					SwitchEventType switchEventType = pressedEvent.SwitchValue;

					// Flash the LEDs as if the button has been pressed
					if (switchEventType == SwitchEventType.Press)
						SendToDisplays(LedValueEventArgs.On);
					else if (switchEventType == SwitchEventType.Release)
						SendToDisplays(LedValueEventArgs.Off);

					// A Release only turns the LEDs off. Press and On both fire the action, so a
					// single On event with no Press still changes the value.
					if (switchEventType == SwitchEventType.Press || switchEventType == SwitchEventType.On)
					{
						// Derived class does what it needs if new value needed
						owner.OnSwitchAction(pressedEvent.SurfaceId);
					}
				}
			}

			/// <summary>
			/// Every validity change also forces the LED off, which clears any flash left from a
			/// Press whose Release never arrived.
			/// </summary>
			public override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
			{
				// When input validity gets set, set to off
				SendToDisplays(LedValueEventArgs.Off);
				return base.SetInputValidity(validity, prepareAgain);
			}

			#endregion
		}

		#endregion
	}
}
