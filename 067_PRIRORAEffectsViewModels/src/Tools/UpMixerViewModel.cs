/*
 * Exposes five real-valued parameters plus an LED switch, and binds the parameters to named
 * assigner controls when it is loaded into a scope. Children are loaded first, and then the five
 * parameters are bound under names that match their property names.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    public class UpMixerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public UpMixerViewModel()
        {
            AddChildren(
                Bias = new SelectableRealAssignerControlData(),
                Divergence = new SelectableRealAssignerControlData(),
                CentreLevel = new SelectableRealAssignerControlData(),
                SurroundLevel = new SelectableRealAssignerControlData(),
                LfeLevel = new SelectableRealAssignerControlData(),
                DummyAlwaysTrueSwitch = new LedSwitchAssignerControlViewModel());
            
            // The switch is turned on at construction, and nothing else in this class changes its
            // state.
            DummyAlwaysTrueSwitch.BoolLedState = true;
        }

        public EffectsRackType EffectType => EffectsRackType.UpMixer;

        public SelectableRealAssignerControlData Bias { get; private set; }

        public SelectableRealAssignerControlData Divergence { get; private set; }

        public SelectableRealAssignerControlData CentreLevel { get; private set; }
        
        public SelectableRealAssignerControlData SurroundLevel { get; private set; }
        
        public SelectableRealAssignerControlData LfeLevel { get; private set; }
        
        public LedSwitchAssignerControlViewModel DummyAlwaysTrueSwitch { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The children registered in the constructor are loaded into the scope before the
            // named controls are built.
            LoadAllScopedChildren(assignerScope);

            // DummyAlwaysTrueSwitch is not in this map, so it receives no name here; only the five
            // real parameters are bound by BuildAssignerControls.
            this.BuildAssignerControls(assignerScope, new Dictionary<IBuildsAssignerControl, string>
            {
                {Bias, "Bias"},
                {Divergence, "Divergence"},
                {CentreLevel, "CentreLevel"},
                {SurroundLevel, "SurroundLevel"},
                {LfeLevel, "LfeLevel"}
            });
        }
    }
}
