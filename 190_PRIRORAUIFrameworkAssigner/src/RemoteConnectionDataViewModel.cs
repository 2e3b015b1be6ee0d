using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// The remote machines the connectivity function reports, and the remote server this console is connected to.
    /// </summary>
    public class RemoteConnectionDataViewModel : AssignerControlViewModel
    {
        private List<RemoteMachineData> connectionDataList = new List<RemoteMachineData>();

        public event EventHandler ConnectionDataChanged;

        public List<RemoteMachineData> ConnectionDataList
        {
            get { return connectionDataList; }
            private set
            {
                connectionDataList = value ?? new List<RemoteMachineData>();
                OnPropertyChanged(nameof(ConnectionDataList));
                OnPropertyChanged(nameof(CurrentRemoteServer));
                OnPropertyChanged(nameof(ConnectedToRemoteServer));
                ConnectionDataChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The first listed server that is connected, or null.</summary>
        public RemoteServerData CurrentRemoteServer =>
            connectionDataList.OfType<RemoteServerData>().FirstOrDefault(server => server.Connected);

        public bool ConnectedToRemoteServer => CurrentRemoteServer != null;

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var args = e as RemoteMachineListValueEventArgs;
            if (args != null)
            {
                ConnectionDataList = args.MachineDatas;
            }
        }
    }
}
