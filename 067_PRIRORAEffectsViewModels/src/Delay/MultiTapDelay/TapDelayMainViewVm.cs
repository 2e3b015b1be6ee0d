/*
 * Holds the controls for one delay tap. These cover tempo (BPM, tempo button, note value and tempo
 * link), gain, delay time, feedback, filter frequency and type, and modulation rate and depth. The
 * constructor creates all fourteen controls and registers them as children. LoadInScope then binds
 * each one to an assigner control by name in a single call. It serves as the single tap panel of
 * the full-screen multi-tap view, which loads it through ExtendAndLoad after binding its own tap
 * buttons.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.Effects.ViewModels.Delay.MultiTapDelay
{
    public class TapDelayMainViewVm : ContainerViewModel, ILoadsInAssignerScope
    {

        #region Private fields

        private BPMViewModel bPM;
        private TempoButtonViewModel delayTimeTempo;
        private EnumValueAssignerControlViewModel noteValue;
        private LedSwitchAssignerControlViewModel tempoLink;
        private SelectableRealAssignerControlData gain;
        private SelectableRealAssignerControlData delay;
        private SelectableRealAssignerControlData feedback;
        private SelectableRealAssignerControlData filterFrequency;
        private SelectableRealAssignerControlData modRate;
        private SelectableRealAssignerControlData modDepth;
        /// <summary>
        /// The four filter-type switches are separate controls, each bound to its own name. Nothing
        /// in this class links them into one selection.
        /// </summary>
        private LedSwitchAssignerControlViewModel filterTypeOff;
        private LedSwitchAssignerControlViewModel filterTypeLowPass;
        private LedSwitchAssignerControlViewModel filterTypeHighPass;
        private LedSwitchAssignerControlViewModel filterTypeBandPass;

        #endregion

        #region Constructor and change notification methods

        /// <summary>
        /// Every control is created here and nowhere else, so all properties are non-null once
        /// construction ends and LoadInScope can use them without checks.
        /// </summary>
        public TapDelayMainViewVm()
        {
            // Each assignment yields the new control, so it is stored in its property and added as
            // a child within the same argument.
            this.AddChildren(
                
                this.BPM = new BPMViewModel(),
                this.DelayTimeTempo = new TempoButtonViewModel(),
                this.NoteValue = new EnumValueAssignerControlViewModel(),
                this.Gain = new SelectableRealAssignerControlData(),
                this.Delay = new SelectableRealAssignerControlData(),
                this.Feedback = new SelectableRealAssignerControlData(),
                this.FilterFrequency = new SelectableRealAssignerControlData(),
                this.ModRate = new SelectableRealAssignerControlData(),
                this.ModDepth = new SelectableRealAssignerControlData(),
                this.FilterTypeOff = new LedSwitchAssignerControlViewModel(),
                this.FilterTypeLowPass = new LedSwitchAssignerControlViewModel(),
                this.FilterTypeHighPass = new LedSwitchAssignerControlViewModel(),
                this.FilterTypeBandPass = new LedSwitchAssignerControlViewModel(),
                this.TempoLink = new LedSwitchAssignerControlViewModel() 
             );
        }

        #endregion

        #region Properties

        /// <summary>
        /// This setter and the others in this class are private, raise no change notification and
        /// are called only by the constructor.
        /// </summary>
        public BPMViewModel BPM
        {
            get { return this.bPM; }
            private set
            {
                this.bPM = value;
            }
        }

        public TempoButtonViewModel DelayTimeTempo
        {
            get { return this.delayTimeTempo; }
            private set
            {
                this.delayTimeTempo = value;
            }
        }

        public EnumValueAssignerControlViewModel NoteValue
        {
            get { return this.noteValue; }
            private set
            {
                this.noteValue = value;
            }
        }

        /// <summary>
        /// In LoadInScope this switch is bound to the press-and-hold action of TempoLink rather
        /// than to a bare name.
        /// </summary>
        public LedSwitchAssignerControlViewModel TempoLink
        {
            get { return this.tempoLink; }
            private set
            {
                this.tempoLink = value;
            }
        }

        /// <summary>
        /// Gain, Delay, Feedback, FilterFrequency, ModRate and ModDepth share one control type and
        /// differ only in the name each is bound to in LoadInScope.
        /// </summary>
        public SelectableRealAssignerControlData Gain
        {
            get { return this.gain; }
            private set
            {
                this.gain = value;
            }
        }

        public SelectableRealAssignerControlData Delay
        {
            get { return this.delay; }
            private set
            {
                this.delay = value;
            }
        }

        public SelectableRealAssignerControlData Feedback
        {
            get { return this.feedback; }
            private set
            {
                this.feedback = value;
            }
        }

        public SelectableRealAssignerControlData FilterFrequency
        {
            get { return this.filterFrequency; }
            private set
            {
                this.filterFrequency = value;
            }
        }

        public SelectableRealAssignerControlData ModRate
        {
            get { return this.modRate; }
            private set
            {
                this.modRate = value;
            }
        }

        public SelectableRealAssignerControlData ModDepth
        {
            get { return this.modDepth; }
            private set
            {
                this.modDepth = value;
            }
        }

        public LedSwitchAssignerControlViewModel FilterTypeOff
        {
            get { return this.filterTypeOff; }
            private set
            {
                this.filterTypeOff = value;
            }
        }

        public LedSwitchAssignerControlViewModel FilterTypeLowPass
        {
            get { return this.filterTypeLowPass; }
            private set
            {
                this.filterTypeLowPass = value;
            }
        }

        public LedSwitchAssignerControlViewModel FilterTypeHighPass
        {
            get { return this.filterTypeHighPass; }
            private set
            {
                this.filterTypeHighPass = value;
            }
        }

        public LedSwitchAssignerControlViewModel FilterTypeBandPass
        {
            get { return this.filterTypeBandPass; }
            private set
            {
                this.filterTypeBandPass = value;
            }
        }

        #endregion

        #region ILoadsInAssignerScope

        /// <summary>
        /// Binds all fourteen controls in one BuildAssignerControls call. Each key must be a
        /// distinct control instance, because a repeated key would make the dictionary initializer
        /// throw ArgumentException. TempoLink is the only entry whose name carries an action
        /// suffix, matching the PressHoldButton names the full-screen view uses for its tap
        /// buttons.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(
            
               new Dictionary<IBuildsAssignerControl, string>
                    {
                        {this.BPM, "BPM"},
                        {this.DelayTimeTempo, "DelayTimeTempo"},
                        {this.NoteValue, "NoteValue"},
                        {this.Gain, "Gain"},
                        {this.Delay, "Delay"},
                        {this.Feedback, "Feedback"},
                        {this.FilterFrequency, "FilterFrequency"},
                        {this.ModRate, "ModRate"},
                        {this.ModDepth, "ModDepth"},
                        {this.FilterTypeOff, "FilterTypeOff"},
                        {this.FilterTypeLowPass, "FilterTypeLowPass"},
                        {this.FilterTypeHighPass, "FilterTypeHighPass"},
                        {this.FilterTypeBandPass, "FilterTypeBandPass"},
                        {this.TempoLink, "TempoLink.PressHoldButton"}
                    }
                );
        }

        #endregion
    }
}
