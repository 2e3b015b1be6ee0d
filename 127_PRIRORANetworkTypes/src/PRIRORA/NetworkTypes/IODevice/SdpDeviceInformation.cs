using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// An SDP (AES67) stream device as the displays show it: its name and, when its session
    /// description is known, the session's details and its destination addresses.
    /// </summary>
    [DataContract, ProtoContract]
    public class SdpDeviceInformation
    {
        private SdpDeviceInformation() { }

        /// <summary>A device whose session description is not known.</summary>
        /// <summary>A device with no session yet: its session strings are empty, as the menu's SDP view models compare them.</summary>
        public SdpDeviceInformation(string name)
            : this(name, string.Empty, string.Empty, string.Empty, 0, 0, string.Empty, string.Empty, string.Empty)
        {
        }

        public SdpDeviceInformation(string name, string sessionInformation, string sessionAddress, string sessionId,
            ushort sessionNumChannels, uint sessionSampleRate, string sessionClockDomain,
            string primaryDestinationAddress, string secondaryDestinationAddress)
        {
            Name = name;
            SessionInformation = sessionInformation;
            SessionAddress = sessionAddress;
            SessionId = sessionId;
            SessionNumChannels = sessionNumChannels;
            SessionSampleRate = sessionSampleRate;
            SessionClockDomain = sessionClockDomain;
            PrimaryDestinationAddress = primaryDestinationAddress;
            SecondaryDestinationAddress = secondaryDestinationAddress;
        }

        [DataMember, ProtoMember(1)] public string Name { get; private set; }
        [DataMember, ProtoMember(2)] public string SessionInformation { get; private set; }
        [DataMember, ProtoMember(3)] public string SessionAddress { get; private set; }
        [DataMember, ProtoMember(4)] public string SessionId { get; private set; }
        [DataMember, ProtoMember(5)] public ushort SessionNumChannels { get; private set; }
        [DataMember, ProtoMember(6)] public uint SessionSampleRate { get; private set; }
        [DataMember, ProtoMember(7)] public string SessionClockDomain { get; private set; }
        [DataMember, ProtoMember(8)] public string PrimaryDestinationAddress { get; private set; }
        [DataMember, ProtoMember(9)] public string SecondaryDestinationAddress { get; private set; }

        public override string ToString() => Name;
    }

    /// <summary>The SDP devices, each with its index, as a hidden assigner function sends them to the displays.</summary>
    [DataContract, ProtoContract]
    public class SdpDeviceListValueEventArgs : ValueEventArgs
    {
        public static readonly SdpDeviceListValueEventArgs Empty = new SdpDeviceListValueEventArgs(new List<Tuple<int, SdpDeviceInformation>>());

        public SdpDeviceListValueEventArgs() { }

        public SdpDeviceListValueEventArgs(List<Tuple<int, SdpDeviceInformation>> sdpDeviceInformationValue)
        {
            SdpDeviceInformationValue = sdpDeviceInformationValue;
        }

        [DataMember, ProtoMember(1)] public List<Tuple<int, SdpDeviceInformation>> SdpDeviceInformationValue { get; set; }

        public override string ToDisplayString()
        {
            return string.Join(", ", (SdpDeviceInformationValue ?? new List<Tuple<int, SdpDeviceInformation>>()).Select(entry => $"{entry.Item1}: {entry.Item2}"));
        }
    }
}
