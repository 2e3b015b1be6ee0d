using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Provides indexed access to the I/O instances of the DSP hardware.
	/// </summary>
	public interface IHasIndexedIO
	{
		/// <summary>
		/// Returns a range of DSP input instances.
		/// </summary>
		/// <param name="startIndex">Zero-based index of the first IO instance.</param>
		/// <param name="count">Number of requested IO instances.</param>
		/// <returns>The inputs in the requested range.</returns>
		CoreInput[] GetIndexedInputs(int startIndex, int count);


		/// <summary>
		/// Returns a range of DSP output instances.
		/// </summary>
		/// <param name="startIndex">Zero-based index of the first IO instance.</param>
		/// <param name="count">Number of requested IO instances.</param>
		/// <returns>The outputs in the requested range.</returns>
		CoreOutput[] GetIndexedOutputs(int startIndex, int count);
	}
}
