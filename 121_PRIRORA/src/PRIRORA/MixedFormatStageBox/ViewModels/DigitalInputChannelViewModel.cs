/*
 * Builds the view model for one digital input channel. The constructor creates the name, label,
 * reset-label, ownership, mute, level meter and clip-flag controls and registers them all with
 * AddChildren. Each control is tagged with the aliased DigitalInputAssignableControlAttribute,
 * while Ownership uses AssignableComponent. ChannelNumber is set later by the creator and carries
 * the scope index attribute.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using ProjectAttribute = global::MixedFormatStageBox.ViewModels.DigitalInputAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    [ScopeNamePrefix(@"DigitalInput.")]
    public class DigitalInputChannelViewModel : ContainerViewModel, IInputChannelVm
    {
        public DigitalInputChannelViewModel()
        {
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                (Ownership = new DigitalInputChannelOwnershipViewModel()) as DigitalInputChannelOwnershipViewModel,
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel()
            );
        }

        /// <summary>
        /// Set through an object initializer by the channel container, counting from 1.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [ProjectAttribute(@"Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [ProjectAttribute(@"Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [ProjectAttribute(@"ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent(@"Ownership")]
        public IOwnership Ownership { get; private set; }

        [ProjectAttribute(@"Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [ProjectAttribute(@"SignalLevel", @"Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [ProjectAttribute(@"SignalLevelClipFlag", @"SignalClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }
    }
}
