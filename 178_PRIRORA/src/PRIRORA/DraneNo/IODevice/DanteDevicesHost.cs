using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.AllowedDevices;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace PRIRORA.DraneNo.IODevice
{
    /// <summary>
    /// Class encapsulates the hosting of dante devices on the network
    /// </summary>
    public sealed class DanteDevicesHost : DevicesHost, IAllowedDevicesHost
    {
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe publication, so the constructor and its
        /// registrations with NetManager run at most once, on first access to Instance.
        /// </summary>
        private static readonly Lazy<DanteDevicesHost> instance = new Lazy<DanteDevicesHost>(() => new DanteDevicesHost());

        public static DanteDevicesHost Instance { get { return instance.Value; } }

        private DanteDevicesHost()
        {
            // Permits devices to be attached to this host.
            this.AcceptsAttachments = true;

            // NetworkStatus explicitly set the NetworkStatus value.
            this.NetworkStatus = NetworkStatus.Initializing;

            //register to when the allowed devices list is changed
            NetManager.Instance.AllowedDevicesDatabase.FeatureActiveStateChangedEventHandler += OnAllowedDevicesChanged;
            // The handler is hooked before the host is registered, so an allowed-devices change
            // raised during registration still reaches this instance.
            NetManager.Instance.AllowedDevicesDatabase.RegisterAllowedDevicesHost(this);
        }

        /// <summary>
        /// Register support for the class of dante device
        /// </summary>
        /// <param name="classification">The classificaiton</param>
        public void RegisterSupportedClassification(DanteDeviceClassification classification)
        {
            // Null and already-registered classifications are ignored, so repeated registration is
            // harmless.
            if (classification == null || SupportedClassifications.Contains(classification))
                return;

            AddSupportedClassification(classification);
        }

        /// <summary>
        /// Fixed at 0 for every instance.
        /// </summary>
        public override int Id { get { return 0; /* Is an internal device host.*/} }

        public override string BuildDeviceName(DeviceDriverBase deviceDriver)
        {
            return deviceDriver.Name;
        }

        /// <summary>
        /// Always returns true; the out value is the lowest index not used by any hosted device.
        /// </summary>
        public bool GenerateHostingIndex(out ushort hostingIndex)
        {
            // Scans 0 to 65534 in order (Range excludes MaxValue); if all are taken, First throws
            // InvalidOperationException rather than returning false.
            hostingIndex = Enumerable.Range(0, UInt16.MaxValue).Select(index => (ushort)index).First(index => IsHostingIndexFree(index));
            return true;
        }

        /// <summary>
        /// Returns the name of the host.
        /// </summary>
        /// <returns>the class "Dante"</returns>
        public override string ToString()
        {
            return "Dante";
        }

        /// <summary>
        /// Device name property
        /// </summary>
        /// <param name="hostId">The hostId</param>
        /// <returns></returns>
        public string GetDeviceName(HostID hostId)
        {
            PriroraAssert.Assert(hostId.IsSet, "hostId.IsSet false, this should be true.");

            // Matches on the device's network host index, which requires every Dante device's
            // NetHost to be a Domain or the cast throws.
            DanteDeviceDriver[] danteDevice = HostedDevices.OfType<DanteDeviceDriver>().Where(device => ((Domain)device.NetHost).Address.HostID.Value == hostId.Value).ToArray();
            if (danteDevice.Any())
            {
                // At most one hosted Dante device is expected per host index; with duplicates only
                // the first name is returned.
                PriroraAssert.Assert(danteDevice.Count() == 1);
                return danteDevice[0].Name;
            }

            // Returns null when no hosted Dante device has this host index.
            return null;
        }

        /// <summary>
        /// Gets the restricted channel id
        /// </summary>
        /// <param name="address">The address</param>
        /// <returns></returns>
        public RestrictedChannelId GetRestrictedChannelId(Address address)
        {
            // Same host-index lookup as GetDeviceName; no match yields Invalid below.
            DanteDeviceDriver[] danteDevice = HostedDevices.OfType<DanteDeviceDriver>().Where(device => ((Domain)device.NetHost).Address.HostID.Value == address.HostID.Value).ToArray();
            if (danteDevice.Any())
            {
                PriroraAssert.Assert(danteDevice.Count() == 1);

                // The address's sub-host value is reinterpreted as a SubHostId without range
                // checking.
                SubHostId restrictedChannelType = (SubHostId)Enum.ToObject(typeof(SubHostId), address.SubHost);
                RestrictedChannelType type = restrictedChannelType.ToRestrictedChannelType();
                // If type is none, there are no restricted channels.
                if (type == RestrictedChannelType.None)
                {
                    return RestrictedChannelId.Invalid;
                }
                DeviceIOCollection danteIO = danteDevice[0].GetDeviceIOCollection(restrictedChannelType);
                // The IO index may come out negative (for example IoIndexZeroBased 0 on a non-AES
                // sub-host gives -1); the assert only flags it, and ElementAtOrDefault then yields
                // null.
                int indexOfIO = GetIoIndex(address, restrictedChannelType);
                PriroraAssert.Assert(indexOfIO >= 0, "indexOfIO is negative");
                // Destinations read from outputs, sources from inputs; a missing collection or an
                // out-of-range index gives null rather than throwing.
                DeviceIO deviceIO = (address.IsDestination ? danteIO?.Outputs : danteIO?.Inputs)?.ToArray().ElementAtOrDefault(indexOfIO);

                if (deviceIO == null)
                {
                    return RestrictedChannelId.Invalid;
                }

                return new RestrictedChannelId(type, (int)deviceIO.Number);
            }

            return RestrictedChannelId.Invalid;
        }

        /// <summary>
        /// AES channels come in pairs, so the index doubles and odd components step back one:
        /// IoIndexZeroBased 3 with component 4 gives 3*2+0-1 = 5, with component 5 gives 3*2-1-1 =
        /// 4. Other sub-hosts give IoIndexZeroBased - 1.
        /// </summary>
        private int GetIoIndex(Address address, SubHostId subHostId)
        {
            return (subHostId != SubHostId.Aes)
                ? address.IoIndexZeroBased - 1
                : ((address.IoIndexZeroBased * 2) + ((address.Component % 2) == 0 ? 0 : -1)) - 1;
        }

        /// <summary>
        /// Updates whether each hosted dante device is allowed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnAllowedDevicesChanged(object sender, EventArgs e)
        {
            // Recomputes the flag for every hosted Dante device by name, not just the ones that
            // changed.
            foreach (DanteDeviceDriver danteDevice in HostedDevices.OfType<DanteDeviceDriver>())
            {
                danteDevice.IsAllowed = NetManager.Instance.AllowedDevicesDatabase.IsDeviceAllowed(danteDevice.Name);
            }
        }

        /// <summary>
        /// Checks whether a hosting index is not in use by any hosted device.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool IsHostingIndexFree(ushort index)
        {
            // True when no hosted device, of any type, uses the index; with no devices hosted
            // every index is free.
            return HostedDevices.All(device => device.IndexOnHost != index);
        }
    }
}
