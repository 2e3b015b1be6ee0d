using System;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.NetworkTypes.EventLib
{
    /// <summary>The event that an output action fires, and that an event input action waits for.</summary>
    [DataContract, ProtoContract]
    [ProtoInclude(100, typeof(EventModuleInfo)), KnownType(typeof(EventModuleInfo))]
    public class EventInfo : IInputActionData, OutputActionLib.IOutputActionData
    {
        public EventInfo() { }

        public EventInfo(int eventUniqueId)
        {
            EventUniqueId = eventUniqueId;
        }

        [DataMember, ProtoMember(1)] public int EventUniqueId { get; private set; }

        // Orders by the event's id; an event input action fires only on an exact match.
        public int CompareTo(object obj)
        {
            return obj is EventInfo other ? EventUniqueId.CompareTo(other.EventUniqueId) : 1;
        }

        public override string ToString()
        {
            return "Event " + EventUniqueId;
        }
    }
}
