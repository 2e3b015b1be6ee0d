/*
 * Route destination endpoint: the base id and name plus an index string, stored unchanged and read
 * back.
 */
namespace PatchRouting
{
	internal class ComponentEventArgsPaneEditor : EmulatorStreamPaneEditor
	{
		private readonly string index;

		public ComponentEventArgsPaneEditor (string id, string index, string name) : base (id, name)
		{
			this.index = index;
		}

		public string Index { get { return this.index; } }
	}
}
