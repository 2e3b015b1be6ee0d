/*
 * Groups an input channel's mic gain label with its selectable gain control, creating both and
 * adding them as children.
 */
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    public class AxientAudioInputChannelMicViewModel : ContainerViewModel, IChannelGainVm
    {            
        internal AxientAudioInputChannelMicViewModel()
        {
            // Gain is typed as the interface, so the new object is cast back to its concrete type
            // for AddChildren. It is the object created on the same line.
            AddChildren(GainLabel = new ValueDisplayStringViewModel(), (Gain = new AxientAudioInputChannelMicGainViewModel()) as AxientAudioInputChannelMicGainViewModel);
        }

        [AssignableControl("GainLabel", "RenveliaWirelessStagebox.AudioInput.MicGain")]
        public ValueDisplayStringViewModel GainLabel { get; private set; }
        
        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }
    }
}
