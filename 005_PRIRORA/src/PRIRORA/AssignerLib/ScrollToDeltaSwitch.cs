using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// Adjust an real value with possibly several controls in order to consistently scroll values
	/// </summary>
	public class ScrollToDeltaSwitch : RealToDeltaSwitchBase
	{
		public ScrollToDeltaSwitch(
			FunctionId realFunctionId,
			string switchFunctionName,
			int scrollValue,
			string[] switchFunctionLegends = null,
			AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Default)
			: base(realFunctionId, switchFunctionName, switchFunctionLegends, realFunctionLocation)
		{
			// A negative value scrolls the real source the other way. Zero sends an event that
			// moves nothing.
			ScrollValue = scrollValue;
		}
		
		/// <summary>
		/// The integer amount to scroll the real source when the control has a 'click'
		/// </summary>
		public int ScrollValue { get; set; }

		protected override void ApplyControlPrepareData(PrepareEventArgs e)
		{
			// Anything that is not ScrollPrepareEventArgs is traced as an error. The one exception
			// is a plain PrepareEventArgs with both output and input invalid, which is accepted
			// quietly. A null e is also traced.
			if (!(e is ScrollPrepareEventArgs)
				&& (e?.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.Invalid || e.InputValid != InputValidity.Invalid))
			{
				s_trace.TraceEvent(TraceEventType.Error, "Expected ScrollPrepareEventArgs, got " + e?.GetType());
			}
		}

		protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
		{
			// Each press sends a relative scroll step rather than an absolute value, so several
			// switches can drive the same real value consistently.
			return new ScrollValueEventArgs(ScrollValue, surfaceId);
		}
	}
}
