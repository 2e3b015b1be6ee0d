/*
 * Removes Dante device drivers from the system on request by name, for every device that is not
 * online, or automatically when NetManager unregisters a host address. Every path goes through
 * PurgeDevice, which hands the driver to DeviceDriverDestroyer. The constructor subscribes to
 * DomainUnregistered, so automatic purging starts as soon as MEF creates the part.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.Severity;

namespace PRIRORA.DraneNo.IODevice.Destruction
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed class Purger
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("DraneNo.IODevice.Destruction.Purger", SourceLevels.Information);
        private readonly DeviceDriverDestroyer deviceDriverDestroyer;

        [ImportingConstructor]
        private Purger(DeviceDriverDestroyer deviceDriverDestroyer)
        {
            this.deviceDriverDestroyer = deviceDriverDestroyer;
            NetManager.Instance.Domains.DomainUnregistered += OnDomainUnregistered;
        }

        private static string DescribeDriver(DanteDeviceDriver deviceDriver) => $"driver for Dante device \"{deviceDriver.Name}\" ({deviceDriver.DeviceId ?? "no ID"})";

        /// <summary>
        /// resolvedName ends as the name of the last matched driver, including an online one that
        /// was skipped, and stays empty when nothing matches. The return counts only the purged
        /// drivers.
        /// </summary>
        public uint PurgeDevicesByName(string fullOrPartialDeviceName, out string resolvedName)
        {
            resolvedName = string.Empty;
            uint purgedCount = 0;
            var deviceDrivers = DeviceDriverLookup.Instance.GetDeviceDrivers(fullOrPartialDeviceName, true);
            foreach (DanteDeviceDriver deviceDriver in deviceDrivers)
            {
                resolvedName = deviceDriver.Name;
                if (deviceDriver.NodeNetworkStatus == DanteDotNet.Browsing.NodeNetworkStatus.Online)
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0, "Not removing {0} because it is still online.", DescribeDriver(deviceDriver));
                    continue;
                }

                if (PurgeDevice(deviceDriver)) purgedCount++;
            }

            return purgedCount;
        }

        /// <summary>
        /// ToArray fixes the set of non-online drivers before any teardown runs. Because
        /// PurgeDevice always returns true, Count equals the number of drivers torn down.
        /// </summary>
        public int PurgeAllDevicesNotOnline() => DeviceDriverLookup.Instance.AllDevices.Where(o => o.NodeNetworkStatus != DanteDotNet.Browsing.NodeNetworkStatus.Online).ToArray().Where(PurgeDevice).Count();

        /// <summary>
        /// Online status is not checked here, so callers filter first. The result is always true,
        /// and any exception from teardown propagates to the caller.
        /// </summary>
        public bool PurgeDevice(DanteDeviceDriver deviceDriver)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Removing {0}.", DescribeDriver(deviceDriver));
            deviceDriverDestroyer.TearDownDeviceDriver(deviceDriver);
            return true;
        }

        /// <summary>
        /// Only the first driver whose NetHost address matches is purged. Drivers without a NetHost
        /// are skipped, and when none match nothing happens.
        /// </summary>
        private void PurgeDeviceAtHost(HostID hostId)
        {
            var hostAddress = new Address(hostId);
            var deviceDriver = DeviceDriverLookup.Instance.AllDevices.FirstOrDefault(o =>
            {
                var netHost = o.NetHost;
                return netHost != null && netHost.Address.Equals(hostAddress);
            });
            if (deviceDriver == null) return;
            Trace.TraceEvent(TraceEventType.Information, 0, "Automatically purging {0} from the system.", DescribeDriver(deviceDriver));
            PurgeDevice(deviceDriver);
        }

        private void OnDomainUnregistered(object sender, RegistrationEventArgs<Address> e)
        {
            Address address = e.Item;
            // Only host-ID addresses trigger a purge. Unlike the by-name path, this one purges
            // without checking whether the device is online.
            if (address.IsHostID) PurgeDeviceAtHost(address.HostID);
        }
    }
}
