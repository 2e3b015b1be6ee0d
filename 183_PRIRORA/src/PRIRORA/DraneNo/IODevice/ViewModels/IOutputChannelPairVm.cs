namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// A pair of output channels of a device. Stage boxes' channel view models implement it.
    /// </summary>
    public interface IOutputChannelPairVm : IChannelPairVm
    {
    }
}
