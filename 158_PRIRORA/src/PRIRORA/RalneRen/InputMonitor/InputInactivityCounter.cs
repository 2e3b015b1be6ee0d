using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.InputMonitor
{
	public class InputInactivityCounter
	{
		// InputInactivity callback time
		private const int InputInactivityRefreshTimeMs = 500;

		// Store the number of refresh periods since the last user input was received.
		private int m_inputInactivityCount;
		/// <summary>
		/// Kept in a field so the timer stays referenced while the counter is alive.
		/// </summary>
		private readonly Timer m_activityMonitorTimer;

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(InputInactivityCounter));
		
		public InputInactivityCounter()
		{
			// Start an Input Inactivity monitoring timer.
			m_activityMonitorTimer =
				new Timer(ActivityTimerCallback, null, InputInactivityRefreshTimeMs, InputInactivityRefreshTimeMs);
		}

		private void ActivityTimerCallback(object state)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("InputMonitor ActivityTimerCallback");

				IncrementInactivityCount();
			}
			catch (System.Exception ex)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Unhandled exception in ActivityTimerCallback: {0}", ex);
				// A rethrow here escapes the timer thread, which ends the process.
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Increment the inactivity counter.
		/// </summary>
		/// <returns>The number of refresh periods of user inactivity.</returns>
		private int IncrementInactivityCount()
		{
			// Interlocked because timer callbacks may overlap; an int of 500 ms periods lasts far
			// longer than any configured time.
			return Interlocked.Increment(ref m_inputInactivityCount);
		}

		public void ResetInactivityCount()
		{
			// A plain write; a racing increment may be lost, adding at most one period.
			m_inputInactivityCount = 0;
		}

		public double CurrentInactivityTimeMs()
		{
			// Example: a count of 2400 gives 1,200,000 ms, the default screen saver time.
			return m_inputInactivityCount * (double)InputInactivityRefreshTimeMs;
		}
	}
}
