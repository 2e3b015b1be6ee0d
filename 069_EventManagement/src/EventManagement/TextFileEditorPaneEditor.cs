/*
 * Command that adds a source to the event whose id the base class holds, by calling the
 * EventManager singleton's ConnectAddin. It then prints the UniqueId of the returned source.
 */
using System;
using PRIRORA.EventManagement;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace EventManagement
{
	internal class TextFileEditorPaneEditor : ComponentInfoPaneEditor
	{
		private const string CommandName = "NEWeventSource";
		private const string CommandHelp = "Create New Source for the Event.";

		internal TextFileEditorPaneEditor(CmdLevel level, int eventId) : base(level, eventId, "NEWeventSource", "Create New Source for the Event.")
		{
		}

		protected override void ResolveDevice(UserArgumentValues arguments)
		{
			var source = Singleton<EventManager>.Instance.ConnectAddin(this.valuesDisposed);
			// The printed id is the new source's own UniqueId, not the event id used to create it.
			Console.WriteLine("Event Source {0} created.", source.UniqueId);
		}
	}
}
