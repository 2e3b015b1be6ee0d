/*
 * Builds the server's assigner. The constructor hands the base class the dictionary sizes read
 * from the ini file, and a latency manager only when the process is on a console or pretends to
 * be. It then creates a size manager for itself, installs a status-bar default message display and
 * forwards assigner status events to the status bar. The connectivity functions come later from
 * InsertAddin and stay null until then. The dictionary-size queries forward to the
 * IAssignerInternals interface.
 */
using PRIRORA.AssignerLib;
using PRIRORA.BulkIO;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBarLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.NetworkUtils;
using PRIRORA.TalbeVik;

namespace BroadcastAudioServer
{
    // 010 also declares a namespace AssignerLatencyManager; ProcessUtil is also TalbeVik's.
    using AssignerLatencyManager = PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager;
    using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
    public class AudioServerAssigner: ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        private readonly AssignerDictionarySizeManager dictionarySizeManager;
        private AudioServerConnectivityFunctions masterConnectivity;

        /// <summary>
        /// When neither console flag is set, the base receives null in place of a latency manager.
        /// </summary>
        public AudioServerAssigner(ComponentType componentType)
            : base(ServerLocation.NotSet, componentType,
                   Singleton<HostNetworkInfo>.Instance,
                   AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                   AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                   (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole) ? new AssignerLatencyManager(AssignerLatencyMode.Normal) : null,
                   true, true, true, null)
        {
            // Created in the constructor body because a field initializer cannot refer to this.
            dictionarySizeManager = new AssignerDictionarySizeManager(this);

            AssignerControl.SetDefaultDefaultMessageDisplay(
                new StatusBarMessageDisplay());

            AssignerStatusEvent +=
                (OnAssignerStatusEvent);

            AssignTargetFont();
            RefreshModalValues();
        }

        private void AssignTargetFont()
        {
        }

        private void RefreshModalValues()
        {
        }

        /// <summary>
        /// Null until <see cref="InsertAddin"/> has made it.
        /// </summary>
        public AudioServerConnectivityFunctions MasterConnectivity
        {
            get { return masterConnectivity; }
            set { masterConnectivity = value; }
        }

        /// <summary>
        /// The connectivity step of the start: makes the server's connectivity functions, whose name service the start
        /// opens later (<see cref="MasterConnectivity"/>).
        /// </summary>
        public void InsertAddin()
        {
            // Each call replaces any instance made by an earlier call.
            MasterConnectivity = new AudioServerConnectivityFunctions();
        }

        private static void OnAssignerStatusEvent(object sender, MsgEventArgs e)
        {
            StatusBar.SendMessage(e);
        }

        public int GetControlDictionarySize()
        {
            // Calls through the IAssignerInternals interface rather than this class's public
            // method of the same name.
            return ((IAssignerInternals) this).GetControlDictionarySize();
        }

        public int GetFunctionDictionarySize()
        {
            return ((IAssignerInternals) this).GetFunctionDictionarySize();
        }
    }
}
