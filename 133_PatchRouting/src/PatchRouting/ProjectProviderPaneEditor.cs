/*
 * Route source endpoint that adds a type to the base id and name. ToString appends it, giving
 * "id,name,type" against a destination's "id,name".
 */
using System.Text;

namespace PatchRouting
{
	internal class ProjectProviderPaneEditor : EmulatorStreamPaneEditor
	{
		private readonly string type;

		public ProjectProviderPaneEditor (string id, string name, string type) : base (id, name)
		{
			this.type = type;
		}

		public string Type { get { return this.type; } }

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder ();
			builder.Append (base.ToString ());
			builder.Append (",");
			builder.Append (this.Type);
			return builder.ToString ();
		}
	}
}
