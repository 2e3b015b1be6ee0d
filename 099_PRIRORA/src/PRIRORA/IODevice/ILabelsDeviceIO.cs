namespace PRIRORA.IODevice
{
	using IONet;

	/// <summary>
	/// Implemented by device drivers to facilitate clients such as the info page display plugin and the labels plugin.
	/// </summary>
	public interface ILabelsDeviceIO
	{
		/// <summary>
		/// Gets a human-understandable title for each ioIndex in a <see cref="IOStyles"/>.
		/// </summary>
		/// <param name="ioIndex">The io index whose title to get.</param>
		/// <returns>The title for the given ioIndex.</returns>
		string GetTitle(int ioIndex);
	}
}
