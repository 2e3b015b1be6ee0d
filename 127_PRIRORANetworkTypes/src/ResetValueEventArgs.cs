/*
 * Carries an optional surface id with a reset. SurfaceId is inherited, and the parameterless
 * constructor does not assign it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class ResetValueEventArgs : ValueEventArgs
    {
        public ResetValueEventArgs() {}
        public ResetValueEventArgs(short surfaceId)
        {
            SurfaceId = surfaceId;
        }
    }
}
