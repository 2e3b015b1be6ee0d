/*
 * Holds the assignable controls for one digital output channel. They are created once in the
 * constructor and registered with AddChildren, so each binds to its parameter id under the
 * DigitalOutput. prefix and ChannelNumber. It matches the digital input channel except that it has
 * no ownership component.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("DigitalOutput.")]
    public class DigitalOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        /// <summary>
        /// The constructor never sets this, so it stays 0 until a caller assigns it. It supplies
        /// the index part of every scoped id.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "PRIRORA.SB_32_24.DigitalOutputParameterId.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "PRIRORA.SB_32_24.DigitalOutputParameterId.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableControl("ResetLabel", "PRIRORA.SB_32_24.DigitalOutputParameterId.ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableControl("Mute", "PRIRORA.SB_32_24.DigitalOutputParameterId.Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [AssignableControl("SignalLevel", "PRIRORA.SB_32_24.DigitalOutputParameterId.Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [AssignableControl("SignalLevelClipFlag", "PRIRORA.SB_32_24.DigitalOutputParameterId.SignalClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        public DigitalOutputChannelViewModel()
        {
            // Every control property has a private setter and is assigned only here, so the
            // children last for the object's whole life.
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
