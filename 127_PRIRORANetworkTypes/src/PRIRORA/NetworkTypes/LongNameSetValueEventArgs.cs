using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Sets a path's long name as typed, with its edit state.</summary>
    [DataContract, ProtoContract]
    public class LongNameSetValueEventArgs : ValueEventArgs
    {
        public LongNameSetValueEventArgs() { }

        public LongNameSetValueEventArgs(string longName, NameEditStatus editStatus)
        {
            LongName = longName;
            EditStatus = editStatus;
        }

        [DataMember, ProtoMember(1)] public string LongName { get; private set; }
        [DataMember, ProtoMember(2)] public NameEditStatus EditStatus { get; private set; }
    }
}
