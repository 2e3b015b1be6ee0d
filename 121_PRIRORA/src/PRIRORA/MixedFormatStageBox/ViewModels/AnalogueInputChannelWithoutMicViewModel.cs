/*
 * Groups the controls of one analogue input channel without a mic stage: name, label, label reset,
 * ownership, mute, meter and two clip flags, all created and registered once in the constructor.
 * It satisfies IInputChannelVm like the mic channel does. Because it has no mode control or gain,
 * each gain-related member is a fixed null and no change events need wiring.
 */
#region

using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using JsonConverterSerializeProperty = global::MixedFormatStageBox.ViewModels.AnalogueInputAssignableControlAttribute;

#endregion

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    [ScopeNamePrefix("AnalogueInput.")]
    public class AnalogueInputChannelWithoutMicViewModel : ContainerViewModel, IInputChannelVm
    {
        public AnalogueInputChannelWithoutMicViewModel()
        {
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                (Ownership = new AnalogueInputChannelWithoutMicOwnershipViewModel()) as ViewModel,
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Not set in the constructor, so it must be assigned from outside. Its attribute marks it
        /// as the scope index, while the class attribute supplies the "AnalogueInput." name prefix.
        /// </summary>
        [ScopeIndexSpecifierProperty] public int ChannelNumber { get; set; }

        [JsonConverterSerializeProperty("Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [JsonConverterSerializeProperty("Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [JsonConverterSerializeProperty("ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent("Ownership")] public IOwnership Ownership { get; private set; }

        [JsonConverterSerializeProperty("Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [JsonConverterSerializeProperty("SignalLevel", "Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [JsonConverterSerializeProperty("SignalLevelClipFlag", "LevelClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [JsonConverterSerializeProperty("SignalClipFlag")]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

        /// <summary>
        /// These four members always return null, so any code that reads them through
        /// IInputChannelVm gets null for this channel type.
        /// </summary>
        public IChannelGainVm LineViewModel => null;

        public RealValueViewModel RealValVm => null;

        public ISelectableRealValue CurrentGain => null;

        public ValueDisplayStringViewModel CurrentGainLabel => null;
    }
}
