/*
 * Lets the view link an event module to a cue action, or unlink it, by sending value args through
 * the inherited assigner control. It also keeps the last cue action list the control displayed in
 * ActionListParams for binding.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Events
{
	public class CueActionsListDisplayViewModel : AssignerControlViewModel
	{
		private EventCueActionListValueEventArgs m_actionListParams;

		public EventCueActionListValueEventArgs ActionListParams
		{
			get
			{
				return this.m_actionListParams;
			}
			set
			{
				// object.Equals tolerates null on either side and skips the notification when
				// equal list args arrive again.
				if (object.Equals(value, this.m_actionListParams))
				{
					return;
				}
				this.m_actionListParams = value;
				this.OnPropertyChanged("ActionListParams");
			}
		}

		public CueActionsListDisplayViewModel()
		{
		}

		public void LinkEventToCueAction(int eventUniqueId, int eventModuleUniqueId, int cueUniqueId, int actionIndex)
		{
			EventAssignerControl eventAssignerControl = base.EventAssignerControl;
			// With no control attached, the request is dropped.
			if (eventAssignerControl != null)
			{
				ValueEventArgs e = new EventCueActionValueEventArgs(eventUniqueId, eventModuleUniqueId, cueUniqueId, actionIndex);
				eventAssignerControl.Send(e);
			}
		}

		public void UnlinkFromCueAction(int eventUniqueId, int eventModuleUniqueId)
		{
			EventAssignerControl eventAssignerControl = base.EventAssignerControl;
			if (eventAssignerControl != null)
			{
				// Unlinking sends the same args type as linking, with the cue id and the action
				// index both zero.
				ValueEventArgs e = new EventCueActionValueEventArgs(eventUniqueId, eventModuleUniqueId, 0, 0);
				eventAssignerControl.Send(e);
			}
		}

		protected override void HandleDisplay(ValueEventArgs e)
		{
			// Other display value types are ignored, so ActionListParams keeps its last list.
			EventCueActionListValueEventArgs eventCueActionListValueEventArgs = e as EventCueActionListValueEventArgs;
			if (eventCueActionListValueEventArgs != null)
			{
                ActionListParams = eventCueActionListValueEventArgs;
			}
		}
	}
}
