/*
 * Builds the assignable view model for one digital input channel. The constructor creates each
 * child control and registers it with AddChildren. The attributes tie each child to a parameter id
 * scoped by the DigitalInput. prefix plus ChannelNumber. Ownership is the one child held through
 * an interface and bound as a component rather than a control.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("DigitalInput.")]
    public class DigitalInputChannelViewModel : ContainerViewModel, IInputChannelVm
    {
        /// <summary>
        /// The constructor never sets this, so it stays 0 until a caller assigns it.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "PRIRORA.SB_32_24.DigitalInputParameterId.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "PRIRORA.SB_32_24.DigitalInputParameterId.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableControl("ResetLabel", "PRIRORA.SB_32_24.DigitalInputParameterId.ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [AssignableControl("Mute", "PRIRORA.SB_32_24.DigitalInputParameterId.Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [AssignableControl("SignalLevel", "PRIRORA.SB_32_24.DigitalInputParameterId.Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [AssignableControl("SignalLevelClipFlag", "PRIRORA.SB_32_24.DigitalInputParameterId.SignalClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        public DigitalInputChannelViewModel()
        {
            // An assignment expression has its target's type, so the Ownership assignment is typed
            // IOwnership. The as cast restores the concrete type for AddChildren, and it cannot
            // give null because the object just stored is of that type.
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                (Ownership = new DigitalInputChannelOwnershipViewModel()) as DigitalInputChannelOwnershipViewModel,
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel());
        }
    }
}
