#region Using directives.

using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	///     General purpose knob assigner function which has only one linked function.
	/// </summary>
	public class RestrictedInputKnobGenericAssignerFunction : KnobGenericAssignerFunction
	{
		#region Construction and destruction.

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="functionId">Function Id.</param>
		/// <param name="displayAs">Display As.</param>
		/// <param name="legends">Legends for each button.</param>
		/// <param name="genFunc">Linked genric function.</param>
		/// <param name="inverted">Knob behaviour inversion.</param>
		/// <param name="scale">Knob behaviour scaling.</param>
		/// <param name="accelerateBelow">Knob behaviour acceleration.</param>
		/// <param name="accelerateAbove">Knob behaviour acceleration.</param>
		/// <param name="travelMultiplier">Knob travel multiplier.</param>
		public RestrictedInputKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends,
			RestrictedInputIntRealGenericFunction genFunc, bool inverted = false, ScaleType scale = ScaleType.Linear,
			double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, double travelMultiplier = 1.0,
			DisplayUnits displayUnits = DisplayUnits.Default)
			: base(functionId, displayAs, legends, genFunc, inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, LinkBehaviour.Auto, false, false)
		{
			// Kept typed so the allowed value set can be read without casting the base
			// GenericFunction.
			m_restrictedGenericFunction = genFunc;
		}
		#endregion
		/// <summary>
		/// Constructor for restricted input range knob.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="regularity">Regularity.</param>
		/// <param name="regular">Regular.</param>
		/// <param name="index">Index.</param>
		/// <param name="displayAs">Display As.</param>
		/// <param name="legends">Legends for each button.</param>
		/// <param name="genFunc">Linked generic function.</param>
		/// <param name="inverted">Knob behaviour inversion.</param>
		/// <param name="scale">Knob behaviour scaling.</param>
		/// <param name="accelerateBelow">Knob behaviour acceleration.</param>
		/// <param name="accelerateAbove">Knob behaviour acceleration.</param>
		/// <param name="travelMultiplier">Knob travel multiplier.</param>
		public RestrictedInputKnobGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
			string[] legends, RestrictedInputIntRealGenericFunction genFunc, bool inverted = false, ScaleType scale = ScaleType.Linear,
			double accelerateBelow = double.NaN, double accelerateAbove = double.NaN, double travelMultiplier = 1.0, DisplayUnits displayUnits = DisplayUnits.Default)
			: this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits)
		{
		}

		#region Private

		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(RestrictedInputKnobGenericAssignerFunction));

		#endregion

		protected override void CollatePrepareData()
		{
			// An existing PrepareData of another type is replaced, not extended, so the allowed
			// values always travel in a RestrictedRealPrepareEventArgs.
			var prepData = PrepareData as RestrictedRealPrepareEventArgs;
			if (prepData == null)
			{
				prepData = new RestrictedRealPrepareEventArgs();
				PrepareData = prepData;
			}

			// With no restricted function no allowed set is sent and the prepare data keeps
			// whatever set it had before.
			if (m_restrictedGenericFunction != null)
				prepData.ValidValues = m_restrictedGenericFunction.ValidInputValues;

			base.CollatePrepareData();
		}

		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			// The base knob logic runs first (inversion, scale, acceleration, travel), and only
			// its result is checked against the allowed set.
			ValueEventArgs actualVal = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);

			var realVal = actualVal as RealValueEventArgs;
			if (realVal == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Invalid ValueEventArgs.");
				// A non-real result is passed on unchanged and not filtered, since there is no
				// real value to look up.
				return actualVal;
			}

			// A null set means any value is allowed; this line assumes the constructor was given a
			// non-null function.
			var inputValidVals = m_restrictedGenericFunction.ValidInputValues;
			if (inputValidVals != null)
				ignoreAction |= !inputValidVals.Contains(realVal.RealValue);

			return realVal;
		}

		private readonly RestrictedInputIntRealGenericFunction m_restrictedGenericFunction;
	}
}
