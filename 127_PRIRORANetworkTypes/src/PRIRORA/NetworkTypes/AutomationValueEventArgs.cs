using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Asks a function's automation to start replaying, from the surface that sent it.</summary>
    [DataContract, ProtoContract]
    public class AutomationReplayValueEventArgs : ValueEventArgs
    {
        public AutomationReplayValueEventArgs() { }

        public AutomationReplayValueEventArgs(short surfaceId)
        {
            SurfaceId = surfaceId;
        }
    }

    /// <summary>Asks a function's automation to start writing, from the surface that sent it.</summary>
    [DataContract, ProtoContract]
    public class AutomationWriteValueEventArgs : ValueEventArgs
    {
        public AutomationWriteValueEventArgs() { }

        public AutomationWriteValueEventArgs(short surfaceId)
        {
            SurfaceId = surfaceId;
        }
    }
}
