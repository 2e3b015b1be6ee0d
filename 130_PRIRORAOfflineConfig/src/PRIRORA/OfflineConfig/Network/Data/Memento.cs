using System.Runtime.Serialization;

namespace PRIRORA.OfflineConfig.Network.Data
{
    /// <summary>A client's configuration data as it is exported to, and imported from, a file.</summary>
    [DataContract]
    public class Memento
    {
        public Memento(byte[] dataBytes)
        {
            DataBytes = dataBytes;
        }

        [DataMember]
        public byte[] DataBytes { get; private set; }
    }
}
