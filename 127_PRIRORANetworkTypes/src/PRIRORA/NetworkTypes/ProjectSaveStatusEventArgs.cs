using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Whether the show is saved: to its show file, only to the background store, not at all, or a command is running.</summary>
    public enum SaveStatus
    {
        Unsaved,
        BgndCompleted,
        FullCompleted,
        CommandInProgress,
    }

    /// <summary>The show's save status, as the project server's status function sends it.</summary>
    [DataContract, ProtoContract]
    public class ProjectSaveStatusEventArgs : ValueEventArgs
    {
        public ProjectSaveStatusEventArgs()
        {
        }

        public ProjectSaveStatusEventArgs(SaveStatus status)
        {
            CurrentSaveStatus = status;
        }

        [DataMember, ProtoMember(1)]
        public SaveStatus CurrentSaveStatus { get; set; }

        public override bool Equals(object obj)
        {
            return obj is ProjectSaveStatusEventArgs other && other.CurrentSaveStatus == CurrentSaveStatus;
        }

        public override int GetHashCode()
        {
            return CurrentSaveStatus.GetHashCode();
        }
    }
}
