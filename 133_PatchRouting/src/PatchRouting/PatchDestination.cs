/*
 * Patch destination channel that adds an index string to the inherited id and name.
 */
namespace PatchRouting
{
	internal class PatchDestination : PatchChannel
	{
		private readonly string _index;

		public PatchDestination(string id, string index, string name):base(id,name)
		{
			_index = index;
		}

        public string Index => _index;
    }
}
