using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Modulation
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the envelope flanger, whose sweep follows the input level above its threshold. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class FlangerEnvelopeViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public FlangerEnvelopeViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                Mix = new SelectableRealAssignerControlData(),
                ModDepth = new SelectableRealAssignerControlData(),
                Feedback = new SelectableRealAssignerControlData(),
                Threshold = new SelectableRealAssignerControlData(),
                Sensitivity = new SelectableRealAssignerControlData(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    MixLabel = new LabelDisplayViewModel(),
                    ModDepthLabel = new LabelDisplayViewModel(),
                    FeedbackLabel = new LabelDisplayViewModel(),
                    ThresholdLabel = new LabelDisplayViewModel(),
                    SensitivityLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.EnvelopeFlanger; } }

        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData ModDepth { get; private set; }
        public SelectableRealAssignerControlData Feedback { get; private set; }
        public SelectableRealAssignerControlData Threshold { get; private set; }
        public SelectableRealAssignerControlData Sensitivity { get; private set; }

        public LabelDisplayViewModel MixLabel { get; private set; }
        public LabelDisplayViewModel ModDepthLabel { get; private set; }
        public LabelDisplayViewModel FeedbackLabel { get; private set; }
        public LabelDisplayViewModel ThresholdLabel { get; private set; }
        public LabelDisplayViewModel SensitivityLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix, "Mix" },
                { ModDepth, "ModDepth" },
                { Feedback, "Feedback" },
                { Threshold, "Threshold" },
                { Sensitivity, "Sensitivity" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel, "MixLabel" },
                    { ModDepthLabel, "ModDepthLabel" },
                    { FeedbackLabel, "FeedbackLabel" },
                    { ThresholdLabel, "ThresholdLabel" },
                    { SensitivityLabel, "SensitivityLabel" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
