/*
 * Groups two channel view models with an enabled flag, as used for AES pairs.
 */
namespace PRIRORA.DraneNo.IODevice.ViewModels
{
	public interface IChannelPairVm
	{
		bool Enabled { get; }
		IChannelVm First { get; }
		IChannelVm Second { get; }
	}
}
