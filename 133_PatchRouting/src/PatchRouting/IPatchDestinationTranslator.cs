using PRIRORA.IONet;

namespace PatchRouting
{
	/// <summary>
	/// Plugin interface for a Model translator.
	/// </summary>
	internal interface IPatchDestinationTranslator
	{
		#region Methods

		/// <summary>
		/// Retrieves the model for the given address.
		/// </summary>
		/// <param name="address">Address to be translated.</param>
		/// <param name="error">Error string on failure; null on success.</param>
		/// <returns>Model instance on success; null on failure.</returns>
		PatchDestination GetDestination(Address address, out string error);

		/// <summary>
		/// Retrieves the address for the given model.
		/// </summary>
		/// <param name="model">Model to be translated.</param>
		/// <param name="error">Error string on failure; null on success.</param>
		/// <returns>The address on success; null on failure.</returns>
        Address? GetDestinationAddress(PatchDestination model, out string error);

		#endregion
	}
}
