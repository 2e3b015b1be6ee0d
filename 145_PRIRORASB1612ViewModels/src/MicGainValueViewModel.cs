/*
 * Pairs a mic-gain value with the controls that calibrate its gain compensation: a select switch,
 * the gain value, a compensation point, a recalibrate switch, two nudge switches, a trim LED and a
 * trim label. Construction asserts that an IHasCompensationSignalClipFlags was supplied and stores
 * it without adding it as a child. It then builds the eight controls and registers them together
 * through AddChildren. The compensation point also serves as SecondaryRealValueViewModel, so both
 * interface views share one object. Disposal clears the stored clip-flags reference before the
 * base class disposes.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.SB_16_12.ViewModels
{
    public class MicGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation, IHasGainCompensationCalibration
    {
        public MicGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The clip-flags argument must not be null; the check runs before anything is stored.
            PriroraAssert.Assert(signalClipFlags != null);
            // Not passed to AddChildren, so it is not one of this container's children.
            SignalClipFlags = signalClipFlags;

            // Every control is created, stored through its private setter and registered in this
            // one call. The assignment expression yields the new object, so field and child cannot
            // diverge.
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
        /// The select switch gets a null identifier, while every other control in this class has
        /// one.
        /// </summary>
        [AssignableControl("Select", null)]
        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get { return _select; }
            private set { _select = value; }
        }

        public RealAssignerControlViewModel SecondaryRealValueViewModel
        {
            // Aliases CompensationGainPoint rather than holding its own instance, so there is
            // nothing extra to create or register.
            get { return CompensationGainPoint; }
        }

        /// <summary>
        /// The primary value is published as MicGain under the AnalogueInputParameterId identifier.
        /// </summary>
        [AssignableControl("MicGain", "PRIRORA.SB_16_12.AnalogueInputParameterId.MicGain")]
        public RealAssignerControlViewModel RealValueViewModel
        {
            get { return _realValue; }
            private set { _realValue = value; }
        }

        /// <summary>
        /// Non-null from construction until Dispose sets it to null.
        /// </summary>
        public IHasCompensationSignalClipFlags SignalClipFlags
        {
            get { return _hasCompensationSignalClipFlags; }
            private set { _hasCompensationSignalClipFlags = value; }
        }

        #endregion

        #region Implementation of IHasGainCompensationCalibration

        /// <summary>
        /// Both nudge switches use identifiers nested under MicGainCompensationPoint, the same stem
        /// the compensation point's own control name uses.
        /// </summary>
        [AssignableControl("NudgeDecrement", "SB_16_12.AnalogueInput.MicGainCompensationPoint.NudgeDecrement")]
        public LedSwitchAssignerControlViewModel NudgeDecrement
        {
            get { return _nudgeDecrement; }
            private set { _nudgeDecrement = value; }
        }

        [AssignableControl("NudgeIncrement", "SB_16_12.AnalogueInput.MicGainCompensationPoint.NudgeIncrement")]
        public LedSwitchAssignerControlViewModel NudgeIncrement
        {
            get { return _nudgeIncrement; }
            private set { _nudgeIncrement = value; }
        }

        [AssignableControl("TrimLedStatus", "SB_16_12.AnalogueInput.MicGainCompensatingTrim.LedStatus")]
        public LedAssignerControlViewModel TrimLedStatus
        {
            get { return _trimLedStatus; }
            private set { _trimLedStatus = value; }
        }

        /// <summary>
        /// Published as ResetMicGainCompensation, a name that differs from the property name
        /// CompensationGainReCal.
        /// </summary>
        [AssignableControl("ResetMicGainCompensation", "SB_16_12.AnalogueInput.ResetMicGainCompensation")]
        public LedSwitchAssignerControlViewModel CompensationGainReCal
        {
            get { return _compensationGainReCal; }
            private set { _compensationGainReCal = value; }
        }

        [AssignableControl("MicGainCompensationPoint", "PRIRORA.SB_16_12.AnalogueInputParameterId.MicGainCompensationPoint")]
        public RealAssignerControlViewModel CompensationGainPoint
        {
            get { return _compensationGainPoint; }
            private set { _compensationGainPoint = value; }
        }

        [AssignableControl("MicGainCompensatingTrim", "SB_16_12.AnalogueInput.MicGainCompensatingTrim")]
        public LabelDisplayViewModel CompensatingTrim
        {
            get { return _compensatingTrim; }
            private set { _compensatingTrim = value; }
        }

        #endregion

        /// <summary>
        /// Releases only the reference to the clip-flags source passed in at construction; the
        /// children are not handled in this override. The try/finally guarantees base.Dispose is
        /// reached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // With disposing false, the clip-flags reference is kept and control goes straight
                // to base.Dispose.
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
        /// Backing fields, assigned once in the constructor through the private setters. Their
        /// declaration order differs from the line-gain class but has no effect.
        /// </summary>
        private LedSwitchAssignerControlViewModel _select;
        private RealAssignerControlViewModel _realValue;
        private IHasCompensationSignalClipFlags _hasCompensationSignalClipFlags;
        private LedSwitchAssignerControlViewModel _nudgeDecrement;
        private LedSwitchAssignerControlViewModel _nudgeIncrement;
        private LedAssignerControlViewModel _trimLedStatus;
        private LedSwitchAssignerControlViewModel _compensationGainReCal;
        private RealAssignerControlViewModel _compensationGainPoint;
        private LabelDisplayViewModel _compensatingTrim;
    }
}
