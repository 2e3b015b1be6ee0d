using System.Text;

using PRIRORA.UtilsLib;

namespace PatchRouting
{
	/// <summary>
	///   Class to hold Source and Destination Data for Patch Loaders
	/// </summary>
	internal class PatchLoader
	{
		#region Fields
		private readonly PatchSource m_source;
		private readonly PatchDestination m_destination;
		#endregion
		#region Constructor
		/// <summary>
		///   Initializes a new instance of the <see cref="PatchLoader" /> class.
		/// </summary>
		/// <param name="destination">
		///   The destination ID.
		/// </param>
		/// <param name="source">
		///   The source ID.
		/// </param>
		public PatchLoader(PatchDestination destination, PatchSource source)
		{
			// A record always has a destination; the source may be null when nothing is patched to
			// it.
			PriroraAssert.Assert(destination != null);
			m_destination = destination;
			m_source = source;
		}
		#endregion
		#region Property
		public PatchSource Source => m_source;
        public PatchDestination Destination => m_destination;
        #endregion
		#region overriden methods
		/// <summary>
		///   Creates a <see cref="T:System.String" /> that represents this <see cref="PatchLoader" />.
		/// </summary>
		/// <returns>
		///   A <see cref="T:System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("{Destination: ");
			sb.Append(Destination);
			sb.Append("; Source: ");
			sb.Append(Source);
			sb.Append("}");
			return sb.ToString();
		}
		#endregion
	}
}
