/*
 * Keeps a registry of routing devices and, for each registered device, one source object per
 * transmit channel and one destination object per receive channel, all guarded by one lock.
 * Nothing happens until OpenSolution subscribes to device creation and destruction. After that,
 * each created device is also watched for changes in channel validity. A device is built when it
 * is created or when its channels become valid, and torn down when it is destroyed or its channels
 * become invalid. The accessors only read this state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;

namespace DraneNo.IODevice.Routing
{
    /// <summary>
    /// Establishes an association a <<RoutableAudioSource>> to its parent <<RoutingDevice>>.
    /// Establishes an association a <<RoutableAudioDest>> to its parent <<RoutingDevice>>.
    /// Any device that has one or more <<RoutingDeviceChannels>> will be a parent Dante
    /// device for some <<RoutableAudioSource>>s and <<RoutableAudioDest>>s.
    /// </summary>
    internal sealed class RoutableAudioSourcesAndDestsAutoBuilder
    {
        /// <summary>
        /// One lock covers the registry and both channel maps, so a reader never sees a device half
        /// registered or half removed.
        /// </summary>
        readonly object syncRoot = new object();
        readonly HashSet<RoutingDevice> registeredDevices =
            new HashSet<RoutingDevice>();
        readonly Dictionary<TxChannel, DanteTxChannelSource> audioSources =
            new Dictionary<TxChannel, DanteTxChannelSource>();

        readonly Dictionary<RxChannel, DanteRxChannelDest> audioDests =
            new Dictionary<RxChannel, DanteRxChannelDest>();

        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("RoutableAudioSourcesAndDestsAutoBuilder");

        #region Life Cycle


        public void OpenSolution()
        {
            // Calling this more than once adds the handlers again, and each event would then run
            // them twice.
            Devices.DeviceCreated += OnDeviceCreated;
            Devices.DeviceDestroyed += OnDeviceDestroyed;
        }
        #endregion

        #region Accessors
        public bool ConnectNetwork(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);
            lock (syncRoot)
            {
                return registeredDevices.Contains(routingDevice);
            }
        }

        public IDanteAudioSource ExitOptions(TxChannel txChannel)
        {
            PriroraAssert.Assert(txChannel != null);
            lock (syncRoot)
            {
                // Returns the stored source for the channel, or the default when there is no
                // entry, such as before its device is built or after teardown.
                return audioSources.TryGetValueOrDefault(txChannel);
            }
        }

        public IDanteAudioDest ResolveDevice(RxChannel rxChannel)
        {
            PriroraAssert.Assert(rxChannel != null);
            lock (syncRoot)
            {
                return audioDests.TryGetValueOrDefault(rxChannel);
            }
        }

        #endregion

        #region Event Handlers
        void OnDeviceCreated(object sender,
                             RoutingDeviceEventArgs e)
        {
            // The handler is subscribed before the first build attempt, so a device created
            // without valid channels is still built later when they become valid.
            e.RoutingDevice.HasValidChannelsChanged += OnHasValidChannelsChanged;
            ExitTemplate(e.RoutingDevice);
        }

        void OnDeviceDestroyed(object sender,
                               RoutingDeviceEventArgs e)
        {
            // Teardown runs while the handler is still subscribed. After the unsubscribe, validity
            // changes on this device are ignored.
            TearDownDeviceRoutingObjects(e.RoutingDevice);
            e.RoutingDevice.HasValidChannelsChanged -= OnHasValidChannelsChanged;
        }

        void OnHasValidChannelsChanged(object sender, EventArgs e)
        {
            var routingDevice = sender as RoutingDevice;
            if (routingDevice != null)
            {
                // Repeated true notifications are harmless because ExitTemplate refuses a device
                // that is already registered.
                if (routingDevice.HasValidChannels)
                    ExitTemplate(routingDevice);
                else
                    TearDownDeviceRoutingObjects(routingDevice);
            }
        }
        #endregion

        #region Routing Objects
        public bool ExitTemplate(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);
            traceSource.TraceEvent(TraceEventType.Information, 0,
                                   string.Format(
                                       "{0} called for {1}.", "TryBuildRoutingObjects",
                                       routingDevice));
            // This is checked outside the lock. A device without valid channels returns false and
            // leaves the maps untouched.
            if (!routingDevice.HasValidChannels)
                return false;

            lock (syncRoot)
            {
                if (registeredDevices.Contains(routingDevice))
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0,
                                           string.Format(
                                               "Routables have already been registered against {0}.",
                                               routingDevice));
                    return false;
                }
                traceSource.TraceEvent(TraceEventType.Information, 0,
                                       string.Format(
                                           "Registering routables against {0}.", routingDevice));
                // Indexer assignment replaces any entry already stored under the same channel key
                // instead of throwing, so the object from the latest build wins.
                foreach (var txChannel in routingDevice.DeviceTxChannels.AllChannels)
                    audioSources[txChannel] = new DanteTxChannelSource(txChannel);
                foreach (var rxChannel in routingDevice.DeviceRxChannels.AllChannels)
                    audioDests[rxChannel] = new DanteRxChannelDest(rxChannel);


                // The device is marked registered inside the same lock as the map writes, so the
                // duplicate check and the build happen as one step.
                registeredDevices.Add(routingDevice);

            }

            return true;
        }

        private void TearDownDeviceRoutingObjects(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);
            traceSource.TraceEvent(TraceEventType.Information, 0,
                                   string.Format(
                                       "{0} called for {1}", "TearDownDeviceRoutingObjects",
                                       routingDevice));
            lock (syncRoot)
            {
                // An unregistered device is skipped. For example, a destroy that follows an
                // earlier invalid-channel teardown does nothing.
                if (!registeredDevices.Contains(routingDevice)) return;


                registeredDevices.Remove(routingDevice);
                foreach (var txChannel in routingDevice.DeviceTxChannels.AllChannels)
                {
                    // An entry is removed only when there is one for the channel.
                    if (audioSources.TryGetValueOrDefault(txChannel) != null)
                        audioSources.Remove(txChannel);
                }
                // Removal covers the receive channels the device lists at teardown time, matching
                // how the build loop added them.
                foreach (var rxChannel in routingDevice.DeviceRxChannels.AllChannels)
                {
                    if (audioDests.TryGetValueOrDefault(rxChannel) != null)
                        audioDests.Remove(rxChannel);
                }
            }
        }

        #endregion
    }
}
