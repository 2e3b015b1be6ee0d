using System.Runtime.Serialization;

namespace PRIRORA.DraneNo.IODevice.Remote
{
    /// <summary>A Dante device as the query service reports it.</summary>
    [DataContract]
    public class DanteDeviceInfo
    {
        public DanteDeviceInfo(string deviceId, string name, string classificationName, int indexOnHost, bool isOnline)
        {
            DeviceId = deviceId;
            Name = name;
            ClassificationName = classificationName;
            IndexOnHost = indexOnHost;
            IsOnline = isOnline;
        }

        [DataMember] public string DeviceId { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public string ClassificationName { get; private set; }
        [DataMember] public int IndexOnHost { get; private set; }
        [DataMember] public bool IsOnline { get; private set; }
    }
}
