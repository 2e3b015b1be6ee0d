/*
 * Routes Audinate control and monitoring status messages to the matching status handler on a
 * routing device. Each Process override wraps its handler call in a lambda and passes it to
 * UpdateDeviceStatus. That method resolves the message's device ID to a name, then the name to a
 * RoutingDevice, and drops the message if either step finds nothing. It then runs the lambda,
 * tracing any exception instead of letting it escape. Component-change messages also decode a byte
 * bitmask into channel indices before that lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Network;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Receives Audinate control and monitoring protocol vendor messages and updates devices' states.
    /// </summary>
    public class DevicesStatusUpdateHandler : AudinateVendorMessagesHandler
    {
        private readonly TraceSource _traceSource;

        public DevicesStatusUpdateHandler(TraceSource traceSource)
        {
            _traceSource = traceSource;
        }

        /// <summary>
        /// Finds the device with the specified ID by resolving its name.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <returns>The device, or null if it is not known.</returns>
        private RoutingDevice AccessRoutingDevice(DeviceId deviceId)
        {
            // Two-step lookup: the browsing DeviceExtensions map the ID to a name, and the
            // unqualified DeviceExtensions map that name to a device. A device the browsing side
            // cannot name is treated as unknown.
            string deviceName = PRIRORA.DanteDotNet.Browsing.DeviceExtensions.ResolveIdToName(deviceId);

            if (deviceName == null)
            {
                return null;
            }

            return DeviceExtensions.ResolveNameToDevice(deviceName);
        }

        /// <summary>
        /// Searches in the project for a device with a specified ID and if it is found, calls the
        /// action that updates its status.
        /// </summary>
        /// <param name="deviceId">The device ID. Used as a key to search for a device in the project.</param>
        /// <param name="updateDeviceStatusAction">The action to call a method updating a device status.</param>
        /// <param name="CallerID">The caller member name is used for debugging.</param>
        private void UpdateDeviceStatus(
            DeviceId deviceId,
            Action<RoutingDevice> updateDeviceStatusAction,
            [CallerMemberName] string CallerID = null)
        {
            RoutingDevice routingDevice = AccessRoutingDevice(deviceId);

            // Messages for devices that are not found are dropped without any trace.
            if (routingDevice == null)
            {
                return;
            }

            try
            {
                // Exceptions from a handler are caught here rather than thrown back to the caller.
                // The failed update is traced with the device ID, the delegate and the calling
                // override's name, which CallerMemberName fills in.
                updateDeviceStatusAction(routingDevice);
            }
            catch (Exception exception)
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0,
                    "DevicesStatusUpdateHandler.AccessRoutingDevice({0}, {1}, {2}) encountered exception: {3}",
                    deviceId,
                    updateDeviceStatusAction,
                    CallerID,
                    exception);
            }
        }

        protected override void ProcessDeviceInterfacesUpdate(DeviceId deviceId,
            NetworkInterfaceStatus[] networkInterfaces)
        {
            // The raw interface array is wrapped with PerNetworkResources.BuildFrom before it
            // reaches the handler.
            UpdateDeviceStatus(deviceId,
                routingDevice =>
                    routingDevice.NetworkInterfacesHandler.UpdateStatus(
                        PerNetworkResources<NetworkInterfaceStatus>.BuildFrom(networkInterfaces)));
        }

        protected override void ProcessDeviceSwitchVlanStatusUpdate(DeviceId deviceId,
            SwitchVlanConfig[] configs,
            SwitchVlanId current,
            SwitchVlanId onReboot)
        {
            // The configuration list and both IDs go straight to DeployView, which picks the
            // current and on-reboot entries out of configs.
            UpdateDeviceStatus(deviceId,
                routingDevice => routingDevice.SwitchVlanConfigHandler.DeployView(configs, current, onReboot));
        }

        protected override void ProcessAudioInterfaceStatus(DeviceId deviceId,
            AudioInterfaceStatus audioInterfaceStatus)
        {
            UpdateDeviceStatus(deviceId,
                routingDevice => routingDevice.AudioInterfaceStatusHandler.UpdateStatus(audioInterfaceStatus));
        }

        protected override void ProcessClockingStatus(DeviceId deviceId,
            ClockingStatus clockingStatus)
        {
            UpdateDeviceStatus(deviceId, routingDevice => routingDevice.ClockingStatusHandler.UpdateStatus(clockingStatus));
        }

        protected override void ProcessInterfaceStatsStatus(DeviceId deviceId,
            IfStatsStatus ifStatsStatus)
        {
            UpdateDeviceStatus(deviceId, routingDevice => routingDevice.InterfaceStatsHandler.UpdateStatus(ifStatsStatus));
        }

        protected override void ProcessMasterStatus(DeviceId deviceId,
            MasterStatus masterStatus)
        {
            UpdateDeviceStatus(deviceId, routingDevice => routingDevice.MasterStatusHandler.UpdateStatus(masterStatus));
        }

        protected override void ProcessRxChannelRxError(DeviceId deviceId, RxChannelRxErrorMessage rxChannelRxErrorMessage)
        {
            UpdateDeviceStatus(deviceId, routingDevice => routingDevice.RxChannelRxErrorHandler.UpdateStatus(rxChannelRxErrorMessage));
        }

        protected override void ProcessRxFlowErrorChange(DeviceId deviceId)
        {
            // Flow-error and topology-change messages carry only the device ID, so their handlers
            // take no arguments.
            UpdateDeviceStatus(deviceId, routingDevice => routingDevice.RxFlowErrorChangeHandler.UpdateStatus());
        }

        protected override void ProcessTopologyChange(DeviceId deviceId)
        {
            UpdateDeviceStatus(deviceId, routingDevice => routingDevice.TopologyChangeHandler.DeployView());
        }

        protected override void ProcessUnicastClockingStatus(DeviceId deviceId,
            UnicastClockingStatus unicastClockingStatus)
        {
            UpdateDeviceStatus(deviceId, routingDevice => routingDevice.UnicastClockingStatusHandler.DeployView(unicastClockingStatus));
        }

        protected override void ProcessRoutingDeviceComponentChange(DeviceId deviceId,
            DeviceComponentId routingDeviceComponentId,
            byte[] indices)
        {
            // Each byte of indices is a bitmask for eight consecutive channels, where bit b of
            // byte k stands for channel 8k + b. For example, indices {0x05, 0x80} gives channels 0
            // and 2 from the first byte and channel 15 from the second.
            List<uint> channelIndices = new List<uint>();

            // A null indices array yields an empty channel list, which is still passed on to the
            // device.
            if (indices != null)
            {
                uint index = 0;

                foreach (byte index8 in indices)
                {
                    // Zero bytes are skipped, but index still advances by eight below, so later
                    // bytes keep their positions.
                    if (index8 > 0)
                    {
                        const byte MAX_CHANNELS_PER_COMPONENT_8 = 8;

                        for (byte bit = 0; bit < MAX_CHANNELS_PER_COMPONENT_8; bit++)
                        {
                            if ((index8 & (1 << bit)) != 0)
                            {
                                channelIndices.Add(index + bit);
                            }
                        }
                    }

                    // index now holds the channel number of bit 0 in the next byte.
                    index += 8;
                }
            }

            // The bitmask is decoded even if the device turns out to be unknown, while the array
            // passed on is built only when the lambda runs.
            UpdateDeviceStatus(deviceId,
                routingDevice =>
                    routingDevice.AddComponentToUpdateBatch(routingDeviceComponentId, channelIndices.ToArray()));
        }

        protected override void ProcessDeviceRoutingReadyUpdate(DeviceId deviceId,
            RoutingReadyStatus routingReadyStatus)
        {
            UpdateDeviceStatus(deviceId, routingDevice => routingDevice.RoutingReadyHandler.UpdateStatus(routingReadyStatus));
        }

        protected override void ProcessDeviceManufacturerVersionsUpdate(DeviceId deviceId,
            DeviceManufacturerVersionsStatus deviceManufacturerVersionsStatus)
        {
            UpdateDeviceStatus(deviceId,
                routingDevice => routingDevice.ManufacturerVersionsHandler.UpdateStatus(deviceManufacturerVersionsStatus));
        }

        protected override void ProcessDeviceSampleRateUpdate(DeviceId deviceId,
            DeviceSampleRateStatus deviceSampleRateStatus)
        {
            UpdateDeviceStatus(deviceId, routingDevice => routingDevice.SampleRateHandler.DeployView(deviceSampleRateStatus));
        }
    }
}
