// Stand-in for the Dante devices on the network: the devices that the native API would find,
// open and talk to. A run or a test puts devices here; browses and routing handles follow them.
using System;
using System.Collections.Generic;

namespace DanteApi
{
    public class SimDevice
    {
        public string Name;
        public string DefaultName;
        public string RouterInfo = "Dante";
        public byte[] DeviceId = new byte[8];
        public ushort ProcessId;
        public byte[] ManufacturerId = new byte[8];
        public byte[] ModelId = new byte[8];
        public byte[] VendorId = new byte[8];
        public dante_version ArcpVersion, ArcpMinVersion, RouterVersion;
        public uint BrowseTypes = 1 | 4;
        public ushort SafeModeVersion, UpgradeModeVersion;
        public ushort TxChannels, RxChannels, Interfaces = 1;
        public uint TxLatencyUs = 1000, TxLatencyMinUs = 250, RxLatencyUs = 1000, RxLatencyMinUs = 250,
            RxLatencyMaxUs = 5000, RxLatencyNetworkUs = 1000;
        public ushort TxFpp = 16, RxFpp = 16, RxFppMin = 4;
        public bool Loopback, LoopbackEnabled, RtpSupported, RtpEnabled, Unlicensed, Lockdown;
        public string ClockSubdomainName = string.Empty;
        public readonly List<SimChannel> Tx = new List<SimChannel>();
        public readonly List<SimChannel> Rx = new List<SimChannel>();

        /// <summary>The ConMon control messages the device has taken, oldest first.</summary>
        public readonly List<SimControlMessage> ControlMessages = new List<SimControlMessage>();

        public SimChannel AddTxChannel(string name)
        {
            SimChannel channel = new SimChannel { Id = (ushort)(Tx.Count + 1), Name = name, DefaultName = name };
            Tx.Add(channel);
            TxChannels = (ushort)Tx.Count;
            return channel;
        }

        public SimChannel AddRxChannel(string name)
        {
            SimChannel channel = new SimChannel { Id = (ushort)(Rx.Count + 1), Name = name, DefaultName = name };
            Rx.Add(channel);
            RxChannels = (ushort)Rx.Count;
            return channel;
        }
    }

    /// <summary>
    /// One audio channel of a device. A transmit channel may carry labels; a receive channel
    /// holds its subscription, to a Dante channel or to a slot of an AES67 session.
    /// </summary>
    public class SimChannel
    {
        public ushort Id;
        public string Name, DefaultName;
        public bool Muted, Enabled = true;
        public readonly List<string> Labels = new List<string>();
        public string SubscribedDevice, SubscribedChannel;
        public ulong Aes67SessionId;
        public ushort Aes67Slot;
        public uint LatencyUs = 1000;
    }

    /// <summary>A ConMon control message as a device takes it: its vendor's id and its body.</summary>
    public class SimControlMessage
    {
        public byte[] VendorId, Body;
    }

    public class SimSdp
    {
        public string OriginUsername = "-", SessionName, SessionInformation;
        public ulong SessionId;
        public uint OriginAddress, ConnectionAddress, SampleRate = 48000;
        public ushort NumChannels, Encoding = 24, Port = 5004;
        public byte PayloadType = 97;
        public List<string> MediaIds = new List<string>();
    }

    /// <summary>The devices and SDP sessions present on the simulated network.</summary>
    public static class DanteNetwork
    {
        static readonly List<object> s_nodes = new List<object>();
        internal static event Action<object, db_node_change_t> NodeChanged;

        public static void Add(object node)
        {
            lock (s_nodes) s_nodes.Add(node);
            NodeChanged?.Invoke(node, db_node_change_t.db_node_change_device_info);
        }

        public static void Update(object node)
        {
            NodeChanged?.Invoke(node, db_node_change_t.db_node_change_device_info);
        }

        public static void Remove(object node)
        {
            lock (s_nodes) s_nodes.Remove(node);
            NodeChanged?.Invoke(node, db_node_change_t.db_node_change_invalidated);
        }

        public static object[] All
        {
            get { lock (s_nodes) return s_nodes.ToArray(); }
        }

        internal static SimDevice Find(string name)
        {
            foreach (object node in All)
            {
                SimDevice device = node as SimDevice;
                if (device != null && device.Name == name) return device;
            }
            return null;
        }
    }
}
