using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    /// <summary>
    /// Same control set as a digital input but without ownership, published under the
    /// "DigitalOutput." prefix.
    /// </summary>
    [ScopeNamePrefix("DigitalOutput.")]
    public class DigitalOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        /// <summary>
        /// The channel number distinguishes each output's assignable names and can be changed after
        /// construction.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "SB_32_24.DigitalOutput.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "SB_32_24.DigitalOutput.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableControl("ResetLabel", "SB_32_24.DigitalOutput.ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableControl("Mute", "SB_32_24.DigitalOutput.Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [AssignableControl("SignalLevel", "SB_32_24.DigitalOutput.Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [AssignableControl("SignalLevelClipFlag", "SB_32_24.DigitalOutput.SignalClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        /// <summary>
        /// All controls are created and registered as children in one call, so the container owns
        /// them.
        /// </summary>
        public DigitalOutputChannelViewModel()
        {
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel());
        }
    }
}
