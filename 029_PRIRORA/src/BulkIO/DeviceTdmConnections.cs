/*
 * Builds the transmit and receive TDM connections between a device driver and its host, and
 * registers them with the NetManager's connections manager. Each direction is built only when its
 * HostCan flag allows it. PublishQueue first deregisters the IDs of disallowed directions, then
 * registers the rest through FormatPciture. Each connection ID pairs a local-host TDM terminal
 * with a terminal at the device's address. That terminal is looked up by the driver's TDM protocol
 * and the host id.
 */
using System;
using System.Linq;
using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;

namespace BulkIO
{
    /// <summary>
    /// Builds and registers the TDM connections between a device and its host.
    /// </summary>
    internal class DeviceTdmConnections : DeviceDriverPropertyManager
    {
        public DeviceTdmConnections(DeviceDriverBase deviceDriver) 
            : base(deviceDriver)
        {
        }

        /// <summary>
        /// Throws when there is no driver, or when its CommunicationsProtocol is not a
        /// TdmCommunicationsProtocol, so a builder throws rather than producing a connection.
        /// </summary>
        TdmCommunicationsProtocol TdmProtocol
        {
            get
            {
                var deviceDriver = DeviceDriver;
                if (deviceDriver == null)
                {
                    throw new InvalidOperationException("Device driver is null");
                }
                var tdmProtocol = deviceDriver.CommunicationsProtocol as TdmCommunicationsProtocol;
                if (tdmProtocol == null)
                {
                    throw new InvalidOperationException(
                        $"Can not build connections for \"{deviceDriver}\" because " +
                        "communications protocol is not set.");
                }
                return tdmProtocol;
            }
        }

        /// <summary>
        /// The host's Id, passed with the protocol to the terminal lookups; throws when there is no
        /// driver or the driver has no host.
        /// </summary>
        public int ResolveTreeNode
        {
            get
            {
                if (DeviceDriver == null)
                {
                    throw new InvalidOperationException("Device driver is null");
                }
                IHostsDevices host = DeviceDriver.Host;
                if (host == null)
                {
                    throw new InvalidOperationException(
                        $"Can not build connections for \"{DeviceDriver}\" because it has no host.");
                }
                return host.Id;
            }
        }

        public void PublishQueue(IEnvironment environment)
        {
            ConnectionsManager connectionsManager = environment.Services.Get<NetManager>().Connections;
            // IDs of disallowed directions are deregistered first; the allowed directions are then
            // registered by FormatPciture.
            if (!HostCanTransmitToDevice)
            {
                ConnectionID connectionID = BuildTransmitConnectionId(environment);
                connectionsManager.Deregister(connectionID);
            }
            if (!HostCanReceiveFromDevice)
            {
                ConnectionID connectionID2 = BuildReceiveConnectionId(environment);
                connectionsManager.Deregister(connectionID2);
            }
            FormatPciture(environment);
        }

        public bool FormatPciture(IEnvironment environment)
        {
            Connection[] connections = new[]
                {
                    BuildTransmitConnection(environment),
                    BuildReceiveConnection(environment)
                }.WhereNotNull().ToArray();
            // When both directions are disallowed, both builders return null, the array is empty
            // and the method returns true without calling Register.
            if (connections.Length == 0)
            {
                return true;
            }
            // True only when Register yields no elements for the given connections.
            return !environment.Services.Get<NetManager>().Connections
                .Register(connections)
                .Any();
        }

        ConnectionID BuildTransmitConnectionId(IEnvironment environment)
        {
            Terminal txTerminal =
                environment.Services.Get<ILooksUpLocalHostTdmTerminals>().GetTxTerminal(TdmProtocol, ResolveTreeNode);
            // Transmit goes from the local host's Tx terminal to terminal 0 at the device's
            // HostID.
            var destination = new Terminal(DeviceAddress.HostID, 0);
            return new ConnectionID(txTerminal, destination, SignalFlows.Tx);
        }

        ConnectionID BuildReceiveConnectionId(IEnvironment environment)
        {
            // Receive goes from terminal 1 at the device's HostID to the local host's Rx terminal,
            // though the ID still uses SignalFlows.Tx.
            var source = new Terminal(DeviceAddress.HostID, 1);
            Terminal rxTerminal =
                environment.Services.Get<ILooksUpLocalHostTdmTerminals>().GetRxTerminal(TdmProtocol, ResolveTreeNode);
            return new ConnectionID(source, rxTerminal, SignalFlows.Tx);
        }

        Connection BuildTransmitConnection(IEnvironment environment)
        {
            // Null marks a disallowed direction, which FormatPciture drops with WhereNotNull.
            if (!HostCanTransmitToDevice)
            {
                return null;
            }
            ConnectionID connectionID = BuildTransmitConnectionId(environment);
            // Both directions are built as main-rank connections only.
            return TdmProtocol.BuildConnection(connectionID, RedundancyRank.Main);
        }

        Connection BuildReceiveConnection(IEnvironment environment)
        {
            if (!HostCanReceiveFromDevice)
            {
                return null;
            }
            ConnectionID connectionID = BuildReceiveConnectionId(environment);
            return TdmProtocol.BuildConnection(connectionID, RedundancyRank.Main);
        }
    }
}
