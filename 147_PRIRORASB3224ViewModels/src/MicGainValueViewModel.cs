/*
 * Groups a microphone gain value with its compensation controls: a select switch, the main gain, a
 * compensation gain point with nudge down and up switches, a recalibrate switch, a trim LED and a
 * trim display. The clip flags object is supplied by the caller, is only held as a reference, and
 * the reference is cleared on dispose.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class MicGainValueViewModel : ContainerViewModel, 
        ISelectableRealValue, IHasGainCompensation, IHasGainCompensationCalibration
    {
        public MicGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The clip flags source is asserted to be non-null before any child is built.
            PriroraAssert.Assert(signalClipFlags is not null);

            SignalClipFlags = signalClipFlags;
            
            // The eight controls are created and registered in one call. The clip flags object is
            // not added as a child.
            AddChildren(
                SelectViewModel = new(),
                RealValueViewModel = new(),
                CompensationGainPoint = new(),
                CompensationGainReCal = new(),
                NudgeDecrement = new(),
                NudgeIncrement = new(),
                TrimLedStatus = new(),
                CompensatingTrim = new());
        }

        [AssignableControl("Select")]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }
        /// <summary>
        /// The secondary value is not a separate child but another name for the compensation gain
        /// point, so both properties return the same instance.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => CompensationGainPoint;

        [AssignableControl("MicGain", "PRIRORA.SB_32_24.AnalogueInputParameterId.MicGain")]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

        [AssignableControl("NudgeDecrement", "PRIRORA.SB_32_24.AnalogueInputParameterId.MicGainCompensationPoint.NudgeDecrement")]
        public LedSwitchAssignerControlViewModel NudgeDecrement { get; private set; }

        [AssignableControl("NudgeIncrement", "PRIRORA.SB_32_24.AnalogueInputParameterId.MicGainCompensationPoint.NudgeIncrement")]
        public LedSwitchAssignerControlViewModel NudgeIncrement { get; private set; }

        [AssignableControl("TrimLedStatus", "PRIRORA.SB_32_24.AnalogueInputParameterId.MicGainCompensatingTrim.LedStatus")]
        public LedAssignerControlViewModel TrimLedStatus { get; private set; }

        /// <summary>
        /// The property name differs from its control name, and assigners address it as
        /// ResetMicGainCompensation.
        /// </summary>
        [AssignableControl("ResetMicGainCompensation", "PRIRORA.SB_32_24.AnalogueInputParameterId.ResetMicGainCompensation")]
        public LedSwitchAssignerControlViewModel CompensationGainReCal { get; private set; }

        [AssignableControl("MicGainCompensationPoint", "PRIRORA.SB_32_24.AnalogueInputParameterId.MicGainCompensationPoint")]
        public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

        [AssignableControl("MicGainCompensatingTrim", "PRIRORA.SB_32_24.AnalogueInputParameterId.MicGainCompensatingTrim")]
        public LabelDisplayViewModel CompensatingTrim { get; private set; }
        
        /// <summary>
        /// Clears the clip flags reference only on explicit disposal. The finally block ensures
        /// base disposal still runs if that step throws.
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
