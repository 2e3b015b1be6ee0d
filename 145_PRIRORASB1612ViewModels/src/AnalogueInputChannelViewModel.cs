using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// One analogue input of the SB 16.12: mic or line (its mode), each with its gain and compensation point, and the
    /// clip flag the box latches after compensation. The box has no reset-label or uncompensated clip flag function.
    /// </summary>
    [ScopeNamePrefix("AnalogueInput.")]
    public class AnalogueInputChannelViewModel : ContainerViewModel, IInputChannelVm, IHasMicLineSwitch, IHasCompensationSignalClipFlags
    {
        public AnalogueInputChannelViewModel()
        {
            AddChildren(Name = new LabelDisplayViewModel(),
                        Label = new ValueDisplayStringViewModel(),
                        ResetLabel = new LedSwitchAssignerControlViewModel(),
                        MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
                        UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                        CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                        (AnalogueInputChannelMicViewModel)(MicViewModel = new AnalogueInputChannelMicViewModel(this)),
                        (AnalogueInputChannelLineViewModel)(LineViewModel = new AnalogueInputChannelLineViewModel(this)));

            // The gain in effect follows the mode, so a change of mode re-raises the three gain properties.
            MicLineSelect.PropertyChanged += OnModeChanged;
        }

        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "PRIRORA.SB_16_12.AnalogueInputParameterId.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "PRIRORA.SB_16_12.AnalogueInputParameterId.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableControl("ResetLabel", null)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableControl("Mode", "PRIRORA.SB_16_12.AnalogueInputParameterId.Mode")]
        public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

        [AssignableControl("UncompensatedSignalClipFlag", null)]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

        [AssignableControl("CompensatedSignalClipFlag", "PRIRORA.SB_16_12.AnalogueInputParameterId.CompensatedSignalClipFlag")]
        public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }

        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel { get; private set; }

        [AssignableComponent("Line")]
        public IChannelGainVm LineViewModel { get; private set; }

        /// <summary>The gain of the mode the box reports; none until it reports one.</summary>
        public ISelectableRealValue CurrentGain => CurrentGainViewModel?.Gain;

        public ValueDisplayStringViewModel CurrentGainLabel => CurrentGainViewModel?.GainLabel;

        public RealValueViewModel RealValVm => CurrentGain?.RealValueViewModel.Value;

        private IChannelGainVm CurrentGainViewModel
        {
            get
            {
                if (MicLineSelect.ValueName == AnalogueInputMode.Mic.ToString())
                    return MicViewModel;
                if (MicLineSelect.ValueName == AnalogueInputMode.Line.ToString())
                    return LineViewModel;
                return null;
            }
        }

        private void OnModeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ValueName")
            {
                OnPropertyChanged(nameof(RealValVm));
                OnPropertyChanged(nameof(CurrentGain));
                OnPropertyChanged(nameof(CurrentGainLabel));
            }
        }
    }
}
