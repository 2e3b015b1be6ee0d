namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// A pair of input channels of a device. Stage boxes' channel view models implement it.
    /// </summary>
    public interface IInputChannelPairVm : IChannelPairVm
    {
    }
}
