using System;
using PRIRORA.ConsoleRouting.RemoteClientSupport;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleIO
{
    /// <summary>
    /// Provides events for clients that need to know about the online/offline state
    /// of hosts.
    /// </summary>
    public class OfflineStatusHandler
    {
        /// <summary>
        /// Subscribes when the singleton is first created and never unsubscribes, so the handler
        /// lives for the rest of the process.
        /// </summary>
        private OfflineStatusHandler() {
            NetManager.Domains.DomainNetworkStatusChanged += HandleDomainNetworkStatusChanged;
        }
        /// <summary>
        /// Lazy creation means no subscription happens until Instance is first read, and
        /// construction runs only once even if several threads read it together.
        /// </summary>
        private static readonly Lazy<OfflineStatusHandler> instance = new Lazy<OfflineStatusHandler>(() => new OfflineStatusHandler());

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static OfflineStatusHandler Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Gets the NetManager singleton object.
        /// </summary>
        public NetManager NetManager
        {
            get { return NetManager.Instance; }
        }

        /// <summary>
        /// Called when a Host's offline status has changed.
        /// </summary>
        public event EventHandler OfflineStatusChanged;

        /// <summary>
        /// Called whenever the offline status of a host has been detected to have changed.
        /// </summary>
        protected virtual void OnOfflineStatusChanged(OfflineStatusEventArgs e)
        {
            // Checks for subscribers first, because raising an event with no subscribers would
            // throw.
            if (OfflineStatusChanged != null)
            {
                OfflineStatusChanged(this, e);
            }
        }

        /// <summary>
        /// Determines whether the specified host id is offline or not.
        /// </summary>
        /// <remarks>If a host domain cannot be found for the hostId, it will return false.</remarks>
        /// <param name="hostId">Host id to check the online/offline status of.</param>
        /// <returns>
        ///     <c>true</c> if the specified host id is offline; otherwise, <c>false</c>.
        /// </returns>
        public bool IsHostIdOffline(HostID hostId)
        {
            Domain domain = NetManager.Domains.GetDomain(new Address(hostId));
            // Any status other than Online counts as offline here, but an unknown host counts as
            // online (false).
            return domain != null && domain.NetStatus != NetworkStatus.Online;
        }

        private void HandleDomainNetworkStatusChanged(object sender, NetworkStatusEventArgs<Address> e)
        {
            PriroraAssert.Assert(e != null);
            // Only host addresses whose HostID is set are reported; other domain addresses are
            // ignored.
            if (e.Id.IsHostID)
            {
                if(e.Id.HostID.IsSet)
                {
                    // The event flag is true only for Offline exactly, so statuses between Online
                    // and Offline are reported as not offline, unlike IsHostIdOffline.
                    this.OnOfflineStatusChanged(new OfflineStatusEventArgs(e.Id.HostID, e.NewStatus == NetworkStatus.Offline));
                }
            }
        }
    }
}
