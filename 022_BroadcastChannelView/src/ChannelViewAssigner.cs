/*
 * Builds the channel view's networked assigner on top of ConnectedAssigner. The base constructor's
 * arguments decide where it listens, from the app instance number, and whether a latency manager
 * is attached. They also set single-threaded input and output, no TCP endpoint, and three outgoing
 * client connections. The dictionary size getters forward to the object's IAssignerInternals view
 * so the size manager can query them.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace BroadcastChannelView {
  class ChannelViewAssigner : ConnectedAssigner, IReportsAssignerDictionarySizes {
        private readonly AssignerDictionarySizeManager dictionarySizeManager;

        /// <summary>
        /// The latency manager exists only when the process is on a console or pretends to be;
        /// otherwise null is passed. The clients are a screen assigner with no server location, a
        /// graphics assigner at TWR2 and a broadcast assigner at TUB2.
        /// </summary>
        public ChannelViewAssigner(ComponentType componentType) :
      base(GetServerLocation(), componentType, Singleton<HostNetworkInfo>.Instance, AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(), AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(), 
                (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole) ? new PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager(AssignerLatencyMode.CachedNotPowerAssigners) : null, singleThreadInput: true, createTcpEndpoint: false, singleThreadOutput: true,  clientCreationInfos: new ClientCreationInfo[] { new ClientCreationInfo() { ServerLocation = ServerLocation.NO_SERVER_LOCATION, ServerNetworkComponentType = PRIRORA.NetworkDatabaseLib.NetworkComponentType.SCREEN_ASSIGNER }, new ClientCreationInfo() { ServerLocation = ServerLocation.TWR2, ServerNetworkComponentType = PRIRORA.NetworkDatabaseLib.NetworkComponentType.GRAPHICS_ASSIGNER }, new ClientCreationInfo() { ServerLocation = ServerLocation.TUB2, ServerNetworkComponentType = PRIRORA.NetworkDatabaseLib.NetworkComponentType.BROADCAST_ASSIGNER } }) {
            // Created after the base constructor has run, so the manager receives a fully built
            // assigner.
            this.dictionarySizeManager = new AssignerDictionarySizeManager(this);
        }

        private static ServerLocation GetServerLocation() {
            string instanceNumber = SystemStartSequencerClientUtils.GetAppInstanceNumAsString();
            // A side effect that runs before the base constructor, because this method is
            // evaluated as its argument.
            AssignerControl.SetDefaultDefaultMessageDisplay(new StatusBarMessageDisplay());
            switch (instanceNumber) {
                case "1":
                    return ServerLocation.ThisAppInstance1;
                case "2":
                    return ServerLocation.ThisAppInstance2;
                // Any other value, including null or an empty string, falls back to instance 1.
                default:
                    return ServerLocation.ThisAppInstance1;
            }
        }
                
        #region IReportsAssignerDictionarySizes
        public int GetControlDictionarySize() {
            return (this as IAssignerInternals).GetControlDictionarySize();
        }

        public int GetFunctionDictionarySize() {
            return (this as IAssignerInternals).GetFunctionDictionarySize();
        }
        #endregion
    }
}
