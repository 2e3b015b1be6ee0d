/*
 * Holds each detected dual domain device's configuration until its routing host is ready for audio
 * routing, then applies it through ApplyDualDomainChannelsConfiguration. Pending configurations
 * live in a dictionary keyed by driver, guarded by one lock shared by all three handlers.
 * Whichever path removes the entry first, either the ready handler or the immediate check in the
 * detection handler, does the apply, so each detection applies its configuration at most once.
 * Removing a device before it becomes ready drops its pending configuration.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
    public class DualDomainDeviceIoAutoDisconnector
    {
        private readonly Dictionary<DanteDeviceDriver, ISpecifiesDualDomainDevice> _configurations = new Dictionary<DanteDeviceDriver, ISpecifiesDualDomainDevice>();

        public DualDomainDeviceIoAutoDisconnector(ConfiguredDeviceDetector configuredDeviceDetector)
        {
            PriroraAssert.Assert(configuredDeviceDetector != null, "configuredDeviceDetector != null");

            configuredDeviceDetector.DetectedConfiguredDevice += OnDetectedConfiguredDevice;
            configuredDeviceDetector.PreConfiguredDeviceRemoved += OnPreConfiguredDeviceRemoved;
        }

        private void OnDetectedConfiguredDevice(object sender, ConfiguredDualDomainDeviceEventArgs e)
        {
            var danteDevice = e.DanteDevice;
            var deviceConfiguration = e.DeviceConfiguration;
            var routingDeviceHost = danteDevice.DanteRoutingDeviceHost;

            lock (_configurations)
            {
                // Assigning through the indexer means a repeat detection replaces the pending
                // configuration instead of throwing.
                _configurations[danteDevice] = deviceConfiguration;
            }

            // The handler is attached before IsReadyForAudioRouting is checked, so readiness that
            // arrives between the two steps is not missed.
            routingDeviceHost.ReadyForAudioRouting += OnReadyForAudioRouting;
            if (!routingDeviceHost.IsReadyForAudioRouting)
            {
                return;
            }

            // The device is already ready, so the handler is removed and the configuration is
            // applied at once, unless the handler has already taken it.
            routingDeviceHost.ReadyForAudioRouting -= OnReadyForAudioRouting;
            lock (_configurations)
            {
                if (!_configurations.Remove(danteDevice))
                {
                    return;
                }
            }
            danteDevice.ApplyDualDomainChannelsConfiguration(deviceConfiguration);
        }

        private void OnPreConfiguredDeviceRemoved(object sender, DanteDeviceEventArgs e)
        {
            lock (_configurations)
            {
                _configurations.Remove(e.DanteDevice);
            }
        }

        private void OnReadyForAudioRouting(object sender, EventArgs e)
        {
            var senderAsDanteRoutingDeviceHost = (DanteRoutingDeviceHost)sender;
            // Unsubscribing first means each subscription is used by only one readiness event. The
            // cast expects the sender to be a DanteRoutingDeviceHost.
            senderAsDanteRoutingDeviceHost.ReadyForAudioRouting -= OnReadyForAudioRouting;

            var danteDeviceDriver = senderAsDanteRoutingDeviceHost.DeviceDriver;

            ISpecifiesDualDomainDevice configuration;

            lock (_configurations)
            {
                if (!_configurations.TryGetValue(danteDeviceDriver, out configuration))
                {
                    return;
                }
                _configurations.Remove(danteDeviceDriver);
            }

            // The configuration is applied outside the lock, so the lock is held only for the
            // dictionary lookup and removal.
            danteDeviceDriver.ApplyDualDomainChannelsConfiguration(configuration);
        }
    }
}
