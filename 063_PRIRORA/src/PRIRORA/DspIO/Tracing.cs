using PRIRORA.Severity;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Traces the DSP I/O library so it can be easily found in the logs.
	/// </summary>
	public static class Tracing
	{
		/// <summary>
		/// Trace source for the DSP I/O library.
		/// </summary>
		public static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("DspIO");
	}
}
