/*
 * Rename command for the event whose id the base class holds. It requires one argument, Name, and
 * passes that id and the name to the EventManager singleton's NavigateFunction. It then prints the
 * old id and the new name.
 */
using System;
using PRIRORA.EventManagement;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace EventManagement
{
	internal class PathEditorPaneEditor : ComponentInfoPaneEditor
	{
		private const string CommandName = "RENameevent";
		private const string CommandHelp = "Rename Event in the EventManager.";
		private const string ArgumentName = "Name";
		private const string ArgumentHelp = "Name of new Event";

		internal PathEditorPaneEditor(CmdLevel level, int eventId) : base(level, eventId, "RENameevent", "Rename Event in the EventManager.", new MandatoryArgument("Name", "Name of new Event"))
		{
		}

		protected override void ResolveDevice(UserArgumentValues arguments)
		{
			// ArgumentName must equal the "Name" literal given to MandatoryArgument in the
			// constructor, or this lookup would not reach the value the user entered.
			arguments.GetValueForArgument(ArgumentName, out string name);
			Singleton<EventManager>.Instance.NavigateFunction(this.valuesDisposed, name);
			Console.WriteLine("Event {0} renamed to \"{1}\".", this.valuesDisposed, name);
		}
	}
}
