using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Reverb
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the gated reverb. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class ReverbGatedViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public ReverbGatedViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                Mix = new SelectableRealAssignerControlData(),
                VerbSize = new SelectableRealAssignerControlData(),
                VerbDiffusion = new SelectableRealAssignerControlData(),
                VerbColour = new SelectableRealAssignerControlData(),
                GateTime = new SelectableRealAssignerControlData(),
                GateRelease = new SelectableRealAssignerControlData(),
                Threshold = new SelectableRealAssignerControlData(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    MixLabel = new LabelDisplayViewModel(),
                    VerbSizeLabel = new LabelDisplayViewModel(),
                    VerbDiffusionLabel = new LabelDisplayViewModel(),
                    VerbColourLabel = new LabelDisplayViewModel(),
                    GateTimeLabel = new LabelDisplayViewModel(),
                    GateReleaseLabel = new LabelDisplayViewModel(),
                    ThresholdLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.BuiltInGatedReverb; } }

        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData VerbSize { get; private set; }
        public SelectableRealAssignerControlData VerbDiffusion { get; private set; }
        public SelectableRealAssignerControlData VerbColour { get; private set; }
        public SelectableRealAssignerControlData GateTime { get; private set; }
        public SelectableRealAssignerControlData GateRelease { get; private set; }
        public SelectableRealAssignerControlData Threshold { get; private set; }

        public LabelDisplayViewModel MixLabel { get; private set; }
        public LabelDisplayViewModel VerbSizeLabel { get; private set; }
        public LabelDisplayViewModel VerbDiffusionLabel { get; private set; }
        public LabelDisplayViewModel VerbColourLabel { get; private set; }
        public LabelDisplayViewModel GateTimeLabel { get; private set; }
        public LabelDisplayViewModel GateReleaseLabel { get; private set; }
        public LabelDisplayViewModel ThresholdLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix, "Mix" },
                { VerbSize, "VerbSize" },
                { VerbDiffusion, "VerbDiffusion" },
                { VerbColour, "VerbColour" },
                { GateTime, "GateTime" },
                { GateRelease, "GateRelease" },
                { Threshold, "Threshold" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel, "MixLabel" },
                    { VerbSizeLabel, "VerbSizeLabel" },
                    { VerbDiffusionLabel, "VerbDiffusionLabel" },
                    { VerbColourLabel, "VerbColourLabel" },
                    { GateTimeLabel, "GateTimeLabel" },
                    { GateReleaseLabel, "GateReleaseLabel" },
                    { ThresholdLabel, "ThresholdLabel" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
