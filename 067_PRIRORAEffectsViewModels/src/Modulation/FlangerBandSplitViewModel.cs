using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Modulation
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the band-split flanger. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class FlangerBandSplitViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public FlangerBandSplitViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                Mix = new SelectableRealAssignerControlData(),
                ModRate = new SelectableRealAssignerControlData(),
                ModDepth = new SelectableRealAssignerControlData(),
                Feedback = new SelectableRealAssignerControlData(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    MixLabel = new LabelDisplayViewModel(),
                    ModRateLabel = new LabelDisplayViewModel(),
                    ModDepthLabel = new LabelDisplayViewModel(),
                    FeedbackLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.BandSplitFlanger; } }

        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData ModRate { get; private set; }
        public SelectableRealAssignerControlData ModDepth { get; private set; }
        public SelectableRealAssignerControlData Feedback { get; private set; }

        public LabelDisplayViewModel MixLabel { get; private set; }
        public LabelDisplayViewModel ModRateLabel { get; private set; }
        public LabelDisplayViewModel ModDepthLabel { get; private set; }
        public LabelDisplayViewModel FeedbackLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix, "Mix" },
                { ModRate, "ModRate" },
                { ModDepth, "ModDepth" },
                { Feedback, "Feedback" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel, "MixLabel" },
                    { ModRateLabel, "ModRateLabel" },
                    { ModDepthLabel, "ModDepthLabel" },
                    { FeedbackLabel, "FeedbackLabel" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
