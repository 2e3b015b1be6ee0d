/*
 * Models a line gain value together with the controls that set and calibrate its gain
 * compensation. The constructor creates and registers all eight child controls. The clip flags
 * object comes from the caller and is stored and exposed, but it is never created or disposed
 * here. Dispose only drops that reference before handing over to the base container.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class LineGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation, IHasGainCompensationCalibration
    {
        /// <summary>
        /// No parameter id is given, so unlike the other controls this one carries only its name.
        /// </summary>
        [AssignableControl("Select", null)]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

        /// <summary>
        /// This returns the same instance as CompensationGainPoint, so the secondary value and the
        /// compensation point are one control. Changes seen through either property are the same.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => CompensationGainPoint;

        [AssignableControl("LineGain", "PRIRORA.SB_32_24.AnalogueInputParameterId.LineGain")]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

        [AssignableControl("NudgeDecrement", "PRIRORA.SB_32_24.AnalogueInputParameterId.LineGainCompensationPoint.NudgeDecrement")]
        public LedSwitchAssignerControlViewModel NudgeDecrement { get; private set; }

        [AssignableControl("NudgeIncrement", "PRIRORA.SB_32_24.AnalogueInputParameterId.LineGainCompensationPoint.NudgeIncrement")]
        public LedSwitchAssignerControlViewModel NudgeIncrement { get; private set; }

        [AssignableControl("TrimLedStatus", "PRIRORA.SB_32_24.AnalogueInputParameterId.LineGainCompensatingTrim.LedStatus")]
        public LedAssignerControlViewModel TrimLedStatus { get; private set; }

        [AssignableControl("LineGainCompensationPoint", "PRIRORA.SB_32_24.AnalogueInputParameterId.LineGainCompensationPoint")]
        public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

        [AssignableControl("ResetLineGainCompensation", "PRIRORA.SB_32_24.AnalogueInputParameterId.ResetLineGainCompensation")]
        public LedSwitchAssignerControlViewModel CompensationGainReCal { get; private set; }

        [AssignableControl("LineGainCompensatingTrim", "PRIRORA.SB_32_24.AnalogueInputParameterId.LineGainCompensatingTrim")]
        public LabelDisplayViewModel CompensatingTrim { get; private set; }

        public LineGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // This states the precondition that signalClipFlags is not null. The reference is then
            // kept as given.
            PriroraAssert.Assert(signalClipFlags != null);

            SignalClipFlags = signalClipFlags;

            AddChildren(
                SelectViewModel = new LedSwitchAssignerControlViewModel(),
                RealValueViewModel = new RealAssignerControlViewModel(),
                CompensationGainPoint = new RealAssignerControlViewModel(),
                CompensationGainReCal = new LedSwitchAssignerControlViewModel(),
                NudgeDecrement = new LedSwitchAssignerControlViewModel(),
                NudgeIncrement = new LedSwitchAssignerControlViewModel(),
                TrimLedStatus = new LedAssignerControlViewModel(),
                CompensatingTrim = new LabelDisplayViewModel());
        }

        /// <summary>
        /// When disposing is true, the clip flags reference is dropped without being disposed,
        /// since this class did not create it. The finally block makes base.Dispose run in every
        /// case, including when disposing is false.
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
