/*
 * Receives a time setting in milliseconds for one input monitor state and reports it only while
 * the assigner marks the output valid. Every received value, including an invalidation, resets the
 * inactivity count through the supplied callback.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace RalneRen
{
	internal class InputTimeControl : AssignerControl
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InputTimeControl");

		public int? InactivityTimeMs
		{
			get
			{
				int? inactivityTimeMs = null;
				if (m_valid != null && m_valid.OutputValid == OutputValidity.Valid &&
				    m_inactivityTime != null)
				{
					// Convert.ToInt32 rounds to the nearest integer, with halves going to the even
					// neighbour, so 1200000.5 becomes 1200000.
					inactivityTimeMs =
						Convert.ToInt32(m_inactivityTime.RealValue);
				}

				return inactivityTimeMs;
			}
		}

		public InputTimeControl(string name, AssignerRegularity regularity, int regular,
								int index, Action resetInactivityCount)
			: base(name, regularity, regular, index)
		{
			m_resetInactivityCount = resetInactivityCount;
		}

		public override void Display(ValueEventArgs e)
		{
			m_inactivityTime = e as RealValueEventArgs;
			if (m_inactivityTime == null && e != null)
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Display for {0} received ValueEventArgs of unsupported type {1}.", this, e.GetType());

			m_resetInactivityCount();
		}

		public override void Prepare(PrepareEventArgs e)
		{
			m_valid = e;
			if (m_valid.OutputValid != OutputValidity.Valid)
			{
				// An invalid output clears the stored time, so InactivityTimeMs returns null and
				// the monitor skips this state.
				Display(null);
			}
		}

		private readonly Action m_resetInactivityCount;

		private PrepareEventArgs m_valid;
		private RealValueEventArgs m_inactivityTime;
	}
}
