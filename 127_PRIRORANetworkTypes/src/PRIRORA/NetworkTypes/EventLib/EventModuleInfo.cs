using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.EventLib
{
    /// <summary>An event narrowed to one of its modules (a source or destination); the cue automation menus and
    /// IOActionManagement's GetActionIndexFromEventModuleInfo match on both ids.</summary>
    [DataContract, ProtoContract]
    public class EventModuleInfo : EventInfo
    {
        public EventModuleInfo() { }

        public EventModuleInfo(int eventUniqueId, int eventModuleUniqueId) : base(eventUniqueId)
        {
            EventModuleUniqueId = eventModuleUniqueId;
        }

        [DataMember, ProtoMember(1)] public int EventModuleUniqueId { get; private set; }
    }
}
