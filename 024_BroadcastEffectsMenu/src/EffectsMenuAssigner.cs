/*
 * Sets up the app's networked assigner. The base ConnectedAssigner gets the gateway to the effects
 * assigner, dictionary sizes read from the ini file, and three extra clients for the broadcast
 * system and two DCS slots. A latency manager is passed only when the process is on a console or
 * pretending to be one; otherwise the argument is null. Construction also makes a status bar
 * message display the default for assigner controls and attaches a dictionary size manager.
 */
#region


using PRIRORA.AssignerLib;

using PRIRORA.AssignerNetworked;

using PRIRORA.NetworkDatabaseLib;

using PRIRORA.NetworkTypes;

using PRIRORA.NetworkUtils;

using PRIRORA.TalbeVik;

using PRIRORA.TempestUtils;

using PRIRORA.UtilsLib;

#endregion

namespace BroadcastEffectsMenu
{
    // This class is used to initialize this app's connection to the Effects Assigner
    internal class EffectsMenuAssigner : PRIRORA.AssignerNetworked.ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        /// <summary>
        /// Built from this assigner so it can call the two size methods below; it is referenced
        /// only by this field.
        /// </summary>
        private readonly AssignerDictionarySizeManager _rootLog;
        public EffectsMenuAssigner()
            : base(ServerLocation.GatewayToEffectsAssigner,
                ComponentType.EffectsMenu,
                Singleton<HostNetworkInfo>.Instance,
                AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole ? new PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager(PRIRORA.AssignerLib.AssignerLatencyMode.SustainedLowWhenThingsChange
                ) : null,
                true,
                false,
                true,
                new[]
                {
                    // We use these clients to share status bar data.
                    new ClientCreationInfo
                    {
                        // Each entry pairs a server location with the network component type
                        // expected to serve there.
                        ServerLocation = ServerLocation.BroadcastSystem,
                        ServerNetworkComponentType = NetworkComponentType.BroadcastSystemGui
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.DcsSlot0,
                        ServerNetworkComponentType = NetworkComponentType.DcsEdit
                    },
                    new ClientCreationInfo
                    {
                        ServerLocation = ServerLocation.DcsSlot1,
                        ServerNetworkComponentType = NetworkComponentType.DcsPgmLiveShow
                    }
                })
        {
            // Created in the constructor body, so the manager receives this assigner after base
            // construction has finished.
            _rootLog = new AssignerDictionarySizeManager(this);
            PRIRORA.AssignerLib.AssignerControl.SetDefaultDefaultMessageDisplay(new PRIRORA.StatusBarLib.StatusBarMessageDisplay());
        }

        // This method is part of the interface needed by the AssignerDictionarySizeManager.
        public int GetControlDictionarySize()
        {
            // The cast reaches the base's explicit IAssignerInternals implementation, which cannot
            // be called directly on this type; the function size method below works the same way.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        // This method is part of the interface needed by the AssignerDictionarySizeManager.
        public int GetFunctionDictionarySize()
        {
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }
    }
}
