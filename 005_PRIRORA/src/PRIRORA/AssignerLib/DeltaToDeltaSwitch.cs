using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using NotNumber = System.Double;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	///     An adaptor class that allows delta-generating controls that respond to incremental TC events to be assigned to a delta-generating button control.
	///     This is useful for adding fni-buttons that generate Step Left and Step Right, or that generate Trim Left and Trim Right events.
	/// </summary>
	public class DeltaToDeltaSwitch : RealToDeltaSwitchBase
	{
		#region Constructors

		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="realFunctionId">The function ID of the delta function that this adapter targets.</param>
		/// <param name="switchFunctionName">The name of the function this adapter generates for an on-screen switch or hardware.</param>
		/// <param name="deltaPercentage">
		///     The amount this switch is due to add to or subtract from the value of the target delta function.
		///     If this is negative, it will subtract from the value of its target instead.
		/// </param>
		/// <param name="realFunctionLocation">The mapping location of the delta function this adapter targets. By default, <see cref="AssignerFunctionLocation.ThisContainer" />.</param>
		/// <param name="switchFunctionLegends">
		///     An array of label changes for the merge function to use. It will use ShortLabel
		///     changes first, followed by Label changes.
		/// </param>
		public DeltaToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, int deltaPercentage, string[] switchFunctionLegends = null, AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.ThisContainer)
			: base(realFunctionId, switchFunctionName, switchFunctionLegends, realFunctionLocation)
		{
			// A zero step would send a delta that changes nothing.
			PriroraAssert.Assert(deltaPercentage != 0, "deltaPercentage is zero");
			this.DeltaPercentage = deltaPercentage;
		}

		#endregion

		#region Fields

		private int m_deltaPercentage;

		#endregion

		#region Properties

		/// <summary>The delta in percentage points by which the <see cref="DeltaToDeltaSwitch.SwitchFunction" /> increments its output.</summary>
		public int DeltaPercentage
		{
			get
			{
				return this.m_deltaPercentage;
			}
			set
			{
				this.m_deltaPercentage = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>At this point you should be ensuring that the outer function is a valid input and output.</summary>
		/// <param name="e">The prepare data for the function this adapator is attached to.</param>
		protected override void ApplyControlPrepareData(PrepareEventArgs e)
		{
			// This should always be a DeltaPrepareEventArgs, but we allow it to be a normal PrepareEventArgs if the specifications don't call for the delta value
			if (!(e is DeltaPrepareEventArgs))
			{
				// Ignore these so that we don't complain when we change specs
				if (e?.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.Off || e.InputValid != InputValidity.Accept)
				{
					// A plain PrepareEventArgs with output Off and input Accept passes quietly;
					// any other non-delta prepare is logged.
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Expected DeltaPrepareEventArgs, got " + e?.GetType());
				}
			}
		}

		/// <summary>Returns an event arguments object that ADDs the chosen amount from this switch's function.</summary>
		/// <param name="surfaceId">The surfaceId for the originating surface.</param>
		/// <returns>An event arguments object to change the output of an attached function by <see cref="DeltaToDeltaSwitch.DeltaPercentage" /> percentage points.</returns>
		protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
		{
			// Example: DeltaPercentage -5 gives a delta of -5/100 with a magnitude of 5; the sign
			// sets the direction.
			return new DeltaValueEventArgs(this.DeltaPercentage, 100, Math.Abs(this.DeltaPercentage), surfaceId);
		}

		#endregion
	}
}
