using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One row of a version list: a component's current and required versions, its status text and whether
    /// an update is required (its update button may be used).
    /// </summary>
    [DataContract, ProtoContract]
    public class VersionData : System.IEquatable<VersionData>
    {
        /// <summary> Serialization constructor (empty) </summary>
        public VersionData() { }

        public VersionData(string name, string currentVersion, string requiredVersion, string status, bool updateRequired,
            string buttonLabel, int connector = 0, int daisyChainIndex = 0, int card = 0, string serial = null)
        {
            Name = name;
            CurrentVersion = currentVersion;
            RequiredVersion = requiredVersion;
            Status = status;
            UpdateRequired = updateRequired;
            ButtonLabel = buttonLabel;
            Connector = connector;
            DaisyChainIndex = daisyChainIndex;
            Card = card;
            Serial = serial;
        }

        [DataMember, ProtoMember(1)] public string Name { get; private set; }
        [DataMember, ProtoMember(2)] public string CurrentVersion { get; private set; }
        [DataMember, ProtoMember(3)] public string RequiredVersion { get; private set; }
        [DataMember, ProtoMember(4)] public string Status { get; private set; }
        [DataMember, ProtoMember(5)] public bool UpdateRequired { get; private set; }
        [DataMember, ProtoMember(6)] public string ButtonLabel { get; private set; }
        [DataMember, ProtoMember(7)] public int Connector { get; private set; }
        [DataMember, ProtoMember(8)] public int DaisyChainIndex { get; private set; }
        [DataMember, ProtoMember(9)] public int Card { get; private set; }
        [DataMember, ProtoMember(10)] public string Serial { get; private set; }

        public override string ToString()
        {
            return Name + " " + CurrentVersion + " " + RequiredVersion + " " + Status;
        }

        /// <summary>
        /// Every field equal (196's ConsoleVersionDataCache keeps a component's versions only when
        /// they change).
        /// </summary>
        public bool Equals(VersionData other)
        {
            return other != null && Name == other.Name && CurrentVersion == other.CurrentVersion &&
                   RequiredVersion == other.RequiredVersion && Status == other.Status &&
                   UpdateRequired == other.UpdateRequired && ButtonLabel == other.ButtonLabel &&
                   Connector == other.Connector && DaisyChainIndex == other.DaisyChainIndex &&
                   Card == other.Card && Serial == other.Serial;
        }
    }
}
