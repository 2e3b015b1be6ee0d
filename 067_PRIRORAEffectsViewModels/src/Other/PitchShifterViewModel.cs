/*
 * Builds the view model for a pitch shifter effect. It holds five real-valued assigner controls,
 * two LED switch controls named for raising and lowering the pitch by a semitone, a string value
 * display for the semitone, and optionally five label display view models. The constructor creates
 * these and registers them as children, adding the labels only when the flag is set. LoadInScope
 * later passes each one to an AssignerScope with a string key, under the same condition. Labels
 * cover only the five real-valued controls; the switches and the semitone display never get one.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Other
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    /// <summary>
    /// View model for the pitch shifter effect
    /// </summary>
    public class PitchShifterViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Always reports the PitchShifter rack type, whatever the constructor argument.
        /// </summary>
        public PRIRORA.NetworkTypes.EffectsRackType EffectType { get { return PRIRORA.NetworkTypes.EffectsRackType.PitchShifter; } }

        /// <summary>
        /// With the default false, MixLabel through FeedbackLabel stay null for the object's life.
        /// </summary>
        public PitchShifterViewModel(bool makeLabelViewModels = false)
        {
            MakeLabelViewModel = makeLabelViewModels;

            // Three different control types share one array typed by the ViewModel alias above, so
            // each of them must derive from the UIFramework ViewModel. Each property is assigned
            // inside the initializer before AddChildren is called.
            AddChildren(new ViewModel[]
            {
                Mix = new SelectableRealAssignerControlData(),
                Pitch = new SelectableRealAssignerControlData(),
                PitchFine = new SelectableRealAssignerControlData(),
                Delay = new SelectableRealAssignerControlData(),
                Feedback = new SelectableRealAssignerControlData(),
                PitchIncSemiTone = new LedSwitchAssignerControlViewModel(),
                PitchDecSemiTone = new LedSwitchAssignerControlViewModel(),
                PitchSemitone = new ValueDisplayStringViewModel(),
            });

            if (MakeLabelViewModel)
            {
                // Labels are built only for Mix, Pitch, PitchFine, Delay and Feedback, in that
                // order.
                AddChildren(new ViewModel[]
                {
                    MixLabel = new LabelDisplayViewModel(),
                    PitchLabel = new LabelDisplayViewModel(),
                    PitchFineLabel = new LabelDisplayViewModel(),
                    DelayLabel = new LabelDisplayViewModel(),
                    FeedbackLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public SelectableRealAssignerControlData Mix
        {
            get { return m_Mix; }
            private set
            {
                m_Mix = value;
            }
        }

        public SelectableRealAssignerControlData Pitch
        {
            get { return m_Pitch; }
            private set
            {
                m_Pitch = value;
            }
        }

        public SelectableRealAssignerControlData PitchFine
        {
            get { return m_PitchFine; }
            private set
            {
                m_PitchFine = value;
            }
        }

        public SelectableRealAssignerControlData Delay
        {
            get { return m_Delay; }
            private set
            {
                m_Delay = value;
            }
        }

        public SelectableRealAssignerControlData Feedback
        {
            get { return m_Feedback; }
            private set
            {
                m_Feedback = value;
            }
        }

        /// <summary>
        /// One of a pair with PitchDecSemiTone. Both are created and registered in the first batch,
        /// whatever the label flag.
        /// </summary>
        public LedSwitchAssignerControlViewModel PitchIncSemiTone
        {
            get { return m_PitchIncSemiTone; }
            private set
            {
                m_PitchIncSemiTone = value;
            }
        }

        public LedSwitchAssignerControlViewModel PitchDecSemiTone
        {
            get { return m_PitchDecSemiTone; }
            private set
            {
                m_PitchDecSemiTone = value;
            }
        }

        /// <summary>
        /// Registered under the key "PitchSemiTone" with a capital T, which differs in case from
        /// this property name.
        /// </summary>
        public ValueDisplayStringViewModel PitchSemitone
        {
            get { return m_PitchSemitone; }
            private set
            {
                m_PitchSemitone = value;
            }
        }

        public LabelDisplayViewModel MixLabel
        {
            get { return m_MixLabel; }
            private set
            {
                m_MixLabel = value;
            }
        }

        public LabelDisplayViewModel PitchLabel
        {
            get { return m_PitchLabel; }
            private set
            {
                m_PitchLabel = value;
            }
        }

        public LabelDisplayViewModel PitchFineLabel
        {
            get { return m_PitchFineLabel; }
            private set
            {
                m_PitchFineLabel = value;
            }
        }

        public LabelDisplayViewModel DelayLabel
        {
            get { return m_DelayLabel; }
            private set
            {
                m_DelayLabel = value;
            }
        }

        public LabelDisplayViewModel FeedbackLabel
        {
            get { return m_FeedbackLabel; }
            private set
            {
                m_FeedbackLabel = value;
            }
        }

        /// <summary>
        /// Builds the eight non-label controls first, then the five labels if enabled. Every value
        /// placed in these dictionaries is a key of type IBuildsAssignerControl, so each control
        /// type must implement that interface. Each instance is distinct, so no key is added twice.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix, "Mix" },
                { Pitch, "Pitch" },
                { PitchFine, "PitchFine" },
                { Delay, "Delay" },
                { Feedback, "Feedback" },
                { PitchIncSemiTone, "PitchIncSemiTone" },
                { PitchDecSemiTone, "PitchDecSemiTone" },
                { PitchSemitone, "PitchSemiTone" },
            });

            // Without the flag the label properties are null, and adding them as dictionary keys
            // would throw ArgumentNullException.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel, "MixLabel" },
                    { PitchLabel, "PitchLabel" },
                    { PitchFineLabel, "PitchFineLabel" },
                    { DelayLabel, "DelayLabel" },
                    { FeedbackLabel, "FeedbackLabel" },
                });
            }
        }

        /// <summary>
        /// Backing fields, written only through the private setters inside the constructor.
        /// </summary>
        private SelectableRealAssignerControlData m_Mix;
        private SelectableRealAssignerControlData m_Pitch;
        private SelectableRealAssignerControlData m_PitchFine;
        private SelectableRealAssignerControlData m_Delay;
        private SelectableRealAssignerControlData m_Feedback;
        private LedSwitchAssignerControlViewModel m_PitchIncSemiTone;
        private LedSwitchAssignerControlViewModel m_PitchDecSemiTone;
        private ValueDisplayStringViewModel m_PitchSemitone;
        private LabelDisplayViewModel m_MixLabel;
        private LabelDisplayViewModel m_PitchLabel;
        private LabelDisplayViewModel m_PitchFineLabel;
        private LabelDisplayViewModel m_DelayLabel;
        private LabelDisplayViewModel m_FeedbackLabel;
        /// <summary>
        /// Fixed at construction, so the constructor and LoadInScope agree on whether the five
        /// labels exist.
        /// </summary>
        private readonly bool MakeLabelViewModel;
    }
}
