using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace DanteFacade.ConMon
{
    /// <summary>The state of one network interface of a device: its link and address.</summary>
    public class NetworkInterfaceStatus : IEquatable<NetworkInterfaceStatus>
    {
        /// <summary>An interface with nothing known of it.</summary>
        public static readonly NetworkInterfaceStatus None = new NetworkInterfaceStatus(false, IPAddress.None);

        public NetworkInterfaceStatus(bool linkUp, IPAddress ipAddress, bool isStatic = false, IPAddress netMask = null, IPAddress gateway = null, uint linkSpeedMbps = 0)
        {
            LinkUp = linkUp;
            IpAddress = ipAddress ?? IPAddress.None;
            IsStatic = isStatic;
            NetMask = netMask ?? IPAddress.None;
            Gateway = gateway ?? IPAddress.None;
            LinkSpeedMbps = linkSpeedMbps;
        }

        /// <summary>An interface whose physical (MAC) address is known.</summary>
        public NetworkInterfaceStatus(bool linkUp, IPAddress ipAddress, PhysicalAddress macAddress)
            : this(linkUp, ipAddress)
        {
            MacAddress = macAddress ?? PhysicalAddress.None;
        }

        /// <summary>
        /// The interface's physical address; <see cref="PhysicalAddress.None"/> when the device has
        /// no physical connection on it (or it is not known).
        /// </summary>
        public PhysicalAddress MacAddress { get; } = PhysicalAddress.None;

        public bool LinkUp { get; }

        public bool IsUp => LinkUp;

        /// <summary>True when the address is configured statically rather than by DHCP or link-local.</summary>
        public bool IsStatic { get; }

        public IPAddress NetMask { get; }

        public IPAddress Gateway { get; }

        public uint LinkSpeedMbps { get; }

        public IPAddress IpAddress { get; }

        public bool Equals(NetworkInterfaceStatus other) => other != null && other.LinkUp == LinkUp && other.IpAddress.Equals(IpAddress);

        public override bool Equals(object obj) => Equals(obj as NetworkInterfaceStatus);

        public override int GetHashCode() => IpAddress.GetHashCode() ^ (LinkUp ? 1 : 0);

        public override string ToString() => string.Format("[{0} {1}]", IpAddress, LinkUp ? "up" : "down");
    }

    /// <summary>One switch/VLAN configuration that a device supports.</summary>
    public class SwitchVlanConfig : IEquatable<SwitchVlanConfig>
    {
        public SwitchVlanConfig(SwitchVlanId id, string name, IEnumerable<uint> vlanPortMasks = null)
        {
            Id = id;
            Name = name;
            VlanPortMasks = vlanPortMasks?.ToArray() ?? new uint[0];
        }

        /// <summary>Per VLAN, a bit mask of the switch ports in it.</summary>
        public uint[] VlanPortMasks { get; }

        public SwitchVlanId Id { get; }

        public string Name { get; }

        public bool Equals(SwitchVlanConfig other) => other != null && other.Id == Id && other.Name == Name;

        public override bool Equals(object obj) => Equals(obj as SwitchVlanConfig);

        public override int GetHashCode() => (int)Id;

        public override string ToString() => string.Format("{0} ({1})", Name, Id);
    }

    /// <summary>A device's sample rate, the rates it supports and how a change takes effect.</summary>
    public class DeviceSampleRateStatus : IEquatable<DeviceSampleRateStatus>
    {
        public DeviceSampleRateStatus(uint currentRate, IEnumerable<uint> availableRates, DeviceSampleRateMode mode, uint newRate = 0)
        {
            CurrentRate = currentRate;
            AvailableRates = availableRates.ToArray();
            Mode = mode;
            NewRate = newRate;
        }

        public uint CurrentRate { get; }

        /// <summary>The rate a pending change will set; zero when no change is pending.</summary>
        public uint NewRate { get; }

        public uint[] AvailableRates { get; }

        public DeviceSampleRateMode Mode { get; }

        public bool Equals(DeviceSampleRateStatus other) => other != null && other.CurrentRate == CurrentRate && other.Mode == Mode && other.AvailableRates.SequenceEqual(AvailableRates);

        public override bool Equals(object obj) => Equals(obj as DeviceSampleRateStatus);

        public override int GetHashCode() => (int)CurrentRate;

        public override string ToString() => string.Format("[{0} Hz of {1}, {2}]", CurrentRate, string.Join("/", AvailableRates), Mode);
    }

    /// <summary>Whether a device's routing is ready.</summary>
    public class RoutingReadyStatus
    {
        public RoutingReadyStatus(bool isReady)
        {
            IsReady = isReady;
        }

        public bool IsReady { get; }
    }

    /// <summary>A device's manufacturer software and firmware versions.</summary>
    public class DeviceManufacturerVersionsStatus : IEquatable<DeviceManufacturerVersionsStatus>
    {
        public DeviceManufacturerVersionsStatus(Version softwareVersion, Version firmwareVersion,
            uint softwareVersionBuild = 0, uint firmwareVersionBuild = 0, string manufacturerName = null, string modelName = null,
            string modelVersionString = null, Id64 manufacturerId = null, string serialId = null, uint capabilities = 0)
        {
            SoftwareVersion = softwareVersion;
            FirmwareVersion = firmwareVersion;
            SoftwareVersionBuild = softwareVersionBuild;
            FirmwareVersionBuild = firmwareVersionBuild;
            ManufacturerName = manufacturerName;
            ModelName = modelName;
            ModelVersionString = modelVersionString;
            ManufacturerId = manufacturerId;
            SerialId = serialId;
            Capabilities = capabilities;
        }

        public uint SoftwareVersionBuild { get; }

        public uint FirmwareVersionBuild { get; }

        public string ManufacturerName { get; }

        public string ModelName { get; }

        public string ModelVersionString { get; }

        public Id64 ManufacturerId { get; }

        public string SerialId { get; }

        /// <summary>The manufacturer's capability flags.</summary>
        public uint Capabilities { get; }

        public Version SoftwareVersion { get; }

        public Version FirmwareVersion { get; }

        public bool Equals(DeviceManufacturerVersionsStatus other) => other != null && Equals(other.SoftwareVersion?.ToString(), SoftwareVersion?.ToString()) && Equals(other.FirmwareVersion?.ToString(), FirmwareVersion?.ToString());

        public override bool Equals(object obj) => Equals(obj as DeviceManufacturerVersionsStatus);

        public override int GetHashCode() => (SoftwareVersion?.GetHashCode() ?? 0) ^ (FirmwareVersion?.GetHashCode() ?? 0);

        public override string ToString() => string.Format("[software {0}, firmware {1}]", SoftwareVersion, FirmwareVersion);
    }

    /// <summary>
    /// A status message that is only shown: its text is the message body, byte by byte.
    /// </summary>
    public abstract class DescribedStatus
    {
        private readonly string m_description;

        protected DescribedStatus(RxMessage message)
        {
            m_description = message == null ? null : message.Body.Payload.GetDataAsString();
        }

        public string Description()
        {
            return m_description;
        }
    }

    public class IfStatsStatus : DescribedStatus
    {
        public IfStatsStatus(RxMessage message) : base(message) { }
    }

    public class MasterStatus : DescribedStatus
    {
        public MasterStatus(RxMessage message) : base(message) { }
    }

    public class RxChannelRxErrorMessage : DescribedStatus
    {
        public RxChannelRxErrorMessage(RxMessage message) : base(message) { }
    }

    public class UnicastClockingStatus : DescribedStatus
    {
        public UnicastClockingStatus(RxMessage message) : base(message) { }
    }
}
