namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// An output channel of a device. Stage boxes' channel view models implement it.
    /// </summary>
    public interface IOutputChannelVm : IChannelVm
    {
    }
}
