using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Every mix pass, as the setup menu's mix pass list (151) shows them.</summary>
    [DataContract, ProtoContract]
    public class MixPassListValueEventArgs : ValueEventArgs
    {
        public MixPassListValueEventArgs()
        {
            MixPassIdsNamesAndDates = new List<MixPassIdNameAndDateValueEventArgs>();
        }

        public MixPassListValueEventArgs(List<MixPassIdNameAndDateValueEventArgs> mixPassIdsNamesAndDates)
        {
            MixPassIdsNamesAndDates = mixPassIdsNamesAndDates ?? new List<MixPassIdNameAndDateValueEventArgs>();
        }

        [DataMember, ProtoMember(1)] public List<MixPassIdNameAndDateValueEventArgs> MixPassIdsNamesAndDates { get; private set; }
    }

    /// <summary>A mix pass's id and a new name for it (the setup menu's rename command, 151).</summary>
    [DataContract, ProtoContract]
    public class MixPassIdAndNameValueEventArgs : ValueEventArgs
    {
        public MixPassIdAndNameValueEventArgs() { }

        public MixPassIdAndNameValueEventArgs(int mixPassUid, string mixPassName)
        {
            MixPassUid = mixPassUid;
            MixPassName = mixPassName;
        }

        [DataMember, ProtoMember(1)] public int MixPassUid { get; private set; }
        [DataMember, ProtoMember(2)] public string MixPassName { get; private set; }
    }

    /// <summary>A mix pass's id and a text of it, such as its notes (the setup menu's notes box, 151).</summary>
    [DataContract, ProtoContract]
    public class MixPassIdAndStringValueEventArgs : ValueEventArgs
    {
        public MixPassIdAndStringValueEventArgs() { }

        public MixPassIdAndStringValueEventArgs(int mixPassUid, string stringValue)
        {
            MixPassUid = mixPassUid;
            StringValue = stringValue;
        }

        [DataMember, ProtoMember(1)] public int MixPassUid { get; private set; }
        [DataMember, ProtoMember(2)] public string StringValue { get; private set; }
    }

    /// <summary>A text of each mix pass by its id, such as their notes (the setup menu's notes cache, 151).</summary>
    [DataContract, ProtoContract]
    public class MixPassIdsAndStringsValueEventArgs : ValueEventArgs
    {
        public MixPassIdsAndStringsValueEventArgs()
        {
            MixPassUidsAndStrings = new Dictionary<int, string>();
        }

        public MixPassIdsAndStringsValueEventArgs(Dictionary<int, string> mixPassUidsAndStrings)
        {
            MixPassUidsAndStrings = mixPassUidsAndStrings ?? new Dictionary<int, string>();
        }

        [DataMember, ProtoMember(1)] public Dictionary<int, string> MixPassUidsAndStrings { get; private set; }
    }
}
