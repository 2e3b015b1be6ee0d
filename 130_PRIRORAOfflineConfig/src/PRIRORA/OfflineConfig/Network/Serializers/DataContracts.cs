using System;
using System.IO;
using System.Runtime.Serialization;

namespace PRIRORA.OfflineConfig.Network.Serializers
{
    /// <summary>Writes the data as its data contract, through the <see cref="DataContractSerializer"/> (028's I/O database and engine configuration).</summary>
    public sealed class DataContracts : IMementoFormat
    {
        public byte[] Serialize(Type type, object data)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(type).WriteObject(stream, data);
                return stream.ToArray();
            }
        }

        public object Deserialize(Type type, byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
            {
                return new DataContractSerializer(type).ReadObject(stream);
            }
        }
    }
}
