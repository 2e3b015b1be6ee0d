/*
 * Builds audio channel drivers for a slot. Each time it creates input and output channels, it
 * passes the same serial connection host to them. The channel counts come from InputCount and
 * OutputCount on the AudioDeviceIOBuilder base.
 */
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.VelneVio.Driver.Construction
{
	public class DeviceAudioIOBuilder : AudioDeviceIOBuilder<AudioInputChannelDriver, AudioOutputChannelDriver>
	{
		/// <summary>
		/// Set once by the constructor and passed on to every channel built for every slot.
		/// </summary>
		private readonly IHostsSerialConnection _serialConnectionHost;

		public DeviceAudioIOBuilder(IHostsSerialConnection serialConnectionHost)
		{
			_serialConnectionHost = serialConnectionHost;
		}

		protected override IEnumerable<AudioInputChannelDriver> BuildInputChannels(IONet.Domains.Slot slot)
		{
            // Uses 1 as the start and InputCount from the base as the count, with the shared
            // serial host.
            return AudioInputChannelDriver.BuildRange(slot, 1, InputCount, _serialConnectionHost);
        }

		protected override IEnumerable<AudioOutputChannelDriver> BuildOutputChannels(IONet.Domains.Slot slot)
		{
            // Mirrors the input side, using OutputCount from the base for the number of output
            // channels.
            return AudioOutputChannelDriver.BuildRange(slot, 1, OutputCount, _serialConnectionHost);
        }
	}
}
