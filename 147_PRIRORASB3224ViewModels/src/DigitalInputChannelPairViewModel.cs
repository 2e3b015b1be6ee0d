/*
 * Pairs two input channel view models with a channel switch, adds one assignable source-input
 * switch, and works out the two analogue channels the switch maps to. All values are fixed by the
 * constructor except Index, which feeds the scope name.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("DigitalInputPair.")]
    public class DigitalInputChannelPairViewModel : ContainerViewModel, IInputChannelPairVm
    {
        [ScopeIndexSpecifierProperty]
        public int Index { get; set; }

        [AssignableControl("SrcInput", "PRIRORA.SB_32_24.ChannelSwitchInputParameterId.SrcInput")]
        public LedSwitchAssignerControlViewModel SrcInput { get; private set; }

        public IChannelVm First { get; private set; }

        public IChannelVm Second { get; private set; }

        public IChannelSwitchVm Switch { get; private set; }

        public int SwitchMappedFirstAnalogueChannel { get; private set; }

        public int SwitchMappedSecondAnalogueChannel { get; private set; }

        public bool Enabled => true;

        public DigitalInputChannelPairViewModel(IChannelVm first, IChannelVm second, IChannelSwitchVm channelSwitch, int analogueMapOffset = 0)
        {

            AddChildren(SrcInput = new LedSwitchAssignerControlViewModel());

            First = first;
            Second = second;

            Switch = channelSwitch;

            // Only first is read here. With analogueMapOffset 8 and first.ChannelNumber 3 the
            // mapped channels are 11 and 12, whatever second's own number is. A null first throws
            // at this line.
            SwitchMappedFirstAnalogueChannel = analogueMapOffset + first.ChannelNumber;
            SwitchMappedSecondAnalogueChannel = SwitchMappedFirstAnalogueChannel + 1;
        }
    }

}
