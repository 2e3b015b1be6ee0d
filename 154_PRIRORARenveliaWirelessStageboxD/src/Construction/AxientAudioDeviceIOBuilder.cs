using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.RenveliaWirelessStagebox.Driver.Construction
{
	/// <summary>
	/// Builder to produce an array of AxientAudioInputChannelDrivers or AxientAudioOutputChannelDrivers.
	/// </summary>
	public class AxientAudioDeviceIOBuilder :
		AudioDeviceIOBuilder<AxientAudioInputChannelDriver, AxientAudioOutputChannelDriver>
	{
		/// <summary>
		/// Passed to every channel this builder creates so that their serial parameters can send
		/// commands.
		/// </summary>
		private readonly IHostsSerialConnection serialConnectionHost;

		#region Public Constructor

		public AxientAudioDeviceIOBuilder(IHostsSerialConnection serialConnectionHost)
		{
			this.serialConnectionHost = serialConnectionHost;
		}

		#endregion

		#region Base Overrides

		/// <summary>Builds a set of Audio Input Channels from the input count.</summary>
		/// <param name="slot">The slot to build the input channels on.</param>
		/// <returns>Audio Input Channels</returns>
		protected override IEnumerable<AxientAudioInputChannelDriver> BuildInputChannels(Slot slot)
		{
			// Input channels are numbered from 1, one for each input the base builder reports.
			return AxientAudioInputChannelDriver.BuildRange(slot, 1, InputCount, serialConnectionHost);
		} // BuildInputChannels

		/// <summary>
		/// Builds a set of Audio Output Channels from the output (frequency display) count.
		/// </summary>
		/// <param name="slot">The slot to build the input channels on.</param>
		/// <returns>Audio Output Channels</returns>
		protected override IEnumerable<AxientAudioOutputChannelDriver> BuildOutputChannels(Slot slot)
		{
			// Output channels are numbered from 1 as well, one for each output the base builder
			// reports.
			return AxientAudioOutputChannelDriver.BuildRange(slot, 1, OutputCount, serialConnectionHost);
		} // BuildOutputChannels

		#endregion
	} // class AxientAudioDeviceIOBuilder : AudioDeviceIOBuilder
} // namespace PRIRORA.RenveliaWirelessStagebox.Driver.Construction
