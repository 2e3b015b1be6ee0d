using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.PhaseScope
{
    /// <summary>
    /// A phase scope's panel in the effects container: the scope's meters and settings (BasicPanel) and its graph,
    /// a jellyfish graph for the jellyfish scope, else a Lissajous graph with its X and Y phase inverts and zoom
    /// (065's phase scope control groups).
    /// </summary>
    public class PhaseScopeFrontPanelViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public PhaseScopeFrontPanelViewModel(EffectsRackType effectType)
        {
            EffectType = effectType;
            AddChildren(BasicPanel = new PhaseScopeBasicFrontPanelVm());
            if (effectType == EffectsRackType.JellyfishPhaseScope)
            {
                AddChildren(JellyfishGraph = new JellyfishGraphViewModel());
            }
            else
            {
                AddChildren(
                    LissajousGraph = new LissajousGraphViewModel(),
                    XPhaseInvert = new LedSwitchAssignerControlViewModel(),
                    YPhaseInvert = new LedSwitchAssignerControlViewModel(),
                    Zoom = new SelectableRealAssignerControlData());
            }
        }

        public EffectsRackType EffectType { get; }

        public PhaseScopeBasicFrontPanelVm BasicPanel { get; }

        /// <summary>Null unless the scope is the jellyfish scope.</summary>
        public JellyfishGraphViewModel JellyfishGraph { get; }

        /// <summary>These four are null for the jellyfish scope.</summary>
        public LissajousGraphViewModel LissajousGraph { get; }
        public LedSwitchAssignerControlViewModel XPhaseInvert { get; }
        public LedSwitchAssignerControlViewModel YPhaseInvert { get; }
        public SelectableRealAssignerControlData Zoom { get; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope> { { "BasicPanel.", BasicPanel } });
            if (JellyfishGraph != null)
            {
                assignerScope.ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope> { { "JellyfishGraph.", JellyfishGraph } });
                return;
            }

            assignerScope.ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope> { { "LissajousGraph.", LissajousGraph } });
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { XPhaseInvert, "XPhaseInvert" },
                { YPhaseInvert, "YPhaseInvert" },
                { Zoom, "Zoom" },
            });
        }
    }
}
