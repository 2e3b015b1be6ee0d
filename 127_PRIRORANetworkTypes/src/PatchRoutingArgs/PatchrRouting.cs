/*
 * Arguments for patch routing: a file-navigator payload extended with the current patch name, its
 * directory item and a save-inhibit flag, and a value-event payload that carries a
 * PatchRoutingCommand with a path and a free string argument.
 */
namespace PRIRORA.NetworkTypes.PatchRoutingArgs
{
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class PatchRoutingFileNavigatorAssignerArgs : FileNavigatorAssignerArgs
    {
        public PatchRoutingFileNavigatorAssignerArgs() : base() { }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public string CurrentPatch { get; set; }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public bool SaveInhibited { get; set; } = false;


        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public DirItem CurrentPatchDirItem { get; set; }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class PatchRoutingValueEventArgs : ValueEventArgs
    {
        public PatchRoutingValueEventArgs() { }
        /// <summary>
        /// The filePath argument is stored as PathArgument and argument as StringArgument; neither
        /// is checked for null.
        /// </summary>
        public PatchRoutingValueEventArgs(PatchRoutingCommand command, string filePath, string argument)
        {
            PatchRoutingCmd = command;
            PathArgument = filePath;
            StringArgument = argument;
        }
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public PatchRoutingCommand PatchRoutingCmd { get; private set; }
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public string PathArgument { get; private set; }

        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        public string StringArgument { get; private set; }
    }
}
