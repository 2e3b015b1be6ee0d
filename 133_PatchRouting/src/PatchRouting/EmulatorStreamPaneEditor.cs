/*
 * Immutable base for route endpoints that holds an id and a name. ToString joins them as
 * "id,name", and subclasses extend that text. A null part appends as empty.
 */
using System.Text;

namespace PatchRouting
{
	internal abstract class EmulatorStreamPaneEditor
	{
		private readonly string id;
		private readonly string name;

		protected EmulatorStreamPaneEditor (string id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public string Id { get { return this.id; } }

		public string Name { get { return this.name; } }

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(this.Id);
			builder.Append(",");
			builder.Append(this.Name);
			return builder.ToString();
		}
	}
}
