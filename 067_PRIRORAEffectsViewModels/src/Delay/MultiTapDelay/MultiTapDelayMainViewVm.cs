/*
 * Builds the full-screen view model of a multi-tap delay from a rack type and a tap count. It
 * holds one mix control with its display and a single tap-parameter panel. For each tap it also
 * holds a select switch, a reset switch, a selected-status LED and a multi-switch that groups that
 * tap's select and reset. The constructor creates every control and registers it as a child.
 * LoadInScope then binds the controls to named assigner controls, using one naming pattern per
 * tap, and finally loads the tap panel through ExtendAndLoad, so it relies on the arrays already
 * holding NumTaps entries.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.Effects.ViewModels.Delay.MultiTapDelay
{
    /// <summary>
    /// Represents a full screen aspect
    /// of the MultiTapDelay effect
    /// </summary>
    public class MultiTapDelayMainViewVm : ContainerViewModel, ILoadsInAssignerScope
    {

        #region Private fields

        private EffectsRackType effectType;
        private int numTaps;
        private SelectableRealAssignerControlData mix;
        private LabelDisplayViewModel mixDisplay;
        private TapDelayMainViewVm delayTap;
        private LedSwitchAssignerControlViewModel[] tapSelect;
        private LedSwitchAssignerControlViewModel[] tapReset;
        private LedAssignerControlViewModel[] tapSelectedStatus;
        private MultiSwitchViewModel[] tapSelectMultiSwitch;

        #endregion

        #region Constructor and change notification methods

        /// <summary>
        /// numTaps sizes all four per-tap arrays. Zero leaves them empty and adds no tap controls.
        /// A negative value makes the array creation throw OverflowException before any child is
        /// added.
        /// </summary>
        public MultiTapDelayMainViewVm(EffectsRackType effectsRackType, int numTaps)
        {
            this.EffectType = effectsRackType;
            this.NumTaps = numTaps;

            // The arrays are allocated before the loop because the loop stores into each slot. The
            // four arrays share index i, so slot 0 of each belongs to tap 1.
            this.TapSelect = new LedSwitchAssignerControlViewModel[NumTaps];
            this.TapReset = new LedSwitchAssignerControlViewModel[NumTaps];
            this.TapSelectedStatus = new LedAssignerControlViewModel[NumTaps];
            this.TapSelectMultiSwitch = new MultiSwitchViewModel[NumTaps];

            // Each assignment expression yields the new control, so one call both stores it in its
            // property and adds it as a child.
            this.AddChildren(
                this.Mix = new SelectableRealAssignerControlData(),
                this.MixDisplay = new LabelDisplayViewModel(),
                this.DelayTap = new TapDelayMainViewVm()
            );

            // build tap controls
            for (int i = 0; i < NumTaps; i++)
            {
                // C# evaluates arguments left to right, so TapSelect[i] and TapReset[i] are
                // already assigned when the multi-switch list reads them. Placing the multi-switch
                // argument first would hand it two null slots.
                this.AddChildren(
                    this.TapSelect[i] = new LedSwitchAssignerControlViewModel(),
                    this.TapReset[i] = new LedSwitchAssignerControlViewModel(),
                    this.TapSelectedStatus[i] = new LedAssignerControlViewModel(),
                    this.TapSelectMultiSwitch[i] = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>() 
                    { TapSelect[i], TapReset[i] })
                );
            }
        }
       
        #endregion


        #region Properties

        /// <summary>
        /// This setter and the others in this class are private, raise no change notification and
        /// are called only from the constructor.
        /// </summary>
        public EffectsRackType EffectType
        {
            get { return this.effectType; }
            private set
            {
                this.effectType = value;
                
            }
        }

        public int NumTaps
        {
            get { return this.numTaps; }
            private set
            {
                this.numTaps = value;
                  
            }
        }

        /// <summary>
        /// The Mix data/control
        /// </summary>
        public SelectableRealAssignerControlData Mix
        {
            get { return this.mix; }
            private set
            {
                this.mix = value;
               
            }
        }

        /// <summary>
        /// The Mix display
        /// </summary>
        public LabelDisplayViewModel MixDisplay
        {
            get { return this.mixDisplay; }
            private set
            {
                this.mixDisplay = value;
                
            }
        }

        /// <summary>
        /// Tap delay time control data
        /// </summary>
        public TapDelayMainViewVm DelayTap
        {
            get { return this.delayTap; }
            private set
            {
                this.delayTap = value;
               
            }
        }

        /// <summary>
        /// Access to the Tap Selection switches
        /// </summary>
        public LedSwitchAssignerControlViewModel[] TapSelect
        {
            get { return this.tapSelect; }
            private set
            {
                this.tapSelect = value;
                
            }
        }

        /// <summary>
        /// Access to the Tap Reset switches
        /// </summary>
        public LedSwitchAssignerControlViewModel[] TapReset
        {
            get { return this.tapReset; }
            private set
            {
                this.tapReset = value;
                
            }
        }

        public LedAssignerControlViewModel[] TapSelectedStatus
        {
            get { return this.tapSelectedStatus; }
            private set
            {
                this.tapSelectedStatus = value;
                
            }
        }

        public MultiSwitchViewModel[] TapSelectMultiSwitch
        {
            get { return this.tapSelectMultiSwitch; }
            private set
            {
                this.tapSelectMultiSwitch = value;
                
            }
        }

        #endregion

        #region ILoadsInAssignerScope

        /// <summary>
        /// Binds the mix pair first, then each tap's three controls, then passes the tap panel to
        /// ExtendAndLoad. The loop runs to NumTaps, which is also the length of every per-tap
        /// array, so no index goes out of range.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(

                new Dictionary<IBuildsAssignerControl, string>
                    {
                        {this.Mix, "Mix"},
                        {this.MixDisplay, "MixDisplay"},
                    }
            );

            for (int i = 0; i < NumTaps; i++)
            {
                // Names come from the 1-based tap number. For i = 0 this gives
                // T1Button.PressButton, T1Button.PressHoldButton and T1Button.StatusLed, so select
                // and reset are two actions of one button. The parentheses around i + 1 matter,
                // since without them i = 0 would yield T01. A new dictionary per iteration keeps
                // keys from clashing.
                assignerScope.BuildAssignerControls(

                        new Dictionary<IBuildsAssignerControl, string>
                    {
                        {this.TapSelect[i], "T" + (i+1) + "Button.PressButton"},
                        {this.TapReset[i], "T" + (i + 1) + "Button.PressHoldButton"},
                        {this.TapSelectedStatus[i], "T" + (i + 1) + "Button.StatusLed"}
                    }
               );
            }

            // Only the single DelayTap panel is loaded, after every tap button is bound. The
            // small-screen view instead loads two panels under Left and Right keys.
            assignerScope.ExtendAndLoad(

                    new Dictionary<string, ILoadsInAssignerScope>()
                    {
                        {"", this.DelayTap}
                    }
                );

        }

        #endregion

    }
}
