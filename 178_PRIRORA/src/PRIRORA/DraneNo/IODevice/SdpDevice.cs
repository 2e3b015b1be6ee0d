/*
 * Represents a network host for a device described by an RTP SDP session and links it into
 * NetManager's host and domain registries. Built from an SDP, it finds the host by device ID or
 * creates and registers one. It then marks the host offline, applies the stream sample rate and
 * ensures an audio sub-host with one input slot, one Io per stream channel and one audio component
 * per Io. Built from an existing host, it only marks it online. Either constructor then assigns
 * the host's address to the default device group, and UpdateFromSdp later refreshes the ID, name,
 * sample rate and status.
 */
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using DraneNo.IODevice;
using PRIRORA.DraneNo.PriroraVendor;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Domain = PRIRORA.IONet.Domains.Domain;

namespace PRIRORA.DraneNo.IODevice
{
    public class SdpDevice
    {
        private readonly Host host;

        public SdpDevice(Sdp sdp)
        {
            Log.TraceEvent(TraceEventType.Verbose, "Integrating from SDP {0}",  sdp );

            host = GetOrCreateHost(sdp.Session.Name, new DeviceID(sdp.Guid), sdp.Session.StreamNumChannels);
            // Stays offline until UpdateFromSdp applies a reported network status.
            Host.NetStatus = NetworkStatus.Offline;
            var sampleRate = SampleRateHelper.ConvertToSampleRate(sdp.Session.StreamSampleRate);
            if ( sampleRate.HasValue )
            {
                Host.AudioSampleRate = sampleRate.Value;
            }
            else
            {
                // The host keeps whatever sample rate it already had.
                Log.TraceEvent(TraceEventType.Warning, "{0} has unsupported sample rate: {1}", sdp, sdp.Session.StreamSampleRate);
            }
            SaveConfig();
        }

        public SdpDevice(Host host)
        {
            Log.TraceEvent(TraceEventType.Verbose, "Integrating from host {0}", host );
            this.host = host;
            Host.NetStatus = NetworkStatus.Online;

            SaveConfig();
        }

        private static readonly SeverityTraceSource Log = new SeverityTraceSource("SdpDevice", SourceLevels.All);

        public static readonly Classification Classification = new Classification("RTP SDP", false);
            
        #region Properties
        public string Guid => Host.DeviceID.Value;

        public Host Host => host;

        public string Name => Host.Name;
        #endregion // Properties

        public void UpdateFromSdp(Sdp sdp, NodeNetworkStatus nodeNetworkStatus)
        {
            Log.TraceEvent(TraceEventType.Verbose, "Updating from SDP {0}", sdp);
            var newDeviceID = new DeviceID(sdp.Guid);
            // A changed GUID is moved through the host registry rather than set on the host
            // directly.
            if ( !newDeviceID.Equals(Host.DeviceID) )
            {
                NetManager.Instance.Hosts.UpdateDeviceId(Host, newDeviceID);
            }
            Host.Name = sdp.Session.Name;

            var sampleRate = SampleRateHelper.ConvertToSampleRate(sdp.Session.StreamSampleRate);
            // An unsupported rate is ignored here without a warning, leaving the previous rate in
            // place.
            if ( sampleRate.HasValue )
            {
                if ( sampleRate != Host.AudioSampleRate )
                {
                    Host.AudioSampleRate = sampleRate.Value;
                }
            }
            Host.NetStatus = nodeNetworkStatus.ToNetworkStatus();
        }


        #region private methods

        /// <summary>
        /// HostID.Default from the lookup means no host is known for this device ID. An existing
        /// host keeps its own name, because name is only used for a new host. The audio sub-host
        /// step runs for both existing and new hosts.
        /// </summary>
        private Host GetOrCreateHost(string name, DeviceID deviceId, int channelCount)
        {
            var netManager = NetManager.Instance;
            Host host = null;
            var hostId = netManager.Hosts.GetHostId(deviceId);
            if ( hostId != HostID.Default )
            {
                host = netManager.Hosts.GetHostById(hostId);
            }
            if ( host == null )
            {
                host = new Host(name, deviceId, Classification);
                // Any element returned by Register is treated as a failure and logged; the host is
                // still returned and used.
                if ( netManager.Domains.Register( host ).Any() )
                {
                    Log.TraceEvent(TraceEventType.Error, "Failed to register SDP device's I/O Net Host \"{0}\"", host);
                }
            }
            CreateAudioSubHost( host, channelCount);

            return host;
        }

