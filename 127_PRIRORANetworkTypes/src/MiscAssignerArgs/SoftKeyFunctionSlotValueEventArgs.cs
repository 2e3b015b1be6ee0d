namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>A soft key slot given another function (the graphics assigner's soft key managers, 092).</summary>
    [DataContract, ProtoContract]
    public class SoftKeyReplaceFunctionValueEventArgs : ValueEventArgs
    {
        public SoftKeyReplaceFunctionValueEventArgs()
        {
        }

        public SoftKeyReplaceFunctionValueEventArgs(int index, SoftKeyFunctionMenuItem item, bool reapplyFunctions)
        {
            Index = index;
            Item = item;
            ReapplyFunctions = reapplyFunctions;
        }

        [DataMember, ProtoMember(1)]
        public int Index { get; private set; }

        /// <summary>The new function; null clears the slot.</summary>
        [DataMember]
        public SoftKeyFunctionMenuItem Item { get; private set; }

        [DataMember, ProtoMember(2)]
        public bool ReapplyFunctions { get; private set; }
    }

    /// <summary>A soft key slot given another name (the graphics assigner's soft key managers, 092).</summary>
    [DataContract, ProtoContract]
    public class SoftKeyRenameFunctionSlotValueEventArgs : ValueEventArgs
    {
        public SoftKeyRenameFunctionSlotValueEventArgs()
        {
        }

        public SoftKeyRenameFunctionSlotValueEventArgs(int index, string name)
        {
            Index = index;
            Name = name;
        }

        [DataMember, ProtoMember(1)]
        public int Index { get; private set; }

        [DataMember, ProtoMember(2)]
        public string Name { get; private set; }
    }
}
