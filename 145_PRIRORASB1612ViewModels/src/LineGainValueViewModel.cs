/*
 * Groups a line-gain value with its gain-compensation calibration controls: a select switch, the
 * gain value, a compensation point, a recalibrate switch, nudge-down and nudge-up switches, a trim
 * LED and a trim label. The constructor requires an externally supplied
 * IHasCompensationSignalClipFlags and keeps it outside the child list. It then creates eight
 * controls and registers them in one AddChildren call. SecondaryRealValueViewModel is not a ninth
 * child but a second name for CompensationGainPoint, so both interfaces work on one instance.
 * Dispose drops the clip-flags reference and then always runs the base disposal.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.SB_16_12.ViewModels
{
    public class LineGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation, IHasGainCompensationCalibration
    {
        public LineGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // Precondition: the clip-flags source must be non-null; the assertion checks this
            // before the value is stored.
            PriroraAssert.Assert(signalClipFlags != null);
            // Kept as a plain reference and not passed to AddChildren, unlike the eight controls
            // below.
            SignalClipFlags = signalClipFlags;

            // Each property is set through its private setter inside the argument list, so the
            // backing field and the registered child are the same object.
            // SecondaryRealValueViewModel needs no entry because it returns CompensationGainPoint.
            AddChildren(SelectViewModel = new LedSwitchAssignerControlViewModel(),
                        RealValueViewModel = new RealAssignerControlViewModel(),
                        CompensationGainPoint = new RealAssignerControlViewModel(),
                        CompensationGainReCal = new LedSwitchAssignerControlViewModel(),
                        NudgeDecrement = new LedSwitchAssignerControlViewModel(),
                        NudgeIncrement = new LedSwitchAssignerControlViewModel(),
                        TrimLedStatus = new LedAssignerControlViewModel(),
                        CompensatingTrim = new LabelDisplayViewModel()
                        );
        }

        #region Implementation of IHasGainCompensation

        /// <summary>
        /// Select is the only control here whose identifier argument is null.
        /// </summary>
        [AssignableControl("Select", null)]
        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get { return _select; }
            private set { _select = value; }
        }

        public RealAssignerControlViewModel SecondaryRealValueViewModel
        {
            // Returns the CompensationGainPoint instance itself. A caller reading or changing
            // either property affects the same control.
            get { return CompensationGainPoint; }
        }

        [AssignableControl("LineGain", "PRIRORA.SB_16_12.AnalogueInputParameterId.LineGain")]
        public RealAssignerControlViewModel RealValueViewModel
        {
            get { return _realValue; }
            private set { _realValue = value; }
        }

        /// <summary>
        /// Set once in the constructor and cleared by Dispose, so it reads null after disposal.
        /// </summary>
        public IHasCompensationSignalClipFlags SignalClipFlags
        {
            get { return _hasCompensationSignalClipFlags; }
            private set { _hasCompensationSignalClipFlags = value; }
        }

        #endregion

        #region Implementation of IHasGainCompensationCalibration

        [AssignableControl("NudgeDecrement", "SB_16_12.AnalogueInput.LineGainCompensationPoint.NudgeDecrement")]
        public LedSwitchAssignerControlViewModel NudgeDecrement
        {
            get { return _nudgeDecrement; }
            private set { _nudgeDecrement = value; }
        }

        [AssignableControl("NudgeIncrement", "SB_16_12.AnalogueInput.LineGainCompensationPoint.NudgeIncrement")]
        public LedSwitchAssignerControlViewModel NudgeIncrement
        {
            get { return _nudgeIncrement; }
            private set { _nudgeIncrement = value; }
        }

        [AssignableControl("TrimLedStatus", "SB_16_12.AnalogueInput.LineGainCompensatingTrim.LedStatus")]
        public LedAssignerControlViewModel TrimLedStatus
        {
            get { return _trimLedStatus; }
            private set { _trimLedStatus = value; }
        }

        [AssignableControl("LineGainCompensationPoint", "PRIRORA.SB_16_12.AnalogueInputParameterId.LineGainCompensationPoint")]
        public RealAssignerControlViewModel CompensationGainPoint
        {
            get { return _compensationGainPoint; }
            private set { _compensationGainPoint = value; }
        }

        /// <summary>
        /// The attribute publishes this control as ResetLineGainCompensation, a name that differs
        /// from the property name CompensationGainReCal.
        /// </summary>
        [AssignableControl("ResetLineGainCompensation", "SB_16_12.AnalogueInput.ResetLineGainCompensation")]
        public LedSwitchAssignerControlViewModel CompensationGainReCal
        {
            get { return _compensationGainReCal; }
            private set { _compensationGainReCal = value; }
        }

        /// <summary>
        /// The trim label and the trim LED share the LineGainCompensatingTrim identifier stem, and
        /// the LED adds ".LedStatus".
        /// </summary>
        [AssignableControl("LineGainCompensatingTrim", "SB_16_12.AnalogueInput.LineGainCompensatingTrim")]
        public LabelDisplayViewModel CompensatingTrim
        {
            get { return _compensatingTrim; }
            private set { _compensatingTrim = value; }
        }

        #endregion

        /// <summary>
        /// Only the reference to the externally supplied clip flags is cleared here; nothing in
        /// this override touches the eight children. The finally block makes sure base.Dispose runs
        /// even if the step above throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // When disposing is false, the reference is left as is and only base.Dispose runs.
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

        /// <summary>
        /// Backing fields, written only by the private setters during construction.
        /// </summary>
        private LedSwitchAssignerControlViewModel _select;
        private RealAssignerControlViewModel _realValue;
        private IHasCompensationSignalClipFlags _hasCompensationSignalClipFlags;
        private LedSwitchAssignerControlViewModel _nudgeDecrement;
        private LedSwitchAssignerControlViewModel _nudgeIncrement;
        private LedAssignerControlViewModel _trimLedStatus;
        private RealAssignerControlViewModel _compensationGainPoint;
        private LedSwitchAssignerControlViewModel _compensationGainReCal;
        private LabelDisplayViewModel _compensatingTrim;
    }
}
