/*
 * Holds the assignable controls for one input's mic gain, with the same layout as the line gain
 * model but keyed with "Mic" names. It has a select switch, the gain value, and compensation
 * controls: a point value, a recalibration switch, nudge switches, a trim LED and a trim label.
 * The constructor creates every child and registers it with AddChildren, and it keeps a
 * caller-supplied clip-flags object. Dispose releases that object before handing off to the base
 * container.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    /// <summary>
    ///   Assignable view model for an input mic gain <see cref="PRIRORA.DraneNo.DanteStageBox.AudioCoreDriver.AudioInputLine"/>
    /// </summary>
    public class MicGainValueViewModel : ContainerViewModel,
                                         ISelectableRealValue,
                                         IHasGainCompensation,
                                         IHasGainCompensationCalibration
    {
        #region Constructor

        /// <summary>
        /// The clip-flags argument is kept as passed, with no null check. Every other member is
        /// created here.
        /// </summary>
        public MicGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            SignalClipFlags = signalClipFlags;

            // Assigning inside the AddChildren call stores and registers each child together. With
            // private setters, the children registered here stay the ones exposed.
            AddChildren(SelectViewModel = new LedSwitchAssignerControlViewModel(),
                        RealValueViewModel = new RealAssignerControlViewModel(),

                        CompensationGainPoint = new RealAssignerControlViewModel(),
                        CompensationGainReCal = new LedSwitchAssignerControlViewModel(),
                        NudgeDecrement = new LedSwitchAssignerControlViewModel(),
                        NudgeIncrement = new LedSwitchAssignerControlViewModel(),
                        TrimLedStatus = new LedAssignerControlViewModel(),
                        CompensatingTrim = new LabelDisplayViewModel());
        }

        #endregion


        #region Fields

        [AssignableControl("Select")]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

        /// <summary>
        /// Aliases CompensationGainPoint, so callers reaching the secondary value get the mic
        /// compensation point control itself.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel
        {
            get { return CompensationGainPoint; }
        }

        /// <summary>
        /// The "MicGain" key separates this value from the line gain model's "LineGain", since both
        /// use the name "Value".
        /// </summary>
        [AssignableAnalogueInputControlAttribute("Value", "MicGain")]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        /// <summary>
        ///   Current signal input clip state flags, and values
        /// </summary>
        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

        #region IHasGainCompensation

        /// <summary>
        /// The nudge and LED controls use dotted keys under "MicGainCompensationPoint" and
        /// "MicGainCompensatingTrim", the names given to the calibration controls below.
        /// </summary>
        [AssignableAnalogueInputControlAttribute(nameof(NudgeDecrement), "MicGainCompensationPoint.NudgeDecrement")]
        public LedSwitchAssignerControlViewModel NudgeDecrement { get; private set; }

        [AssignableAnalogueInputControlAttribute(nameof(NudgeIncrement), "MicGainCompensationPoint.NudgeIncrement")]
        public LedSwitchAssignerControlViewModel NudgeIncrement { get; private set; }

        [AssignableAnalogueInputControlAttribute(nameof(TrimLedStatus), "MicGainCompensatingTrim.LedStatus")]
        public LedAssignerControlViewModel TrimLedStatus { get; private set; }

        #endregion

        #region IHasGainCompensationCalibration

        [AssignableAnalogueInputControlAttribute("ResetMicGainCompensation")]
        public LedSwitchAssignerControlViewModel CompensationGainReCal { get; private set; }

        [AssignableAnalogueInputControlAttribute("MicGainCompensationPoint")]
        public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

        [AssignableAnalogueInputControlAttribute("MicGainCompensatingTrim")]
        public LabelDisplayViewModel CompensatingTrim { get; private set; }

        #endregion

        #endregion

        /// <summary>
        /// Only a managed dispose clears SignalClipFlags. Placing base.Dispose in finally means the
        /// container still disposes if clearing fails.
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
