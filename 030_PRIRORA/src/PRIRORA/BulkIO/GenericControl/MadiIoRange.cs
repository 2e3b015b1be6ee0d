namespace PRIRORA.BulkIO.GenericControl
{
	using System.Collections.Generic;
	using PRIRORA.AudioEngineLib.IO;
	using PRIRORA.IODevice;
	using PRIRORA.IODevice.Memory;
	using PRIRORA.NetworkTypes;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Io range for madi controller
	/// </summary>
	public class MadiIoRange
	{
		/// <summary>
		/// Initializes a new instance of the MADI range
		/// </summary>
		/// <param name="bulkIOConnectorIndices">
		/// Connector indices
		/// </param>
		/// <param name="lockStatusIndices">
		/// Device lock status indices
		/// </param>
		/// <param name="redundancyStatusIndices">
		/// Device redundancy status indices
		/// </param>
		/// <param name="sampleRateStatus">Sample rate monitoring</param>
		/// <param name="tdmScheme">The TDM scheme of the card.</param>
		public MadiIoRange(IEnumerable<int> bulkIOConnectorIndices, IEnumerable<int> lockStatusIndices, IEnumerable<int> redundancyStatusIndices, SampleRateStatus sampleRateStatus, TdmScheme tdmScheme = TdmScheme.None)
		{
			// Lock and redundancy index sequences are not checked here and are passed on as given.
			PriroraAssert.Assert(bulkIOConnectorIndices != null, "bulkIOConnectorIndices != null");
			PriroraAssert.Assert(sampleRateStatus != null, "sampleRateStatus != null");
			this.sampleRateStatus = sampleRateStatus;
			// Connectors are built once here and share the same sample rate monitor, memory
			// provider and indexed IO provider.
			madiConnectors = MadiConnector.CreateRange(bulkIOConnectorIndices, lockStatusIndices, redundancyStatusIndices, SampleRateStatus,
											MemoryControllersProvider.Instance, IndexedBulkIOProvider.Instance, tdmScheme);
		}

		/// <summary>
		/// Gets the madi connectors of this range
		/// </summary>
		public IEnumerable<MadiConnector> MadiConnectors
		{
			get { return madiConnectors; }
		}

		private readonly IEnumerable<MadiConnector> madiConnectors;

		/// <summary>
		/// Gets the number of channels per connector at the current sample rate
		/// </summary>
		public ushort ConnectedIOCountPerConnector
		{
			// Recomputed on each read from the current rate, so it changes after a sample rate
			// change and asserts if no rate is known yet.
			get { return SampleRate.MadiConnectionChannelCount(); }
		}

		private readonly SampleRateStatus sampleRateStatus;

		/// <summary>
		/// Gets the sample rate monitoring
		/// </summary>
		public SampleRateStatus SampleRateStatus
		{
			get { return sampleRateStatus; }
		}

		/// <summary>
		/// Gets the current sample rate
		/// </summary>
		public SampleRate SampleRate
		{
			get
			{
				// The status holds no value until a rate is known; reading the rate before then
				// fails the assertion.
				SampleRate? sampleRate = SampleRateStatus.SampleRate;
				PriroraAssert.Assert(sampleRate.HasValue, "sampleRate != null");
				return sampleRate.Value;
			}
		}
	}
}
