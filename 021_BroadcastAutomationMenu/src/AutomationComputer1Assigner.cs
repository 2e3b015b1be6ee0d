/*
 * Builds the networked assigner for the automation menu application by passing fixed settings to
 * the ConnectedAssigner base. The settings are this application's location, the panel-framework
 * component type and the host network info. Control and function dictionary sizes come from
 * AssignerDictionarySizeManager. A constant-zero latency manager is passed only when running on a
 * console, real or pretended. Assignments are requested from three providers. After the base
 * constructor runs, a size manager is bound to this instance and a status-bar default message
 * display is installed. The two size getters forward to the IAssignerInternals implementation.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace BroadcastAutomationMenu {
    class AutomationComputer1Assigner : ConnectedAssigner, IReportsAssignerDictionarySizes {
        private readonly AssignerDictionarySizeManager sizeManager;

        /// <summary>
        /// When neither console flag is set, null is passed in place of a latency manager.
        /// </summary>
        public AutomationComputer1Assigner()
            : base(ServerLocation.ThisApplication,
                ComponentType.PanelFramework,
                Singleton<HostNetworkInfo>.Instance,
                AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole
                    ? new PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager(AssignerLatencyMode.ConstantZero)
                    : null,
                generateControlGroupChange: true,
                isTemplateParent: false,
                delayProcessingAssignments: true,
                assignmentProviders: new[] {
                    new ClientCreationInfo {
                        // Three providers are listed: the GPI output server at the router,
                        // AutomationComputer1 at cross-regularity, and AutomationComputer2 at the
                        // panel.
                        ServerLocation = ServerLocation.Router,
                        ServerNetworkComponentType = NetworkComponentType.GpiOutputServer
                    },
                    new ClientCreationInfo {
                        ServerLocation = ServerLocation.CrossRegularity,
                        ServerNetworkComponentType = NetworkComponentType.AutomationComputer1
                    },
                    new ClientCreationInfo {
                        ServerLocation = ServerLocation.Panel,
                        ServerNetworkComponentType = NetworkComponentType.AutomationComputer2
                    }
                }) {
            // Built in the constructor body because it needs this, which is only usable once the
            // base constructor has finished.
            sizeManager = new AssignerDictionarySizeManager(this);
            AssignerControl.SetDefaultDefaultMessageDisplay(new PRIRORA.StatusBarLib.StatusBarMessageDisplay());
        }

        public int GetControlDictionarySize() {
            // The cast is required: without it the call would bind to this public method and
            // recurse endlessly.
            return ((IAssignerInternals) this).GetControlDictionarySize();
        }

        public int GetFunctionDictionarySize() {
            return ((IAssignerInternals) this).GetFunctionDictionarySize();
        }
    }
}
