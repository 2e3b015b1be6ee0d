using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

namespace SB_16_12.Driver
{
	/// <summary>
	/// Builds the primary analogue channels; inputs and outputs are both numbered from 1.
	/// </summary>
	internal sealed class PrimaryAnalogueIOBuilder : AudioDeviceIOBuilder<LineServicePluginEventArgs, MemorySettingsPluginEventArgs>
	{
		public PrimaryAnalogueIOBuilder()
		{
		}

		protected override IEnumerable<LineServicePluginEventArgs> BuildInputChannels(Slot slot)
		{
			// Channels run 1 to InputCount, so an input count of 16 gives channels 1 to 16.
			return LineServicePluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, base.InputCount);
		}

		protected override IEnumerable<MemorySettingsPluginEventArgs> BuildOutputChannels(Slot slot)
		{
			return MemorySettingsPluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, base.OutputCount);
		}
	}
}
