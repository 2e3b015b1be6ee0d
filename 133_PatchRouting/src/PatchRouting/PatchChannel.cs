/*
 * Base for patch endpoints: holds an id and name set once by the subclass constructor, and renders
 * them as "id,name", so id "5" and name "Vox" give "5,Vox".
 */
using System.Text;

namespace PatchRouting
	{
	/// <summary>
	///   Class to hold Source and Destination Data
	/// </summary>
	internal abstract class PatchChannel
		{
		#region Fields
		private readonly string id;
		private readonly string name;
		#endregion

		#region Constructor
		protected PatchChannel(string id, string name)
			{
			this.id = id;
			this.name = name;
			}
		#endregion
		#region Property
		public string Id => id;

        public string Name => name;

        #endregion
		#region Overrides 
		public override string ToString()
			{
			var sb = new StringBuilder();
			sb.Append(Id);
			sb.Append(",");
			sb.Append(Name);
			return sb.ToString();
			}

		#endregion
		}
	}
