using System;

namespace PRIRORA.PatchRouting
{
	/// <summary>
	/// Interface for versioned types.
	/// </summary>
	public interface IVersioned
	{
		#region Properties

		/// <summary>
		/// Version (used for upgraduality support).
		/// </summary>
		Version Version { get; }

		#endregion
	}
}
