using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// Make a function that'll set its backing LED based on a function's real value
	/// </summary>
	public class RealToLed
	{
		private readonly RealControl realControl;

		/// <summary>
		/// Led Function to receive real value updates
		/// </summary>
		private readonly RealLedFunction ledFunction;

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(RealToLed));
		/// <summary>
		/// Keys are the lower bounds of value ranges. Because the dictionary is sorted ascending,
		/// the last key at or below a value selects its state.
		/// </summary>
		private readonly SortedDictionary<double, LedValueEventArgs> ledStates;
		private readonly LedValueEventArgs defaultLedState;

		/// <summary>
		/// Construct a real-to-led. Note function names are descriptions (e.g. RedButtonToRedLED) rather than particular function names
		/// </summary>
		/// <param name="realFunctionId">RealFunctionToWatch real function we'll read values from. The control for this function won't be visible to client code</param>
		/// <param name="ledFunctionName">The Led Function we'll create that'll follow real values</param>
		/// <param name="ledFunctionLegends">Legends to apply to Led function (can supply no legends in which case ledFunctionName will be used)</param>
		/// <param name="ledStates">LedValueEventArgs to apply for various ranges of real values. Dictionary is indexed by real value to start applying from.
		/// The real value indexing the state applies from that real value.</param>
		/// <param name="defaultLedState">LED state to apply for real values less than the lowest value specified in rangedColours.</param>
		/// <param name="realFunctionLocation">Only need to specify this if realFunctionName refers to more than one Assigner control. If
		/// only one control then use default as it'll always be correct</param>
		public RealToLed(
			FunctionId realFunctionId,
			string ledFunctionName,
			string[] ledFunctionLegends,
			SortedDictionary<double, LedValueEventArgs> ledStates,
			LedValueEventArgs defaultLedState,
			AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Default)
		{
			Assigner assigner = Assigner.TheAssigner;

			this.ledStates = ledStates;
			this.defaultLedState = defaultLedState;

			// The hidden control is named after the LED function. For example "Level" gives
			// "LevelRealToLedControl".
			string realControlName = ledFunctionName + "RealToLedControl";
			realControl = new RealControl(realControlName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);
			ledFunction = new RealLedFunction(ledFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, ledFunctionLegends, this);

			// Assign only after ledStates and ledFunction are set, because Display can call
			// RealValueChanged straight away.
			assigner.AssignById(realControl, realFunctionId, realFunctionLocation);
		}

		/// <summary>
		/// Construct a real-to-led. Note function names are descriptions (e.g. RedButtonToRedLED) rather than particular function names
		/// </summary>
		/// <param name="realFunctionName">Name of the real function to read values from</param>
		/// <param name="realFunctionRegularity">Regularity of realFunctionName</param>
		/// <param name="realFunctionRegular">Regular of realFunctionName</param>
		/// <param name="realFunctionIndex">Index of realFunctionName</param>
		/// <param name="ledFunctionName">The Led Function we'll create that'll follow real values</param>
		/// <param name="ledFunctionLegends">Legends to apply to Led function (can supply no legends in which case ledFunctionName will be used)</param>
		/// <param name="ledStates">LedValueEventArgs to apply for various ranges of real values. Dictionary is indexed by real value to start applying from.
		/// The real value indexing the state applies from that real value.</param>
		/// <param name="defaultLedState">LED state to apply for real values less than the lowest value specified in rangedColours.</param>
		/// <param name="realFunctionLocation">Only need to specify this if realFunctionName refers to more than one Assigner control. If
		/// only one control then use default as it'll always be correct</param>
		public RealToLed(
			string realFunctionName,
			AssignerRegularity realFunctionRegularity, int realFunctionRegular, int realFunctionIndex,
			string ledFunctionName,
			string[] ledFunctionLegends,
			SortedDictionary<double, LedValueEventArgs> ledStates,
			LedValueEventArgs defaultLedState,
			AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Default)
			: this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
				ledFunctionName,
				ledFunctionLegends,
				ledStates,
				defaultLedState,
				realFunctionLocation)
		{
		}

		/// <summary>
		/// Get the LED function that'll follow the real value function
		/// </summary>
		public AssignerFunction LedFunction
		{
			get { return ledFunction; }
		}

		/// <summary>
		/// Real value has been loaded. Work out what colour to set led
		/// </summary>
		protected void RealValueChanged(double newValue)
		{
			// Find what LED state to set
			var setting = ledStates.LastOrDefault(state => newValue >= state.Key).Value ?? defaultLedState;

			ledFunction.SetLedState(setting);
		}

		#region Inner classes

		/// <summary>
		/// Control for the real function. Will not be visible to user
		/// </summary>
		protected class RealControl : AssignerControl
		{
			private readonly RealToLed owner;

			public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToLed adaptor)
				: base(controlName, controlRegularity, controlRegular, controlIndex)
			{
				owner = adaptor;
			}

			#region Base override methods

			public override void Display(ValueEventArgs e)
			{
				if (!(e is RealValueEventArgs realValue))
				{
					// A null e would throw here, because GetType is called on it.
					s_trace.TraceEvent(TraceEventType.Error, 0, "RealToLed.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());
				}
				else
				{
					owner.RealValueChanged(realValue.RealValue);
				}
			}

			public override void Prepare(PrepareEventArgs e)
			{
				// Just pass it on to the function
				HelperFunctions.PassOnPrepareData(e, owner.ledFunction, passLegendsThrough:false, passBaseColoursThrough:true, bufferOutput:true, disableDestruction:true);
			}

			#endregion

			/// <summary>Send a new real value to the real function</summary>
			public void SetRealValue(double newValue)
			{
				Send(new RealValueEventArgs(newValue));
			}
		}

		/// <summary>
		/// Actual delta Led Function
		/// </summary>
		protected class RealLedFunction : AssignerFunction
		{
			public const int ShortLegendLength = 4;

			private readonly RealToLed owner;

			public RealLedFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, string[] legends, RealToLed adaptor)
				: base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Led, baseColour:LedColourType.Black)
			{
				owner = adaptor;
				AddLegends(legends);
			}

			#region Base-class overrides

			// Input states can't be changed by client
			protected internal override void Input(ValueEventArgs e)
			{
			}


			#endregion

			/// <summary>
			/// Set the led state
			/// </summary>
			/// <param name="newLedState"></param>
			public void SetLedState(LedValueEventArgs newLedState)
			{
				SendToDisplays(newLedState);
			}
		}

		#endregion
	}
}
