/*
 * Groups the controls of one analogue input channel that has a mic stage: name, label, ownership,
 * pad, mic/line mode, mute, meter, clip flags and the mic gain. The constructor creates and
 * registers every child once. It then listens to the mode control, so that the gain members, which
 * are worked out from the current mode on each read, announce a change whenever the mode's value
 * name changes. Those members all route through GetSelectedChannelGain, so they follow Mic or Line
 * mode without storing any state of their own.
 */
#region

using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using Template = global::MixedFormatStageBox.ViewModels.AnalogueInputWithMicAssignableControlAttribute;

#endregion

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    [ScopeNamePrefix("AnalogueInput.")]
    public class AnalogueInputChannelWithMicViewModel : ContainerViewModel, IInputChannelVm, IHasPad, IHasMicLineSwitch, IHasMicGain
    {
        public AnalogueInputChannelWithMicViewModel()
        {
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                (Ownership = new AnalogueInputChannelWithMicOwnershipViewModel()) as ViewModel,
                PadEnable = new LedSwitchAssignerControlViewModel(),
                MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                (MicViewModel = new AnalogueInputChannelWithMicMicViewModel()) as ViewModel);

            // This subscription runs only after MicLineSelect has been assigned inside
            // AddChildren's arguments.
            MicLineSelect.PropertyChanged += OnMicLineSelectPropertyChanged;
        }

        private void OnMicLineSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the mode control are ignored, since only a new value name
            // can change which gain is selected.
            if (e.PropertyName.Equals(nameof(GenericEnumValueNameAssignerControlViewModel.ValueName)))
            {
                OnPropertyChanged(nameof(RealValVm));
                OnPropertyChanged(nameof(CurrentGain));
                OnPropertyChanged(nameof(CurrentGainLabel));
            }
        }

        [ScopeIndexSpecifierProperty] public int ChannelNumber { get; set; }

        [Template("Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [Template("Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [Template("ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent("Ownership")] public IOwnership Ownership { get; private set; }
        [Template("Pad")]
        public LedSwitchAssignerControlViewModel PadEnable { get; private set; }

        [Template("Mode")]
        public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

        [Template("Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [Template("SignalLevel", "Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [Template("SignalLevelClipFlag", "LevelClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [Template("SignalClipFlag")]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

        [AssignableComponent("Mic")] public IChannelGainVm MicViewModel { get; private set; }
        public IChannelGainVm LineViewModel => null;

        /// <summary>
        /// Compares the mode's value name with the enum names: "Mic" gives MicViewModel, "Line"
        /// gives LineViewModel, which is null here, and any other name gives null.
        /// </summary>
        private IChannelGainVm GetSelectedChannelGain()
        {
            if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Mic.ToString()))
            {
                return MicViewModel;
            }

            if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Line.ToString()))
            {
                return LineViewModel;
            }

            return null;
        }

        /// <summary>
        /// In Mic mode this reads MicViewModel.Gain.RealValueViewModel.Value. In Line mode or an
        /// unknown mode, ?. stops at the null gain and the property returns null.
        /// </summary>
        public RealValueViewModel RealValVm => GetSelectedChannelGain()?.Gain.RealValueViewModel.Value;

        public ISelectableRealValue CurrentGain => GetSelectedChannelGain()?.Gain;

        public ValueDisplayStringViewModel CurrentGainLabel => GetSelectedChannelGain()?.GainLabel;
    }
}
