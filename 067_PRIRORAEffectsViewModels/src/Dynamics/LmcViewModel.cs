using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Dynamics
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the listen mic compressor: key and side chain solo switches, mix, compression and make-up gain, and the EQ switch. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class LmcViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public LmcViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                UseExternalKeyButton = new LedSwitchAssignerControlViewModel(),
                SideChainSoloButton = new LedSwitchAssignerControlViewModel(),
                Mix = new SelectableRealAssignerControlData(),
                Comp = new SelectableRealAssignerControlData(),
                MakeUp = new SelectableRealAssignerControlData(),
                EQButton = new LedSwitchAssignerControlViewModel(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    MixLabel = new LabelDisplayViewModel(),
                    CompLabel = new LabelDisplayViewModel(),
                    MakeUpLabel = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.ListenMicComp; } }

        public LedSwitchAssignerControlViewModel UseExternalKeyButton { get; private set; }
        public LedSwitchAssignerControlViewModel SideChainSoloButton { get; private set; }
        public SelectableRealAssignerControlData Mix { get; private set; }
        public SelectableRealAssignerControlData Comp { get; private set; }
        public SelectableRealAssignerControlData MakeUp { get; private set; }
        public LedSwitchAssignerControlViewModel EQButton { get; private set; }

        public LabelDisplayViewModel MixLabel { get; private set; }
        public LabelDisplayViewModel CompLabel { get; private set; }
        public LabelDisplayViewModel MakeUpLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { UseExternalKeyButton, "UseExternalKeyButton" },
                { SideChainSoloButton, "SideChainSoloButton" },
                { Mix, "Mix" },
                { Comp, "Comp" },
                { MakeUp, "MakeUp" },
                { EQButton, "EQButton" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MixLabel, "MixLabel" },
                    { CompLabel, "CompLabel" },
                    { MakeUpLabel, "MakeUpLabel" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
