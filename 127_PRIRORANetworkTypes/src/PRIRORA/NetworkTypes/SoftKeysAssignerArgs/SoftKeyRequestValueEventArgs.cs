using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.SoftKeysAssignerArgs
{
    /// <summary>The setup menu asks for a soft key slot's new name (the graphics assigner's rename function, 092).</summary>
    [DataContract, ProtoContract]
    public class SoftKeyRequestRenameValueEventArgs : ValueEventArgs
    {
        public SoftKeyRequestRenameValueEventArgs()
        {
        }

        public SoftKeyRequestRenameValueEventArgs(SoftKeyGroupId group, int index, string newName)
        {
            Group = group;
            Index = index;
            NewName = newName;
        }

        [DataMember, ProtoMember(1)]
        public SoftKeyGroupId Group { get; private set; }

        [DataMember, ProtoMember(2)]
        public int Index { get; private set; }

        [DataMember, ProtoMember(3)]
        public string NewName { get; private set; }
    }

    /// <summary>The setup menu asks for a soft key slot's new function (the graphics assigner's swapper function, 092).</summary>
    [DataContract, ProtoContract]
    public class SoftKeyRequestSwapValueEventArgs : ValueEventArgs
    {
        public SoftKeyRequestSwapValueEventArgs()
        {
        }

        public SoftKeyRequestSwapValueEventArgs(SoftKeyGroupId group, int index, SoftKeyFunctionMenuItem newFunction)
        {
            Group = group;
            Index = index;
            NewFunction = newFunction;
        }

        [DataMember, ProtoMember(1)]
        public SoftKeyGroupId Group { get; private set; }

        [DataMember, ProtoMember(2)]
        public int Index { get; private set; }

        [DataMember]
        public SoftKeyFunctionMenuItem NewFunction { get; private set; }
    }

    /// <summary>The function of every soft key slot, by group and slot (the graphics assigner's tally function, 092).</summary>
    [DataContract, ProtoContract]
    public class SoftKeyFunctionAssignmentsValueEventArgs : ValueEventArgs
    {
        public SoftKeyFunctionAssignmentsValueEventArgs()
        {
        }

        public SoftKeyFunctionAssignmentsValueEventArgs(Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>> assignments)
        {
            Assignments = assignments;
        }

        [DataMember]
        public Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>> Assignments { get; private set; }

        /// <summary>
        /// The assignments without the slots that hold no function (a null id) and the groups without slots; an empty
        /// map when none came.
        /// </summary>
        public Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>> GetNonNullFunctionIdDictionary()
        {
            var result = new Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>>();
            if (Assignments == null)
                return result;
            foreach (var group in Assignments)
            {
                if (group.Value == null)
                    continue;
                var slots = new Dictionary<int, NetworkFunctionId>();
                foreach (var slot in group.Value)
                    if (slot.Value != null)
                        slots.Add(slot.Key, slot.Value);
                result.Add(group.Key, slots);
            }
            return result;
        }
    }
}
