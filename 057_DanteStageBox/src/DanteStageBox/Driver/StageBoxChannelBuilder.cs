using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteStageBox.Driver
{
	
	 sealed class StageBoxChannelBuilder : AudioDeviceIOBuilder<DomainDesignerPluginEventArgs, PaneSitePluginEventArgs>
	 {
	 	/// <summary>
	 	/// Input channels are numbered from 1 up to InputCount.
	 	/// </summary>
	 	protected override System.Collections.Generic.IEnumerable<DomainDesignerPluginEventArgs> BuildInputChannels(Slot slot)
		{
			return DomainDesignerPluginEventArgs.UnregisterBitmapAndDeleteImage(slot, 1, InputCount);
		}

		protected override System.Collections.Generic.IEnumerable<PaneSitePluginEventArgs> BuildOutputChannels(Slot slot)
		{
			// Output channels are built from a count alone, with no starting number.
			return PaneSitePluginEventArgs.UnregisterBitmapAndDeleteImage(slot, OutputCount);
		}

	}
}
