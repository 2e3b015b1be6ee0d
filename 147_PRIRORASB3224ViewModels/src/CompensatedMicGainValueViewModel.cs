/*
 * Models a microphone gain with compensation: a select switch, the mic gain value, a compensation
 * gain point and a compensating trim label. All four are created and registered as children in the
 * constructor. The class also keeps the clip flags it is given and exposes the compensation gain
 * point a second time as SecondaryRealValueViewModel. On dispose it drops the clip flag reference
 * before the base class disposes.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class CompensatedMicGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation
    {
        private LedSwitchAssignerControlViewModel selectViewModel;
        private RealAssignerControlViewModel realValueViewModel;
        private IHasCompensationSignalClipFlags clipFlags;
        private RealAssignerControlViewModel compensationGainPoint;
        private LabelDisplayViewModel compensatingTrim;

        public CompensatedMicGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The assert checks the flags before they are stored in SignalClipFlags.
            PriroraAssert.Assert(signalClipFlags != null);
            SignalClipFlags = signalClipFlags;

            AddChildren(new UIFramework.ViewModel[] {
                SelectViewModel = new LedSwitchAssignerControlViewModel(),
                RealValueViewModel = new RealAssignerControlViewModel(),
                CompensationGainPoint = new RealAssignerControlViewModel(),
                CompensatingTrim = new LabelDisplayViewModel()
            });
        }

        /// <summary>
        /// Unlike the other controls here, Select carries no parameter id string in its attribute,
        /// only a control name.
        /// </summary>
        [AssignableControl("Select")]
        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get { return selectViewModel; }
            private set { selectViewModel = value; }
        }


        /// <summary>
        /// Returns the same object as CompensationGainPoint rather than a separate control, so both
        /// property names lead to one view model.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel
        {
            get { return CompensationGainPoint; }
        }

        [AssignableControl("MicGain", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.MicGain")]
        public RealAssignerControlViewModel RealValueViewModel
        {
            get { return realValueViewModel; }
            private set { realValueViewModel = value; }
        }

        public IHasCompensationSignalClipFlags SignalClipFlags
        {
            get { return clipFlags; }
            private set { clipFlags = value; }
        }

        [AssignableControl("MicGainCompensationPoint", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.MicGainCompensationPoint")]
        public RealAssignerControlViewModel CompensationGainPoint
        {
            get { return compensationGainPoint; }
            private set { compensationGainPoint = value; }
        }

        [AssignableControl("MicGainCompensatingTrim", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.MicGainCompensatingTrim")]
        public LabelDisplayViewModel CompensatingTrim
        {
            get { return compensatingTrim; }
            private set { compensatingTrim = value; }
        }


        /// <summary>
        /// SignalClipFlags is cleared only on an explicit dispose, not from a finalizer path. The
        /// finally block runs base.Dispose in either case.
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
