/*
 * Builds a command with no arguments that asks the EventManager singleton's ViewPane for a new
 * event and prints the id it returns. Unlike most of the editors here, it does not derive from
 * ComponentInfoPaneEditor.
 */
using System;
using PRIRORA.EventManagement;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace EventManagement
{
	internal class BitmapDesignerPaneEditor
	{
		private const string CommandName = "NEWevent";
		private const string CommandHelp = "Create New Event in the EventManager.";

		public BitmapDesignerPaneEditor()
		{
		}

		internal CmdBase ConnectDevice()
		{
			// CreateEvent is passed as the handler of the returned command, with no argument
			// definitions.
			return new Cmd(CommandName, CommandHelp, CreateEvent);
		}

		private void CreateEvent(UserArgumentValues arguments)
		{
			var eventId = Singleton<EventManager>.Instance.ViewPane();
			Console.WriteLine("Event {0} created.", eventId);
		}
	}
}
