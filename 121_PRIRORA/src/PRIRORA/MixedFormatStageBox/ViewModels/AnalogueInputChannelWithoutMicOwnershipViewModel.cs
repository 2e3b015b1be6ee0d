/*
 * Holds the ownership controls of an analogue input channel without a mic stage: the owner's name,
 * a local ownership state typed by OwnershipState, and an LED switch for it. The three children
 * are created and registered once in the constructor, and together they satisfy IOwnership.
 */
#region

using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;
using JsonConverterSerializeProperty = global::MixedFormatStageBox.ViewModels.AnalogueInputAssignableControlAttribute;

#endregion

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public sealed class AnalogueInputChannelWithoutMicOwnershipViewModel : ContainerViewModel, IOwnership
    {
        public AnalogueInputChannelWithoutMicOwnershipViewModel()
        {
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        [JsonConverterSerializeProperty("OwnerName")]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [JsonConverterSerializeProperty("LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        /// Only this property passes a second name, the dotted "LocalOwnership.Switch".
        /// </summary>
        [JsonConverterSerializeProperty("LocalOwnershipSwitch","LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}
