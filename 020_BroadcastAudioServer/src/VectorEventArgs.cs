using PRIRORA.AssignerLib;
using PRIRORA.BulkIO;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBarLib;
using PRIRORA.StatusIconLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.AssignerNetworkedInstrumentation;
using PRIRORA.NetworkUtils;
using PRIRORA.TalbeVik;
using PRIRORA.AssignerLib.Reflection;

namespace BroadcastAudioServer
{
    public class VectorEventArgs: ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        private readonly AssignerDictionarySizeManager dictionarySizeManager;
        private AudioServerConnectivityFunctions masterConnectivity;

        /// <summary>
        /// The latency manager is only created when running on a console or pretending to be one;
        /// otherwise null is passed.
        /// </summary>
        public VectorEventArgs(ComponentType componentType)
            : base(ServerLocation.NotSet, componentType,
                   Singleton<HostNetworkInfo>.Instance,
                   AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                   AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                   (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole) ? new AssignerLatencyManager(AssignerLatencyMode.HundredMs) : null,
                   true, true, true, null)
        {
            // Built after the base constructor so it can take this fully constructed assigner.
            dictionarySizeManager = new AssignerDictionarySizeManager(this);

            AssignerControl.SetDefaultDefaultMessageDisplay(
                new StatusBarMessageDisplay());

            // Status events from the assigner are forwarded unchanged to the status bar.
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
        /// Stays null until set from outside; nothing here assigns it.
        /// </summary>
        public AudioServerConnectivityFunctions MasterConnectivity
        {
            get { return masterConnectivity; }
            set { masterConnectivity = value; }
        }

        private static void OnAssignerStatusEvent(object sender, MsgEventArgs e)
        {
            StatusBar.SendMessage(e);
        }

        /// <summary>
        /// Exposes the explicit internal implementation so the size report interface can reach it.
        /// </summary>
        public int GetControlDictionarySize()
        {
            return ((IAssignerInternals) this).GetControlDictionarySize();
        }

        public int GetFunctionDictionarySize()
        {
            return ((IAssignerInternals) this).GetFunctionDictionarySize();
        }
    }
}
