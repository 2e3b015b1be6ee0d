/*
 * Carries a host id and whether that host is now offline. Both values are set only by the
 * constructor, since the setters are private, so handlers read a fixed snapshot.
 */
using System;
using PRIRORA.IONet;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
    public class OfflineStatusEventArgs : EventArgs
    {
        private HostID _hostId;
        private bool _offlineStatus;

        public OfflineStatusEventArgs(HostID hostId, bool offlineStatus)
        {
            HostId = hostId;
            OfflineStatus = offlineStatus;
        }

        public HostID HostId
        {
            get { return _hostId; }
            private set { _hostId = value; }
        }

        public bool OfflineStatus
        {
            get { return _offlineStatus; }
            private set { _offlineStatus = value; }
        }
    }
}
