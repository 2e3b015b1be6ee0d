/*
 * Models a selectable line-gain value as a container of two child controls, an LED select switch
 * and a real-valued gain control, both created and registered once in the constructor. It exposes
 * them through ISelectableRealValue and has no secondary value.
 */
#region

using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using JsonIntegerSerializeProperty = global::MixedFormatStageBox.ViewModels.AnalogueInputWithLineAssignableControlAttribute;

#endregion

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public class AnalogueInputChannelWithLineGainLineGainViewModel : ContainerViewModel, ISelectableRealValue
    {
        public AnalogueInputChannelWithLineGainLineGainViewModel()
        {
            AddChildren(
                SelectViewModel = new LedSwitchAssignerControlViewModel(),
                RealValueViewModel = new RealAssignerControlViewModel());
        }

        [AssignableControl("Select", null)] public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

        /// <summary>
        /// Always null, because this gain carries only one real value.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => null;

        [JsonIntegerSerializeProperty("Value","LineGain")]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }
    }
}
