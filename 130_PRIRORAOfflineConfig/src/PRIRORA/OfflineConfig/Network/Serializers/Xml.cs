using System;
using System.IO;
using System.Xml.Serialization;

namespace PRIRORA.OfflineConfig.Network.Serializers
{
    /// <summary>Writes the data as XML, through the <see cref="XmlSerializer"/> (028's surface configuration).</summary>
    public sealed class Xml : IMementoFormat
    {
        public byte[] Serialize(Type type, object data)
        {
            using (var stream = new MemoryStream())
            {
                new XmlSerializer(type).Serialize(stream, data);
                return stream.ToArray();
            }
        }

        public object Deserialize(Type type, byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }
    }
}
