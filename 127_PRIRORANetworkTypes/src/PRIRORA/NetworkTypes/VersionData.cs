using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One row of a version list: a component's current and available versions, its status text and whether
    /// its update button may be used.
    /// </summary>
    [DataContract, ProtoContract]
    public class VersionData
    {
        /// <summary> Serialization constructor (empty) </summary>
        public VersionData() { }

        public VersionData(string name, string currentVersion, string availableVersion, string status, bool canUpdate,
            string buttonText, int connector = 0, int daisyChainIndex = 0, int index = 0, string serial = null)
        {
            Name = name;
            CurrentVersion = currentVersion;
            AvailableVersion = availableVersion;
            Status = status;
            CanUpdate = canUpdate;
            ButtonText = buttonText;
            Connector = connector;
            DaisyChainIndex = daisyChainIndex;
            Index = index;
            Serial = serial;
        }

        [DataMember, ProtoMember(1)] public string Name { get; private set; }
        [DataMember, ProtoMember(2)] public string CurrentVersion { get; private set; }
        [DataMember, ProtoMember(3)] public string AvailableVersion { get; private set; }
        [DataMember, ProtoMember(4)] public string Status { get; private set; }
        [DataMember, ProtoMember(5)] public bool CanUpdate { get; private set; }
        [DataMember, ProtoMember(6)] public string ButtonText { get; private set; }
        [DataMember, ProtoMember(7)] public int Connector { get; private set; }
        [DataMember, ProtoMember(8)] public int DaisyChainIndex { get; private set; }
        [DataMember, ProtoMember(9)] public int Index { get; private set; }
        [DataMember, ProtoMember(10)] public string Serial { get; private set; }

        public override string ToString()
        {
            return Name + " " + CurrentVersion + " " + AvailableVersion + " " + Status;
        }
    }
}
