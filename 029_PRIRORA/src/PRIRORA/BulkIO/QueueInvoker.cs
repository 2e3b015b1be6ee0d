/*
 * Builds, registers and removes the primary TDM connections between a device driver's host and the
 * device, using the driver's TDM protocol and local terminals looked up through the environment's
 * services. The base-class flags HostCanTransmitToDevice and HostCanReceiveFromDevice decide which
 * directions exist. ExtractDrive drops the connections for directions that are not allowed, then
 * calls DeployDeployment to register the allowed ones.
 */
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace PRIRORA.BulkIO {
	internal class QueueInvoker : DeviceDriverPropertyManager {
		
		public QueueInvoker(DeviceDriverBase deviceDriver) : base(deviceDriver) {
		}

		private TdmCommunicationsProtocol TdmProtocol {
			get {
				DeviceDriverBase deviceDriver = this.DeviceDriver;
				if (null == deviceDriver) {
					throw new InvalidOperationException("Device driver is null");
				}
				// Any protocol that is not a TdmCommunicationsProtocol, including none at all, is
				// treated as unset and throws.
				TdmCommunicationsProtocol communicationsProtocol = deviceDriver.CommunicationsProtocol as TdmCommunicationsProtocol;
				if (null == communicationsProtocol) {
					throw new InvalidOperationException(string.Format("Can not build connections for \"{0}\" because communications protocol is not set.", deviceDriver));
				}
				return communicationsProtocol;
			}
		}

		public int ConnectDevice {
			get {
				if (null == this.DeviceDriver) {
					throw new InvalidOperationException("Device driver is null");
				}
				IHostsDevices host = this.DeviceDriver.Host;
				if (null == host) {
					throw new InvalidOperationException(string.Format("Can not build connections for \"{0}\" because it has no host.", this.DeviceDriver));
				}
				// This host Id is the hostId passed to the terminal lookup.
				return host.Id;
			}
		}

		public void ExtractDrive(IEnvironment environment) {
			ConnectionsManager connections = environment.Services.Get<NetManager>().Connections;
			// A direction is deregistered only when its flag is false. Its identifier is rebuilt
			// with the same steps the build methods use.
			if (!base.HostCanTransmitToDevice) {
				ConnectionID transmitId = this.GetTransmitConnectionId(environment);
				connections.Deregister(
					new ConnectionID[] { transmitId });
			}
			if (!base.HostCanReceiveFromDevice) {
				ConnectionID receiveId = this.GetReceiveConnectionId(environment);
				connections.Deregister(
					new ConnectionID[] { receiveId });
			}
			// The registration result is discarded here.
			this.DeployDeployment(environment);
		}

		public bool DeployDeployment(IEnvironment environment) {
			Connection[] connectionsToRegister = (
				from connection in new Connection[] { this.BuildTransmitConnection(environment), this.BuildReceiveConnection(environment) }.WhereNotNull()
				select connection).ToArray<Connection>();
			// With both directions disabled nothing is registered, and the call counts as a
			// success.
			if (connectionsToRegister.Length == 0) {
				return true;
			}
			// Success means Register returned an empty sequence. Any connection in its result
			// makes this false.
			return !environment.Services.Get<NetManager>().Connections.Register(connectionsToRegister).Any<Connection>();
		}

		private ConnectionID GetTransmitConnectionId(IEnvironment environment) {
			Terminal txTerminal = environment.Services.Get<ILooksUpLocalHostTdmTerminals>().GetTxTerminal(this.TdmProtocol, this.ConnectDevice);
			// The device side uses terminal 0 at its address's HostID for transmit and terminal 1
			// for receive.
			Terminal terminal = new Terminal(base.DeviceAddress.HostID, 0);
			return new ConnectionID(txTerminal, terminal, SignalFlows.Transmit);
		}

		private ConnectionID GetReceiveConnectionId(IEnvironment environment) {
			Terminal terminal = new Terminal(base.DeviceAddress.HostID, 1);
			Terminal rxTerminal = environment.Services.Get<ILooksUpLocalHostTdmTerminals>().GetRxTerminal(this.TdmProtocol, this.ConnectDevice);
			// The receive path runs from device terminal 1 to the host's receive terminal and is
			// tagged as a transmit flow.
			return new ConnectionID(terminal, rxTerminal, SignalFlows.Transmit);
		}

		private Connection BuildTransmitConnection(IEnvironment environment) {
			if (!base.HostCanTransmitToDevice) {
				return null;
			}
			ConnectionID transmitId = this.GetTransmitConnectionId(environment);
			return this.TdmProtocol.BuildConnection(transmitId, RedundancyRank.Primary);
		}

		private Connection BuildReceiveConnection(IEnvironment environment) {
			if (!base.HostCanReceiveFromDevice) {
				return null;
			}
			ConnectionID receiveId = this.GetReceiveConnectionId(environment);
			return this.TdmProtocol.BuildConnection(receiveId, RedundancyRank.Primary);
		}
	}
}
