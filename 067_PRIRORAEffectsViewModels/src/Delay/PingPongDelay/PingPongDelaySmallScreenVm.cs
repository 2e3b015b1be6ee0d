/*
 * Builds the view model for a compact ping-pong delay screen: ten child controls are created once
 * in the constructor and registered as children, and LoadInScope later binds them to an assigner
 * scope. Five real-valued controls are loaded one by one with a name and a label key, and then
 * each gets the shared units-styling flag. The other five are registered together by name in a
 * single call. LoadInScope depends on the constructor having filled every control property first.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Delay.PingPongDelay
{
	public class PingPongDelaySmallScreenVm : ContainerViewModel, ILoadsInAssignerScope
	{
        /// <summary>
        /// Captured once at construction and read only in LoadInScope, where it is copied to the
        /// InputTextIncludesUnits setting of all five real-valued displays; nothing in this class
        /// changes it afterwards.
        /// </summary>
        private bool valueAndUnitsTextStyledTogether;

        /// <summary>
        /// When the argument is omitted the flag is true, which LoadInScope passes on as
        /// InputTextIncludesUnits = true for each real-valued display.
        /// </summary>
        public PingPongDelaySmallScreenVm(bool valueAndUnitsTextStyledTogether = true)
            : base()
        {
            this.valueAndUnitsTextStyledTogether = valueAndUnitsTextStyledTogether;

            // Each property is assigned inside the argument list, so the same instance is both
            // stored on the property and handed to AddChildren; the private setters make these the
            // only assignments.
            AddChildren(
                Mix = new DisplayStringAndRealValueViewModel(),
                DelayTime = new DisplayStringAndRealValueViewModel(),
                DelayTimeOffset = new DisplayStringAndRealValueViewModel(),
                Feedback = new DisplayStringAndRealValueViewModel(),
                Width = new DisplayStringAndRealValueViewModel(),
                LrFlip = new LedSwitchAssignerControlViewModel(),
                Tempo = new TempoButtonViewModel(),
                TempoLink = new LedSwitchAssignerControlViewModel(),
                BPM = new BPMViewModel(),
                NoteValue = new EnumValueAssignerControlViewModel());
        }

        /// <summary>
        /// A call with no arguments binds to this overload rather than the optional-parameter one;
        /// it forwards true, so both ways of constructing give the same flag.
        /// </summary>
        public PingPongDelaySmallScreenVm()
            : this(true)
        {
        }

        /// <summary>
        /// Only the constructor sets these control properties, so after construction each holds the
        /// one instance that was also registered as a child.
        /// </summary>
        private DisplayStringAndRealValueViewModel mix;
        public DisplayStringAndRealValueViewModel Mix
        {
            get { return mix; }
            private set { mix = value; }
        }

        private DisplayStringAndRealValueViewModel delayTime;
        public DisplayStringAndRealValueViewModel DelayTime
        {
            get { return delayTime; }
            private set { delayTime = value; }
        }

        private DisplayStringAndRealValueViewModel delayTimeOffset;
        public DisplayStringAndRealValueViewModel DelayTimeOffset
        {
            get { return delayTimeOffset; }
            private set { delayTimeOffset = value; }
        }

        private DisplayStringAndRealValueViewModel feedback;
        public DisplayStringAndRealValueViewModel Feedback
        {
            get { return feedback; }
            private set { feedback = value; }
        }

        private DisplayStringAndRealValueViewModel width;
        public DisplayStringAndRealValueViewModel Width
        {
            get { return width; }
            private set { width = value; }
        }

        private LedSwitchAssignerControlViewModel lrFlip;
        public LedSwitchAssignerControlViewModel LrFlip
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

        private LedSwitchAssignerControlViewModel tempoLink;
        public LedSwitchAssignerControlViewModel TempoLink
        {
            get { return tempoLink; }
            private set { tempoLink = value; }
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

        /// <summary>
        /// Fixed relative image path with backslash separators, the same for every instance and
        /// independent of any control state.
        /// </summary>
        public string PingPongDelayImage
        {
            get { return @"Delay\PingPong\PPDel_57.png"; }
        }

		#region Implementation of ILoadsInAssignerScope

		/// <summary>
		/// Must run after construction; each call repeats the same loads and flag assignments
		/// against the scope it is given.
		/// </summary>
		public void LoadInScope(AssignerScope assignerScope)
		{
			// The five real-valued controls load themselves with a scope name and a label name,
			// the label name being the control name plus Label, for example Mix and MixLabel.
			Mix.LoadInScope(assignerScope, "Mix", "MixLabel");
			DelayTime.LoadInScope(assignerScope, "DelayTime", "DelayTimeLabel");
			DelayTimeOffset.LoadInScope(assignerScope, "DelayTimeOffset", "DelayTimeOffsetLabel");
			Feedback.LoadInScope(assignerScope, "Feedback", "FeedbackLabel");
			Width.LoadInScope(assignerScope, "Width", "WidthLabel");

			// Done after the loads above, with the same value for all five displays.
			Mix.DisplayString.InputTextIncludesUnits = valueAndUnitsTextStyledTogether;
			DelayTime.DisplayString.InputTextIncludesUnits = valueAndUnitsTextStyledTogether;
			DelayTimeOffset.DisplayString.InputTextIncludesUnits = valueAndUnitsTextStyledTogether;
			Feedback.DisplayString.InputTextIncludesUnits = valueAndUnitsTextStyledTogether;
			Width.DisplayString.InputTextIncludesUnits = valueAndUnitsTextStyledTogether;

            // The remaining five controls are registered in one call, keyed by instance with the
            // scope name as value; a repeated key would make the dictionary initializer throw
            // ArgumentException before BuildAssignerControls runs, but each key is a distinct
            // instance from the constructor.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			{
				{LrFlip, "LRFlip"},
				{Tempo, "Tempo"},
				{TempoLink, "TempoLink"},
				{BPM, "BPM"},
				{NoteValue, "NoteValue"},
			});
		}

		#endregion

	}
}
