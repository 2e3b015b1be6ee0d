/*
 * Models one analogue output channel with name and label displays, a reset-label switch, a level
 * meter, a clip-flag switch, and attention and mute switches. It has no gain, pad, mode or
 * ownership parts, and it tags its properties with the output-control attribute alias instead of
 * the input one.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using OutputResourceHelperPlugin = DanteStageBoxGUI.ViewModels.AssignableAnalogueOutputControlAttribute;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Output.")]
    public class OutputChannelVm : ContainerViewModel, IOutputChannelVm, IChannelVm, IHasAttention, IHasSignalLevel, IHasMute
    {
        public OutputChannelVm()
        {
            // Each property is assigned inside the array initializer; an assignment yields its
            // value, so every control is created, stored and registered in one step, which works
            // because all seven property types go into the ViewModel array without a cast.
            AddChildren(new ViewModel[]
            {
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                Attention = new LedSwitchAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel()
            });
        }

        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [OutputResourceHelperPlugin("Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [OutputResourceHelperPlugin("Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [OutputResourceHelperPlugin("ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }
        
        [OutputResourceHelperPlugin("SignalLevel", "Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [OutputResourceHelperPlugin("SignalLevelClipFlag", "SignalClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [OutputResourceHelperPlugin("Attention")]
        public LedSwitchAssignerControlViewModel Attention { get; private set; }

        [OutputResourceHelperPlugin("Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }
    }
}
