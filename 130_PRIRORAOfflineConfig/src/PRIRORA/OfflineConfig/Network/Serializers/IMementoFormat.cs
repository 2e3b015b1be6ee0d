using System;

namespace PRIRORA.OfflineConfig.Network.Serializers
{
    /// <summary>The form a <see cref="MementoSerializer"/> writes a client's data in (<see cref="Xml"/>, <see cref="DataContracts"/>).</summary>
    public interface IMementoFormat
    {
        byte[] Serialize(Type type, object data);

        object Deserialize(Type type, byte[] bytes);
    }
}
