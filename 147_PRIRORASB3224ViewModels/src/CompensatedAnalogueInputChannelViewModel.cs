/*
 * Defines the view model for one compensated analogue input channel. The constructor builds a
 * fixed set of child controls, including separate Mic and Line gain components, and hands them to
 * AddChildren. MicLineSelect chooses between those two components. RealValVm, CurrentGain and
 * CurrentGainLabel are computed from that choice on every read rather than stored. So when the
 * selector's ValueName changes, the class raises change notifications for those three properties,
 * and bindings read them again.
 */
using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("Input.")]
    public class CompensatedAnalogueInputChannelViewModel : ContainerViewModel, IInputChannelVm, IHasAttention, IHasPad,
        IHasMicLineSwitch, IHasMicGain, IHasGain, IHasLineGain, IHasMute, IHasSignalLevel, IHasCompensationSignalClipFlags
    {
        /// <summary>
        /// The Line and Mic components receive this channel as their constructor argument.
        /// Ownership is typed as IOwnership, so it is cast back with as to the concrete type that
        /// AddChildren is given.
        /// </summary>
        public CompensatedAnalogueInputChannelViewModel()
        {
            AddChildren(Name = new LabelDisplayViewModel(),
                        Label = new ValueDisplayStringViewModel(),
                        ResetLabel = new LedSwitchAssignerControlViewModel(),
                        Attention = new LedSwitchAssignerControlViewModel(),
                        (Ownership = new CompensatedAnalogueInputChannelOwnershipViewModel()) as CompensatedAnalogueInputChannelOwnershipViewModel,
                        PadEnable = new LedSwitchAssignerControlViewModel(),
                        MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
                        Mute = new LedSwitchAssignerControlViewModel(),
                        SignalLevel = new MeterViewModel(),
                        SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                        CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                        (LineViewModel = new CompensatedAnalogueInputChannelLineViewModel(this)) as CompensatedAnalogueInputChannelLineViewModel,
                        (MicViewModel = new CompensatedAnalogueInputChannelMicViewModel(this)) as CompensatedAnalogueInputChannelMicViewModel);

            // Subscribing here keeps the three derived gain properties in step with the mode
            // selector for the whole life of the channel.
            MicLineSelect.PropertyChanged += OnMicLineSelectPropertyChanged;
        }//end: constructor 

        /// <summary>
        /// Only a change to ValueName matters. Other property changes on the selector are ignored.
        /// </summary>
        private void OnMicLineSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ValueName"))
            {
                OnPropertyChanged("RealValVm");
                OnPropertyChanged("CurrentGain");
                OnPropertyChanged("CurrentGainLabel");
            }//end: if
        }//end: function 

        /// <summary>
        /// ChannelNumber is not set by the constructor. CompensatedChannelsViewModel assigns it
        /// through an object initializer, numbering channels from 1.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableControl("ResetLabel", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [AssignableControl("Attention", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.Attention")]
        public LedSwitchAssignerControlViewModel Attention { get; private set; }

        [AssignableControl("Pad", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.Pad")]
        public LedSwitchAssignerControlViewModel PadEnable { get; private set; }

        [AssignableControl("Mode", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.Mode")]
        public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

        [AssignableControl("Mute", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [AssignableControl("Level", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.Level")]
        public  MeterViewModel SignalLevel { get; private set; }

        [AssignableControl("LevelClipFlag", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.LevelClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        /// <summary>
        /// This property has no AssignableControl attribute, is not added as a child, and always
        /// returns null.
        /// </summary>
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; } = null;
        [AssignableControl("CompensatedSignalClipFlag", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.CompensatedSignalClipFlag")]
        public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }

        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel { get; private set; }

        [AssignableComponent("Line")]
        public IChannelGainVm LineViewModel { get; private set; }

        /// <summary>
        /// The mode is matched by comparing the selector's ValueName text with the enum member's
        /// name. For example, a ValueName of "Mic" returns MicViewModel and "Line" returns
        /// LineViewModel. Any other text returns null.
        /// </summary>
        private IChannelGainVm GetCurrentChannelGainVm()
        {
            if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Mic.ToString()))
                return MicViewModel;
            else if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Line.ToString()))
                return LineViewModel;
            else
                return null;
        }//end: function  

        /// <summary>
        /// Returns null when no mode matches, because of the null-conditional operator, so bindings
        /// then show nothing instead of stale gain data.
        /// </summary>
        public RealValueViewModel RealValVm
            => GetCurrentChannelGainVm()?.Gain.RealValueViewModel.Value;

        public ISelectableRealValue CurrentGain
            => GetCurrentChannelGainVm()?.Gain;

        public ValueDisplayStringViewModel CurrentGainLabel
           => GetCurrentChannelGainVm()?.GainLabel;
    }
}
