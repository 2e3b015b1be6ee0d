/*
 * Holds the full-size ping-pong delay controls: ten child controls are created in the constructor,
 * added as children, and registered with an assigner scope in one name-keyed call in LoadInScope.
 * Unlike the small-screen model, the five real-valued settings are
 * SelectableRealAssignerControlData. They go through the same BuildAssignerControls call as the
 * switches and tempo controls, with no label keys or units flag. The effect type is a constant.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Delay.PingPongDelay
{
    public class PingPongDelayViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Constant for every instance, unlike the simple delay model, whose type comes from its
        /// constructor.
        /// </summary>
        public EffectsRackType EffectType => EffectsRackType.PingPongDelay;

        /// <summary>
        /// Each control property has a private setter, so the instance stored here is the one
        /// created and added as a child in the constructor.
        /// </summary>
        private SelectableRealAssignerControlData mix;
        public SelectableRealAssignerControlData Mix
        {
            get { return mix; }
            private set { mix = value; }
        }

        private SelectableRealAssignerControlData delayTime;
        public SelectableRealAssignerControlData DelayTime
        {
            get { return delayTime; }
            private set { delayTime = value; }
        }

        private SelectableRealAssignerControlData delayTimeOffset;
        public SelectableRealAssignerControlData DelayTimeOffset
        {
            get { return delayTimeOffset; }
            private set { delayTimeOffset = value; }
        }

        private SelectableRealAssignerControlData feedback;
        public SelectableRealAssignerControlData Feedback
        {
            get { return feedback; }
            private set { feedback = value; }
        }

        private SelectableRealAssignerControlData width;
        public SelectableRealAssignerControlData Width
        {
            get { return width; }
            private set { width = value; }
        }

        private LedSwitchAssignerControlViewModel lrFlip;
        public LedSwitchAssignerControlViewModel LRFlip
        {
            get { return lrFlip; }
            private set { lrFlip = value; }
        }

        private TempoButtonViewModel tempo;
        public TempoButtonViewModel Tempo
        {
            get { return tempo; }
            private set { tempo = value; }
        }

        private BPMViewModel bpm;
        public BPMViewModel BPM
        {
            get { return bpm; }
            private set { bpm = value; }
        }

        private EnumValueAssignerControlViewModel noteValue;
        public EnumValueAssignerControlViewModel NoteValue
        {
            get { return noteValue; }
            private set { noteValue = value; }
        }

        private LedSwitchAssignerControlViewModel tempoLink;
        public LedSwitchAssignerControlViewModel TempoLink
        {
            get { return tempoLink; }
            private set { tempoLink = value; }
        }

        public PingPongDelayViewModel()
            : base()
        {
            // Assigning inside the argument list stores each new control on its property and
            // passes the same instance to AddChildren, so LoadInScope later registers exactly
            // these children.
            AddChildren(
                Mix = new SelectableRealAssignerControlData(),
                DelayTime = new SelectableRealAssignerControlData(),
                DelayTimeOffset = new SelectableRealAssignerControlData(),
                Feedback = new SelectableRealAssignerControlData(),
                Width = new SelectableRealAssignerControlData(),
                LRFlip = new LedSwitchAssignerControlViewModel(),
                Tempo = new TempoButtonViewModel(),
                BPM = new BPMViewModel(),
                NoteValue = new EnumValueAssignerControlViewModel(),
                TempoLink = new LedSwitchAssignerControlViewModel());
        }

        #region ILoadsInAssignerScope Members

        /// <summary>
        /// Relies on the constructor having set all ten properties; the keys are distinct
        /// instances, so the dictionary initializer never meets a duplicate key, which would throw
        /// ArgumentException.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The string values are the scope names; LRFlip, Tempo, TempoLink, BPM and NoteValue
            // use the same strings as the small-screen model.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			{
				{Mix, "Mix"},
				{DelayTime, "DelayTime"},
				{DelayTimeOffset, "DelayTimeOffset"},
				{Feedback, "Feedback"},
				{Width, "Width"},
                {LRFlip, "LRFlip"},
				{Tempo, "Tempo"},
				{BPM, "BPM"},
				{NoteValue, "NoteValue"},
                {TempoLink, "TempoLink"},
			});
        }

        #endregion
    }
}
