/*
 * An immutable record of a clock selection read from the DSP: the source, its MADI, OCP and
 * Blacklight inputs, the MADI port and the video format. The constructor turns the raw source code
 * into a SyncSource, and properties expose every value without change.
 */
using AudioEngine;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AudioEngineLib.Misc
{
	/// <summary>
	/// Instance data that describes what some sync setting actually means.
	/// </summary>
	public class ClockSelectData
	{
		#region Private Members

		private static readonly SeverityTraceSource Tracer =
			new SeverityTraceSource("ClockSelectData");

		private readonly SyncSource actualClockSource;
		private readonly int actualClockMadiInput;
		private readonly int actualClockOcpInput;
		private readonly int actualClockBlacklightInput;
		private readonly int actualMadiPort;
		/// <summary>
		/// Defaults to SyncSource.Invalid when the caller leaves the optional argument out.
		/// </summary>
		private readonly SyncSource blacklightSource;
		private readonly int actualVideoFormat;

		#endregion

		#region Construction

		public ClockSelectData(int clockSource,
			int clockMadiInput, int clockOcpInput, int clockBlacklightInput,
			int madiPortNumber, int videoFormat,
			SyncSource blacklightSource = SyncSource.Invalid)
		{
			// The raw code is converted through SyncSourceHelpers.TryConvertFromDsp; the other
			// arguments are stored without any checks.
			if (SyncSourceHelpers.TryConvertFromDsp(clockSource, out var source))
			{
				actualClockSource = source;
			}
			else
			{
				Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error,
					0, "Failed to find SyncSource for sync value {0}", clockSource);

				// An unknown code is logged and replaced by SyncSource.Int, so ActualClockSource
				// never holds an unconverted value.
				actualClockSource = SyncSource.Int;
			}

			actualClockMadiInput = clockMadiInput;
			actualClockOcpInput = clockOcpInput;
			actualClockBlacklightInput = clockBlacklightInput;
			actualMadiPort = madiPortNumber;
			this.blacklightSource = blacklightSource;
			actualVideoFormat = videoFormat;
		}

		#endregion

		#region Public Members

		public SyncSource ActualClockSource =>
			actualClockSource;

		public int ActualClockMadiInput =>
			actualClockMadiInput;

		public int ActualClockOcpInput =>
			actualClockOcpInput;

		public int ActualClockBlacklightInput =>
			actualClockBlacklightInput;

		public int ActualMadiPort =>
			actualMadiPort;

		public SyncSource BlacklightSource =>
			blacklightSource;

		public int ActualVideoFormat =>
			actualVideoFormat;

		#endregion
	}
}
