using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils; // to get local IP Address
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;


namespace BroadcastChannelView
{
    /// <summary>
    /// Implements the Assigner object used bt the generated Destination Objects.
    /// </summary>
    internal class Assigner : ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        /// <summary>
        /// Manages the reporting of the assigner dictionary sizes.
        /// </summary>
        private readonly AssignerDictionarySizeManager assignerDictionarySizeManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="BroadcastChannelView.Assigner" /> class.
        /// </summary>
        public Assigner(ComponentType thisComponentType)
            : base(
                GetThisAppServerLocation(),
                thisComponentType,
                Singleton<HostNetworkInfo>.Instance,
                AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole
                    ? new AssignerLatencyManager(AssignerLatencyMode.Managed)
                    : null,
                true,
                false,
                true,
                new[]
                    {
                        new ClientCreationInfo
                            {
                                // Client order is router main, router backup, then graphics main.
                                // Graphics has only a main server here; the backup graphics
                                // service is not joined.
                                ServerLocation = ServerLocation.RouterMain,
                                ServerNetworkComponentType = NetworkComponentType.RouterControl
                            },
                        new ClientCreationInfo
                            {
                                ServerLocation = ServerLocation.RouterBackup,
                                ServerNetworkComponentType = NetworkComponentType.RouterBackupControl
                            },
                        new ClientCreationInfo
                            {
                                ServerLocation = ServerLocation.GraphicsMain,
                                ServerNetworkComponentType = NetworkComponentType.GraphicsControl
                            }
                    })
        {
            // The size manager is given this instance, so it is created after the base constructor
            // has finished. It reads the sizes through the two methods below.
            this.assignerDictionarySizeManager = new AssignerDictionarySizeManager(this);
        }

        /// <summary>
        /// Determines the server location of this app instance from its startup options, and sets the default message display.
        /// </summary>
        /// <returns>
        /// The server location for this app, as specified by the app's startup options.
        /// </returns>
        /// <remarks>Any app instance number other than 2 is treated as instance 1.</remarks>
        private static ServerLocation GetThisAppServerLocation()
        {
            string appInstanceNum = SystemStartSequencerClientUtils.GetAppInstanceNumAsString();

            // This runs inside the base constructor argument list, so the default status bar
            // display is set before the base assigner is built.
            AssignerControl.SetDefaultDefaultMessageDisplay(new StatusBarMessageDisplay());

            // The instance number is compared as a string. "1", "2" and any other value, including
            // null or empty, are all handled, and only "2" selects instance 2.
            switch (appInstanceNum)
            {
                case "1":
                    return ServerLocation.ThisAppInstance1;
                case "2":
                    return ServerLocation.ThisAppInstance2;
                default:
                    return ServerLocation.ThisAppInstance1;
            }
        }

        /// <summary>
        /// Gets the control dictionary size.
        /// </summary>
        /// <returns>
        /// An int.
        /// </returns>
        public int GetControlDictionarySize()
        {
            // The explicit interface cast reaches the base class implementation instead of calling
            // this public method again, which would recurse.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        /// <summary>
        /// Gets the function dictionary size.
        /// </summary>
        /// <returns>
        /// An int.
        /// </returns>
        public int GetFunctionDictionarySize()
        {
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }
    }
}
