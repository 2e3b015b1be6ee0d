/*
 * Groups a value display for the rollback threshold and an LED switch for storing pending data
 * under one container. Loading it in an assigner scope binds both children to named assigner
 * controls.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    public class DynamicAutomationSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly ValueDisplayStringViewModel _rollbackThreshold;
        private readonly LedSwitchAssignerControlViewModel _storePendingData;

        public DynamicAutomationSetupViewModel()
        {
            // Each child is created, kept in its readonly field and registered with the container
            // in one expression. The fields and the child list therefore hold the same two
            // instances.
            AddChildren(_rollbackThreshold = new ValueDisplayStringViewModel(), _storePendingData = new LedSwitchAssignerControlViewModel());
        }

        public ValueDisplayStringViewModel RollbackThreshold
        {
            get { return _rollbackThreshold; }
        }

        public LedSwitchAssignerControlViewModel StorePendingData
        {
            get { return _storePendingData; }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each string is the name the scope builds that control under. Here each name matches
            // its property name.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> 
                {
                    {RollbackThreshold, "RollbackThreshold"},
                    {StorePendingData, "StorePendingData"}
                });
        }
    }
}
