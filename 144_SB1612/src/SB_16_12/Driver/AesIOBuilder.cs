using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

namespace SB_16_12.Driver
{
	/// <summary>
	/// Builds the AES digital inputs and outputs, numbered from 1 up to the configured counts.
	/// </summary>
	internal sealed class AesIOBuilder : AudioDeviceIOBuilder<FunctionResolverPluginEventArgs, ComponentInvokerPluginEventArgs>
	{
		public AesIOBuilder()
		{
		}

		protected override IEnumerable<FunctionResolverPluginEventArgs> BuildInputChannels(Slot slot)
		{
			return FunctionResolverPluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, base.InputCount);
		}

		protected override IEnumerable<ComponentInvokerPluginEventArgs> BuildOutputChannels(Slot slot)
		{
			return ComponentInvokerPluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, base.OutputCount);
		}
	}
}
