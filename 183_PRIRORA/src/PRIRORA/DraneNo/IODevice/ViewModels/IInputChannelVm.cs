namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// An input channel of a device. Stage boxes' channel view models implement it.
    /// </summary>
    public interface IInputChannelVm : IChannelVm
    {
    }
}
