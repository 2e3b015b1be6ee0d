using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>Two neighbouring AES channels of one direction, which the box always carries as a stereo pair.</summary>
    public sealed class DigitalChannelPairViewModel : IChannelPairVm
    {
        public DigitalChannelPairViewModel(IChannelVm first, IChannelVm second)
        {
            First = first;
            Second = second;
        }

        public bool Enabled => true;

        public IChannelVm First { get; }

        public IChannelVm Second { get; }
    }
}
