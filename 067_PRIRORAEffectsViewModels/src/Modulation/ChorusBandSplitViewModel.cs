using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Modulation
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the band-split chorus: a mix, the modulation rate and depth of each of its three bands, and the band mix. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class ChorusBandSplitViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public ChorusBandSplitViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                Mix = new SelectableRealAssignerControlData(),
                ModRateLow = new SelectableRealAssignerControlData(),
                ModDepthLow = new SelectableRealAssignerControlData(),
                ModRateMid = new SelectableRealAssignerControlData(),
                ModDepthMid = new SelectableRealAssignerControlData(),
                ModRateHigh = new SelectableRealAssignerControlData(),
                ModDepthHigh = new SelectableRealAssignerControlData(),
                BandMix = new SelectableRealAssignerControlData(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    MixLabel = new LabelDisplayViewModel(),
                    ModRateLowLabel = new LabelDisplayViewModel(),
                    ModDepthLowLabel = new LabelDisplayViewModel(),
                    ModRateMidLabel = new LabelDisplayViewModel(),
                    ModDepthMidLabel = new LabelDisplayViewModel(),
                    ModRateHighLabel = new LabelDisplayViewModel(),
                    ModDepthHighLabel = new LabelDisplayViewModel(),
                    BandMixLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.BandSplitChorus; } }

        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData ModRateLow { get; private set; }
        public SelectableRealAssignerControlData ModDepthLow { get; private set; }
        public SelectableRealAssignerControlData ModRateMid { get; private set; }
        public SelectableRealAssignerControlData ModDepthMid { get; private set; }
        public SelectableRealAssignerControlData ModRateHigh { get; private set; }
        public SelectableRealAssignerControlData ModDepthHigh { get; private set; }
        public SelectableRealAssignerControlData BandMix { get; private set; }

        public LabelDisplayViewModel MixLabel { get; private set; }
        public LabelDisplayViewModel ModRateLowLabel { get; private set; }
        public LabelDisplayViewModel ModDepthLowLabel { get; private set; }
        public LabelDisplayViewModel ModRateMidLabel { get; private set; }
        public LabelDisplayViewModel ModDepthMidLabel { get; private set; }
        public LabelDisplayViewModel ModRateHighLabel { get; private set; }
        public LabelDisplayViewModel ModDepthHighLabel { get; private set; }
        public LabelDisplayViewModel BandMixLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix, "Mix" },
                { ModRateLow, "ModRateLow" },
                { ModDepthLow, "ModDepthLow" },
                { ModRateMid, "ModRateMid" },
                { ModDepthMid, "ModDepthMid" },
                { ModRateHigh, "ModRateHigh" },
                { ModDepthHigh, "ModDepthHigh" },
                { BandMix, "BandMix" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel, "MixLabel" },
                    { ModRateLowLabel, "ModRateLowLabel" },
                    { ModDepthLowLabel, "ModDepthLowLabel" },
                    { ModRateMidLabel, "ModRateMidLabel" },
                    { ModDepthMidLabel, "ModDepthMidLabel" },
                    { ModRateHighLabel, "ModRateHighLabel" },
                    { ModDepthHighLabel, "ModDepthHighLabel" },
                    { BandMixLabel, "BandMixLabel" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
