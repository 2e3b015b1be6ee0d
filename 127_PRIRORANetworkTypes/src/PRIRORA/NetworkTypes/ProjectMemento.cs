using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Base of the data that a project item saves into the project and gets back on load; each
    /// item derives its own memento and hands its type to the serializer as a known type.
    /// </summary>
    [DataContract, ProtoContract]
    public abstract class ProjectMemento
    {
    }
}
