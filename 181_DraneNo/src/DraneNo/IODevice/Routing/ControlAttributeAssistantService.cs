/*
 * Keeps one routable audio source per transmit channel and one routable dest per receive channel
 * for each routing device, and hands them out on request. Once SubscribeToDeviceEvents has hooked
 * the device events, a device gets its routables built when it is created or when its channels
 * become valid. They are torn down when the device is destroyed or its channels turn invalid. The
 * set of built devices and both channel dictionaries are shared state, read and changed only under
 * one lock, so a device is marked built only after all of its channel entries exist.
 */
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DraneNo.IODevice.Routing
{
    internal sealed class ControlAttributeAssistantService
    {
        private static readonly SeverityTraceSource s_TraceSource =
            new SeverityTraceSource("RoutableAudioSourcesAndDestsAutoBuilder");

        /// <summary>
        /// Guards m_DevicesWithRoutables, m_AudioSources and m_AudioDests together; every read and
        /// write of them in this class happens inside it.
        /// </summary>
        private readonly object m_Lock = new object();

        // I.e. have the Routables been built?
        private readonly HashSet<RoutingDevice> m_DevicesWithRoutables = new HashSet<RoutingDevice>();

        /// <summary>
        /// Keyed by channel rather than by device, so a single channel can be looked up directly;
        /// at teardown a device's entries are found again by walking its channel list.
        /// </summary>
        private readonly Dictionary<TxChannel, MethodTableAssistantService> m_AudioSources =
            new Dictionary<TxChannel, MethodTableAssistantService>();

        private readonly Dictionary<RxChannel, WindowSetAssistantService> m_AudioDests =
            new Dictionary<RxChannel, WindowSetAssistantService>();

        /// <summary>
        /// Only devices created after this call are picked up automatically; a device that already
        /// exists gets routables only through an explicit TryBuildRoutingObjects call.
        /// </summary>
        public void SubscribeToDeviceEvents()
        {
            Devices.DeviceCreated += OnDeviceCreated;
            Devices.DeviceDestroyed += OnDeviceDestroyed;
        }

        public bool HasRoutables(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);

            lock (m_Lock)
            {
                return m_DevicesWithRoutables.Contains(routingDevice);
            }
        }

        public bool TryGetRoutables(RoutingDevice routingDevice,
            out Dictionary<TxChannel, IDanteAudioSource> audioSources,
            out Dictionary<RxChannel, IDanteAudioDest> audioDests)
        {
            lock (m_Lock)
            {
                // HasRoutables takes m_Lock again, and C# locks are reentrant on the same thread,
                // so this does not block; holding the outer lock keeps the check and both
                // dictionary builds consistent.
                if (HasRoutables(routingDevice))
                {
                    // Every channel of the device becomes a key, and GetAudioSource is the value
                    // selector, so a channel with no registered source maps to null rather than
                    // being left out.
                    audioSources = ((DeviceChannels<TxChannel>) routingDevice.DeviceTxChannels)
                        .AllChannels
                        .ToDictionary(txChannel => txChannel, GetAudioSource);

                    audioDests = ((DeviceChannels<RxChannel>) routingDevice.DeviceRxChannels)
                        .AllChannels
                        .ToDictionary(rxChannel => rxChannel, GetAudioDest);

                    return true;
                }

                // Out parameters must be assigned on every path; null here means the device has no
                // routables built.
                audioSources = null;
                audioDests = null;

                return false;
            }
        }

        public IDanteAudioSource GetAudioSource(TxChannel txChannel)
        {
            PriroraAssert.Assert(txChannel != null);

            lock (m_Lock)
            {
                return m_AudioSources.TryGetValueOrDefault(txChannel, null);
            }
        }

        public IDanteAudioDest GetAudioDest(RxChannel rxChannel)
        {
            PriroraAssert.Assert(rxChannel != null);

            lock (m_Lock)
            {
                return m_AudioDests.TryGetValueOrDefault(rxChannel, null);
            }
        }

        private void OnDeviceCreated(object sender, RoutingDeviceEventArgs args)
        {
            // Subscribing before the first build attempt means that a device with no valid
            // channels yet is still built later, when its channels become valid.
            args.RoutingDevice.HasValidChannelsChanged += OnHasValidChannelsChanged;

            TryBuildRoutingObjects(args.RoutingDevice);
        }

        private void OnDeviceDestroyed(object sender, RoutingDeviceEventArgs args)
        {
            TearDownDeviceRoutingObjects(args.RoutingDevice);

            // Unsubscribing stops later channel-validity changes on the destroyed device from
            // rebuilding its routables.
            args.RoutingDevice.HasValidChannelsChanged -= OnHasValidChannelsChanged;
        }

        private void OnHasValidChannelsChanged(object sender, EventArgs args)
        {
            // A sender that is not a RoutingDevice is ignored.
            var routingDevice = sender as RoutingDevice;

            if (routingDevice != null)
            {
                if (routingDevice.HasValidChannels)
                {
                    TryBuildRoutingObjects(routingDevice);
                }
                else
                {
                    TearDownDeviceRoutingObjects(routingDevice);
                }
            }
        }

        /// <summary>
        ///     Builds the routable audio sources and dests for the device's transmit and receive
        ///     channels respectively.
        ///     This method will return false if the device has no valid channels, or if the
        ///     routables had already been built.
        /// </summary>
        public bool TryBuildRoutingObjects(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);

            s_TraceSource.TraceEvent(TraceEventType.Information, 0,
                $"{nameof(TryBuildRoutingObjects)} called for {routingDevice}.");


            // Checked before taking the lock; a device without valid channels returns false and
            // nothing is registered for it.
            if (!routingDevice.HasValidChannels)
            {
                return false;
            }

            lock (m_Lock)
            {
                // A second build for the same device is refused, so the objects already handed out
                // are not replaced.
                if (m_DevicesWithRoutables.Contains(routingDevice))
                {
                    s_TraceSource.TraceEvent(TraceEventType.Information, 0,
                        $"Routables have already been registered against {routingDevice}.");
                    return false;
                }

                s_TraceSource.TraceEvent(TraceEventType.Information, 0,
                    $"Registering routables against {routingDevice}.");

                foreach (TxChannel txChannel in ((DeviceChannels<TxChannel>) routingDevice.DeviceTxChannels)
                    .AllChannels)
                {
                    // Indexer assignment replaces any entry already held for this channel, where
                    // Add would throw instead.
                    m_AudioSources[txChannel] = new MethodTableAssistantService(txChannel);
                }

                foreach (RxChannel rxChannel in ((DeviceChannels<RxChannel>) routingDevice.DeviceRxChannels).AllChannels)
                {
                    m_AudioDests[rxChannel] = new WindowSetAssistantService(rxChannel);
                }

                // Added last, so HasRoutables and TryGetRoutables, which also run under the lock,
                // never see a device whose channel entries are only partly built.
                m_DevicesWithRoutables.Add(routingDevice);
            }

            return true;
        }

        private void TearDownDeviceRoutingObjects(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null);

            s_TraceSource.TraceEvent(TraceEventType.Information, 0,
                string.Format("{0} called for {1}", nameof(TearDownDeviceRoutingObjects), (object) routingDevice));

            lock (m_Lock)
            {
                // Returns early for a device that was never built or was already torn down, so
                // repeated calls change nothing.
                if (!m_DevicesWithRoutables.Contains(routingDevice))
                {
                    return;
                }

                // From this point the device counts as having no routables, even if some channel
                // entries below stay in the dictionaries.
                m_DevicesWithRoutables.Remove(routingDevice);

                foreach (TxChannel txChannel in ((DeviceChannels<TxChannel>) routingDevice.DeviceTxChannels)
                    .AllChannels)
                {
                    // An entry is removed only when UncheckDeployment returns true for the stored
                    // object, or for null when the channel has none; otherwise it stays in
                    // m_AudioSources and GetAudioSource still returns it.
                    if (MethodTableAssistantService.UncheckDeployment(
                        m_AudioSources.TryGetValueOrDefault(txChannel, null), null))
                    {
                        m_AudioSources.Remove(txChannel);
                    }
                }

                foreach (RxChannel rxChannel in ((DeviceChannels<RxChannel>) routingDevice.DeviceRxChannels)
                    .AllChannels)
                {
                    if (WindowSetAssistantService.UncheckDeployment(
                        m_AudioDests.TryGetValueOrDefault(rxChannel, null), null))
                    {
                        m_AudioDests.Remove(rxChannel);
                    }
                }
            }
        }
    }
}
