/*
 * Builds the view model for one analogue input channel by creating its display, switch, meter,
 * ownership and gain child view models and registering each with the container. The channel passes
 * itself to the mic and line gain view models. It picks one of the two from the current
 * MicLineSelect value to expose as the current gain. When that value's ValueName changes, it
 * raises change notifications for the three properties that depend on it, so bindings read them
 * again.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("AnalogueInput.")]
    public class AnalogueInputChannelViewModel: 
        ContainerViewModel, 
        IOwnable,
        IInputChannelVm,
        IHasCompensationSignalClipFlags
    {
        public AnalogueInputChannelViewModel()
        {
            // Each assignment inside the call sets a property and hands the same new instance to
            // AddChildren. For Ownership, LineViewModel and MicViewModel, the assignment
            // expression has the property's interface type, so the as-cast turns it back into the
            // concrete type that was just created.
            AddChildren(  
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                Attention = new LedSwitchAssignerControlViewModel(),
                (Ownership = new AnalogueInputChannelOwnershipViewModel()) as AnalogueInputChannelOwnershipViewModel,
                PadEnable = new LedSwitchAssignerControlViewModel(),
                MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                (LineViewModel = new AnalogueInputChannelLineViewModel(this)) as AnalogueInputChannelLineViewModel,
                (MicViewModel = new AnalogueInputChannelMicViewModel(this)) as AnalogueInputChannelMicViewModel
                );

            // The subscription is made after MicLineSelect has been assigned above, so the handler
            // is attached to the instance that this channel exposes.
            MicLineSelect.PropertyChanged += EditAndDeleteImage;
        }

        private void EditAndDeleteImage(object sender, PropertyChangedEventArgs e)
        {
            // Only a ValueName change can alter which gain view model is current, so change
            // notices for any other property of the selector are ignored.
            if (e.PropertyName.Equals("ValueName"))
            {
                // These names are plain strings that must match the property names below; if a
                // property is renamed without changing its string, bindings stop being refreshed
                // and no error is raised.
                OnPropertyChanged("RealValVm");
                OnPropertyChanged("CurrentGain");
                OnPropertyChanged("CurrentGainLabel");
            }
        }

        /// <summary>
        /// Set from outside after construction; until then it holds the int default of 0.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "PRIRORA.SB_32_24.AnalogueInputParameterId.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "PRIRORA.SB_32_24.AnalogueInputParameterId.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableControl("ResetLabel", "PRIRORA.SB_32_24.AnalogueInputParameterId.ResetLabel")]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [AssignableControl("Attention", "PRIRORA.SB_32_24.AnalogueInputParameterId.Attention")]
        public LedSwitchAssignerControlViewModel Attention { get; private set; }

        /// <summary>
        /// The first attribute argument is "Pad" rather than the property name, so the assigned
        /// name and the C# name differ here and for MicLineSelect ("Mode").
        /// </summary>
        [AssignableControl("Pad", "PRIRORA.SB_32_24.AnalogueInputParameterId.Pad")]
        public LedSwitchAssignerControlViewModel PadEnable { get; private set; }

        [AssignableControl("Mode", "PRIRORA.SB_32_24.AnalogueInputParameterId.Mode")]
        public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

        [AssignableControl("Mute", "PRIRORA.SB_32_24.AnalogueInputParameterId.Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [AssignableControl("SignalLevel", "PRIRORA.SB_32_24.AnalogueInputParameterId.Level")]
        public MeterViewModel SignalLevel { get; private set; }

        [AssignableControl("SignalLevelClipFlag", "PRIRORA.SB_32_24.AnalogueInputParameterId.LevelClipFlag")]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [AssignableControl("UncompensatedSignalClipFlag", "PRIRORA.SB_32_24.AnalogueInputParameterId.UncompensatedSignalClipFlag")]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

        [AssignableControl("CompensatedSignalClipFlag", "PRIRORA.SB_32_24.AnalogueInputParameterId.CompensatedSignalClipFlag")]
        public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }

        /// <summary>
        /// Both gain view models exist and are exposed all the time; only the Current* properties
        /// below depend on the mode.
        /// </summary>
        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel { get; private set; }

        [AssignableComponent("Line")]
        public IChannelGainVm LineViewModel { get; private set; }

        /// <summary>
        /// Compares ValueName with the names of the Mic and Line members of AnalogueInputMode. For
        /// example "Mic" returns MicViewModel, "Line" returns LineViewModel, and any other name
        /// returns null.
        /// </summary>
        private IChannelGainVm PrintVectorAndDeleteImage()
        {
            if (MicLineSelect.ValueName.Equals(NetworkTypes.AnalogueInputMode.Mic.ToString()))
            {
                return MicViewModel;
            }
            if (MicLineSelect.ValueName.Equals(NetworkTypes.AnalogueInputMode.Line.ToString()))
            {
                return LineViewModel;
            }

            return null;
        }

        public UIFramework.RealValueViewModel RealValVm
        {
            get
            {
                // The ?. applies to the whole member chain, so when no mode matches, the result is
                // null and Gain is not read.
                return PrintVectorAndDeleteImage()?.Gain.RealValueViewModel.Value;
            }
        }

        public ISelectableRealValue CurrentGain
        {
            get
            {
                // Gives null when the selector names neither mode; otherwise gives the Gain of the
                // matching mic or line view model.
                return PrintVectorAndDeleteImage()?.Gain;
            }
        }

        public ValueDisplayStringViewModel CurrentGainLabel
        {
            get
            {
                return PrintVectorAndDeleteImage()?.GainLabel;
            }
        }
    }
}
