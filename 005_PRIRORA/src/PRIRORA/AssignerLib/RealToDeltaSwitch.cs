using System.Diagnostics;
using PRIRORA.NetworkTypes;
using NotNumber = System.Double;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	///     An adaptor class that allows real-value-generating controls that respond to incremental TC events to be assigned to a delta-generating button control.
	///     This is useful for adding fni-buttons that generate Step Left and Step Right, or that generate Trim Left and Trim Right events.
	///     This class is a bit more unsafe than the <see cref="DeltaToDeltaSwitch" /> equivalent (which only creates deltas), because we have to do some work to handle
	///     creation of a value to add when TC has limited which real value is the maximum, for example.
	/// </summary>
	public class RealToDeltaSwitch : RealToDeltaSwitchBase
	{
		#region Constructors

		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="realFunctionId">The function ID of the delta function that this adapter targets.</param>
		/// <param name="switchFunctionName">The name of the function this adapter generates for an on-screen switch.</param>
		/// <param name="switchFunctionLegends">
		///     An array of label changes for the merge function to use. It will use ShortLabel
		///     changes first, followed by Label changes.
		/// </param>
		/// <param name="delta">Real amount by which this switch increments its target. If negative, switch will decrement its target instead.</param>
		/// <param name="realFunctionLocation">The mapping location of the delta function this adapter targets. By default, <see cref="AssignerFunctionLocation.ThisContainer" />.</param>
		public RealToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends, NotNumber delta, AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.ThisContainer)
			: base(realFunctionId, switchFunctionName, switchFunctionLegends, realFunctionLocation)
		{
			this.Delta = delta;
		}

		#endregion

		#region Properties

		/// <summary>The value by which this switch's function increments its output value on each increment.</summary>
		public NotNumber Delta
		{
			get
			{
				return this.m_delta;
			}
			set
			{
				this.m_delta = value;
			}
		}

		#endregion

		#region Fields

		private NotNumber m_delta;

		private RealPrepareEventArgs m_prepareData;

		private RealValueEventArgs m_lastValue;

		#endregion

		#region Methods

		/// <summary>At this point you should be ensuring that the outer function is a valid input and output.</summary>
		/// <param name="e">The prepare data for the function this adapator is attached to.</param>
		protected override void ApplyControlPrepareData(PrepareEventArgs e)
		{
			this.m_prepareData = e as RealPrepareEventArgs;

			// This should always be a RealPrepareEventArgs
			if (this.m_prepareData == null)
			{
				// Ignore these so that we don't complain when we change specs
				if (e?.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.Off || e.InputValid != InputValidity.Accept)
				{
					s_trace.TraceEvent(TraceEventType.Error, "Expected RealPrepareEventArgs, got " + e?.GetType());
				}
			}

			// if we lose the output we need to forget the last value
			if (e.OutputValid == OutputValidity.Off)
				this.m_lastValue = null;
		}

		/// <summary>Check we've been supplied with a RealValueEventArgs for this function.</summary>
		// Actually we don't need to do anything with them, just cache them.
		// But let's make sure we've got a valid type to remind everyone what we're dealing with.
		protected override void ApplyControlDisplayData(ValueEventArgs e)
		{
			this.m_lastValue = e as RealValueEventArgs;

			if (this.m_lastValue == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, "Expected RealValueEventArgs, got " + e?.GetType());
			}

			// Input validity is worked out again on each new value, since the bounds check depends
			// on it.
			this.UpdateInputValidity();
		}

		/// <summary>The output is only valid if the modified real value is in bounds.</summary>
		/// <returns>True if the changed real value would be in bounds (inclusive) of the target function's travel.</returns>
		protected override bool SwitchInputShouldBeValid()
		{
			var inputOk = false;

			if (base.SwitchInputShouldBeValid())
			{
				var prepare = this.m_prepareData;
				var real = this.m_lastValue;

				if (prepare != null && real != null)
				{
					// Otherwise, we need to make sure that the changed value is in bounds
					var val = real.RealValue;
					var min = prepare.TravelMin;
					var max = prepare.TravelMax;
					// Example: value 9.5, Delta 1, TravelMax 10 gives 10.5, so the key is disabled
					// instead of pushing past the end of travel.
					var out1 = val + this.Delta;

					// Unlike in the DTD Switch, we also need to consider the case where the Delta would push us over the range
					inputOk = out1 >= min && out1 <= max;
				}
			}

			// Stays false until both prepare data and a displayed value have arrived.
			return inputOk;
		}

		/// <summary>Gets the event arguments to transmit.</summary>
		/// <param name="surfaceId">The surfaceId for the originating surface.</param>
		/// <returns>Returns the amount by which to change the target function's output</returns>
		protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
		{
			ValueEventArgs retVal = null;

			// If we haven't been given a RealValueEventArgs, we can't do any calculations
			var real = this.m_lastValue;

			if (real != null)
			{
				// An absolute target value is sent, not a delta; before any value has been
				// displayed this returns null.
				retVal = new RealValueEventArgs(real.RealValue + this.Delta, surfaceId);
			}

			return retVal;
		}

		#endregion
	}
}
