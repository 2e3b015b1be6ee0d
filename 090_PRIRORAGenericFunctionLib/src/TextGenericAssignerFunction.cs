/*
 * Copies the text of the linked raw input into a new TextValueEventArgs and returns it as the
 * value to assign. Any other input type is traced as an error with its runtime type and then
 * rejected with ArgumentOutOfRangeException.
 */
#region Using directives.

using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	///     Generic assigner function for displaying text only.
	/// </summary>
	public class TextGenericAssignerFunction : GenericAssignerFunction
	{
		public TextGenericAssignerFunction(FunctionId functionId, string[] legends, TextGenericFunction genFunc)
			: base(functionId, DisplayAs.Text, legends, genFunc)
		{
		}

		public TextGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, TextGenericFunction genFunc)
			: this(new FunctionId(name, regularity, regular, index), legends, genFunc)
		{
		}

		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(TextGenericAssignerFunction));

		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal,
			out bool ignoreAction)
		{
			// A text input is never ignored; the only other outcome is an exception.
			ignoreAction = false;

			var rawInputText = linkedRawInputVal as TextValueEventArgs;
			if (rawInputText == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not a TextValueEventArgs, it is {0}", linkedRawInputVal.GetType());
				throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a TextValueEventArgs");
			}

			// A new instance is returned with the same TxtValue, not the raw input object.
			return new TextValueEventArgs(rawInputText.TxtValue);
		}
	}
}
