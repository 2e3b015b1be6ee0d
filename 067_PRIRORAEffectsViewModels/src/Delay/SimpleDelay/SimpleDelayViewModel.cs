/*
 * Builds a delay view model whose effect type is chosen by the caller, so one class can back more
 * than one rack entry. The constructor creates eleven child controls, registers them as children
 * and records the type. LoadInScope then registers every one of them with an assigner scope in a
 * single name-keyed call. Besides mix, time and feedback it carries low-pass, high-pass and
 * modulation settings, plus BPM, note value, tempo-link and tempo-button controls, and it has no
 * width or flip controls.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Delay.SimpleDelay
{
	public class SimpleDelayViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
        /// <summary>
        /// Set once from the constructor argument; the private setter keeps callers from changing
        /// it afterwards.
        /// </summary>
        private EffectsRackType effectType;
        public EffectsRackType EffectType
        {
            get { return effectType; }
            private set { effectType = value; }
        }

        private BPMViewModel bpm;
        /// <summary>
        /// The property is named Bpm but is registered under the scope name BPM.
        /// </summary>
        public BPMViewModel Bpm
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

        /// <summary>
        /// This tempo button is registered as DelayTimeTempo, not as Tempo as in the ping-pong
        /// models.
        /// </summary>
        private TempoButtonViewModel delayTimeTempo;
        public TempoButtonViewModel DelayTimeTempo
        {
            get { return delayTimeTempo; }
            private set { delayTimeTempo = value; }
        }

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

        private SelectableRealAssignerControlData feedback;
        public SelectableRealAssignerControlData Feedback
        {
            get { return feedback; }
            private set { feedback = value; }
        }

        private SelectableRealAssignerControlData lowPass;
        public SelectableRealAssignerControlData LowPass
        {
            get { return lowPass; }
            private set { lowPass = value; }
        }

        private SelectableRealAssignerControlData highPass;
        public SelectableRealAssignerControlData HighPass
        {
            get { return highPass; }
            private set { highPass = value; }
        }

        private SelectableRealAssignerControlData modRate;
        public SelectableRealAssignerControlData ModRate
        {
            get { return modRate; }
            private set { modRate = value; }
        }

        private SelectableRealAssignerControlData modDepth;
        public SelectableRealAssignerControlData ModDepth
        {
            get { return modDepth; }
            private set { modDepth = value; }
        }

		/// <summary>
		/// There is no parameterless constructor here, unlike the ping-pong models, so every
		/// instance needs an explicit effect type.
		/// </summary>
		public SimpleDelayViewModel(EffectsRackType effectsRackType)
		{
            // Eleven controls are created, each stored on its property and handed to AddChildren
            // in the same expression; no control is added after this point.
            AddChildren(
                Bpm = new BPMViewModel(),
                NoteValue = new EnumValueAssignerControlViewModel(),
                Mix = new SelectableRealAssignerControlData(),
                DelayTime = new SelectableRealAssignerControlData(),
                Feedback = new SelectableRealAssignerControlData(),
                LowPass = new SelectableRealAssignerControlData(),
                HighPass = new SelectableRealAssignerControlData(),
                ModRate = new SelectableRealAssignerControlData(),
                ModDepth = new SelectableRealAssignerControlData(),
                DelayTimeTempo = new TempoButtonViewModel(),
                TempoLink = new LedSwitchAssignerControlViewModel()
                );

            // Assigned after the children are added; the constructor does not read it before this
            // line, so the order does not affect the child list.
            EffectType = effectsRackType;
		}
        #region ILoadsInAssignerScope Members

        /// <summary>
        /// Relies on the constructor having set every property; it passes all eleven controls to
        /// the scope at once.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Keys are the control instances and values their scope names; eleven distinct
            // instances means no duplicate key, which would make the initializer throw
            // ArgumentException.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			{
                {Bpm,"BPM"},
                {NoteValue,"NoteValue"},
                {Mix,"Mix"},
				{DelayTime,"DelayTime"},
				{Feedback,"Feedback"},
                {LowPass,"LowPass"},
                {HighPass,"HighPass"},
                {ModRate,"ModRate"},
                {ModDepth,"ModDepth"},
                {DelayTimeTempo,"DelayTimeTempo"},
                {TempoLink,"TempoLink"},
			});
        }

        #endregion
	}
}
