/*
 * Lists an event's sources by plugging EventSource into ConditionListPaneEditor, in the same way
 * the destinations listing does.
 */
using System.Collections.Generic;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace EventManagement
{
	internal class TreeNodeEditorPaneEditor : ConditionListPaneEditor<EventSource, EventSourceType>
	{
		private const string CommandName = "ListSources";
		private const string CommandHelp = "List Event Sources in the Event.";

		public TreeNodeEditorPaneEditor(CmdLevel level, int eventId) : base("ListSources", "List Event Sources in the Event.", level, eventId)
		{
		}

		protected override List<EventSource> RegisterAddin
		{
			get
			{
				// valuesDisposed is used here as the event's unique id. An unknown id gives a null
				// event, the ?. then returns null, and the base reports that as an error.
				var evt = Singleton<EventManager>.Instance.FindEventByUniqueId(valuesDisposed);
				return evt?.GetEventSourcesCopy();
			}
		}
	}
}
