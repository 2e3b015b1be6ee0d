/*
 * Defines the view model tree for one wireless input channel. At the bottom is a gain component
 * with a select switch and a real value. A mic component wraps that gain and adds a gain label.
 * The channel itself holds that mic component along with name, label, mute, RF power and battery
 * controls. Each level creates its children once in its constructor and registers them with
 * AddChildren, and the channel exposes shortcuts that reach down into the mic gain.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    public class ULXD4_AudioInputChannelMicGainViewModel : ContainerViewModel, ISelectableRealValue
    {
        /// <summary>
        /// Internal, so only code in this assembly, such as the mic view model below, can build it.
        /// </summary>
        internal ULXD4_AudioInputChannelMicGainViewModel()
        {
            AddChildren(SelectViewModel = new LedSwitchAssignerControlViewModel(),
                RealValueViewModel = new RealAssignerControlViewModel());
        }

        [AssignableControl("Select")]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

        /// <summary>
        /// Always null; this gain has no second value control.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel
        {
            get { return null; }
        }

        [AssignableControl("Gain", "RenveliaWirelessStagebox.AudioInput.MicGain")]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }
    }

    public class ULXD4_AudioInputChannelMicViewModel : ContainerViewModel, IChannelGainVm
    {
        internal ULXD4_AudioInputChannelMicViewModel()
        {
            // The assignment expression has the property's interface type, so it is cast to
            // ViewModel to be passed as a child.
            AddChildren(GainLabel = new ValueDisplayStringViewModel(),
                (ViewModel)(Gain = new ULXD4_AudioInputChannelMicGainViewModel()));
        }

        [AssignableControl("GainLabel", "RenveliaWirelessStagebox.AudioInput.MicGain")]
        public ValueDisplayStringViewModel GainLabel { get; private set; }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }
    }

    [ScopeNamePrefix("Input.")]
    public class ULXD4_AudioInputChannelViewModel : ContainerViewModel, IInputChannelVm
    {
        public ULXD4_AudioInputChannelViewModel()
        {
            AddChildren(Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                (ViewModel)(MicViewModel = new ULXD4_AudioInputChannelMicViewModel()),
                Mute = new LedSwitchAssignerControlViewModel(),
                RfPowerLevel = new RealAsIntAssignerControlViewModel(),
                BatteryStatus = new RealAsIntAssignerControlViewModel());
        }

        /// <summary>
        /// Set by the parent's object initializer after construction, numbered from 1.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "RenveliaWirelessStagebox.AudioInput.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "RenveliaWirelessStagebox.AudioInput.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }

        /// <summary>
        /// Always null; input labels have no reset control here.
        /// </summary>
        public LedSwitchAssignerControlViewModel ResetLabel
        {
            get { return null; }
        }

        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel { get; private set; }

        [AssignableControl("Mute", "RenveliaWirelessStagebox.AudioInput.Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [AssignableControl("RFPowerLevel", "RenveliaWirelessStagebox.AudioInput.RFPowerBars")]
        public RealAsIntAssignerControlViewModel RfPowerLevel { get; private set; }

        [AssignableControl("BatteryStatus", "RenveliaWirelessStagebox.AudioInput.BatteryBars")]
        public RealAsIntAssignerControlViewModel BatteryStatus { get; private set; }
        /// <summary>
        /// Has no null checks along the chain and relies on the constructor always setting
        /// MicViewModel and its Gain; it returns whatever Value the gain's real control currently
        /// holds.
        /// </summary>
        public RealValueViewModel RealValVm => MicViewModel.Gain.RealValueViewModel.Value;

        /// <summary>
        /// Forwards to the mic component, so this is the same object as MicViewModel.Gain.
        /// </summary>
        public ISelectableRealValue CurrentGain
        {
            get { return MicViewModel.Gain; }
        }

        public ValueDisplayStringViewModel CurrentGainLabel
        {
            get { return MicViewModel.GainLabel; }
        }
    }
}