        /// <summary>
        /// The audio sub-host is always number 1 under the host address. Its slot, Ios and
        /// components are collected first and registered only when the sub-host itself is new,
        /// parents before the domains nested in them. For an existing sub-host, the collected
        /// objects are not registered.
        /// </summary>
        private static void CreateAudioSubHost(Host host, int channelCount)
        {
            ushort subHostNumber = 1;
            var subHostName = SubHostId.Audio.ToDescription();
            var subHostAddress = host.Address.CreateNested(subHostNumber);
            var subHost = NetManager.Instance.Domains.GetDomain(subHostAddress) as SubHost;
            var isNew = subHost == null;

            if ( subHost == null )
            {
                subHost = new SubHost(host, subHostNumber, subHostName);
            }

            var newDomains = new NewDomains();

            CreateSlot(subHost, channelCount, newDomains);
            if ( isNew )
            {
                NetManager.Instance.Domains.Register(subHost);
                foreach ( var slot in newDomains.Slots )
                {
                    NetManager.Instance.Domains.Register(slot);
                }
                foreach ( var io in newDomains.Ios )
                {
                    NetManager.Instance.Domains.Register(io);
                }
                foreach ( var component in newDomains.Components )
                {
                    NetManager.Instance.Domains.Register(component);
                }
            }
        }

        private static void CreateSlot(SubHost subHost, int channelCount, NewDomains newDomains)
        {
            // Slot 1 under the sub-host, named from the Input enum value. An existing slot is
            // reused but still added to the collection.
            ushort slotNumber = 1;
            var slotName = DeviceIOCollection.IoSlotId.Input.ToString();
            var slotAddress = subHost.Address.CreateNested(slotNumber);
            var slot = subHost.Get(slotAddress) as Slot;

            if ( slot == null )
            {
                slot = new Slot(subHost, slotNumber, slotName, Arrangement.Full);
            }
            newDomains.Slots.Add( slot );

            CreateIos(slot, channelCount, newDomains);
        }

        private static void CreateIos(Slot slot, int channelCount, NewDomains newDomains)
        {
            // Channels are numbered from 1, so channelCount 2 makes Ios 1 and 2, named "1" and
            // "2". Zero gives no Ios, and a negative count makes Enumerable.Range throw
            // ArgumentOutOfRangeException.
            var ios = Enumerable.Range(1, channelCount)
                .Select(index => new Io(slot, (ushort)index, IoStyle.Input, index.ToString(CultureInfo.InvariantCulture), Signals.Audio, 1u))
                .ToArray();

            newDomains.Ios.AddRange( ios );
            foreach ( var io in ios )
            {
                CreateComponent(io, newDomains);
            }
        }

        private static void CreateComponent(Io io, NewDomains newDomains)
        {
            // Each Io gets a single audio component numbered 1 and named "1".
            newDomains.Components.Add( new Component(io, 1, "1", Signals.Audio, 1u ) );
        }
        #endregion // private methods
        private void SaveConfig()
        {
            NetManager.Instance.Domains.AssignToGroup( Host.Address, DefaultDeviceGroupingIdsProvider.DefaultGroupingId );
        }

        /// <summary>
        /// Collects the domains built for one sub-host so they can be registered together, in
        /// order.
        /// </summary>
        private class NewDomains
        {
            private readonly System.Collections.Generic.List<Slot> slots = new System.Collections.Generic.List<Slot>();
            private readonly System.Collections.Generic.List<Io> ios = new System.Collections.Generic.List<Io>();
            private readonly System.Collections.Generic.List<Component> components = new System.Collections.Generic.List<Component>();

            #region Properties
            public System.Collections.Generic.List<Slot> Slots => slots;

            public System.Collections.Generic.List<Io> Ios => ios;
            public System.Collections.Generic.List<Component> Components => components;
            #endregion // Properties
        }
    }
}
