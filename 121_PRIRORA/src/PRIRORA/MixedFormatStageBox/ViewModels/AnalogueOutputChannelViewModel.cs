/*
 * Groups the controls of one analogue output channel: name, label, label reset, level meter, clip
 * flag and mute. The constructor creates and registers each child once. The attributes tie each
 * property to a name under the "AnalogueOutput." scope prefix, with ChannelNumber as the scope
 * index. Unlike the input channels, it has no ownership, gain or mode members.
 */
#region

using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using JsonComponentSerializeProperty = global::MixedFormatStageBox.ViewModels.AnalogueOutputAssignableControlAttribute;

#endregion

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    [ScopeNamePrefix("AnalogueOutput.")]
    public class AnalogueOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        public AnalogueOutputChannelViewModel()
        {
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel());
        }

        [ScopeIndexSpecifierProperty] public int ChannelNumber { get; set; }

        [JsonComponentSerializeProperty("Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [JsonComponentSerializeProperty("Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [JsonComponentSerializeProperty("ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [JsonComponentSerializeProperty("SignalLevel", "Level")]
        public MeterViewModel SignalLevel { get; private set; }

        /// <summary>
        /// Its second name is "SignalClipFlag", whereas the input channels pair SignalLevelClipFlag
        /// with "LevelClipFlag" and use "SignalClipFlag" for the uncompensated flag instead.
        /// </summary>
        [JsonComponentSerializeProperty("SignalLevelClipFlag", "SignalClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [JsonComponentSerializeProperty("Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }
    }
}
