using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Modulation
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the guitar chorus: mix, modulation, width and a three-band tone, with a bass mode switch. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class ChorusGuitarViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public ChorusGuitarViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                Mix = new SelectableRealAssignerControlData(),
                ModRate = new SelectableRealAssignerControlData(),
                ModDepth = new SelectableRealAssignerControlData(),
                Width = new SelectableRealAssignerControlData(),
                ToneLow = new SelectableRealAssignerControlData(),
                ToneMid = new SelectableRealAssignerControlData(),
                ToneHigh = new SelectableRealAssignerControlData(),
                BassModeButton = new LedSwitchAssignerControlViewModel(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    MixLabel = new LabelDisplayViewModel(),
                    ModRateLabel = new LabelDisplayViewModel(),
                    ModDepthLabel = new LabelDisplayViewModel(),
                    WidthLabel = new LabelDisplayViewModel(),
                    ToneLowLabel = new LabelDisplayViewModel(),
                    ToneMidLabel = new LabelDisplayViewModel(),
                    ToneHighLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.GuitarChorus; } }

        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData ModRate { get; private set; }
        public SelectableRealAssignerControlData ModDepth { get; private set; }
        public SelectableRealAssignerControlData Width { get; private set; }
        public SelectableRealAssignerControlData ToneLow { get; private set; }
        public SelectableRealAssignerControlData ToneMid { get; private set; }
        public SelectableRealAssignerControlData ToneHigh { get; private set; }
        public LedSwitchAssignerControlViewModel BassModeButton { get; private set; }

        public LabelDisplayViewModel MixLabel { get; private set; }
        public LabelDisplayViewModel ModRateLabel { get; private set; }
        public LabelDisplayViewModel ModDepthLabel { get; private set; }
        public LabelDisplayViewModel WidthLabel { get; private set; }
        public LabelDisplayViewModel ToneLowLabel { get; private set; }
        public LabelDisplayViewModel ToneMidLabel { get; private set; }
        public LabelDisplayViewModel ToneHighLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix, "Mix" },
                { ModRate, "ModRate" },
                { ModDepth, "ModDepth" },
                { Width, "Width" },
                { ToneLow, "ToneLow" },
                { ToneMid, "ToneMid" },
                { ToneHigh, "ToneHigh" },
                { BassModeButton, "BassModeButton" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel, "MixLabel" },
                    { ModRateLabel, "ModRateLabel" },
                    { ModDepthLabel, "ModDepthLabel" },
                    { WidthLabel, "WidthLabel" },
                    { ToneLowLabel, "ToneLowLabel" },
                    { ToneMidLabel, "ToneMidLabel" },
                    { ToneHighLabel, "ToneHighLabel" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
