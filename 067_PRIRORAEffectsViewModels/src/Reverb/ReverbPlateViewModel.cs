using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Reverb
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the plate reverb. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class ReverbPlateViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public ReverbPlateViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                Mix = new SelectableRealAssignerControlData(),
                ErVerbMix = new SelectableRealAssignerControlData(),
                VerbSize = new SelectableRealAssignerControlData(),
                VerbDecay = new SelectableRealAssignerControlData(),
                VerbDiffusion = new SelectableRealAssignerControlData(),
                VerbDampLow = new SelectableRealAssignerControlData(),
                VerbDampHigh = new SelectableRealAssignerControlData(),
                VerbColour = new SelectableRealAssignerControlData(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    MixLabel = new LabelDisplayViewModel(),
                    ErVerbMixLabel = new LabelDisplayViewModel(),
                    VerbSizeLabel = new LabelDisplayViewModel(),
                    VerbDecayLabel = new LabelDisplayViewModel(),
                    VerbDiffusionLabel = new LabelDisplayViewModel(),
                    VerbDampLowLabel = new LabelDisplayViewModel(),
                    VerbDampHighLabel = new LabelDisplayViewModel(),
                    VerbColourLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.BuiltInPlateReverb; } }

        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData ErVerbMix { get; private set; }
        public SelectableRealAssignerControlData VerbSize { get; private set; }
        public SelectableRealAssignerControlData VerbDecay { get; private set; }
        public SelectableRealAssignerControlData VerbDiffusion { get; private set; }
        public SelectableRealAssignerControlData VerbDampLow { get; private set; }
        public SelectableRealAssignerControlData VerbDampHigh { get; private set; }
        public SelectableRealAssignerControlData VerbColour { get; private set; }

        public LabelDisplayViewModel MixLabel { get; private set; }
        public LabelDisplayViewModel ErVerbMixLabel { get; private set; }
        public LabelDisplayViewModel VerbSizeLabel { get; private set; }
        public LabelDisplayViewModel VerbDecayLabel { get; private set; }
        public LabelDisplayViewModel VerbDiffusionLabel { get; private set; }
        public LabelDisplayViewModel VerbDampLowLabel { get; private set; }
        public LabelDisplayViewModel VerbDampHighLabel { get; private set; }
        public LabelDisplayViewModel VerbColourLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix, "Mix" },
                { ErVerbMix, "ErVerbMix" },
                { VerbSize, "VerbSize" },
                { VerbDecay, "VerbDecay" },
                { VerbDiffusion, "VerbDiffusion" },
                { VerbDampLow, "VerbDampLow" },
                { VerbDampHigh, "VerbDampHigh" },
                { VerbColour, "VerbColour" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel, "MixLabel" },
                    { ErVerbMixLabel, "ErVerbMixLabel" },
                    { VerbSizeLabel, "VerbSizeLabel" },
                    { VerbDecayLabel, "VerbDecayLabel" },
                    { VerbDiffusionLabel, "VerbDiffusionLabel" },
                    { VerbDampLowLabel, "VerbDampLowLabel" },
                    { VerbDampHighLabel, "VerbDampHighLabel" },
                    { VerbColourLabel, "VerbColourLabel" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
