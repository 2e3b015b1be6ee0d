/*
 * Defines the line gain view model for a compensated channel. Besides the selectable gain value,
 * it holds a compensation gain point and a compensating trim label. It keeps a reference to an
 * IHasCompensationSignalClipFlags source supplied by the caller, and releases that reference when
 * it is disposed.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class CompensatedLineGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation
    {
        public CompensatedLineGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // A null clip-flag source fails this assertion; the reference is stored regardless.
            PriroraAssert.Assert(signalClipFlags != null);
            SignalClipFlags = signalClipFlags;

            AddChildren(SelectViewModel = new LedSwitchAssignerControlViewModel(),
                        RealValueViewModel = new RealAssignerControlViewModel(),
                        CompensationGainPoint = new RealAssignerControlViewModel(),
                        CompensatingTrim = new LabelDisplayViewModel());
        }

        /// <summary>
        /// The second attribute argument is null, unlike the other controls here, which all name a
        /// parameter id.
        /// </summary>
        [AssignableControl("Select", null)]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

        /// <summary>
        /// SecondaryRealValueViewModel is an alias for CompensationGainPoint. Both names return the
        /// same instance.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => CompensationGainPoint;
        [AssignableControl("LineGain", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.LineGain")]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }
        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }
        [AssignableControl("LineGainCompensationPoint", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.LineGainCompensationPoint")]
        public RealAssignerControlViewModel CompensationGainPoint { get; private set; }
        [AssignableControl("LineGainCompensatingTrim", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.LineGainCompensatingTrim")]
        public LabelDisplayViewModel CompensatingTrim { get; private set; }

        /// <summary>
        /// The clip-flag reference is cleared only on the disposing path. The base Dispose sits in
        /// finally so it still runs if clearing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    SignalClipFlags = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
