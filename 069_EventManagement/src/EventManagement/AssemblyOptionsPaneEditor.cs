/*
 * Console command that passes the event id held by the ComponentInfoPaneEditor base (field
 * valuesDisposed) to the EventManager singleton's SearchSolution, then prints that same id as the
 * selected event.
 */
using System;
using PRIRORA.EventManagement;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace EventManagement
{
	internal class AssemblyOptionsPaneEditor : ComponentInfoPaneEditor
	{
		private const string CommandName = "SELecteevent";
		private const string CommandHelp = "Select Event in the EventManager.";

		internal AssemblyOptionsPaneEditor(CmdLevel level, int eventId) : base(level, eventId, "SELecteevent", "Select Event in the EventManager.")
		{
		}

		protected override void ResolveDevice(UserArgumentValues arguments)
		{
			Singleton<EventManager>.Instance.SearchSolution(this.valuesDisposed);
			Console.WriteLine("Event {0} selected.", this.valuesDisposed);
		}
	}
}
