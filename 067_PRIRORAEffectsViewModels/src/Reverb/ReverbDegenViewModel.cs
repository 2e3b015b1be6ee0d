using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Reverb
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the degenerating reverb. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class ReverbDegenViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public ReverbDegenViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                Mix = new SelectableRealAssignerControlData(),
                PreDelay = new SelectableRealAssignerControlData(),
                Size = new SelectableRealAssignerControlData(),
                Damping = new SelectableRealAssignerControlData(),
                Texture = new SelectableRealAssignerControlData(),
                Amount = new SelectableRealAssignerControlData(),
                HpfFreq = new SelectableRealAssignerControlData(),
                LpfFreq = new SelectableRealAssignerControlData(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    MixLabel = new LabelDisplayViewModel(),
                    PreDelayLabel = new LabelDisplayViewModel(),
                    SizeLabel = new LabelDisplayViewModel(),
                    DampingLabel = new LabelDisplayViewModel(),
                    TextureLabel = new LabelDisplayViewModel(),
                    AmountLabel = new LabelDisplayViewModel(),
                    HpfFreqLabel = new LabelDisplayViewModel(),
                    LpfFreqLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.DegenVerb; } }

        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData PreDelay { get; private set; }
        public SelectableRealAssignerControlData Size { get; private set; }
        public SelectableRealAssignerControlData Damping { get; private set; }
        public SelectableRealAssignerControlData Texture { get; private set; }
        public SelectableRealAssignerControlData Amount { get; private set; }
        public SelectableRealAssignerControlData HpfFreq { get; private set; }
        public SelectableRealAssignerControlData LpfFreq { get; private set; }

        public LabelDisplayViewModel MixLabel { get; private set; }
        public LabelDisplayViewModel PreDelayLabel { get; private set; }
        public LabelDisplayViewModel SizeLabel { get; private set; }
        public LabelDisplayViewModel DampingLabel { get; private set; }
        public LabelDisplayViewModel TextureLabel { get; private set; }
        public LabelDisplayViewModel AmountLabel { get; private set; }
        public LabelDisplayViewModel HpfFreqLabel { get; private set; }
        public LabelDisplayViewModel LpfFreqLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Mix, "Mix" },
                { PreDelay, "PreDelay" },
                { Size, "Size" },
                { Damping, "Damping" },
                { Texture, "Texture" },
                { Amount, "Amount" },
                { HpfFreq, "HpfFreq" },
                { LpfFreq, "LpfFreq" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel, "MixLabel" },
                    { PreDelayLabel, "PreDelayLabel" },
                    { SizeLabel, "SizeLabel" },
                    { DampingLabel, "DampingLabel" },
                    { TextureLabel, "TextureLabel" },
                    { AmountLabel, "AmountLabel" },
                    { HpfFreqLabel, "HpfFreqLabel" },
                    { LpfFreqLabel, "LpfFreqLabel" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
