/*
 * Container for the full all-pass effect: frequency and Q as SelectableRealAssignerControlData,
 * order and phase switches, and a nested graph control. LoadInScope binds the four by name and
 * hands the graph control to ExtendAndLoad under "AllPass.", the same key used by
 * AllPassSmallScreenViewModel.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Other
{
    public class AllPassViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public AllPassViewModel()
        {
            AddChildren(
                Frequency = new SelectableRealAssignerControlData(),
                QFactor = new SelectableRealAssignerControlData(),
                Order = new LedSwitchAssignerControlViewModel(),
                Phase = new LedSwitchAssignerControlViewModel(),
                AllPassGraphControl = new AllPassGraphControlViewModel());
        }

        public EffectsRackType EffectType
        {
            // Constant for every instance; identifies this container as the AllPass rack type.
            get { return EffectsRackType.AllPass; }
        }

        public SelectableRealAssignerControlData Frequency { get; private set; }
        public SelectableRealAssignerControlData QFactor { get; private set; }
        public LedSwitchAssignerControlViewModel Order { get; private set; }
        public LedSwitchAssignerControlViewModel Phase { get; private set; }

        public AllPassGraphControlViewModel AllPassGraphControl { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Phase binds as "AllPassPhase" here but as "AllPassPhi" in the small-screen view
            // model, so the two views use different scope names for their phase switch.
            assignerScope.BuildAssignerControls
                (
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {Frequency, "AllpassFrequency"},
                    {QFactor, "AllpassQ"},
                    {Order, "AllPassOrder"},
                    {Phase, "AllPassPhase"}
                }
                );

            assignerScope.ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope>
            {
                {"AllPass.", AllPassGraphControl}
            });
        }
    }
}
