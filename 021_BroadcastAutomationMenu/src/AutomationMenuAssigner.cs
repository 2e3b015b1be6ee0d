/*
 * Defines the application's networked assigner. The base ConfigureAssigner call sets this
 * component's identity, dictionary sizes read from an ini file, threading options and three client
 * connections to other components. After base construction, the assigner passes itself to a
 * dictionary size manager and installs the status bar as the default message display. It also
 * exposes both dictionary sizes for IReportsAssignerDictionarySizes.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.StatusBarLib;
using PRIRORA.TalbeVik;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace BroadcastAutomationMenu
{
    internal class AutomationMenuAssigner : ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        private readonly AssignerDictionarySizeManager _dictionarySizeManager;

        /// <summary>
        /// A latency manager in Normal mode is created only when the process is on a console or
        /// pretends to be one; otherwise null is passed. Input and output are single-threaded, and
        /// no TCP endpoint is created.
        /// </summary>
        public AutomationMenuAssigner()
            : base(ServerLocation.Network, ComponentType.AutomationMenu, Singleton<HostNetworkInfo>.Instance,
                AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole
                    // ReSharper disable once HeapView.ObjectAllocation.Evident
                    ? new PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager(AssignerLatencyMode.Normal)
                    : null,
                singleThreadInput: true,
                createTcpEndpoint: false,
                singleThreadOutput: true,
                clientCreationInfos:
                new[]
                {
                    new ClientCreationInfo
                    {
                        // Each entry pairs a server location with the component type to connect to
                        // as a client: Centre with RemoteAutomation, TouchscreenI with Status, and
                        // FrontPanelLocation1 with FrontPanelMonitoring.
                        ServerLocation = ServerLocation.Centre,
                        ServerNetworkComponentType = NetworkComponentType.RemoteAutomation
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.TouchscreenI,
                        ServerNetworkComponentType = NetworkComponentType.Status
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.FrontPanelLocation1,
                        ServerNetworkComponentType = NetworkComponentType.FrontPanelMonitoring
                    }
                })
        {
            // Runs after the base constructor has finished. SetDefaultDefaultMessageDisplay is
            // called on AssignerControl rather than on this instance, so the status bar display
            // reaches beyond this assigner.
            _dictionarySizeManager = new AssignerDictionarySizeManager(this);
            AssignerControl.SetDefaultDefaultMessageDisplay(new StatusBarMessageDisplay());
        }
        
        /// <summary>
        /// Gets the control dictionary size.
        /// </summary>
        public int GetControlDictionarySize()
        {
            // Casts this to IAssignerInternals and returns that interface's control dictionary
            // size; the function size getter below does the same.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        /// <summary>
        /// Gets the function dictionary size.
        /// </summary>
        public int GetFunctionDictionarySize()
        {
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }
    }
}
