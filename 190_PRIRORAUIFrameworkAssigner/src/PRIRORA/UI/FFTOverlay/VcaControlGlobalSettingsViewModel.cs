/*
 * Holds a single LED switch child for the master bus send-input lock. In LoadInScope it binds that
 * child to the assigner control named "MasterBusSendInputLocked" within the given scope.
 */
namespace PRIRORA.UI.FFTOverlay
{
    using System.Collections.Generic;

    using PRIRORA.UIFramework.Assigner;

    public class VcaControlGlobalSettingsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel masterBusSendInputLocked;

        public VcaControlGlobalSettingsViewModel()
        {
            // The field is assigned inside the call, so the same instance is both stored and
            // registered as a child.
            this.AddChildren(
                this.masterBusSendInputLocked = new LedSwitchAssignerControlViewModel());
        }

        public LedSwitchAssignerControlViewModel MasterBusSendInputLocked => this.masterBusSendInputLocked;

        public void LoadInScope(AssignerScope scope)
        {
            new Dictionary<IBuildsAssignerControl, string>
                {
                    { this.MasterBusSendInputLocked,  "MasterBusSendInputLocked" }
            }.BuildAssignerControls(scope);
        }
    }
}
