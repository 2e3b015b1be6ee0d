using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.ViewModels;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    /// <summary>
    ///     Helpers methods related to routing.
    /// </summary>
    public static class Helpers
    {
        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("XyRouting.Helpers");

        private static HostID localHostId;
        private static Address blacklightVtlAddress;
        private static Address signalSwitcherAddress;
        private const ushort BlacklightVtlSubHost = 0x0012;
        private const ushort SignalSwitcherSubHost = 36;

        /// <summary>
        ///     Checks if the address is the BLACKLIGHT VTL.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        ///     <c>true</c> if this is a BLACKLIGHT VTL resource address; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsBlacklightVtlAddress(this Address address)
        {
            if (address.HostID.Equals(GetLocalHostId()))
            {
                return address.SubHost.Equals(BlacklightVtlSubHost);
            }

            return false;
        }

        public static Address GetBlacklightVtlAddress()
        {
            if (blacklightVtlAddress != default(Address))
            {
                return blacklightVtlAddress;
            }

            blacklightVtlAddress = new Address(GetLocalHostId(), BlacklightVtlSubHost);

            return blacklightVtlAddress;
        }

        public static Address GetSignalSwitcherAddress()
        {
            if (signalSwitcherAddress == default(Address))
            {
                signalSwitcherAddress = new Address(GetLocalHostId(), SignalSwitcherSubHost);
            }

            return signalSwitcherAddress;
        }

        /// <summary>
        ///     get the local host ID from the service.
        /// </summary>
        /// <returns>
        ///     The <see cref="HostID" /> of the local host.
        /// </returns>
        public static HostID GetLocalHostId()
        {
            if (localHostId != default(HostID))
            {
                return localHostId;
            }

            localHostId = IONet.ViewModels.Imports.Instance.AccessService<INetQueryService, HostID>(
                service => service.GetLocalHostId());

            if (localHostId.Equals(default(HostID)))
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Could not find the local host ID.");
            }

            return localHostId;
        }
    }
}
