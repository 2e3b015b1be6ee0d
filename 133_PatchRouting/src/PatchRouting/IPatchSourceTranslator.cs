using PRIRORA.IONet;

namespace PatchRouting
{
	/// <summary>
	/// Patching Plugin Interface
	/// </summary>
	internal interface IPatchSourceTranslator
	{
		#region Properties

		/// <summary>
		/// Device types that can be deployed with translator.
		/// </summary>
		string[] DeviceTypes { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Retrieves the model for the given address.
		/// </summary>
		/// <param name="address">Address to be translated.</param>
		/// <param name="error">Error string on failure; null on success.</param>
		/// <returns>Model source instance on success; null on failure.</returns>
		PatchSource GetSource(Address address, out string error);

		/// <summary>
		/// Retrieves the address for the given model source.
		/// </summary>
		/// <param name="source">Model source to be translated.</param>
		/// <param name="error">Error string on failure; null on success.</param>
		/// <returns>The address on success; null on failure.</returns>
		Address? GetSourceAddress(PatchSource source, out string error);

		#endregion
	}
}
