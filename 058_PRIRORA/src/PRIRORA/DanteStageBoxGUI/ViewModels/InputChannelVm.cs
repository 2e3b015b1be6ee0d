/*
 * Models one analogue input channel with name and label displays, attention, pad, mute and
 * mic/line mode controls, a level meter, three clip-flag switches, an ownership model and two gain
 * sub-models, one for mic and one for line. Both gain sub-models receive this channel as their
 * clip-flag source. The mode control picks the active sub-model, and CurrentGain, CurrentGainLabel
 * and RealValVm forward to it on every read. A handler on the mode control raises change
 * notifications for those three properties when its ValueName changes, so bound views follow a
 * mic/line switch.
 */
using System.ComponentModel;
using DanteStageBoxGUI.ViewModels;
using ResourceHelperPlugin = DanteStageBoxGUI.ViewModels.AssignableAnalogueInputControlAttribute;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Input.")]
    public class InputChannelVm : ContainerViewModel, IOwnable, INotifyPropertyChanged, IInputChannelVm, IChannelVm, IHasAttention, IHasPad, IHasMicLineSwitch, IHasMicGain, IHasGain, IHasLineGain, IHasMute, IHasSignalLevel, IHasCompensationSignalClipFlags
    {
        public InputChannelVm()
        {
            Name = new LabelDisplayViewModel();
            Label = new ValueDisplayStringViewModel();
            ResetLabel = new LedSwitchAssignerControlViewModel();
            Attention = new LedSwitchAssignerControlViewModel();
            // Kept as a concrete local because Ownership is typed as the IOwnership interface,
            // which the ViewModel children array cannot take without a cast.
            var ownership = new InputChannelOwnershipViewModel();
            Ownership = ownership;
            PadEnable = new LedSwitchAssignerControlViewModel();
            MicLineSelect = new GenericEnumValueNameAssignerControlViewModel();
            Mute = new LedSwitchAssignerControlViewModel();
            SignalLevel = new MeterViewModel();
            SignalLevelClipFlag = new LedSwitchAssignerControlViewModel();
            UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel();
            CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel();
            // Passes this channel as the IHasCompensationSignalClipFlags source; the clip-flag
            // properties are assigned above, so they are already set if the gain view models read
            // them while being built.
            var lineViewModel = new InputChannelLineVm(this);
            LineViewModel = lineViewModel;
            var micViewModel = new InputChannelMicVm(this);
            MicViewModel = micViewModel;
            AddChildren(new ViewModel[]
            {
                Name,
                Label,
                ResetLabel,
                Attention,
                ownership,
                PadEnable,
                MicLineSelect,
                Mute,
                SignalLevel,
                SignalLevelClipFlag,
                UncompensatedSignalClipFlag,
                CompensatedSignalClipFlag,
                lineViewModel,
                micViewModel
            });
            // The derived gain properties have no backing field, so this subscription is what
            // tells bindings that the active sub-model has changed.
            MicLineSelect.PropertyChanged += OnMicLineSelectPropertyChanged;
        }

        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [ResourceHelperPlugin("Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [ResourceHelperPlugin("Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [ResourceHelperPlugin("ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }
        
        [ResourceHelperPlugin("Attention")]
        public LedSwitchAssignerControlViewModel Attention { get; private set; }

        [ResourceHelperPlugin("Pad")]
        public LedSwitchAssignerControlViewModel PadEnable { get; private set; }

        [ResourceHelperPlugin("Mode")]
        public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

        [ResourceHelperPlugin("Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [ResourceHelperPlugin("SignalLevel", "Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [ResourceHelperPlugin("LevelClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [ResourceHelperPlugin("UncompensatedSignalClipFlag")]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

        [ResourceHelperPlugin("CompensatedSignalClipFlag")]
        public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }

        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel { get; private set; }

        /// <summary>
        /// Compares the mode control's ValueName with the enum member names: "Mic" yields
        /// MicViewModel, "Line" yields LineViewModel, and any other value yields null.
        /// </summary>
        private IChannelGainVm GetActiveGainViewModel()
        {
            if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Mic.ToString()))
            {
                return MicViewModel;
            }
            else if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Line.ToString()))
            {
                return LineViewModel;
            }
            return null;
        }

        public RealValueViewModel RealValVm
        {
            // The null-conditional cuts the whole chain short, so with no active mode this returns
            // null instead of throwing; with Mic active it returns the mic gain's
            // RealValueViewModel.Value.
            get { return GetActiveGainViewModel()?.Gain.RealValueViewModel.Value; }
        }

        public ISelectableRealValue CurrentGain
        {
            get { return GetActiveGainViewModel()?.Gain;  }
        }

        public ValueDisplayStringViewModel CurrentGainLabel
        {
            get { return GetActiveGainViewModel()?.GainLabel; }
        }

        [AssignableComponent("Line")]
        public IChannelGainVm LineViewModel { get; private set; }

        public bool IsSelected { get; set; }

        private void OnMicLineSelectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a ValueName change can alter which sub-model GetActiveGainViewModel picks, so
            // other property changes on the mode control raise nothing here.
            if (e.PropertyName.Equals("ValueName"))
            {
                OnPropertyChanged("RealValVm");
                OnPropertyChanged("CurrentGain");
                OnPropertyChanged("CurrentGainLabel");
            }
        }
    }
}
