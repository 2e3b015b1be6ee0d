/*
 * Lists an event's destinations by plugging EventDestination into ConditionListPaneEditor. Its
 * only work is the RegisterAddin lookup.
 */
using System.Collections.Generic;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace EventManagement
{
	internal class GroupContextPaneEditor : ConditionListPaneEditor<EventDestination, EventDestinationType>
	{
		private const string CommandName = "ListDests";
		private const string CommandHelp = "List Event Destinations in the Event.";

		public GroupContextPaneEditor(CmdLevel level, int eventId) : base("ListDests", "List Event Destinations in the Event.", level, eventId)
		{
		}

		protected override List<EventDestination> RegisterAddin
		{
			get
			{
				var evt = Singleton<EventManager>.Instance.FindEventByUniqueId(valuesDisposed);
				// The ?. yields null when no event matches the id, and the base turns that into
				// its error message instead of a table.
				return evt?.GetEventDestinationsCopy();
			}
		}
	}
}
