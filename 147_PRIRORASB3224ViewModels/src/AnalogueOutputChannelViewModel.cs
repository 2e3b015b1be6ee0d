/*
 * Describes one analogue output channel as a container of six assignable child controls. Each
 * control is bound by its attribute to a control name and a parameter identifier, and the channel
 * number supplies the scope index.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    /// <summary>
    /// Scope names for this channel start with this prefix.
    /// </summary>
    [ScopeNamePrefix("AnalogueOutput.")]
    public class AnalogueOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        public AnalogueOutputChannelViewModel()
        {
            // Each property is assigned inside the call, so every child is stored and registered
            // with the container in one step. The private setters keep the children fixed
            // afterwards.
            AddChildren(
                Name = new(),
                Label = new(),
                ResetLabel = new(),
                SignalLevel = new(),
                SignalLevelClipFlag = new(),
                Mute = new());
        }

        /// <summary>
        /// Marks this value as the index part of the channel's scope. It is set from outside after
        /// construction.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name",
            "PRIRORA.SB_32_24.AnalogueOutputParameterId.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label",
            "PRIRORA.SB_32_24.AnalogueOutputParameterId.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableControl("ResetLabel",
            "PRIRORA.SB_32_24.AnalogueOutputParameterId.ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableControl("SignalLevel",
            "PRIRORA.SB_32_24.AnalogueOutputParameterId.Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [AssignableControl("SignalLevelClipFlag",
            "PRIRORA.SB_32_24.AnalogueOutputParameterId.SignalClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [AssignableControl("Mute",
            "PRIRORA.SB_32_24.AnalogueOutputParameterId.Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }
    }
}
