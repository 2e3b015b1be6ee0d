/*
 * Pairs a select switch with a gain value control for one input channel's mic gain, and exposes
 * both through the selectable-real-value interface.
 */
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    public class AxientAudioInputChannelMicGainViewModel : ContainerViewModel, ISelectableRealValue
    {
        internal AxientAudioInputChannelMicGainViewModel()
        {
            // Both controls are created and added as children in a single call. Their private
            // setters mean they are assigned only here.
            AddChildren(SelectViewModel = new LedSwitchAssignerControlViewModel(), RealValueViewModel = new RealAssignerControlViewModel());
        }

        [AssignableControl("Select")]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }
        
        /// <summary>
        /// There is no secondary value, so callers going through the interface get null and must
        /// handle it.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => null;
        
        [AssignableControl("Gain", "RenveliaWirelessStagebox.AudioInput.MicGain")]
        public RealAssignerControlViewModel RealValueViewModel {
            get;
            private set;
        }
    }
}
