using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

namespace SB_16_12.Driver
{
	/// <summary>
	/// Same output type as the primary builder, but its inputs use a different channel type.
	/// </summary>
	internal sealed class SecondaryAnalogueIOBuilder : AudioDeviceIOBuilder<WindowSettingsPluginEventArgs, MemorySettingsPluginEventArgs>
	{
		public SecondaryAnalogueIOBuilder()
		{
		}

		/// <summary>
		/// Input numbering starts at 1 here as well.
		/// </summary>
		protected override IEnumerable<WindowSettingsPluginEventArgs> BuildInputChannels(Slot slot)
		{
			return WindowSettingsPluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, base.InputCount);
		}

		protected override IEnumerable<MemorySettingsPluginEventArgs> BuildOutputChannels(Slot slot)
		{
			return MemorySettingsPluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, base.OutputCount);
		}
	}
}
