/*
 * Passes a named hibernation state on to registered objects. Each change of the bound state
 * function is stored and pushed to every registered IHibernates. ApplyCurrentHibernationState
 * gives one object the latest stored state. Registration and the change callback share the list
 * under one lock.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.RalneRen.Hibernation
{
	public class HibernationApplicator
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HibernationApplicator");
		private HibernationState m_state;
		private readonly List<IHibernates> m_hibernatees = new List<IHibernates>(); // list of all the tiles that have hibernation functions
		private readonly object m_hibernateesLock = new object();

		public HibernationApplicator()
		{
			var functionLocation = Options.Options.IsControlRoomCoreFamily ? AssignerFunctionLocation.ControlRoom : AssignerFunctionLocation.User;

			var control = new EventAssignerControl("HibernationStateCtrl", AssignerRegularity.RegularInstance, 0, 0);
			control.DisplayChanged += UpdateHibernationState;
			// The bound name is the State function that an InputManager created with the enum name
			// HibernationState publishes.
			AssignerLib.Assigner.TheAssigner.AssignByName(control, "InputManager.HibernationState.State", AssignerRegularity.RegularInstance, 0, 0, functionLocation);

			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Created HibernationApplicator");
		}

		/// <summary>
		/// Registering does not push the current state; call ApplyCurrentHibernationState
		/// afterwards for that. A hibernator added twice receives every update twice.
		/// </summary>
		public void RegisterHibernator(IHibernates hibernator)
		{
			lock (m_hibernateesLock)
			{
				m_hibernatees.Add(hibernator);
			}
		}

		private void UpdateHibernationState(object sender, ValueEventArgs e)
		{
			var args = e as EnumValueEventArgs<HibernationState>;
			if (args == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Invalid hibernation state args");
				return;
			}

			m_state = args.EnumValue;

			IHibernates[] hibernates;
			lock (m_hibernateesLock)
			{
				// Copying under the lock lets the SetHibernation calls run unlocked. A
				// registration made during a broadcast cannot change the list being iterated.
				hibernates = m_hibernatees.ToArray();
			}

			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Applying hibernation state {0}", m_state);
			foreach (var hibernatee in hibernates)
				ApplyCurrentHibernationState(hibernatee);
		}

		public void ApplyCurrentHibernationState(IHibernates hibernator)
		{
			hibernator.SetHibernation(m_state);
		}
	}
}
