/*
 * View model for one input channel. It creates its name, label, mic group, mute switch, RF power
 * level and battery level controls as children, and carries the channel number that serves as its
 * scope index. CurrentGain, CurrentGainLabel and RealValVm are shortcuts into the mic group, so
 * callers reach the gain without walking the tree.
 */
using System.Diagnostics.CodeAnalysis;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces.Device;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [ScopeNamePrefix("Input.")]
    public class AxientAudioInputChannelViewModel : ContainerViewModel, IInputChannelVm
    {
        public AxientAudioInputChannelViewModel()
        {
            // All six children are created here, and their private or getter-only properties are
            // assigned only in this constructor.
            AddChildren(Name = new LabelDisplayViewModel(), Label = new ValueDisplayStringViewModel(), (MicViewModel = new AxientAudioInputChannelMicViewModel()) as AxientAudioInputChannelMicViewModel, Mute = new LedSwitchAssignerControlViewModel(),
                        RfPowerLevel = new RealAsIntAssignerControlViewModel(), BatteryStatus = new RealAsIntAssignerControlViewModel());
        }

        /// <summary>
        /// Set by the channel container right after construction, counting from 1.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AssignableControl("Name", "RenveliaWirelessStagebox.AudioInput.Name")]
        public LabelDisplayViewModel Name { get; private set; }

        [AssignableControl("Label", "RenveliaWirelessStagebox.AudioInput.Label")]
        public ValueDisplayStringViewModel Label { get; private set; }
        
        /// <summary>
        /// This channel has no reset-label control, so the interface member returns null.
        /// </summary>
        public LedSwitchAssignerControlViewModel ResetLabel => null;
        
        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel { get; private set; }
        
        [AssignableControl("Mute", "RenveliaWirelessStagebox.AudioInput.Mute")]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }
        
        [AssignableControl("RFPowerLevel", "RenveliaWirelessStagebox.AudioInput.RFPowerBars")]
        public RealAsIntAssignerControlViewModel RfPowerLevel { get; }
        
        [AssignableControl("BatteryStatus", "RenveliaWirelessStagebox.AudioInput.BatteryBars")]
        public RealAsIntAssignerControlViewModel BatteryStatus { get; }
        
        /// <summary>
        /// Follows Mic, then Gain, then RealValueViewModel, then Value on every read. Each step is
        /// an object created in a constructor, so none of them is null.
        /// </summary>
        public RealValueViewModel RealValVm => MicViewModel.Gain.RealValueViewModel.Value;
        
        public ISelectableRealValue CurrentGain => MicViewModel.Gain;

        public ValueDisplayStringViewModel CurrentGainLabel => MicViewModel.GainLabel;
    }
}
