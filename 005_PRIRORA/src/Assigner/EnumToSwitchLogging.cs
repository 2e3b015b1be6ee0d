using PRIRORA.Severity;

namespace Assigner
{
	/// <summary>
	/// Trace source used by the enum switch adaptor.
	/// </summary>
	internal static class EnumToSwitchLogging
	{
		/// <summary>
		/// A single shared trace source for every EnumToSwitch&lt;TEnum&gt; instance.
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EnumToSwitch");

		/// <summary>The trace source.</summary>
		public static SeverityTraceSource Trace
		{
			get
			{
				return s_trace;
			}
		}
	}
}
