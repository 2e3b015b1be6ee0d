/*
 * Exported as a shared bootstrap component; constructing it registers the generic MADI audio
 * driver factory with the device factory registry.
 */
using PRIRORA.IODevice;
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;

namespace PRIRORA.Madi
{
	[Export(typeof(IServerBootstrapComponent))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class DriverComposer : ServerBootstrapComponent
	{
		public DriverComposer()
		{
			DeviceFactoryRegistry.Instance.Register(new GenericMadiAudioDeviceDriver.DriverFactory());
		}
	}
}
