/*
 * Copies the regularity and regular pair from the linked raw input into a new
 * RegularityRegularValueEventArgs, and throws on any other input type after tracing it as an
 * error. When prepare data is collated, it takes the valid regularities from the linked generic
 * function's ClearDirectory and then lets the base class add the rest.
 */
#region Using directives.

using System;
using PRIRORA.NetworkTypes;

#endregion

namespace PRIRORA.GenericFunctionLib
{
	public class RegularityRegularGenericAssignerFunction : GenericAssignerFunction
	{
		#region Construction and destruction.

		public RegularityRegularGenericAssignerFunction(FunctionId functionId, string[] legends, RegularityRegularGenericFunction genFunc,
			DisplayAs displayAs = DisplayAs.RegularityRegular)
			: base(functionId, displayAs, legends, genFunc)
		{
		}

		public RegularityRegularGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
			RegularityRegularGenericFunction genFunc, DisplayAs displayAs = DisplayAs.RegularityRegular)
			: this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs)
		{
		}

		#endregion

		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(RegularityRegularGenericAssignerFunction));

		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			// Accepted input is never ignored; the only other outcome is an exception.
			ignoreAction = false;

			var rawInputRegularRegular = linkedRawInputVal as RegularityRegularValueEventArgs;
			if (rawInputRegularRegular == null)
			{
				// The error trace records the runtime type and the current stack trace before
				// throwing.
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not an RegularityRegularValueEventArgs, it is {0}", linkedRawInputVal.GetType());
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
				throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a RegularityRegularValueEventArgs");
			}

			var regularity = rawInputRegularRegular.Regularity;
			var regular = rawInputRegularRegular.Regular;
			// The caller gets a new instance holding the same two values, not the raw input
			// object.
			return new RegularityRegularValueEventArgs(regularity, regular);
		}

		protected override void CollatePrepareData()
		{
			// Prepare data is created on the first collate and reused on later calls.
			if (PrepareData == null)
				PrepareData = new RegularityRegularPrepareEventArgs();
			var regularPrep = PrepareData as RegularityRegularPrepareEventArgs;
			var regGenFunc = GenericFunction as RegularityRegularGenericFunction;
			// This is reassigned on every collate, so later changes to the generic function's
			// ClearDirectory appear in the next prepare.
			regularPrep.ValidRegularities = regGenFunc.ClearDirectory;

			base.CollatePrepareData();
		}
	}
}
