/*
 * Wraps one LED switch for offline I/O indication. The constructor registers it as a child, and
 * LoadInScope binds it under the name "OfflineIoIndicationCtrl" through the scope's
 * control-to-name map.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class OfflineIoIndicationViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public OfflineIoIndicationViewModel()
        {
            AddChildren(OfflineIoIndication = new LedSwitchAssignerControlViewModel());
        }

        public LedSwitchAssignerControlViewModel OfflineIoIndication { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {OfflineIoIndication, "OfflineIoIndicationCtrl"}
                });
        }
    }
}
