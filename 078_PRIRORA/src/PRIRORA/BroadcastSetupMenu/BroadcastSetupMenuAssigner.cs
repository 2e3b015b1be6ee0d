/*
 * Builds the setup menu's networked assigner. The constructor hands the base class this
 * component's server location and type, host network info, control and function dictionary sizes
 * from AssignerDictionarySizeManager, an optional latency manager and a fixed list of servers to
 * connect to as a client. It then attaches a dictionary size manager and a status-bar message
 * display. The two public getters expose the dictionary sizes for IReportsAssignerDictionarySizes
 * by going through IAssignerInternals.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.BroadcastSetupMenu
{
    internal class BroadcastSetupMenuAssigner : PRIRORA.AssignerNetworked.ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        private readonly AssignerDictionarySizeManager m_dictionarySizeManager;
        /// <summary>
        /// Static and shared by every instance; each entry pairs the server location to reach with
        /// the network component type expected there, four servers in all.
        /// </summary>
        private static readonly ClientCreationInfo[] s_connectedClients = 
            new ClientCreationInfo[]
            {
                new ClientCreationInfo { ServerLocation = ServerLocation.NetworkSelector, ServerNetworkComponentType = NetworkComponentType.IoNodeServer },
                new ClientCreationInfo { ServerLocation = ServerLocation.AbsOct, ServerNetworkComponentType = NetworkComponentType.IoSetupConfigurator },
                new ClientCreationInfo { ServerLocation = ServerLocation.AgComSw2, ServerNetworkComponentType = NetworkComponentType.GraphicsAssignerServer },
                new ClientCreationInfo { ServerLocation = ServerLocation.Routing, ServerNetworkComponentType = NetworkComponentType.SummitRippleAssignerServer },
            };

        /// <summary>
        /// A latency manager is created only when running on a console or pretending to; otherwise
        /// the base class receives null.
        /// </summary>
        public BroadcastSetupMenuAssigner()
            : base(
                ServerLocation.SetupMenu,
                ComponentType.Setup,
                Singleton<HostNetworkInfo>.Instance,
                AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                TempestUtils.ProcessUtil.IsOnAConsole || TempestUtils.ProcessUtil.PretendOnAConsole ? new AssignerLatencyManagerLib.AssignerLatencyManager() : null,
                true,
                false,
                true,
                s_connectedClients)
        {
            // Passes this, so it can only run after the base constructor has finished.
            m_dictionarySizeManager = new AssignerDictionarySizeManager(this);
            // A static call, so the status-bar display becomes the default for AssignerControl in
            // general, not just for this assigner.
            AssignerControl.SetDefaultDefaultMessageDisplay(new StatusBarMessageDisplay());
        }

        public int GetControlDictionarySize()
        {
            // The cast routes the call to the IAssignerInternals member; calling
            // GetControlDictionarySize unqualified would resolve to this method and recurse.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        public int GetFunctionDictionarySize()
        {
            // Cast for the same reason as the control size getter, to avoid calling this method
            // again.
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }
    }
}
