using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A show file command from the project browser.</summary>
    public enum ProjectCommand
    {
        SaveAll,
        LoadAll,
        ResetAll,
        SetNotes,
        // Other names the show files page (196) gives the same commands.
        LoadProject = LoadAll,
        SaveProject = SaveAll,
        SaveProjectNotes = SetNotes,
    }

    /// <summary>A show file command with the show's path, the notes text and where the command came from.</summary>
    [DataContract, ProtoContract]
    public class ProjectCmdAssignerArgs : ValueEventArgs
    {
        public ProjectCmdAssignerArgs()
        {
        }

        /// <summary>A command on a show (the show files page, 196): its path, and the notes or load argument.</summary>
        public ProjectCmdAssignerArgs(ProjectCommand projCmd, string pathArgument, string stringArgument = null)
        {
            ProjCmd = projCmd;
            PathArgument = pathArgument;
            StringArgument = stringArgument;
        }

        [DataMember, ProtoMember(1)]
        public ProjectCommand ProjCmd { get; set; }

        [DataMember, ProtoMember(2)]
        public string PathArgument { get; set; }

        /// <summary>The notes to set, or the load argument of a load.</summary>
        [DataMember, ProtoMember(3)]
        public string StringArgument { get; set; }

        [DataMember, ProtoMember(4)]
        public string OriginInfoStr { get; set; }
    }

    /// <summary>Adds or removes the client slot tags of a remote machine.</summary>
    public enum SlotAssignmentCommand
    {
        AddClients,
        Remove,
        // 038 ServerToClientConnectivity applies a client's slot with the command 081 adds the slot tags for.
        Apply = AddClients,
    }
}
