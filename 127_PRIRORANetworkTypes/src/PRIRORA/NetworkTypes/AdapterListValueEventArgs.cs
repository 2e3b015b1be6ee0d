using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>One network adapter's IP settings, as the adapter setup shows and edits them.</summary>
    [DataContract, ProtoContract]
    public class IpSettingsValueEventArgs : ValueEventArgs
    {
        /// <summary>The address shown while none is set.</summary>
        public const string DefaultIpAddrStr = "0.0.0.0";

        [DataMember, ProtoMember(1)] public string UniqueAdapterIdentifier { get; set; }
        [DataMember, ProtoMember(2)] public string ConnectionName { get; set; }
        [DataMember, ProtoMember(3)] public AdapterAddressMode Mode { get; set; }
        [DataMember, ProtoMember(4)] public string IpAddress { get; set; }
        [DataMember, ProtoMember(5)] public string SubnetMask { get; set; }
        [DataMember, ProtoMember(6)] public string Gateway { get; set; }
        [DataMember, ProtoMember(7)] public string ConfigurationErrorString { get; set; }
        [DataMember, ProtoMember(8)] public int ExternalConnectionOrder { get; set; }
    }

    /// <summary>The IP settings of every adapter.</summary>
    [DataContract, ProtoContract]
    public class IpSettingsListValueEventArgs : ValueEventArgs
    {
        public IpSettingsListValueEventArgs()
        {
            IpSettingsList = new List<IpSettingsValueEventArgs>();
        }

        public IpSettingsListValueEventArgs(List<IpSettingsValueEventArgs> ipSettingsList)
        {
            IpSettingsList = ipSettingsList ?? new List<IpSettingsValueEventArgs>();
        }

        [DataMember, ProtoMember(1)] public List<IpSettingsValueEventArgs> IpSettingsList { get; private set; }
    }

    /// <summary>The connection LED of every adapter.</summary>
    [DataContract, ProtoContract]
    public class AdaptersConnectionStatusListValueEventArgs : ValueEventArgs
    {
        public AdaptersConnectionStatusListValueEventArgs()
        {
            ConnectionStatusList = new List<AdapterConnectionStatusLedValueEventArgs>();
        }

        public AdaptersConnectionStatusListValueEventArgs(List<AdapterConnectionStatusLedValueEventArgs> connectionStatusList)
        {
            ConnectionStatusList = connectionStatusList ?? new List<AdapterConnectionStatusLedValueEventArgs>();
        }

        [DataMember, ProtoMember(1)] public List<AdapterConnectionStatusLedValueEventArgs> ConnectionStatusList { get; private set; }
    }
}
