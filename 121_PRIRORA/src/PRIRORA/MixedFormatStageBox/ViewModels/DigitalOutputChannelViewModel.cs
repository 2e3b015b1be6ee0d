/*
 * Builds the view model for one digital output channel, matching the input channel but without an
 * ownership child. The constructor creates the name, label, reset-label, mute, level meter and
 * clip-flag controls and registers them with AddChildren. RegistryLayout is an alias for
 * DigitalOutputAssignableControlAttribute.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using RegistryLayout = global::MixedFormatStageBox.ViewModels.DigitalOutputAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    [ScopeNamePrefix(@"DigitalOutput.")]
    public class DigitalOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        public DigitalOutputChannelViewModel()
        {
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel()
            );
        }

        /// <summary>
        /// Assigned by the channel container after construction, running from 1 up to the output
        /// count.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [RegistryLayout(@"Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [RegistryLayout(@"Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [RegistryLayout(@"ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [RegistryLayout(@"Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        /// <summary>
        /// As with SignalLevelClipFlag below, the attribute is given a second name alongside the
        /// property's own.
        /// </summary>
        [RegistryLayout(@"SignalLevel", @"Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [RegistryLayout(@"SignalLevelClipFlag", @"SignalClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }
    }
}
