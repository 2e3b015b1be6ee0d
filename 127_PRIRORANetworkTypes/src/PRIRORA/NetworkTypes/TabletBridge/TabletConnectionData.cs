using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.TabletBridge
{
    /// <summary>One tablet controller known to the console, as the tablet connections list shows it (196).</summary>
    [DataContract]
    public class TabletConnectionData
    {
        [DataMember] public string EndpointMachineName { get; set; }
        [DataMember] public string TabletIpAddress { get; set; }
        [DataMember] public TabletConnectionStatus ClientStatus { get; set; }
        [DataMember] public string StatusMessage { get; set; }
    }
}
