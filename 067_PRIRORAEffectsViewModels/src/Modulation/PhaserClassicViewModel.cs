/*
 * Exposes the six parameters of the classic phaser as selectable real-valued assigner controls,
 * with six optional matching label displays, and binds them by name when loaded into an assigner
 * scope. The constructor creates every control and registers it as a child. The hasLabels flag is
 * fixed there and decides both whether the labels exist and whether LoadInScope binds them, so the
 * two cannot disagree.
 */
#region Imports

using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.Effects.ViewModels.Modulation
{
    public class PhaserClassicViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private SelectableRealAssignerControlData mix;
        private SelectableRealAssignerControlData poles;
        private SelectableRealAssignerControlData freq;
        private SelectableRealAssignerControlData feedback;
        private SelectableRealAssignerControlData modRate;
        private SelectableRealAssignerControlData modDepth;
        private LabelDisplayViewModel mixLabel;
        private LabelDisplayViewModel polesLabel;
        private LabelDisplayViewModel freqLabel;
        private LabelDisplayViewModel feedbackLabel;
        private LabelDisplayViewModel modRateLabel;
        private LabelDisplayViewModel modDepthLabel;
        /// <summary>
        /// Fixed at construction; when it is false the six label properties stay null for the life
        /// of the object.
        /// </summary>
        private readonly bool hasLabels;

        public PhaserClassicViewModel(bool makeLabelViewModels = false)
        {
            // Stored before the label block below and read again by LoadInScope, so one value
            // decides both whether labels are created and whether they are bound.
            hasLabels = makeLabelViewModels;
            AddChildren(
                Mix          = new SelectableRealAssignerControlData(),
                Poles        = new SelectableRealAssignerControlData(),
                Freq         = new SelectableRealAssignerControlData(),
                Feedback     = new SelectableRealAssignerControlData(),
                ModRate      = new SelectableRealAssignerControlData(),
                ModDepth     = new SelectableRealAssignerControlData());
            // Callers that pass false get a view model whose label properties are all null and
            // whose children are only the six controls.
            if(hasLabels)
                AddChildren(
                    MixLabel          = new LabelDisplayViewModel(),
                    PolesLabel        = new LabelDisplayViewModel(),
                    FreqLabel         = new LabelDisplayViewModel(),
                    FeedbackLabel     = new LabelDisplayViewModel(),
                    ModRateLabel      = new LabelDisplayViewModel(),
                    ModDepthLabel     = new LabelDisplayViewModel());
        }

        /// <summary>
        /// This class always reports the PhaserClassic rack type, unlike the chorus view model,
        /// which receives its type as a constructor argument.
        /// </summary>
        public NetworkTypes.EffectsRackType EffectType => NetworkTypes.EffectsRackType.PhaserClassic;

        public SelectableRealAssignerControlData Mix
        {
            get => mix;
            private set => mix = value;
        }

        public SelectableRealAssignerControlData Poles
        {
            get => poles;
            private set => poles = value;
        }

        public SelectableRealAssignerControlData Freq
        {
            get => freq;
            private set => freq = value;
        }

        public SelectableRealAssignerControlData Feedback
        {
            get => feedback;
            private set => feedback = value;
        }

        public SelectableRealAssignerControlData ModRate
        {
            get => modRate;
            private set => modRate = value;
        }

        public SelectableRealAssignerControlData ModDepth
        {
            get => modDepth;
            private set => modDepth = value;
        }

        public LabelDisplayViewModel MixLabel
        {
            get => mixLabel;
            private set => mixLabel = value;
        }

        public LabelDisplayViewModel PolesLabel
        {
            get => polesLabel;
            private set => polesLabel = value;
        }

        public LabelDisplayViewModel FreqLabel
        {
            get => freqLabel;
            private set => freqLabel = value;
        }

        public LabelDisplayViewModel FeedbackLabel
        {
            get => feedbackLabel;
            private set => feedbackLabel = value;
        }

        public LabelDisplayViewModel ModRateLabel
        {
            get => modRateLabel;
            private set => modRateLabel = value;
        }

        public LabelDisplayViewModel ModDepthLabel
        {
            get => modDepthLabel;
            private set => modDepthLabel = value;
        }

        /// <summary>
        /// Binds each control under its property name; the keys are the same instances registered
        /// as children in the constructor, so the scope receives exactly the objects the view
        /// exposes.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix,      "Mix" },
                { Poles,    "Poles" },
                { Freq,     "Freq" },
                { Feedback, "Feedback" },
                { ModRate,  "ModRate" },
                { ModDepth, "ModDepth" }
            });
            // Skipped without labels because the label properties are null then, and a Dictionary
            // rejects a null key with an ArgumentNullException; each label is bound under its
            // control's name with a Display suffix.
            if(hasLabels)
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel,      "MixDisplay" },
                    { PolesLabel,    "PolesDisplay" },
                    { FreqLabel,     "FreqDisplay" },
                    { FeedbackLabel, "FeedbackDisplay" },
                    { ModRateLabel,  "ModRateDisplay" },
                    { ModDepthLabel, "ModDepthDisplay" }
                });
        }
    }
}
