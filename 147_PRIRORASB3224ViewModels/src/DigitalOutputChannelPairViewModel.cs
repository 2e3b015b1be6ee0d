/*
 * Wraps two output channel view models as a pair with no controls, switch or scope index of its
 * own, and always reports itself enabled.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class DigitalOutputChannelPairViewModel : ContainerViewModel, IOutputChannelPairVm
    {
        public IChannelVm First { get; private set; }
        public IChannelVm Second { get; private set; }

        public bool Enabled => true;

        public DigitalOutputChannelPairViewModel(IChannelVm first, IChannelVm second)
        {
            First = first;
            Second = second;
        }
    }
}
