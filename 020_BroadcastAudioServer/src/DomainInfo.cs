/*
 * Sets up the local connected assigner for a given component type, sizing its control and function
 * dictionaries from the ini file. A managed latency manager is attached only when running on a
 * console or pretending to be one. The constructor then makes status-bar display the default
 * message display and forwards assigner status messages to the status bar. Dictionary sizes are
 * reported through the interface by delegating to the assigner's internal counts, and a
 * connectivity-functions reference is held for callers to set and read.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBarLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.ModalDialogLib;
using PRIRORA.TalbeVik;

namespace BroadcastAudioServer
{
	public class DomainInfo : ConnectedAssigner, IReportsAssignerDictionarySizes
	{
        #region Private fields
        private readonly AssignerDictionarySizeManager _nodeDictionarySizeUser;
        private AudioServerConnectivityFunctions _MasterConnectivity;
        #endregion

		#region Constructor
		public DomainInfo(ComponentType componentType)
            : base(ServerLocation.Local, componentType, Singleton<PRIRORA.NetworkUtils.HostNetworkInfo>.Instance,
             AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
             AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
             (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole)
                ? new PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager(AssignerLatencyMode.Managed)
                : null,
             true,
             true,
             true,
             null)
		{
            // Created after the base constructor finishes, passing this assigner as the one whose
            // sizes are managed.
            this._nodeDictionarySizeUser = new AssignerDictionarySizeManager(this);

            AssignerControl.SetDefaultDefaultMessageDisplay(new StatusBarMessageDisplay());
			this.AssignerStatusEvent += new EventHandler<MsgEventArgs>(SaveAssignerMessageToStatusBar);
            AddClientIoDelegates();
            AddRedundnacyHandshakeQuery();
		}
        #endregion

        #region Built-in interfaces
        private void AddClientIoDelegates()
        {
        }

        private void AddRedundnacyHandshakeQuery()
        {
        }
        #endregion
        #region Public members
        public AudioServerConnectivityFunctions MasterConnectivity
        {
            get { return _MasterConnectivity; }
            set { _MasterConnectivity = value; }
        }
        #endregion
        #region Static methods
        private static void SaveAssignerMessageToStatusBar(object sender, MsgEventArgs e)
		{
			StatusBar.SendMessage(e);
		}
        #endregion
        #region IReportsAssignerDictionarySizes members
        public int GetControlDictionarySize()
        {
            // The cast to IAssignerInternals selects that interface's member rather than this
            // class's public method of the same name.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        public int GetFunctionDictionarySize()
        {
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }
        #endregion
    }
}
