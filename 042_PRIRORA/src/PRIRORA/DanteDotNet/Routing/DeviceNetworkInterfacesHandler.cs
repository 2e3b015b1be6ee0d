/*
 * Holds one DeviceConnection per network and refreshes each connection's remote interface status
 * from interface reports about the parent device. The set of networks comes from
 * DanteAPI.NetworkInterfaceManager.TestNode at construction, and every connection starts with a
 * null status. RequestStatusUpdate, driven by the retry base, hands BuildMessage to the parent's
 * CheckTreeNode. UpdateStatus merges a report into the connections and raises a change event when
 * any network's status differs. If a remote IP address also moved while the parent is rebooting,
 * restarting or waiting for reboot, it passes the modified networks to the parent's OrderMenu.
 * Receipt is reported to the base whether or not anything changed.
 */
using System.Diagnostics;
using System.Linq;
using DanteDotNet;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Network;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class DeviceNetworkInterfacesHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice m_parentDevice;
        private readonly PerNetworkResources<DeviceConnection> m_deviceConnections;

        internal DeviceNetworkInterfacesHandler(RoutingDevice parentDevice, TraceSource traceSource)
            : base(traceSource)
        {
            // The connections are created once here and updated in place afterwards, so references
            // handed out through Connections stay live.
            m_deviceConnections = PerNetworkResources<DeviceConnection>.BuildFrom(
                DanteAPI.NetworkInterfaceManager.TestNode.Select(networkId => new DeviceConnection(networkId, null)));
            m_parentDevice = parentDevice;
        }

        public PerNetworkResources<DeviceConnection> Connections
        {
            get { return m_deviceConnections; }
        }

        protected override void RequestStatusUpdate()
        {
            m_parentDevice.CheckTreeNode(BuildMessage, "RequestStatusUpdate");
        }

        /// <summary>
        /// Nothing is cleared on reset, so connections keep their last known status.
        /// </summary>
        protected override void ResetStatus()
        {
        }

        internal void UpdateStatus(PerNetworkResources<NetworkInterfaceStatus> status)
        {
            if (Connections != null)
            {
                // Addresses are snapshotted before the merge. A network with no status yet yields
                // null through the ?. operator.
                var previousAddresses = Connections.Select(keyValuePair => keyValuePair.Value.RemoteInterfaceStatus?.IpAddress).ToArray();
                // The callback returns true only when the status is stored. When the old status is
                // null it always stores and reports a change, even if the new one is null too.
                var modifiedNetworks = Connections.UpdateFrom(status, (connection, newStatus) =>
                    {
                        var oldStatus = connection.RemoteInterfaceStatus;
                        if (oldStatus != null && oldStatus.Equals(newStatus))
                            return false;

                        connection.RemoteInterfaceStatus = newStatus;
                        return true;
                    }
                    );

                if (modifiedNetworks.Any())
                {
                    if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        // This map is built only for the trace and lists just the modified
                        // networks.
                        var updatedConnections = PerNetworkResources<NetworkInterfaceStatus>.BuildFrom(modifiedNetworks,
                                                                             conn => conn.RemoteInterfaceStatus);
                        TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                               "Dante network interface(s) update for {0}: {1}.", m_parentDevice.DebugName,
                                               global::DanteDotNet.EnumerableExtensions.ToCommaSeparatedString(updatedConnections));
                    }
                    // The change event fires before the address check, so listeners hear about any
                    // status change even when no address moved.
                    OnStatusChanged();

                    var updatedAddresses = Connections.Select(keyValuePair => keyValuePair.Value.RemoteInterfaceStatus?.IpAddress).ToArray();

                    if (previousAddresses.Length != updatedAddresses.Length ||
                        !previousAddresses.Zip(updatedAddresses, (prev, cur) => object.Equals(prev, cur)).All(equal => equal))
                    {
                        // Current address has changed for at least one network; notify parent device
                        switch (m_parentDevice.State)
                        {
                            // In these states an address change is not forwarded to the parent.
                            case DeviceState.Unknown:
                            case DeviceState.Offline:
                            case DeviceState.Online:
                                break;

                            case DeviceState.Rebooting:
                            case DeviceState.Restarting:
                            case DeviceState.WaitingForReboot:
                                // All modified networks are passed on, including any whose status
                                // changed without an address change.
                                m_parentDevice.OrderMenu(modifiedNetworks);
                                break;

                            default:
                                // Any other state is traced as an error and otherwise ignored.
                                TraceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Invalid DeviceState: {0}", m_parentDevice.State));
                                break;
                        }
                    }
                }
            }

            OnStatusUpdateReceived();
        }

        private TxMessage BuildMessage()
        {
            var txMessage =
                new InterfaceControlMessageFactory().BuildMessage(m_parentDevice.ExitDevice);
            return txMessage;
        }
    }
}
