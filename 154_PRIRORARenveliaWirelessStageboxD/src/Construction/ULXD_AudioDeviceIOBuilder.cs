using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.RenveliaWirelessStagebox.Driver.Construction
{
	/// <summary>
	/// Builder to produce an array of ULXD_AudioInputChannelDrivers or ULXD_AudioOutputChannelDrivers.
	/// </summary>
	public class ULXD_AudioDeviceIOBuilder :
		AudioDeviceIOBuilder<ULXD_AudioInputChannelDriver, ULXD_AudioOutputChannelDriver>
	{
		/// <summary>
		/// Passed to every channel this builder creates so that their serial parameters can send
		/// commands.
		/// </summary>
		private readonly IHostsSerialConnection serialConnectionHost;

		#region Public Constructor
	
		public ULXD_AudioDeviceIOBuilder(IHostsSerialConnection serialConnectionHost)
		{
			this.serialConnectionHost = serialConnectionHost;
		} // Construct

		#endregion

		#region Base Overrides

		/// <summary>Builds a set of Audio Input Channels from the input count.</summary>
		/// <param name="slot">The slot to build the input channels on.</param>
		/// <returns>Audio Input Channels</returns>
		protected override IEnumerable<ULXD_AudioInputChannelDriver> BuildInputChannels(Slot slot)
		{
			// Input channels are numbered from 1, which matches the one-based index in metering
			// samples.
			return ULXD_AudioInputChannelDriver.BuildRange(slot, 1, InputCount, serialConnectionHost);
		} // BuildInputChannels

		/// <summary>
		/// Builds a set of Audio Output Channels from the output (frequency display) count.
		/// </summary>
		/// <param name="slot">The slot to build the input channels on.</param>
		/// <returns>Audio Output Channels</returns>
		protected override IEnumerable<ULXD_AudioOutputChannelDriver> BuildOutputChannels(Slot slot)
		{
			// Output channels are numbered from 1, one for each output the base builder reports.
			return ULXD_AudioOutputChannelDriver.BuildRange(slot, 1, OutputCount, serialConnectionHost);
		} // BuildOutputChannels

		#endregion
	} // class ULXD_AudioDeviceIOBuilder : AudioDeviceIOBuilder
} // namespace PRIRORA.RenveliaWirelessStagebox.Driver.Construction
