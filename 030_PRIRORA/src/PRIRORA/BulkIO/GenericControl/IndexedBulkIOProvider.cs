using PRIRORA.AudioEngineLib;
using PRIRORA.DspIO;

namespace PRIRORA.BulkIO.GenericControl
{
	/// <summary>
	/// Provides indexed inputs and outputs of the audio engine
	/// </summary>
	public class IndexedBulkIOProvider : IHasIndexedIO
	{
		/// <summary>
		/// Private so the shared instance is the only one; it forwards to the audio engine
		/// singleton.
		/// </summary>
		private IndexedBulkIOProvider()
		{
		}

		/// <summary>
		/// The single instance
		/// </summary>
		public static readonly IndexedBulkIOProvider Instance = new IndexedBulkIOProvider();

		/// <summary>
		/// Explicit implementation, so these calls are reachable only through the interface.
		/// </summary>
		CoreInput[] IHasIndexedIO.GetIndexedInputs(int madiBoardIndex, int portIndex)
		{
			return AudioEngineLib.AudioEngine.Instance.GetIndexedInputs(madiBoardIndex, portIndex);
		}

		CoreOutput[] IHasIndexedIO.GetIndexedOutputs(int madiBoardIndex, int portIndex)
		{
			return AudioEngineLib.AudioEngine.Instance.GetIndexedOutputs(madiBoardIndex, portIndex);
		}
	}
}
