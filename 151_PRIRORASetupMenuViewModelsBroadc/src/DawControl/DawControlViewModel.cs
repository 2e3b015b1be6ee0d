/*
 * Top-level DAW control page. It owns one ProtocolAndIpMidiPortsSetupViewModel and loads its
 * scoped children under a "Daw." extension of the incoming scope.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DawControl
{
    public class DawControlViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private ProtocolAndIpMidiPortsSetupViewModel dawSetup;

        public DawControlViewModel()
        {
            AddChildren(DawSetup = new ProtocolAndIpMidiPortsSetupViewModel());
        }

        public ProtocolAndIpMidiPortsSetupViewModel DawSetup
        {
            get { return dawSetup; }
            set
            {
                dawSetup = value;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope is disposed when the using block ends, so all children must
            // finish binding inside LoadAllScopedChildren.
            using (AssignerScope scope = assignerScope.Extend("Daw."))
                LoadAllScopedChildren(scope);
        }

    }
}
