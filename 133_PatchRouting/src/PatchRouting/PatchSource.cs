/*
 * Patch source channel that carries a translator type string; ToString appends it, so ("", "",
 * "Local") renders as ",,Local".
 */
using System;
using System.Text;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
namespace PatchRouting
{
	internal class PatchSource : PatchChannel
	{
		private readonly string _type;

		public PatchSource(string id, string name, string type)
			: base(id, name)
		{
			_type = type;
		}

        public string Type => _type;

        public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append(base.ToString());
			sb.Append(",");
			sb.Append(Type);
			return sb.ToString();
		}
	}
}
